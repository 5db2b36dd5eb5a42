/*
 * Checks the timer, animation and widget fade helpers with hand-made GameTime steps, and checks
 * that the widget manager skips widgets marked for manual loading.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Xunit;

using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Managers;
using RENNONEX.Core.Widgets;

namespace CashSpin.Tests
{
	public class FrameworkTests
	{
		private static GameTime Frame(int ms)
		{
			return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms));
		}

		[Fact]
		public void TimerControllerTellsRunningRunOutAndStoppedTimersApart()
		{
			TimerController timers = new TimerController();
			timers.AddTimer("t", TimeSpan.FromMilliseconds(100));

			// A timer that has never started already counts as run out for CheckTimer, but its
			// state flag is off.
			Assert.True(timers.CheckTimer("t"));
			Assert.False(timers.CheckTimerState("t"));

			timers.StartTimer("t");
			timers.Update(Frame(60));
			// 60 of 100 ms have passed, so the timer is still running.
			Assert.False(timers.CheckTimer("t"));
			Assert.False(timers.CheckTimerState("t"));

			timers.Update(Frame(60));
			// 120 ms passes 100, so the timer has run out and its state flag is set.
			Assert.True(timers.CheckTimer("t"));
			Assert.True(timers.CheckTimerState("t"));

			// Restarting clears the flag. A stopped timer reports run out to CheckTimer but does
			// not set the flag, even after 200 ms.
			timers.StartTimer("t");
			Assert.False(timers.CheckTimerState("t"));
			timers.StopTimer("t");
			timers.Update(Frame(200));
			Assert.True(timers.CheckTimer("t"));
			Assert.False(timers.CheckTimerState("t"));

			// The flag can also be set and cleared by hand.
			timers.SetTimerState("t");
			Assert.True(timers.CheckTimerState("t"));
			timers.ResetTimerState("t");
			Assert.False(timers.CheckTimerState("t"));
		}

		[Fact]
		public void TimeBasedAnimationRunsBothWaysAndStops()
		{
			TimeBasedAnimation animation = new TimeBasedAnimation();

			animation.Start(TimeSpan.FromMilliseconds(100), 1);
			animation.Update(Frame(50));
			// 50 of 100 ms gives position 0.5; the next 80 ms overshoot, so the position is held
			// at 1 and the animation is disabled.
			Assert.Equal(0.5f, animation.Position, 3);
			animation.Update(Frame(80));
			Assert.False(animation.Enabled);
			Assert.Equal(1f, animation.Position);

			// Direction -1 runs from the current 1 back down to 0.
			animation.Start(TimeSpan.FromMilliseconds(100), -1);
			Assert.Equal(1f, animation.Position);
			animation.Update(Frame(200));
			Assert.Equal(0f, animation.Position);

			animation.Start(TimeSpan.FromMilliseconds(100), 1);
			// Stop disables the animation, so later updates leave the position at 0.
			animation.Stop();
			animation.Update(Frame(50));
			Assert.False(animation.Enabled);
			Assert.Equal(0f, animation.Position);
		}

		private class FadingWidget : Widget
		{
			public int AfterOut;
			public int Loaded;

			public FadingWidget(IWidgetManager manager, bool manual) : base(manager, null)
			{
				ManualLoading = manual;
			}

			/// <summary>
			/// The fade read as the alpha of FadeColor, where 255 gives 1.
			/// </summary>
			public float Fade { get { return FadeColor.A / 255f; } }

			protected override void DoAfterOutTransition()
			{
				AfterOut++;
			}

			/// <summary>
			/// Counts only the loads that CanLoadContent allows, so a test can see which calls the
			/// manager let through.
			/// </summary>
			public override void LoadContent(ContentManager content)
			{
				if (CanLoadContent)
					Loaded++;
			}
		}

		[Fact]
		public void WidgetFadesInAndOutAndHidesAfterTheFadeOut()
		{
			FadingWidget widget = new FadingWidget(null, false);
			// A new widget starts fully opaque.
			Assert.Equal(1f, widget.Fade);

			widget.FadeInTransition(TimeSpan.FromMilliseconds(100));
			Assert.True(widget.Visible);
			Assert.True(widget.InTransition);
			widget.Update(Frame(50));
			Assert.Equal(WidgetState.TransitionOn, widget.State);
			// 50 + 60 = 110 ms passes the 100 ms fade, so the widget is active.
			widget.Update(Frame(60));
			Assert.Equal(WidgetState.Active, widget.State);
			Assert.Equal(1f, widget.Fade);

			widget.FadeOutTransition(TimeSpan.FromMilliseconds(100));
			// 120 ms of a 100 ms fade-out hide the widget and run DoAfterOutTransition exactly
			// once.
			widget.Update(Frame(120));
			Assert.Equal(WidgetState.Hidden, widget.State);
			Assert.False(widget.Visible);
			Assert.Equal(1, widget.AfterOut);
			Assert.Equal(0f, widget.Fade);
		}

		[Collection("Game")]
		public class ManagerTests
		{
			private readonly GameFixture fixture;

			public ManagerTests(GameFixture fixture)
			{
				this.fixture = fixture;
			}

			[Fact]
			public void ManualLoadingWidgetIsSkippedByTheManagerAndLoadedByManualLoadContent()
			{
				FadingWidget manual = new FadingWidget(fixture.Manager, true);
				FadingWidget plain = new FadingWidget(fixture.Manager, false);

				fixture.Manager.AddWidget(manual);
				fixture.Manager.AddWidget(plain);
				try
				{
					// AddWidget loaded the plain widget but not the manual one.
					Assert.Equal(0, manual.Loaded);
					Assert.Equal(1, plain.Loaded);

					manual.ManualLoadContent(fixture.Manager.ContentByName("winanimation"));
					Assert.Equal(1, manual.Loaded);
				}
				finally
				{
					// Removed in finally so these widgets do not stay in the manager that other
					// tests share.
					fixture.Manager.RemoveWidget(manual);
					fixture.Manager.RemoveWidget(plain);
				}
			}
		}
	}
}
