using System.Collections.Generic;

namespace CashSpin.Logic
{
	/// <summary>
	/// One win line: a payline (Line 1..27) through one row of each reel, or the scatter line that
	/// counts the USpins anywhere in the window.
	/// </summary>
	public class PayLine
	{
		private readonly int[] rows;
		private SlotMatrix grid;
		private readonly List<SlotSymbol> symbols = new List<SlotSymbol>();


		public PayLine(int line, int[] rows)
		{
			Line = line;
			this.rows = rows;
			Scatter = rows == null;
		}


		public int Line { get; private set; }
		public bool Scatter { get; private set; }
		public bool LineWon { get; private set; }
		/// <summary>
		/// What the line pays (a scatter line pays nothing itself).
		/// </summary>
		public int Win { get; private set; }
		/// <summary>
		/// The combination that won: a SlotSymbol, or OddsTable.AnySeven / AnyBar.
		/// </summary>
		public SlotSymbol WinSymbol { get; private set; }
		public int Count { get; private set; }
		internal bool WinAlert { get; set; }


		/// <summary>
		/// A payline's i-th symbol that is not a Wild (Wild when all are); the scatter line's i-th
		/// cell of the window, counted reel by reel.
		/// </summary>
		public SlotSymbol Symbol(int index)
		{
			if (Scatter)
				return grid.GetValues(index / SlotMatrix.Rows, index % SlotMatrix.Rows);

			return index < symbols.Count ? symbols[index] : SlotSymbol.Wild;
		}


		private static bool IsSeven(SlotSymbol s)
		{
			return s == SlotSymbol.SevenRed || s == SlotSymbol.SevenBlue || s == SlotSymbol.SevenGreen;
		}

		private static bool IsBar(SlotSymbol s)
		{
			return s == SlotSymbol.Bar || s == SlotSymbol.Bar5;
		}


		internal void Calculate(SlotMatrix grid, int einsatz)
		{
			this.grid = grid;
			symbols.Clear();
			LineWon = false;
			Win = 0;
			Count = 0;
			WinAlert = false;

			if (Scatter)
			{
				for (int i = 0; i < SlotMatrix.Reels * SlotMatrix.Rows; i++)
				{
					if (Symbol(i) == SlotSymbol.USpin)
						Count++;
				}
				LineWon = Count > 0;
				WinSymbol = SlotSymbol.USpin;
				return;
			}

			for (int reel = 0; reel < rows.Length; reel++)
			{
				SlotSymbol s = grid.GetValues(reel, rows[reel]);
				if (s == SlotSymbol.Blank || s == SlotSymbol.USpin)
					return;
				if (s != SlotSymbol.Wild)
					symbols.Add(s);
			}

			if (symbols.Count == 0)
				WinSymbol = SlotSymbol.Wild;
			else if (symbols.TrueForAll(s => s == symbols[0]))
				WinSymbol = symbols[0];
			else if (symbols.TrueForAll(IsSeven))
				WinSymbol = OddsTable.AnySeven;
			else if (symbols.TrueForAll(IsBar))
				WinSymbol = OddsTable.AnyBar;
			else
				return;

			Count = rows.Length;
			Win = OddsTable.GetMultiplier(WinSymbol, Count) * einsatz;
			LineWon = Win > 0;
		}


		/// <summary>
		/// Marks the line's cells in map [reel, row]: -2 a Wild, 2 on a win alert, else 1.
		/// </summary>
		public void ToSlotMap(ref int[,] map, bool clear)
		{
			Mark(ref map, clear, true);
		}

		/// <summary>
		/// As ToSlotMap, with the Wilds marked like the other cells.
		/// </summary>
		public void ToAnimationMap(ref int[,] map, bool clear)
		{
			Mark(ref map, clear, false);
		}

		private void Mark(ref int[,] map, bool clear, bool wild)
		{
			if (clear)
				System.Array.Clear(map, 0, map.Length);

			int value = WinAlert ? 2 : 1;

			for (int reel = 0; reel < SlotMatrix.Reels; reel++)
			{
				for (int row = 0; row < SlotMatrix.Rows; row++)
				{
					SlotSymbol s = grid.GetValues(reel, row);

					if (Scatter ? s == SlotSymbol.USpin : rows[reel] == row)
						map[reel, row] = wild && s == SlotSymbol.Wild ? -2 : value;
				}
			}
		}
	}
}
