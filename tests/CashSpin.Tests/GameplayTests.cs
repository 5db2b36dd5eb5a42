using System;

using Microsoft.Xna.Framework;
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

		public GameplayTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		private GameplayScreen NewScreen()
		{
			GameplayScreen screen = new GameplayScreen(fixture.Manager, null);
			screen.Initialize();
			screen.LoadContent(fixture.Game.Content);
			return screen;
		}

		/// <summary>
		/// Runs frames until the condition holds; false if it never did.
		/// </summary>
		private bool RunUntil(GameplayScreen screen, Func<bool> done, int frames = 3000)
		{
			for (int i = 0; i < frames; i++)
			{
				if (done())
					return true;
				fixture.Run(1, screen.Update);
			}
			return done();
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
			slotmachine.PayLines.CalculateWinning(slotmachine.StopValues);
		}

		[Fact]
		public void ASpinTakesTheBetPaysItsTotalWinAndReturnsToNormal()
		{
			GameplayScreen screen = NewScreen();

			screen.GameBar.DoButton(SlotGameBarButton.Start);
			Assert.Equal(GameState.GameStarted, screen.State);
			Assert.Equal(GameplayScreen.StartCredits - GameplayScreen.StartBet, screen.Logic.Punkte);

			Assert.True(RunUntil(screen, () => screen.State == GameState.Normal));
			Assert.Equal(screen.Slotmachine.TotalWin, screen.Logic.PunkteGewinn);
			Assert.Equal(GameplayScreen.StartCredits - GameplayScreen.StartBet + screen.Slotmachine.TotalWin, screen.Logic.Punkte);
			Assert.All(screen.Slotmachine.SlotLines, line => Assert.True(line.Stopped));
		}

		[Fact]
		public void TooFewCreditsStartNoSpinAndTheNotifierSaysWhy()
		{
			GameplayScreen screen = NewScreen();
			screen.Logic.Punkte = GameplayScreen.StartBet - 1;

			screen.GameBar.DoButton(SlotGameBarButton.Start);

			Assert.Equal(GameState.Normal, screen.State);
			Assert.Equal(GameplayScreen.StartBet - 1, screen.Logic.Punkte);
			Assert.True(screen.Notifier.Visible);
			Assert.Equal(SlotMachineState.Ready, screen.Slotmachine.SlotState);
		}

		[Fact]
		public void StopWhileSpinningStopsTheReels()
		{
			GameplayScreen screen = NewScreen();
			screen.GameBar.DoButton(SlotGameBarButton.Start);
			fixture.Run(10, screen.Update);
			Assert.Equal(SlotMachineState.Spinning, screen.Slotmachine.SlotState);

			screen.GameBar.DoButton(SlotGameBarButton.Stop);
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

			Assert.False(screen.Slotmachine.PayLines.WinAlert);
			Assert.True(RunUntil(screen, () => screen.Slotmachine.SlotState == SlotMachineState.Animation));
			fixture.Run(5, screen.Update);
			Assert.Equal(GameState.GameStarted, screen.State);

			screen.GameBar.DoButton(SlotGameBarButton.Start);
			Assert.True(RunUntil(screen, () => screen.State == GameState.Normal, 20));
		}

		[Fact]
		public void ABigWinStartsCoinsGlowsAndFireworks()
		{
			GameplayScreen screen = NewScreen();
			screen.GameBar.DoButton(SlotGameBarButton.Start);
			Force(screen.Slotmachine, SlotSymbol.Wild, SlotSymbol.Wild, SlotSymbol.Wild);
			Assert.True(screen.Slotmachine.PayLines.WinAlert);

			Assert.True(RunUntil(screen, () => screen.Slotmachine.Coins.Visible));
			Assert.True(screen.Slotmachine.Glows.Visible);
			Assert.True(screen.Slotmachine.Fireworks.Visible);
			fixture.Run(10, screen.Update);
			Assert.True(screen.Slotmachine.Coins.Count > 0);
			Assert.True(screen.Slotmachine.Fireworks.Count > 0);
		}
	}
}
