/*
 * Drives a whole GameplayScreen through the fixture's game loop and checks the game rules end to
 * end: a spin's bet and win, stopping, the win presentation, bets, autostart, the paytable and
 * line info, the wheel and the free games. Spins are started through the game bar, and then Force
 * overwrites their results and recalculates the pay lines, so each test knows what it will win.
 * RunUntil steps frames until a condition holds, so tests can wait on state changes without
 * knowing their timing. Private fields are read by reflection through Field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

using CashSpin.GameScreens;
using CashSpin.Logic;
using CashSpin.Reels;
using RENNONEX.UI;

namespace CashSpin.Tests
{
	[Collection("Game")]
	public class GameplayTests
	{
		private readonly GameFixture fixture;
		/// <summary>
		/// One SpriteBatch per test class instance, used on the frames that are drawn.
		/// </summary>
		private readonly SpriteBatch batch;

		public GameplayTests(GameFixture fixture)
		{
			this.fixture = fixture;
			batch = new SpriteBatch(fixture.Game.GraphicsDevice);
		}

		private GameplayScreen NewScreen()
		{
			// Made with a null parent; Initialize and LoadContent are called here in that order
			// before any frame.
			GameplayScreen screen = new GameplayScreen(fixture.Manager, null);
			screen.Initialize();
			screen.LoadContent(fixture.Game.Content);
			return screen;
		}

		/// <summary>
		/// Runs frames until the condition holds; false if it never did.
		/// </summary>
		private bool RunUntil(GameplayScreen screen, Func<bool> done, int frames = 6000)
		{
			// The condition is checked before each frame, so one that already holds costs no
			// frame; the 6000-frame default stops a test that never gets there.
			for (int i = 0; i < frames; i++)
			{
				if (done())
					return true;
				// every eighth frame is drawn as well
				bool draw = i % 8 == 0;
				// Runs one frame. Drawing on only some frames exercises the draw paths without the
				// cost of drawing every frame.
				fixture.Run(1, time => { screen.Update(time); if (draw) screen.Draw(batch); });
			}
			return done();
		}

		private static List<GestureSample> Gesture(GestureType type, Vector2 position, Vector2 delta)
		{
			// Only the type, the position and the first delta are set; the other values are zero.
			return new List<GestureSample> { new GestureSample(type, TimeSpan.Zero, position, Vector2.Zero, delta, Vector2.Zero) };
		}

		/// <summary>
		/// Spins a USpin onto reel 3 and runs until the wheel shows; every segment of the wheel
		/// then gives the part and number given.
		/// </summary>
		private void SpinToWheel(GameplayScreen screen, int part, int number)
		{
			screen.GameBar.DoButton(SlotGameBarButton.Start);
			// Forced right after Start and before any frame, so the reels stop with a USpin on the
			// third reel.
			Force(screen.Slotmachine, SlotSymbol.Bar, SlotSymbol.SevenRed, SlotSymbol.USpin);
			Assert.True(RunUntil(screen, () => screen.State == GameState.Wheel));
			// With all 30 segments holding the same part and number, the result does not depend on
			// where the wheel stops.
			screen.Wheel.Init(Enumerable.Repeat(part, 30).ToArray(), Enumerable.Repeat(number, 30).ToArray());
			fixture.Run(5, time => { screen.Update(time); screen.Draw(batch); });
		}

		private void Flick(GameplayScreen screen)
		{
			// A fast 100 px horizontal drag over the wheel at x 366; the cash test below shows
			// that a slow 20 px drag only turns it.
			screen.HandleInput(new TouchCollection(), Gesture(GestureType.HorizontalDrag, new Vector2(366, 300), new Vector2(100, 0)));
		}

		/// <summary>
		/// Taps until the shown dialog closes, once its minimum time is over.
		/// </summary>
		private bool TapDialogClosed(GameplayScreen screen)
		{
			return RunUntil(screen, () =>
			{
				// The tap is repeated every frame at the screen centre, because a tap before the
				// dialog's minimum time is over does not close it.
				screen.HandleInput(new TouchCollection(), Gesture(GestureType.Tap, new Vector2(640, 384), Vector2.Zero));
				return screen.State == GameState.Normal;
			});
		}

		/// <summary>
		/// From the wheel's free-games result into the free games.
		/// </summary>
		private void EnterFeature(GameplayScreen screen)
		{
			SpinToWheel(screen, 1, 0);
			Flick(screen);
			// Part 1 with number 0 is the free-games result, and the dialog offers 12 free games.
			Assert.True(RunUntil(screen, () => screen.State == GameState.FeatureStart));
			Assert.Equal(12, screen.Dialog.Freispiele);
			Assert.True(TapDialogClosed(screen));
			Assert.True(screen.Slotmachine.Feature);
			Assert.Equal(12, screen.Slotmachine.FreeGames);
		}

		/// <summary>
		/// Runs one free game, whose result is forced, to its OnFinished (the next one starts in
		/// the same frame); returns its win.
		/// </summary>
		private int FreeGame(GameplayScreen screen, SlotSymbol a, SlotSymbol b, SlotSymbol c)
		{
			Assert.True(RunUntil(screen, () => screen.State == GameState.GameStarted));
			Force(screen.Slotmachine, a, b, c);
			// The line wins are summed right after forcing, from the recalculated pay lines.
			int lines = screen.Slotmachine.PayLines.GetWinLines().Sum(line => line.Win);

			bool finished = false;
			EventHandler done = (sender, e) => finished = true;
			// Subscribed for this game only and removed afterwards, so a later game cannot set
			// finished early.
			screen.Slotmachine.OnFinished += done;
			Assert.True(RunUntil(screen, () => finished));
			screen.Slotmachine.OnFinished -= done;
			// Free-game wins count double, so the expected win is twice the line sum.
			return 2 * lines;
		}

		/// <summary>
		/// Replaces the result of the spin just started: the symbols on line 10 (top, middle, top;
		/// the second reel rests half a symbol lower), Bar5 on the others.
		/// </summary>
		private static void Force(Slotmachine slotmachine, SlotSymbol a, SlotSymbol b, SlotSymbol c)
		{
			SlotSymbol[] top = { a, b, c };
			for (int reel = 0; reel < 3; reel++)
			{
				slotmachine.StopValues.SetBlank(reel, reel == 1);
				slotmachine.StopValues.SetValues(reel, 1, top[reel]);
				slotmachine.StopValues.SetValues(reel, 2, SlotSymbol.Bar5);
			}
			// Recalculates the pay lines from the new stop values, so the win matches the forced
			// symbols.
			slotmachine.PayLines.CalculateWinning(slotmachine.StopValues);
		}

		private static object Field(object owner, string name)
		{
			// Looks only at instance non-public fields of the runtime type; private fields
			// declared in a base class are not found this way.
			return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		[Fact]
		public void ASpinTakesTheBetPaysItsTotalWinAndReturnsToNormal()
		{
			GameplayScreen screen = NewScreen();

			screen.GameBar.DoButton(SlotGameBarButton.Start);
			// Start takes the bet at once, before any frame runs.
			Assert.Equal(GameState.GameStarted, screen.State);
			Assert.Equal(GameplayScreen.StartCredits - GameplayScreen.StartBet, screen.Logic.Punkte);
			// no USpin, which would lead on to the wheel
			Force(screen.Slotmachine, SlotSymbol.Bar, SlotSymbol.SevenRed, SlotSymbol.Bar);

			Assert.True(RunUntil(screen, () => screen.State == GameState.Normal));
			Assert.Equal(screen.Slotmachine.TotalWin, screen.Logic.PunkteGewinn);
			Assert.Equal(GameplayScreen.StartCredits - GameplayScreen.StartBet + screen.Slotmachine.TotalWin, screen.Logic.Punkte);
			// Returning to Normal means every reel has stopped.
			Assert.All(screen.Slotmachine.SlotLines, line => Assert.True(line.Stopped));

			// a reel saved with CopyTo shows the saved symbols again after CopyFrom
			SlotLine reel = screen.Slotmachine.SlotLines[0];
			SlotMatrix saved = new SlotMatrix();
			reel.CopyTo(saved);
			for (int row = 0; row < ReelInfo.ReelCount; row++)
				reel.SwitchSymbol(row, SlotSymbol.USpin);
			reel.CopyFrom(saved);
			for (int row = 0; row < ReelInfo.ReelCount; row++)
				Assert.Equal(saved.GetValues(0, row), reel.Symbol(row));
		}

		/// <summary>
		/// How many pixels the step draws on a cleared target the size of the screen.
		/// </summary>
		private int DrawnPixels(Action<SpriteBatch> draw)
		{
			GraphicsDevice device = fixture.Game.GraphicsDevice;
			// A 1280x768 target the size of the screen; after clearing to transparent, any pixel
			// with alpha above 0 counts as drawn.
			using (RenderTarget2D target = new RenderTarget2D(device, 1280, 768))
			{
				device.SetRenderTarget(target);
				device.Clear(Color.Transparent);
				draw(batch);
				// The target is unset before GetData reads it back.
				device.SetRenderTarget(null);
				Color[] data = new Color[1280 * 768];
				target.GetData(data);
				return data.Count(c => c.A > 0);
			}
		}

		[Fact]
		public void AWonLineBlinksWhileStartedAndIsNotDrawnAfterStop()
		{
			GameplayScreen screen = NewScreen();
			screen.GameBar.DoButton(SlotGameBarButton.Start);
			Force(screen.Slotmachine, SlotSymbol.SevenGreen, SlotSymbol.SevenGreen, SlotSymbol.SevenGreen);
			PayLines lines = screen.Slotmachine.PayLines;
			// A WinLine for the first winning line of three green sevens, built by hand so it can
			// be timed on its own.
			WinLine line = new WinLine(fixture.Manager, null, null, lines.GetWinLines()[0], lines, screen.Slotmachine.SlotLines);
			line.LoadContent(fixture.Manager.ContentByName("winanimation"));

			line.Start();
			Assert.True(DrawnPixels(line.Draw) > 0);
			// the blink's 300 ms off phase
			fixture.Run(20, line.Update);
			Assert.Equal(0, DrawnPixels(line.Draw));
			fixture.Run(20, line.Update);
			Assert.True(DrawnPixels(line.Draw) > 0);
			// After Stop nothing is drawn, whatever the blink phase.
			line.Stop();
			Assert.Equal(0, DrawnPixels(line.Draw));
		}

		[Fact]
		public void TooFewCreditsStartNoSpinAndTheNotifierSaysWhy()
		{
			GameplayScreen screen = NewScreen();
			// One credit short of the start bet.
			screen.Logic.Punkte = GameplayScreen.StartBet - 1;

			screen.GameBar.DoButton(SlotGameBarButton.Start);

			Assert.Equal(GameState.Normal, screen.State);
			Assert.Equal(GameplayScreen.StartBet - 1, screen.Logic.Punkte);
			Assert.True(screen.Notifier.Visible);
			// The machine never left Ready, so no spin began and the credits are untouched.
			Assert.Equal(SlotMachineState.Ready, screen.Slotmachine.SlotState);
		}

		[Fact]
		public void StopWhileSpinningStopsTheReels()
		{
			GameplayScreen screen = NewScreen();
			screen.GameBar.DoButton(SlotGameBarButton.Start);
			// Ten frames get the reels spinning.
			fixture.Run(10, screen.Update);
			Assert.Equal(SlotMachineState.Spinning, screen.Slotmachine.SlotState);

			screen.GameBar.DoButton(SlotGameBarButton.Stop);
			// Stop takes effect on the machine at once, and the reels come to rest within the next
			// ten frames.
			Assert.True(screen.Slotmachine.Stopped);
			fixture.Run(10, screen.Update);
			Assert.All(screen.Slotmachine.SlotLines, line => Assert.True(line.Stopped));
		}

		[Fact]
		public void StartDuringTheWinPresentationSkipsIt()
		{
			GameplayScreen screen = NewScreen();
			screen.GameBar.DoButton(SlotGameBarButton.Start);
			Force(screen.Slotmachine, SlotSymbol.SevenGreen, SlotSymbol.SevenGreen, SlotSymbol.SevenGreen);

			// Three green sevens win, but not enough for the big-win alert.
			Assert.False(screen.Slotmachine.PayLines.WinAlert);
			Assert.True(RunUntil(screen, () => screen.Slotmachine.SlotState == SlotMachineState.Animation));
			// Five frames into the win animation the screen is still in the started game.
			fixture.Run(5, screen.Update);
			Assert.Equal(GameState.GameStarted, screen.State);

			screen.GameBar.DoButton(SlotGameBarButton.Start);
			// A second Start cuts the presentation short, so Normal is reached within 20 frames.
			Assert.True(RunUntil(screen, () => screen.State == GameState.Normal, 20));
		}

		[Fact]
		public void ABigWinStartsCoinsGlowsAndFireworks()
		{
			GameplayScreen screen = NewScreen();
			screen.GameBar.DoButton(SlotGameBarButton.Start);
			Force(screen.Slotmachine, SlotSymbol.Wild, SlotSymbol.Wild, SlotSymbol.Wild);
			// Three wilds set WinAlert, the big-win case.
			Assert.True(screen.Slotmachine.PayLines.WinAlert);

			Assert.True(RunUntil(screen, () => screen.Slotmachine.Coins.Visible));
			Assert.True(screen.Slotmachine.Glows.Visible);
			Assert.True(screen.Slotmachine.Fireworks.Visible);
			fixture.Run(10, screen.Update);
			Assert.True(screen.Slotmachine.Coins.Count > 0);
			Assert.True(screen.Slotmachine.Fireworks.Count > 0);
		}
	
		[Fact]
		public void BetStepsChangeTheBetAndThePayTableWithinTheirEndsAndNotDuringASpin()
		{
			GameplayScreen screen = NewScreen();

			screen.GameBar.DoButton(SlotGameBarButton.BetInc);
			// Across these tests the first payout is 100 times the bet: 500 at 5, 2000 at 20 and
			// 100 at the lowest step.
			Assert.Equal(20, screen.Logic.Einsatz);
			Assert.Equal("2000", ((string[])Field(screen.PayTable, "text"))[0]);

			// Ten steps down are more than enough to reach the lowest step, where the bet stays.
			for (int i = 0; i < 10; i++)
				screen.GameBar.DoButton(SlotGameBarButton.BetDec);
			Assert.Equal(GameplayScreen.BetSteps[0], screen.Logic.Einsatz);
			Assert.Equal("100", ((string[])Field(screen.PayTable, "text"))[0]);

			screen.GameBar.DoButton(SlotGameBarButton.Start);
			// A bet step during a spin is ignored.
			screen.GameBar.DoButton(SlotGameBarButton.BetInc);
			Assert.Equal(GameplayScreen.BetSteps[0], screen.Logic.Einsatz);
		}

		[Fact]
		public void AutostartSpinsAgainUntilTheCreditsRunShort()
		{
			GameplayScreen screen = NewScreen();
			// Credits for exactly two bets, so autostart runs out after two spins that win
			// nothing.
			screen.Logic.Punkte = 2 * GameplayScreen.StartBet;
			int spins = 0;
			screen.Slotmachine.OnFinished += (sender, e) => spins++;

			screen.GameBar.DoButton(SlotGameBarButton.Autostart);
			Assert.True(screen.GameBar.AutostartOn);

			// each spin is forced to lose its lines and to show no USpin (which would stop at the wheel)
			Assert.True(RunUntil(screen, () =>
			{
				// Forcing in the Starting state catches each new spin before its result is shown.
				if (screen.Slotmachine.SlotState == SlotMachineState.Starting)
					Force(screen.Slotmachine, SlotSymbol.Bar, SlotSymbol.SevenRed, SlotSymbol.Bar);
				return !screen.Slotmachine.AutoStart;
			}, 60000));
			Assert.True(spins >= 2);
			// Autostart ended because the credits fell below the bet, so the bar's light is off
			// and the notifier says why.
			Assert.True(screen.Logic.Punkte < screen.Logic.Einsatz);
			Assert.False(screen.GameBar.AutostartOn);
			Assert.True(screen.Notifier.Visible);
		}

		[Fact]
		public void ThePayTableShowsThePayoutsForTheBetAndReleasesItsContentAfterHiding()
		{
			GameplayScreen screen = NewScreen();
			screen.Logic.Einsatz = 5;

			screen.GameBar.DoButton(SlotGameBarButton.Paytable);
			// The paytable loads first; PayTableLoading turns into PayTable once loading is done.
			Assert.Equal(GameState.PayTableLoading, screen.State);
			Assert.True(RunUntil(screen, () => screen.State == GameState.PayTable));
			Assert.True(screen.PayTable.Visible);
			// At a bet of 5 the texts are the payouts for that bet, starting with 500 for the top
			// entry.
			Assert.Equal(new[] { "500", "250", "125", "75", "25", "50", "20", "10" }, (string[])Field(screen.PayTable, "text"));
			Assert.NotNull(Field(screen.PayTable, "sheet"));

			// A second Paytable press returns to Normal at once while the table fades out, and its
			// sheet is released once it is hidden.
			screen.GameBar.DoButton(SlotGameBarButton.Paytable);
			Assert.Equal(GameState.Normal, screen.State);
			Assert.True(RunUntil(screen, () => !screen.PayTable.Visible, 100));
			Assert.Null(Field(screen.PayTable, "sheet"));
		}

		[Fact]
		public void ThePayLineInfoFadesInAndATapFadesItOutAndReleasesIt()
		{
			GameplayScreen screen = NewScreen();

			screen.GameBar.DoButton(SlotGameBarButton.MoreInfo);
			// Waits until the info is both visible and done fading in.
			Assert.True(RunUntil(screen, () => screen.WinLineInfo.Visible && screen.WinLineInfo.IsActive));
			Assert.NotNull(Field(screen.WinLineInfo, "texture"));

			// A single tap on the info starts its fade-out.
			List<GestureSample> tap = new List<GestureSample> { new GestureSample(GestureType.Tap, TimeSpan.Zero, new Vector2(640, 300), Vector2.Zero, Vector2.Zero, Vector2.Zero) };
			screen.HandleInput(new TouchCollection(), tap);
			Assert.True(RunUntil(screen, () => !screen.WinLineInfo.Visible, 100));
			Assert.Null(Field(screen.WinLineInfo, "texture"));
			Assert.Equal(GameState.Normal, screen.State);
		}
	
		[Fact]
		public void AWheelCashResultIsPaidThroughTheReelsAndCredited()
		{
			GameplayScreen screen = NewScreen();
			SpinToWheel(screen, 3, 500);
			int credits = screen.Logic.Punkte;
			// Credits and paid win are read once the wheel shows, so the wheel's 500 can be
			// checked on its own.
			int paid = screen.Logic.PunkteGewinn;

			// a slow drag only turns the wheel
			screen.HandleInput(new TouchCollection(), Gesture(GestureType.HorizontalDrag, new Vector2(366, 300), new Vector2(20, 0)));
			// Two frames later the screen still shows the wheel.
			fixture.Run(2, screen.Update);
			Assert.Equal(GameState.Wheel, screen.State);

			// dragged forward past two turns first, it still spins on to rest on the paid segment
			for (int i = 0; i < 100; i++)
				screen.HandleInput(new TouchCollection(), Gesture(GestureType.HorizontalDrag, new Vector2(366, 300), new Vector2(59, 0)));
			fixture.Run(200, screen.Update);
			float rest = float.NaN;
			// Stores the gap between the wheel's rotation and its target rotation at the hit; a
			// gap near 0 means it came to rest on the paid segment.
			screen.Wheel.OnHit += (sender, e) => rest = (float)Field(screen.Wheel, "rot") - (float)Field(screen.Wheel, "destRot");

			Flick(screen);
			Assert.True(RunUntil(screen, () => screen.State == GameState.WheelFinished));
			// The wheel rests within 0.01 of its target.
			Assert.InRange(rest, -0.01f, 0.01f);
			// The wheel win goes into the pay lines, and on the way back to Normal it is added to
			// both the credits and the paid win.
			Assert.Equal(500, screen.Slotmachine.PayLines.WheelWin);
			Assert.True(RunUntil(screen, () => screen.State == GameState.Normal));
			Assert.Equal(credits + 500, screen.Logic.Punkte);
			Assert.Equal(paid + 500, screen.Logic.PunkteGewinn);
			Assert.False(screen.Wheel.Visible);
		}

		[Fact]
		public void FreeGamesSpinWithoutBetsAndCreditTheirDoubledWinsAtTheEnd()
		{
			GameplayScreen screen = NewScreen();
			EnterFeature(screen);
			int credits = screen.Logic.Punkte;
			// Cut down to two free games to keep the test short.
			screen.Slotmachine.FreeGames = 2;

			int win = FreeGame(screen, SlotSymbol.SevenGreen, SlotSymbol.SevenGreen, SlotSymbol.SevenGreen);
			win += FreeGame(screen, SlotSymbol.SevenRed, SlotSymbol.Bar, SlotSymbol.SevenBlue);
			// Free games take no bet and credit nothing while they run.
			Assert.Equal(credits, screen.Logic.Punkte);

			Assert.Equal(GameState.FeatureEnd, screen.State);
			Assert.Equal(0, screen.Slotmachine.FreeGames);
			// The end dialog shows the summed doubled wins, which are credited only once the
			// dialog is tapped closed.
			Assert.Equal(win, screen.Dialog.FeatureGewinn);
			Assert.True(TapDialogClosed(screen));
			Assert.Equal(credits + win, screen.Logic.Punkte);
			Assert.False(screen.Slotmachine.Feature);
			Assert.Equal(GameState.Normal, screen.State);
		}

		[Fact]
		public void AScatterDuringTheFreeGamesAddsTwelveMore()
		{
			GameplayScreen screen = NewScreen();
			EnterFeature(screen);

			// A USpin on the third reel during free games triggers more free games.
			FreeGame(screen, SlotSymbol.Bar, SlotSymbol.SevenRed, SlotSymbol.USpin);
			Assert.Equal(GameState.FeatureRetrigger, screen.State);
			// 11 because one of the 12 games has been played, plus RetriggerGames.
			Assert.Equal(11 + GameplayScreen.RetriggerGames, screen.Slotmachine.FreeGames);
			Assert.True(TapDialogClosed(screen));
			Assert.True(screen.Slotmachine.Feature);
			Assert.Equal(GameState.Normal, screen.State);
		}
	}
}
