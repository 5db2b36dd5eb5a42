/*
 * Checks SoundManager against content loaded through the shared game fixture. Playback state only
 * advances when UpdateSoundObjects is called, so each test pumps it with 16 ms frames, and some
 * poll real time because the audio ends on its own clock.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Xunit;

using RENNONEX.Core.Managers;

namespace CashSpin.Tests
{
	[Collection("Game")]
	public class SoundManagerTests
	{
		private readonly GameFixture fixture;

		public SoundManagerTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		private static GameTime Frame()
		{
			return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
		}

		[Fact]
		public void MusicCallbackFiresOnceWithItsNameWhenTheMusicEnds()
		{
			// The music is looked up later by the last part of its asset path, here
			// wheelintro_voice.
			SoundManager sounds = new SoundManager();
			sounds.LoadMusic(fixture.Manager.ContentByName("winanimation"), "Games/Cash/Sounds/Wheel/wheelintro_voice");
			List<string> called = new List<string>();

			sounds.PlayMusicCallback("wheelintro_voice", name => called.Add(name));
			// The callback does not fire on the first update while the music is still playing.
			sounds.UpdateSoundObjects(Frame());
			Assert.Empty(called);

			// Polls for up to three seconds, updating every 20 ms, since the end of the music
			// depends on real playback time.
			DateTime until = DateTime.Now.AddSeconds(3);
			while (called.Count == 0 && DateTime.Now < until)
			{
				Thread.Sleep(20);
				sounds.UpdateSoundObjects(Frame());
			}
			// One more update after the callback fired shows it is raised only once.
			sounds.UpdateSoundObjects(Frame());

			Assert.Equal(new[] { "wheelintro_voice" }, called);
		}

		[Fact]
		public void NamesThatAreNotLoadedAreIgnored()
		{
			SoundManager sounds = new SoundManager();
			bool called = false;

			// Every call with a name that was never loaded returns without throwing, raises no
			// callback and leaves MediaPlayer stopped.
			sounds.PlaySound("nothing", false);
			sounds.PlayMusic("nothing", true);
			sounds.PlayMusicCallback("nothing", name => called = true);
			sounds.PlaySong("nothing", false, 1f);
			sounds.StopMusic("nothing");
			sounds.FadeOutMusic("nothing", TimeSpan.FromMilliseconds(100));
			sounds.UpdateSoundObjects(Frame());

			Assert.False(called);
			Assert.Equal(MediaState.Stopped, MediaPlayer.State);
		}

		[Fact]
		public void SongFadeOutWithStopEndsStopped()
		{
			SoundManager sounds = new SoundManager();
			sounds.LoadSong(fixture.Manager.ContentByName("winanimation"), "Games/Cash/Sounds/Wheel/wheelspin2");

			sounds.PlaySong("wheelspin2", true, 0.8f);
			Assert.Equal(MediaState.Playing, MediaPlayer.State);

			// After one frame the song is still playing but its volume has dropped below 0.8; ten
			// more 16 ms frames pass the 100 ms fade, and the player ends stopped.
			sounds.FadeOutSong(true, false, 0f, TimeSpan.FromMilliseconds(100));
			sounds.UpdateSoundObjects(Frame());
			Assert.Equal(MediaState.Playing, MediaPlayer.State);
			Assert.True(MediaPlayer.Volume < 0.8f);

			for (int i = 0; i < 10; i++)
				sounds.UpdateSoundObjects(Frame());
			Assert.Equal(MediaState.Stopped, MediaPlayer.State);
		}
	}
}
