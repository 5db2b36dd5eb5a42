/*
 * Checks how PayLines scores a spin by building SlotMatrix results, scoring them at a bet
 * (Einsatz) of 10 and reading the line entries, win symbols, amounts, scatter counts and totals it
 * reports. Each win asserted here is the symbol's pay-table multiplier times that bet.
 */
using System.Linq;
using Xunit;

using CashSpin.Logic;
using S = CashSpin.Logic.SlotSymbol;

namespace CashSpin.Tests
{
	public class PayLinesTests
	{
		/// <summary>
		/// A result whose reels rest on the row line: top[reel] on the top payline, bottom[reel] on
		/// the bottom one.
		/// </summary>
		private static SlotMatrix Resting(S[] top, S[] bottom)
		{
			SlotMatrix m = new SlotMatrix();
			for (int reel = 0; reel < 3; reel++)
			{
				m.SetValues(reel, 0, S.Bar);
				m.SetValues(reel, 1, top[reel]);
				m.SetValues(reel, 2, bottom[reel]);
				m.SetValues(reel, 3, S.Bar);
			}
			return m;
		}

		/// <summary>
		/// CalculateWinning runs after Einsatz is set because the win amounts asserted below are
		/// multiples of that bet.
		/// </summary>
		private static PayLines Calculate(SlotMatrix m, int einsatz = 10)
		{
			PayLines lines = new PayLines();
			lines.Einsatz = einsatz;
			lines.CalculateWinning(m);
			return lines;
		}

		[Fact]
		public void ThreeOfAKindAndWildsPayTheirLine()
		{
			// lines[1] is line 2, the top row
			PayLines lines = Calculate(Resting(new[] { S.SevenRed, S.SevenRed, S.SevenRed }, new[] { S.Bar, S.Bar5, S.Bar5 }));
			// 500 is 50 times the bet of 10.
			Assert.Equal(2, lines[1].Line);
			Assert.True(lines[1].LineWon);
			Assert.Equal(500, lines[1].Win);

			// Wilds stand in for the symbol they join: the line reports SevenBlue as its win
			// symbol, Symbol(0) returns SevenBlue even though reel 0 shows Wild, and 250 is 25
			// times the bet.
			lines = Calculate(Resting(new[] { S.Wild, S.SevenBlue, S.Wild }, new[] { S.Bar, S.Bar5, S.Bar5 }));
			Assert.Equal(S.SevenBlue, lines[1].WinSymbol);
			Assert.Equal(S.SevenBlue, lines[1].Symbol(0));
			Assert.Equal(250, lines[1].Win);

			// Three wilds pay Wild's own multiplier rather than another symbol's.
			lines = Calculate(Resting(new[] { S.Wild, S.Wild, S.Wild }, new[] { S.Bar, S.Bar5, S.Bar5 }));
			Assert.Equal(S.Wild, lines[1].WinSymbol);
			Assert.Equal(OddsTable.GetMultiplier(S.Wild, 3) * 10, lines[1].Win);

			// The assertions pin the values ToSlotMap writes for this line into the 3x3 map: -2 at
			// [1,0] and 0 at [1,2].
			int[,] map = new int[3, 3];
			lines[1].ToSlotMap(ref map, true);
			Assert.Equal(-2, map[1, 0]);
			Assert.Equal(0, map[1, 2]);
		}

		[Fact]
		public void MixedSevensAndMixedBarsPayTheirRowsAndOtherMixesNothing()
		{
			// Red, green and a wild pay the AnySeven row (50, five times the bet), and Bar, Bar5,
			// Bar pay AnyBar (20, twice the bet).
			PayLines lines = Calculate(Resting(new[] { S.SevenRed, S.SevenGreen, S.Wild }, new[] { S.Bar, S.Bar5, S.Bar }));
			Assert.Equal(OddsTable.AnySeven, lines[1].WinSymbol);
			Assert.Equal(50, lines[1].Win);
			Assert.Equal(OddsTable.AnyBar, lines[2].WinSymbol);
			Assert.Equal(20, lines[2].Win);

			// Sevens mixed with bars, or with USpin, win on neither row.
			lines = Calculate(Resting(new[] { S.SevenRed, S.Bar, S.SevenRed }, new[] { S.Bar5, S.SevenBlue, S.USpin }));
			Assert.False(lines[1].LineWon);
			Assert.False(lines[2].LineWon);
		}

		[Fact]
		public void AHalfLowerReelShowsItsSymbolOnTheMiddleRowAndBlankBreaksTheOtherLines()
		{
			SlotMatrix m = Resting(new[] { S.SevenGreen, S.SevenGreen, S.SevenGreen }, new[] { S.Bar, S.Bar, S.Bar });
			m.SetBlank(1, true);

			// Normalize turns the four-row matrix into three rows: reel 0's top symbol lands on
			// row 0 with Blank on row 1, while the half-lowered reel 1 shows its symbol on row 1
			// and Blank above and below.
			SlotMatrix grid = m.Normalize();
			Assert.Equal(S.Blank, grid.GetValues(1, 0));
			Assert.Equal(S.SevenGreen, grid.GetValues(1, 1));
			Assert.Equal(S.Blank, grid.GetValues(1, 2));
			Assert.Equal(S.SevenGreen, grid.GetValues(0, 0));
			Assert.Equal(S.Blank, grid.GetValues(0, 1));

			// only line 10 (top, middle, top) reaches the three sevens
			PayLines lines = Calculate(m);
			Assert.Equal(1, lines.WinCount);
			Assert.Equal(10, lines.GetWinLines()[0].Line);
		}

		[Fact]
		public void TheScatterLineCountsUSpinsAndPaysNothing()
		{
			PayLines lines = Calculate(Resting(new[] { S.Bar, S.Bar5, S.USpin }, new[] { S.SevenBlue, S.Bar5, S.SevenGreen }));
			Assert.Equal(1, lines.WinCount);
			Assert.True(lines.ScatterWin);
			Assert.Equal(1, lines.ScatterCount);
			Assert.Equal(28, lines.GetWinLines()[0].Line);
			Assert.Equal(0, lines.CalcTotalWin());
			Assert.Equal(S.USpin, lines.GetWinLines()[0].Symbol(2 * 3 + 0));

			// HasScatter and ScatterCount read the matrix itself, without PayLines.
			SlotMatrix m = Resting(new[] { S.Bar, S.SevenRed, S.USpin }, new[] { S.SevenBlue, S.Bar5, S.Bar });
			Assert.True(m.HasScatter(2));
			Assert.False(m.HasScatter(1));
			Assert.Equal(1, m.ScatterCount);
		}

		[Fact]
		public void FeatureDoublesTheWinWithTheWheelWinAndWinAlertMarksTwentyTimesTheBet()
		{
			// 150 is three SevenGreen at 15 times the bet, below twenty times the bet, so WinAlert
			// stays false.
			PayLines lines = Calculate(Resting(new[] { S.SevenGreen, S.SevenGreen, S.SevenGreen }, new[] { S.Bar, S.Bar5, S.USpin }));
			Assert.Equal(150, lines.CalcTotalWin());
			Assert.False(lines.WinAlert);

			// The wheel win is added to the line wins (150 + 40 = 190), and Feature doubles that
			// sum (380).
			lines.WheelWin = 40;
			Assert.Equal(190, lines.CalcTotalWin());
			lines.Feature = true;
			Assert.Equal(380, lines.CalcTotalWin());

			// 500 is fifty times the bet, at least twenty times it, so WinAlert is set.
			lines = Calculate(Resting(new[] { S.SevenBlue, S.SevenBlue, S.SevenBlue }, new[] { S.Bar, S.Bar5, S.SevenRed }));
			Assert.True(lines.WinAlert);
		}

		[Fact]
		public void PayTableRowsHaveTheirMultipliers()
		{
			// Casting the ints 0 to 8 gives the first nine symbols; with three in a line each pays
			// the listed multiplier, while two in a line and Blank pay nothing.
			Assert.Equal(new[] { 100, 50, 25, 15, 4, 10, 0, 5, 2 },
				new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 }.Select(i => OddsTable.GetMultiplier((S)i, 3)));
			Assert.Equal(0, OddsTable.GetMultiplier(S.SevenRed, 2));
			Assert.Equal(0, OddsTable.GetMultiplier(S.Blank, 3));
		}
	}
}
