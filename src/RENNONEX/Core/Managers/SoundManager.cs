/*
 * Keeps loaded sound effects, music effects and songs in dictionaries keyed by name, and plays
 * them under the SoundOn and MusicOn switches. Named sounds and music reuse one
 * SoundEffectInstance per name, which each play restarts. The New and Callback variants and the
 * music loop each create their own instances instead. Fades are stored as Fade records and
 * progress only when UpdateSoundObjects runs each frame. That call also disposes finished extra
 * instances and fires end-of-music callbacks. Songs go through the shared MediaPlayer, so their
 * state and volume live there.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

using RENNONEX.Core.Interfaces;




namespace RENNONEX.Core.Managers
{
	/// <summary>
	/// Sounds and music over MonoGame audio. An asset is named by the last segment of its path;
	/// a Sound is a SoundEffect, a Music a named SoundEffectInstance, a Song plays through the
	/// MediaPlayer. Names that are not loaded play and stop nothing.
	/// </summary>
	public class SoundManager : ISoundManager
	{
		/// <summary>
		/// One volume ramp from From to To over Time. Elapsed grows in Advance, and Stop or Pause
		/// choose the action when the ramp completes; Stop wins if both are set.
		/// </summary>
		private class Fade
		{
			public float From;
			public float To;
			public TimeSpan Time;
			public TimeSpan Elapsed;
			public bool Stop;
			public bool Pause;
		}

		private readonly Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();
		private readonly Dictionary<string, SoundEffectInstance> soundInstances = new Dictionary<string, SoundEffectInstance>();
		private readonly Dictionary<string, SoundEffect> music = new Dictionary<string, SoundEffect>();
		private readonly Dictionary<string, SoundEffectInstance> musicInstances = new Dictionary<string, SoundEffectInstance>();
		private readonly Dictionary<string, Fade> musicFades = new Dictionary<string, Fade>();
		/// <summary>
		/// Instances from PlayMusicNew. UpdateSoundObjects disposes them once stopped, and
		/// StopMusic stops them by name.
		/// </summary>
		private readonly List<KeyValuePair<string, SoundEffectInstance>> newInstances = new List<KeyValuePair<string, SoundEffectInstance>>();
		/// <summary>
		/// Name, instance and callback from PlayMusicCallback, held until the instance is seen
		/// stopped.
		/// </summary>
		private readonly List<Tuple<string, SoundEffectInstance, Action<string>>> callbacks = new List<Tuple<string, SoundEffectInstance, Action<string>>>();
		private readonly Dictionary<string, Song> songs = new Dictionary<string, Song>();
		/// <summary>
		/// The single looping music instance; PlayMusicLoop replaces it and StopMusicLoop disposes
		/// it.
		/// </summary>
		private SoundEffectInstance loopInstance;
		private Fade songFade;
		private bool soundOn = true;
		private bool musicOn = true;


		public event EventHandler<SoundManagerLoadingArgs> OnLoading;


		#region Properties
		public bool SoundOn
		{
			get { return soundOn; }
			set
			{
				soundOn = value;
				// Only per-name instances are stopped here; effects started by PlaySoundNew keep
				// playing. Turning sound back on restarts nothing.
				if (!value)
				{
					foreach (SoundEffectInstance instance in soundInstances.Values)
						instance.Stop();
				}
			}
		}

		public bool MusicOn
		{
			get { return musicOn; }
			set
			{
				musicOn = value;
				// Switching music off stops named music, the loop and any song. It leaves
				// PlayMusicNew and callback instances as they are.
				if (!value)
				{
					foreach (SoundEffectInstance instance in musicInstances.Values)
						instance.Stop();
					StopMusicLoop();
					StopSong();
				}
			}
		}

		/// <summary>
		/// True while the user's own music holds the MediaPlayer.
		/// </summary>
		public bool UserRequest { get { return !MediaPlayer.GameHasControl; } }
		#endregion


		#region Loading
		private static string AssetName(string path)
		{
			// The name is whatever follows the last slash or backslash: "Audio/Music/theme"
			// becomes "theme", and a path without separators is kept whole.
			int index = path.LastIndexOfAny(new[] { '/', '\\' });
			return index < 0 ? path : path.Substring(index + 1);
		}

		private void DoLoading(string name)
		{
			if (OnLoading != null)
				OnLoading(this, new SoundManagerLoadingArgs(name));
		}

		public void LoadSound(ContentManager content, string name)
		{
			LoadSoundAs(content, name, AssetName(name));
		}

		public void LoadSoundAs(ContentManager content, string name, string newName)
		{
			DoLoading(name);
			// Load runs before the entry is stored, so if it throws, any older entry under newName
			// stays. A later load under the same name replaces it.
			SoundEffect effect = content.Load<SoundEffect>(name);
			lock (sounds)
				sounds[newName] = effect;
		}

		public void LoadMusic(ContentManager content, string name)
		{
			LoadMusic(content, name, AssetName(name));
		}

		public void LoadMusic(ContentManager content, string source, string name)
		{
			DoLoading(source);
			SoundEffect effect = content.Load<SoundEffect>(source);
			lock (music)
				music[name] = effect;
		}

		public void LoadSong(ContentManager content, string name)
		{
			DoLoading(name);
			Song song = content.Load<Song>(name);
			lock (songs)
				songs[AssetName(name)] = song;
		}

		public void RemoveSound(string name)
		{
			// Stops the cached instance before its entry is forgotten, so it does not keep
			// sounding with no way to reach it.
			StopSound(name);
			lock (sounds)
			{
				sounds.Remove(name);
				soundInstances.Remove(name);
			}
		}

		public void RemoveMusic(string name)
		{
			StopMusic(name);
			lock (music)
			{
				music.Remove(name);
				musicInstances.Remove(name);
				musicFades.Remove(name);
			}
		}

		public void RemoveSong(string name)
		{
			lock (songs)
			{
				Song song;
				// The MediaPlayer is stopped only when the removed song is the one currently
				// active.
				if (songs.TryGetValue(name, out song) && MediaPlayer.Queue.ActiveSong == song)
					StopSong();
				songs.Remove(name);
			}
		}
		#endregion


		#region Sounds
		public void PlaySound(string name, bool loop)
		{
			PlaySound(name, loop, 1f);
		}

		public void PlaySound(string name, bool loop, float volume)
		{
			SoundEffect effect;
			if (!soundOn || !sounds.TryGetValue(name, out effect))
				return;

			SoundEffectInstance instance;
			// One instance per name is created lazily and kept, so a repeated PlaySound cuts off
			// the previous play instead of overlapping it.
			if (!soundInstances.TryGetValue(name, out instance))
			{
				instance = effect.CreateInstance();
				soundInstances[name] = instance;
			}

			instance.Stop();
			instance.IsLooped = loop;
			instance.Volume = volume;
			instance.Play();
		}

		public void PlaySoundNew(string name)
		{
			PlaySoundNew(name, 1f);
		}

		public void PlaySoundNew(string name, float volume)
		{
			SoundEffect effect;
			// Fire-and-forget: the effect plays with pitch and pan at 0 and can't be stopped or
			// found later.
			if (soundOn && sounds.TryGetValue(name, out effect))
				effect.Play(volume, 0f, 0f);
		}

		public void StopSound(string name)
		{
			SoundEffectInstance instance;
			if (soundInstances.TryGetValue(name, out instance))
				instance.Stop();
		}
		#endregion


		#region Music
		private SoundEffectInstance MusicInstance(string name)
		{
			SoundEffect effect;
			if (!music.TryGetValue(name, out effect))
				return null;

			SoundEffectInstance instance;
			if (!musicInstances.TryGetValue(name, out instance))
			{
				instance = effect.CreateInstance();
				musicInstances[name] = instance;
			}
			return instance;
		}

		public void PlayMusic(string name, bool loop)
		{
			PlayMusic(name, loop, 1f);
		}

		public void PlayMusic(string name, bool loop, float volume)
		{
			if (!musicOn)
				return;

			SoundEffectInstance instance = MusicInstance(name);
			if (instance == null)
				return;

			// Any fade on this name is dropped so an older ramp cannot fade or stop the new play.
			musicFades.Remove(name);
			instance.Stop();
			instance.IsLooped = loop;
			instance.Volume = volume;
			instance.Play();
		}

		public void PlayMusicNew(string name)
		{
			SoundEffect effect;
			if (!musicOn || !music.TryGetValue(name, out effect))
				return;

			SoundEffectInstance instance = effect.CreateInstance();
			instance.Play();
			newInstances.Add(new KeyValuePair<string, SoundEffectInstance>(name, instance));
		}

		public void PlayMusicCallback(string name, Action<string> callback)
		{
			SoundEffect effect;
			if (!music.TryGetValue(name, out effect))
				return;

			SoundEffectInstance instance = effect.CreateInstance();
			// With music off the instance never starts. It is then already Stopped at the next
			// UpdateSoundObjects, so the callback fires on that update.
			if (musicOn)
				instance.Play();
			callbacks.Add(Tuple.Create(name, instance, callback));
		}

		public void PlayMusicLoop(string name)
		{
			SoundEffect effect;
			if (!music.TryGetValue(name, out effect))
				return;

			// The previous loop is stopped and disposed before the new one is made, so only one
			// loop instance ever exists.
			StopMusicLoop();
			loopInstance = effect.CreateInstance();
			loopInstance.IsLooped = true;
			if (musicOn)
				loopInstance.Play();
		}

		public void PauseMusicLoop()
		{
			if (loopInstance != null && loopInstance.State == SoundState.Playing)
				loopInstance.Pause();
		}

		public void ResumeMusicLoop()
		{
			if (loopInstance != null && loopInstance.State == SoundState.Paused)
				loopInstance.Resume();
		}

		public void StopMusicLoop()
		{
			if (loopInstance != null)
			{
				loopInstance.Stop();
				loopInstance.Dispose();
				loopInstance = null;
			}
		}

		public void StopMusic(string name)
		{
			SoundEffectInstance instance;
			if (musicInstances.TryGetValue(name, out instance))
				instance.Stop();
			musicFades.Remove(name);

			foreach (KeyValuePair<string, SoundEffectInstance> item in newInstances)
			{
				if (item.Key == name)
					item.Value.Stop();
			}
		}

		public void PauseMusic(string name)
		{
			SoundEffectInstance instance;
			if (musicInstances.TryGetValue(name, out instance) && instance.State == SoundState.Playing)
				instance.Pause();
		}

		public void ResumeMusic(string name)
		{
			SoundEffectInstance instance;
			if (musicInstances.TryGetValue(name, out instance) && instance.State == SoundState.Paused)
				instance.Resume();
		}

		public void AdjustMusicVolume(string name, float volume)
		{
			SoundEffectInstance instance;
			if (musicInstances.TryGetValue(name, out instance))
				instance.Volume = MathHelper.Clamp(volume, 0f, 1f);
		}

		public void FadeOutMusic(string name, TimeSpan fadeTime)
		{
			SoundEffectInstance instance;
			// Only a playing instance gets a fade, starting from its current volume. For example,
			// 0.8 to 0 over 2 s passes 0.4 after 1 s, and the instance is then stopped.
			if (musicInstances.TryGetValue(name, out instance) && instance.State == SoundState.Playing)
				musicFades[name] = new Fade { From = instance.Volume, To = 0f, Time = fadeTime, Stop = true };
		}
		#endregion


		#region Songs
		public void PlaySong(string name, bool loop, float volume)
		{
			Song song;
			if (!musicOn || !songs.TryGetValue(name, out song))
				return;

			songFade = null;
			MediaPlayer.IsRepeating = loop;
			MediaPlayer.Volume = volume;
			MediaPlayer.Play(song);
		}

		public void StopSong()
		{
			songFade = null;
			if (MediaPlayer.State != MediaState.Stopped)
				MediaPlayer.Stop();
		}

		public void PauseSong()
		{
			if (MediaPlayer.State == MediaState.Playing)
				MediaPlayer.Pause();
		}

		public void ResumeSong()
		{
			if (MediaPlayer.State == MediaState.Paused)
				MediaPlayer.Resume();
		}

		public void AdjustSongVolume(float volume)
		{
			MediaPlayer.Volume = MathHelper.Clamp(volume, 0f, 1f);
		}

		public void ResumeSongFadeIn(TimeSpan fadeTime)
		{
			if (MediaPlayer.State != MediaState.Paused)
				return;

			float volume = MediaPlayer.Volume;
			MediaPlayer.Volume = 0f;
			MediaPlayer.Resume();
			// A current volume of zero would make the ramp silent, so the target falls back to 1.
			// Otherwise the song ramps back to the volume it had before this call.
			songFade = new Fade { From = 0f, To = volume > 0f ? volume : 1f, Time = fadeTime };
		}

		public void FadeInSong(TimeSpan fadeTime)
		{
			if (MediaPlayer.State != MediaState.Playing)
				return;

			float volume = MediaPlayer.Volume;
			MediaPlayer.Volume = 0f;
			songFade = new Fade { From = 0f, To = volume > 0f ? volume : 1f, Time = fadeTime };
		}

		public void FadeOutSong(bool stop, bool pause, float value, TimeSpan fadeTime)
		{
			if (MediaPlayer.State != MediaState.Playing)
				return;

			songFade = new Fade { From = MediaPlayer.Volume, To = value, Time = fadeTime, Stop = stop, Pause = pause };
		}
		#endregion


		#region Update
		private static float Advance(Fade fade, GameTime gameTime)
		{
			fade.Elapsed += gameTime.ElapsedGameTime;
			// p is the elapsed share of Time, clamped to 0..1, and a zero or negative Time jumps
			// straight to To. With From 1, To 0 and Time 500 ms, 250 ms elapsed gives 0.5.
			float p = fade.Time.Ticks <= 0 ? 1f : MathHelper.Clamp((float)fade.Elapsed.Ticks / fade.Time.Ticks, 0f, 1f);
			return MathHelper.Lerp(fade.From, fade.To, p);
		}

		/// <summary>
		/// Runs the fades and the end-of-music callbacks; the manager calls it every frame.
		/// </summary>
		public void UpdateSoundObjects(GameTime gameTime)
		{
			if (songFade != null)
			{
				Fade fade = songFade;
				MediaPlayer.Volume = MathHelper.Clamp(Advance(fade, gameTime), 0f, 1f);

				// The end action runs on the update where Elapsed reaches Time, after the volume
				// has been set to To.
				if (fade.Elapsed >= fade.Time)
				{
					songFade = null;
					if (fade.Stop)
						MediaPlayer.Stop();
					else if (fade.Pause)
						MediaPlayer.Pause();
				}
			}

			// Walks a copy because finished fades are removed from musicFades inside the loop.
			foreach (KeyValuePair<string, Fade> item in new List<KeyValuePair<string, Fade>>(musicFades))
			{
				SoundEffectInstance instance = musicInstances[item.Key];
				instance.Volume = MathHelper.Clamp(Advance(item.Value, gameTime), 0f, 1f);

				if (item.Value.Elapsed >= item.Value.Time)
				{
					musicFades.Remove(item.Key);
					if (item.Value.Stop)
						instance.Stop();
				}
			}

			// Stopped extra instances are disposed and dropped; playing or paused ones stay.
			newInstances.RemoveAll(item =>
			{
				if (item.Value.State != SoundState.Stopped)
					return false;
				item.Value.Dispose();
				return true;
			});

			// Walks a copy so a callback may start new callback music. Each entry is removed and
			// its instance disposed before the callback runs, so it fires exactly once, with the
			// music name.
			foreach (Tuple<string, SoundEffectInstance, Action<string>> item in callbacks.ToArray())
			{
				if (item.Item2.State == SoundState.Stopped)
				{
					callbacks.Remove(item);
					item.Item2.Dispose();
					item.Item3(item.Item1);
				}
			}
		}
		#endregion
	}
}
