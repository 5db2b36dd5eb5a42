/*
 * Declares a sound service that keys every asset by a string name: sounds, music and songs are
 * loaded from a ContentManager and then played, paused, faded, adjusted or removed by that name.
 * SoundOn and MusicOn are settable switches, and loading progress is reported through the
 * OnLoading event.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;




namespace RENNONEX.Core.Interfaces
{
	public interface ISoundManager
	{
		bool SoundOn { get; set; }
		bool MusicOn { get; set; }
		bool UserRequest { get; }

		void LoadSound(ContentManager content, string name);
		/// <summary>
		/// Registers the asset under newName instead of its content name, so later calls must use
		/// newName.
		/// </summary>
		void LoadSoundAs(ContentManager content, string name, string newName);
		void LoadMusic(ContentManager content, string name);
		void LoadMusic(ContentManager content, string source, string name);
		void LoadSong(ContentManager content, string name);

		void RemoveSound(string name);
		void RemoveMusic(string name);
		void RemoveSong(string name);

		void PlaySound(string name, bool loop);
		void PlaySoundNew(string name);
		void PlaySoundNew(string name, float volume);
		void PlaySound(string name, bool loop, float volume);
		void StopSound(string name);
		
		void PlayMusic(string name, bool loop);
		void PlayMusic(string name, bool loop, float volume);
		void PlaySong(string name, bool loop, float volume);


		void PlayMusicLoop(string name);
		void PauseMusicLoop();
		void ResumeMusicLoop();
		void StopMusicLoop();

		void StopSong();

		void AdjustMusicVolume(string name, float volume);
		void AdjustSongVolume(float volume);

		void PlayMusicNew(string name);
		void PlayMusicCallback(string name, Action<string> callback);
		void StopMusic(string name);
		void PauseMusic(string name);
		void ResumeMusic(string name);
		void PauseSong();
		void ResumeSong();
		void ResumeSongFadeIn(TimeSpan fadeTime);
		void FadeInSong(TimeSpan fadeTime);

		/// <summary>
		/// Unlike FadeOutMusic, which takes only a name and a time, the song fade also takes stop
		/// and pause flags and a value.
		/// </summary>
		void FadeOutSong(bool stop, bool pause, float value, TimeSpan fadeTime);
		void FadeOutMusic(string name, TimeSpan fadeTime);
		
		/// <summary>
		/// The only member that receives a GameTime.
		/// </summary>
		void UpdateSoundObjects(GameTime gameTime);

		event EventHandler<SoundManagerLoadingArgs> OnLoading;
	}
}
