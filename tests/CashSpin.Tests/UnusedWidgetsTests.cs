/*
 * Exercises widgets that no game screen uses, through their public calls, with content and
 * graphics from the shared game fixture. fixture.Run drives each widget's Update a given number of
 * times, and private state such as enabled flags, text and line masks is read through reflection
 * where no public member exposes it.
 */
using System;
using System.Reflection;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

using CashSpin.Core.Particles;
using CashSpin.Logic;
using CashSpin.Objects;
using CashSpin.Reels;
using RENNONEX.Core.UI2;
using RENNONEX.UI;

namespace CashSpin.Tests
{
	/// <summary>
	/// The widgets that no screen of the game uses, each through its public calls.
	/// </summary>
	[Collection("Game")]
	public class UnusedWidgetsTests
	{
		private readonly GameFixture fixture;
		private readonly SpriteBatch batch;

		public UnusedWidgetsTests(GameFixture fixture)
		{
			this.fixture = fixture;
			batch = new SpriteBatch(fixture.Game.GraphicsDevice);
		}

		/// <summary>
		/// GetField returns null for a missing or public field, so a wrong name ends in a
		/// NullReferenceException.
		/// </summary>
		private static object Field(object owner, string name)
		{
			return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		[Fact]
		public void ConfettiAndParticleEffectsSwitchThemselvesOffAfterTheirPiecesEnd()
		{
			ConfettiEffects confetti = new ConfettiEffects(fixture.Manager, null);
			confetti.LoadContent(fixture.Game.Content);
			confetti.StartRandom();
			// After 30 updates the confetti is still running; after 450 more its pieces have ended
			// and it has switched itself off.
			fixture.Run(30, confetti.Update);
			confetti.Draw(batch);
			Assert.True((bool)Field(confetti, "enabled"));
			fixture.Run(450, confetti.Update);
			Assert.False((bool)Field(confetti, "enabled"));

			ParticleEffects particles = new ParticleEffects(fixture.Manager, null);
			particles.LoadContent(fixture.Game.Content);
			particles.Start(new Vector2(640, 384), 20, 0, 1f, Color.Gold);
			fixture.Run(10, particles.Update);
			particles.Draw(batch);
			Assert.True((bool)Field(particles, "enabled"));
			fixture.Run(600, particles.Update);
			Assert.False((bool)Field(particles, "enabled"));

			// a glow waits its delay (in updates) before its 800 ms
			particles.Start(new Vector2(640, 384), 0, 60, false, true, 1f);
			// 100 updates do not cover the delay and the glow together, so the effect is still
			// enabled.
			fixture.Run(100, particles.Update);
			Assert.True((bool)Field(particles, "enabled"));
		}

		[Fact]
		public void TheTeaserRaisesOnFinishedOnceAndHidesAfterItsFades()
		{
			TeaserAnimation teaser = new TeaserAnimation(fixture.Manager, null, null);
			int finished = 0;
			teaser.OnFinished += (sender, e) => finished++;

			// Start makes the teaser visible at once; OnFinished is not raised within 20 updates
			// but exactly once by 50, by which point the teaser is hidden and disabled.
			teaser.Start();
			Assert.True(teaser.Visible);
			fixture.Run(20, teaser.Update);
			Assert.Equal(0, finished);
			fixture.Run(30, teaser.Update);
			Assert.Equal(1, finished);
			Assert.False(teaser.Visible);
			Assert.False(teaser.Enabled);
		}

		[Fact]
		public void SymbolMovieAnimationRunOnceFinishesOnceAndTheGlowsDrawAFrame()
		{
			SymbolMovieAnimation movie = new SymbolMovieAnimation("Games/Egypt/Symbols/symbols", 5, 30, SlotAnimationType.None);
			movie.Type = AnimationType.RunOnce;
			movie.LoadContent(fixture.Game.Content);
			int finished = 0;
			movie.OnFinished += (sender, e) => finished++;
			movie.Enabled = true;
			// 33 updates in total let the RunOnce movie end, raising OnFinished once and disabling
			// itself.
			fixture.Run(3, movie.Update);
			movie.Draw(batch, Vector2.Zero, 1f, true);
			fixture.Run(30, movie.Update);
			Assert.Equal(1, finished);
			Assert.False(movie.Enabled);

			WinAlertGlowAnimation glow = new WinAlertGlowAnimation("Core/Textures/particleglow");
			glow.LoadContent(fixture.Game.Content);
			glow.Enabled = true;
			// After five updates the glow has moved past its first frame but stays within index
			// 19.
			fixture.Run(5, glow.Update);
			Assert.True(glow.IsLoaded);
			Assert.InRange(glow.animationIndex, 1, 19);
			glow.Draw(batch, new Vector2(108, 222), 1f, true);

			SymbolWinAnimation2 win = new SymbolWinAnimation2(SlotSymbol.SevenRed, fixture.Game.GraphicsDevice, SlotAnimationType.SevenRed);
			win.LoadContent(fixture.Game.Content);
			win.Enabled = true;
			fixture.Run(5, win.Update);
			win.Draw(batch, new Vector2(108, 222), 1f, true);
			Assert.True(win.IsAnimating);
		}

		[Fact]
		public void AnimationRunOnceDisablesItselfAfterItsFrames()
		{
			Animation animation = new Animation(fixture.Manager, null);
			animation.AnimationFrameCount = 4;
			animation.AnimationFramesPerSecond = 10;
			animation.AnimationType = AnimationType.RunOnce;
			animation.Enabled = true;

			// Four frames at 10 per second run through in 30 updates but not in 20; the index ends
			// at 4, the frame count.
			fixture.Run(20, animation.Update);
			Assert.True(animation.Enabled);
			fixture.Run(10, animation.Update);
			Assert.False(animation.Enabled);
			Assert.Equal(4, animation.animationIndex);
		}

		[Fact]
		public void TheWinFieldCountsToItsValueAndSlidesToItsRestPosition()
		{
			WinFieldAnimation field = new WinFieldAnimation(fixture.Manager, null, fixture.Game.GraphicsDevice);
			field.LoadContent(fixture.Game.Content);
			// The field starts at Y -192, above the screen.
			Assert.Equal(-192, field.TopLeft.Y);

			field.Start(100, 500, TimeSpan.FromMilliseconds(500));
			// After 50 updates the text has counted from 100 to 500, the field is centred on X
			// 640, and its top rests between 4 and 8.
			fixture.Run(50, field.Update);
			field.Draw(batch);
			Assert.Equal("500", ((SpriteFontText)Field(field, "text")).Text);
			Assert.Equal(640 - field.Width / 2, field.TopLeft.X);
			Assert.InRange(field.TopLeft.Y, 4f, 8f);
		}

		[Fact]
		public void WinLinePointsLightOnlyTheLineSwitchedOn()
		{
			WinLinePoints points = new WinLinePoints(fixture.Manager, null);
			points.LoadContent(fixture.Game.Content);

			// SwitchState(3) leaves only index 2 of the ten entries enabled; SwitchState(true)
			// enables them all.
			points.SwitchState(3);
			bool[] disabled = (bool[])Field(points, "disabled");
			Assert.Equal(new[] { true, true, false, true, true, true, true, true, true, true }, disabled);
			points.Draw(batch);

			points.SwitchState(true);
			Assert.DoesNotContain(true, (bool[])Field(points, "disabled"));
		}

		[Fact]
		public void TheNotifierShowsItsLinesAndHidesAfterItsTime()
		{
			Notifier notifier = new Notifier(fixture.Manager, null);
			notifier.LoadContent(fixture.Game.Content);

			// The literal characters /n split the message into lines; after 30 updates the
			// notifier is still visible, and after 100 its one second has run out.
			notifier.Show("first/nsecond", TimeSpan.FromSeconds(1));
			Assert.Equal(new[] { "first", "second" }, (string[])Field(notifier, "text"));
			Assert.True(notifier.Visible);
			fixture.Run(30, notifier.Update);
			notifier.Draw(batch);
			Assert.True(notifier.Visible);
			fixture.Run(70, notifier.Update);
			Assert.False(notifier.Visible);
		}
	}
}
