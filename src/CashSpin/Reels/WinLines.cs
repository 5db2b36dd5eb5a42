/*
 * Plays the win-line presentation after a spin, with one WinLine widget per pay line.
 * PlayAnimation gathers the won lines into drawList and starts the win sound and a finish timer.
 * Update then advances lineIndex each time the duration timer fires, showing one line at a time
 * and raising OnWinLineAnimation. After the last line it raises OnAnimationStartLoop and keeps
 * cycling. OnAnimationFinished fires once, when the finish timer ends or after an abort.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using System;
using System.Collections.Generic;
using CashSpin.Logic;
using RENNONEX.Core;
using CashSpin.Objects;

namespace CashSpin.Reels
{
	public class WinLines : Widget
	{
		private List<WinLine> items;

		private List<WinLine> drawList;

		private int lineIndex = -1;

		/// <summary>
		/// Show keeps one visibility flag per item here, so at most 11 pay lines fit.
		/// </summary>
		private bool[] saveValues = new bool[11];

		private Slotmachine slotmachine;

		private List<PayLine> winLines;

		private PayLines payLines;

		private SlotAnimations slotAnimator;

		private bool active;

		private bool loop;

		private bool noLooping;

		private bool summary;

		private bool finished;

		private bool aborted;

		private bool abortFinished;

		private const string timerDuration = "winline_duration";

		private const string timerFinished = "winline_finished";

		internal Slotmachine slotMachine;

		private bool isLoading;

		private WinSound winSound;

		protected ITimerController Timers => manager.Timer;

		public PayLine CurrentLine
		{
			get
			{
				if (lineIndex >= 0)
				{
					// Uses the drawList position as the index into the won-line list, the same
					// pairing UpdateAnimation relies on.
					return winLines[lineIndex];
				}
				return null;
			}
		}

		public bool Aborted => aborted;

		public WinLines(RENNONEX.Core.Interfaces.IWidgetManager manager, IWidget parent, PayLines payLines, SlotAnimations slotAnimator, Slotmachine slotmachine)
			: base(manager, parent)
		{
			this.slotAnimator = slotAnimator;
			slotMachine = slotmachine;
			items = new List<WinLine>();
			drawList = new List<WinLine>();
			this.payLines = payLines;
			// The parent is cast, so it must be a Slotmachine or construction throws
			// InvalidCastException.
			this.slotmachine = (Slotmachine)parent;
			winSound = new WinSound(manager);
			Timers.AddTimer(timerDuration, TimeSpan.FromSeconds(1.0));
			Timers.AddTimer(timerFinished, TimeSpan.Zero);
			Timers.AddTimer("abort_wait", TimeSpan.FromMilliseconds(400.0));
			InitWinLines(payLines, slotmachine.SlotLines);
			ManualLoading = true;
		}

		public override void Update(GameTime gameTime)
		{
			// While content loads, the sound, the lines and the children are not updated.
			if (isLoading)
			{
				return;
			}
			winSound.Update(gameTime);
			if (active)
			{
				foreach (WinLine item in drawList)
				{
					item.Update(gameTime);
				}
				if (Timers.CheckTimerState(timerFinished) || aborted)
				{
					// Runs once per play. It waits for abort_wait, forces the finish timer's state
					// on an abort, raises OnAnimationFinished and sets abortFinished. Returning
					// early also pauses line stepping meanwhile.
					if (!abortFinished)
					{
						if (!Timers.CheckTimer("abort_wait"))
						{
							return;
						}
						if (aborted)
						{
							Timers.SetTimerState(timerFinished);
						}
						DoAnimationFinished();
						aborted = false;
						abortFinished = true;
						return;
					}
				}
				if (Timers.CheckTimer(timerDuration))
				{
					if (loop && noLooping)
					{
						return;
					}
					// The entry before the current one stops blinking, and UpdateAnimation hides
					// the others.
					if (lineIndex - 1 >= 0)
					{
						drawList[lineIndex - 1].Stop();
					}
					lineIndex++;
					if (loop && lineIndex >= drawList.Count)
					{
						lineIndex = -1;
					}
					if (lineIndex >= drawList.Count)
					{
						lineIndex = -1;
						drawList[0].Start();
						loop = true;
						DoAnimationStartLoop();
					}
					// During the loop phase, a single won line is not stepped again.
					if (active && lineIndex >= 0 && (drawList.Count > 1 || !loop))
					{
						drawList[lineIndex].Start();
						UpdateAnimation(lineIndex);
					}
				}
			}
			base.Update(gameTime);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if (!isLoading && active)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i].Visible)
					{
						items[i].Draw(spriteBatch);
					}
				}
				base.Draw(spriteBatch);
			}
		}

		public override void LoadContent(ContentManager content)
		{
			if (CanLoadContent)
			{
				// items and payLines share indexes because InitWinLines builds one item per pay
				// line. Only won lines load their textures.
				for (int i = 0; i < payLines.Count; i++)
				{
					if (payLines[i].LineWon)
					{
						items[i].LoadContent(content);
					}
				}
				// The big variant is chosen when the animation lasts at least 3000 ms or a win
				// alert is due. Five of a kind means a win count above 4.
				winSound.LoadContent(content, WinLineHelper.WinAnimationDuration(payLines) >= 3000f || payLines.WinAlert, payLines.MaxWinCount > 4, payLines.ScatterWin, slotmachine.Feature, slotmachine.PayLines.WinAlert);
			}
		}

		public override void UnLoadContent()
		{
			for (int i = 0; i < items.Count; i++)
			{
				items[i].UnLoadContent();
			}
			winSound.UnloadContent();
			base.UnLoadContent();
		}

		public void UpdateWinLines(PayLines payLines, List<SlotLine> slotLines)
		{
			InitWinLines(payLines, slotLines);
		}

		protected void InitWinLines(PayLines payLines, List<SlotLine> slotLines)
		{
			items.Clear();
			for (int i = 0; i < payLines.Count; i++)
			{
				WinLine winLine = new WinLine(manager, this, this, payLines[i], payLines, slotLines);
				winLine.Visible = false;
				items.Add(winLine);
			}
		}

		public void PlayAnimation(bool feature, bool delay)
		{
			// Ignored while already active; otherwise every flag is reset for the new sequence.
			if (!active)
			{
				winLines = payLines.GetWinLines();
				drawList.Clear();
				for (int i = 0; i < payLines.Count; i++)
				{
					if (payLines[i].LineWon)
					{
						drawList.Add(items[i]);
					}
				}
				lineIndex = -1;
				active = true;
				loop = false;
				Visible = true;
				noLooping = false;
				summary = false;
				finished = false;
				aborted = false;
				abortFinished = false;
				PlayWinSound(feature);
			}
		}

		public void PlayWinSound(bool feature)
		{
			float duration = WinLineHelper.WinAnimationDuration(payLines);
			// The finish timer runs 600 ms past the animation, so 2500 ms gives 3100 ms. WinSound
			// ends the music earlier with its own timer.
			Timers.StartTimer(timerFinished, TimeSpan.FromMilliseconds(duration + 600f));
			payLines.CalcTotalWin();
			winSound.PlayWinSound(duration, duration >= 3000f, payLines.MaxWinCount > 4, payLines.ScatterWin, feature, payLines.WinAlert);
		}

		public void StopAnimation()
		{
			active = false;
			manager.Timer.StopTimer(timerDuration);
			for (int i = 0; i < drawList.Count; i++)
			{
				if (drawList[i].Visible && drawList[i].State != WidgetState.TransitionOff)
				{
					drawList[i].Visible = false;
				}
			}
			drawList.Clear();
			winSound.StopWinSound();
			// All line textures and sounds are released, so the next play needs content loaded
			// again.
			UnLoadContent();
			lineIndex = -1;
		}

		public void AbortAnimation(bool autostart)
		{
			if (active)
			{
				winSound.StopWinSound();
				aborted = true;
				abortFinished = false;
				// Without autostart, abort_wait is not restarted here, and Update waits on
				// whatever state that timer has.
				if (autostart)
				{
					Timers.StartTimer("abort_wait");
				}
			}
		}

		public void StartLoading()
		{
			ThreadLoadingContent();
		}

		/// <summary>
		/// Runs on the calling thread, and isLoading keeps Update and Draw idle while it is set.
		/// </summary>
		protected void ThreadLoadingContent()
		{
			isLoading = true;
			ContentManager content = manager.ContentByName("winanimation");
			ManualLoadContent(content);
			isLoading = false;
		}

		public void Show(bool value)
		{
			for (int i = 0; i < items.Count; i++)
			{
				// Hiding saves each item's visibility, and showing restores only those saved as
				// visible. Show(true) therefore relies on an earlier Show(false).
				if (!value)
				{
					saveValues[i] = items[i].Visible;
					items[i].Visible = false;
				}
				else if (saveValues[i])
				{
					items[i].Visible = true;
				}
			}
			active = value;
		}

		protected void UpdateAnimation(int index)
		{
			for (int i = 0; i < drawList.Count; i++)
			{
				if (i != lineIndex && drawList[i].Visible)
				{
					drawList[i].Visible = false;
				}
			}
			drawList[index].Visible = true;
			DoOnWinLineAnimation(winLines[index]);
			// Non-loop steps and later loop steps wait 800 ms. The first loop-phase call instead
			// marks the summary and returns the index to -1 without restarting the timer.
			if (!loop)
			{
				if (!aborted && !abortFinished)
				{
					if (lineIndex == drawList.Count - 1)
					{
						Timers.StartTimer(timerDuration, TimeSpan.FromMilliseconds(800.0));
					}
					else
					{
						Timers.StartTimer(timerDuration, TimeSpan.FromMilliseconds(800.0));
					}
				}
				else
				{
					Timers.StartTimer(timerDuration, TimeSpan.FromMilliseconds(800.0));
				}
			}
			else if (!summary)
			{
				summary = true;
				lineIndex = -1;
			}
			else
			{
				Timers.StartTimer(timerDuration, TimeSpan.FromMilliseconds(800.0));
			}
		}

		protected void DoOnWinLineAnimation(PayLine payLine)
		{
			if (this.OnWinLineAnimation != null)
			{
				this.OnWinLineAnimation(this, new WinLineEventArgs(payLine, loop, finished));
			}
		}

		protected void DoAnimationFinished()
		{
			finished = true;
			if (this.OnAnimationFinished != null)
			{
				this.OnAnimationFinished(this, EventArgs.Empty);
			}
		}

		protected void DoAnimationStartLoop()
		{
			if (this.OnAnimationStartLoop != null)
			{
				this.OnAnimationStartLoop(this, EventArgs.Empty);
			}
		}

		public event EventHandler<WinLineEventArgs> OnWinLineAnimation;

		public event EventHandler OnAnimationFinished;

		public event EventHandler OnAnimationStartLoop;
	}
}
