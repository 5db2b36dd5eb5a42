/*
 * Plays the creditrack or scatter_win music for a win and ends it with a named timer set just
 * short of the win duration. Non-scatter tracks also get a closing stop asset. The non-feature
 * track uses the song player at 0.45 volume, and the feature track uses the music player.
 * LoadContent must run first, because it records the feature flag that Update and StopWinSound use
 * to choose which player to stop.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.Interfaces;
using System;

namespace CashSpin.Reels
{
	public class WinSound
	{
		private const string timerName = "tmr_winsound";

		private IWidgetManager manager;

		private string assetName;

		private string stopAssetName;

		private bool enabled;

		private bool feature;

		/// <summary>
		/// Whether ending the music also plays the stop asset; it is false only after a scatter
		/// win.
		/// </summary>
		private bool needStop = true;

		public WinSound(IWidgetManager manager)
		{
			this.manager = manager;
			manager.Timer.AddTimer(timerName, TimeSpan.Zero);
		}

		/// <summary>
		/// The feature parameter hides the field, so the field keeps the value LoadContent gave it.
		/// </summary>
		public void PlayWinSound(double duration, bool big, bool fiveofakind, bool scatter, bool feature, bool winalert)
		{
			if (scatter)
			{
				assetName = "scatter_win";
				manager.SoundManager.PlayMusic(assetName, loop: false);
				// A scatter track plays once and is cut 200 ms before the duration ends, so 2500
				// ms gives 2300 ms. Other tracks loop and are cut 100 ms early.
				manager.Timer.StartTimer(timerName, TimeSpan.FromMilliseconds(duration - 200.0));
				needStop = false;
			}
			else
			{
				if (!feature)
				{
					assetName = "creditrack2";
					stopAssetName = "creditstop2";
				}
				else
				{
					assetName = "creditrack";
					stopAssetName = "creditstop";
				}
				manager.Timer.StartTimer(timerName, TimeSpan.FromMilliseconds(duration - 100.0));
				if (!feature)
				{
					manager.SoundManager.PlaySong(assetName, true, 0.45f);
				}
				else
				{
					manager.SoundManager.PlayMusic(assetName, loop: true);
				}
				needStop = true;
			}
			enabled = true;
		}

		public void StopWinSound()
		{
			// Does nothing once the timer has already ended the sound. An early stop cuts the
			// music at once instead of fading it.
			if (enabled)
			{
				enabled = false;
				manager.Timer.StopTimer(timerName);
				if (needStop)
				{
					manager.SoundManager.PlayMusic(stopAssetName, loop: false);
				}
				if (!feature)
				{
					manager.SoundManager.StopSong();
				}
				else
				{
					manager.SoundManager.StopMusic(assetName);
				}
			}
		}

		public void Update(GameTime gameTime)
		{
			// When the timer has run out, the stop asset plays and the track stops or fades over
			// 200 ms. A scatter track is simply stopped.
			if (enabled && manager.Timer.CheckTimerState(timerName))
			{
				if (needStop)
				{
					manager.SoundManager.PlayMusic(stopAssetName, loop: false);
					if (!feature)
					{
						manager.SoundManager.StopSong();
					}
					else
					{
						manager.SoundManager.FadeOutMusic(assetName, TimeSpan.FromMilliseconds(200.0));
					}
				}
				else
				{
					manager.SoundManager.StopMusic(assetName);
				}
				enabled = false;
			}
		}

		public void LoadContent(ContentManager content, bool big, bool fiveofakind, bool scatter, bool feature, bool winalert)
		{
			this.feature = feature;
			if (scatter)
			{
				manager.SoundManager.LoadMusic(content, "Games/Cash/Sounds/winsounds/scatter_win");
				// A scatter win loads only its own music.
				return;
			}
			if (feature)
			{
				manager.SoundManager.LoadMusic(content, "Games/Cash/Sounds/winsounds/creditrack");
			}
			else
			{
				manager.SoundManager.LoadSong(content, "Games/Cash/Sounds/winsounds/creditrack2");
			}
			if (feature)
			{
				manager.SoundManager.LoadMusic(content, "Games/Cash/Sounds/winsounds/creditstop");
			}
			else
			{
				manager.SoundManager.LoadMusic(content, "Games/Cash/Sounds/winsounds/creditstop2");
			}
			if (!feature && !scatter)
			{
				manager.SoundManager.LoadMusic(content, "Core/Sounds/musicloopwait");
			}
			if (winalert)
			{
				manager.SoundManager.LoadSound(content, "Games/Cash/Sounds/winalert");
				manager.SoundManager.LoadSound(content, "Core/Sounds/cashrain");
			}
		}

		public void UnloadContent()
		{
			// Assets are removed by the last segment of the paths LoadContent used. The shared
			// ones are removed whether or not they were loaded.
			if (feature)
			{
				manager.SoundManager.RemoveMusic("creditrack");
				manager.SoundManager.RemoveMusic("creditstop");
			}
			else
			{
				manager.SoundManager.RemoveSong("creditrack2");
				manager.SoundManager.RemoveMusic("creditstop2");
			}
			manager.SoundManager.RemoveSound("winalert");
			manager.SoundManager.RemoveMusic("musicloopwait");
			manager.SoundManager.RemoveMusic("scatter_win");
			manager.SoundManager.RemoveSound("cashrain");
		}
	}
}
