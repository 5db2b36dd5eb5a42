using System.Collections.Generic;

using CashSpin.Objects;
using CashSpin.Reels;

namespace CashSpin.Logic
{
	/// <summary>
	/// The 27 paylines of the 3x3 window (every way through one row per reel, numbered as
	/// LinePositions draws them) and the scatter line after them.
	/// </summary>
	public class PayLines
	{
		/// <summary>
		/// The row on reel 1, 2 and 3 of lines 1 to 27 (0 top, 1 middle, 2 bottom).
		/// </summary>
		private static readonly int[][] lineRows =
		{
			new[] { 1, 1, 1 }, new[] { 0, 0, 0 }, new[] { 2, 2, 2 }, new[] { 0, 1, 2 }, new[] { 2, 1, 0 },
			new[] { 0, 1, 1 }, new[] { 2, 1, 1 }, new[] { 1, 0, 0 }, new[] { 1, 2, 2 }, new[] { 0, 1, 0 },
			new[] { 2, 1, 2 }, new[] { 1, 2, 1 }, new[] { 1, 0, 1 }, new[] { 2, 2, 1 }, new[] { 0, 0, 1 },
			new[] { 0, 2, 0 }, new[] { 2, 0, 2 }, new[] { 0, 0, 2 }, new[] { 2, 2, 0 }, new[] { 0, 2, 2 },
			new[] { 2, 0, 0 }, new[] { 1, 1, 0 }, new[] { 1, 1, 2 }, new[] { 0, 2, 1 }, new[] { 1, 0, 2 },
			new[] { 1, 2, 0 }, new[] { 2, 0, 1 }
		};

		private readonly List<PayLine> lines = new List<PayLine>();
		private int lineWin;


		public PayLines()
		{
			for (int i = 0; i < lineRows.Length; i++)
				lines.Add(new PayLine(i + 1, lineRows[i]));
			lines.Add(new PayLine(lineRows.Length + 1, null));
		}


		public int Count { get { return lines.Count; } }
		public PayLine this[int index] { get { return lines[index]; } }
		public int Einsatz { get; set; }
		/// <summary>
		/// While the free games run every win counts twice.
		/// </summary>
		public bool Feature { get; set; }
		public int WheelWin { get; set; }
		public int WinCount { get; private set; }
		public int MaxWinCount { get; private set; }
		public bool ScatterWin { get { return lines[lines.Count - 1].LineWon; } }
		public int ScatterCount { get { return lines[lines.Count - 1].Count; } }
		/// <summary>
		/// A line win of at least 20 times the bet.
		/// </summary>
		public bool WinAlert { get; private set; }


		public void CalculateWinning(SlotMatrix matrix)
		{
			SlotMatrix grid = matrix.Normalize();

			lineWin = 0;
			WinCount = 0;
			MaxWinCount = 0;

			foreach (PayLine line in lines)
			{
				line.Calculate(grid, Einsatz);
				if (line.LineWon)
				{
					lineWin += line.Win;
					WinCount++;
					if (line.Count > MaxWinCount)
						MaxWinCount = line.Count;
				}
			}

			WinAlert = lineWin >= 20 * Einsatz && lineWin > 0;

			foreach (PayLine line in lines)
				line.WinAlert = WinAlert && line.LineWon;
		}

		/// <summary>
		/// Lines, scatter and wheel win, doubled while Feature.
		/// </summary>
		public int CalcTotalWin()
		{
			return (lineWin + WheelWin) * (Feature ? 2 : 1);
		}

		public List<PayLine> GetWinLines()
		{
			return lines.FindAll(line => line.LineWon);
		}

		public void ToSlotMap(ref int[,] map)
		{
			System.Array.Clear(map, 0, map.Length);
			foreach (PayLine line in GetWinLines())
				line.ToSlotMap(ref map, false);
		}

		public void ToAnimationMap(ref int[,] map)
		{
			System.Array.Clear(map, 0, map.Length);
			foreach (PayLine line in GetWinLines())
				line.ToAnimationMap(ref map, false);
		}

		/// <summary>
		/// The animation types the won cells need, each once.
		/// </summary>
		public void ToAnimationList(List<SlotAnimationType> list, Slotmachine slotmachine)
		{
			int[,] map = new int[SlotMatrix.Reels, SlotMatrix.Rows];
			SlotMatrix grid = slotmachine.StopValues.Normalize();

			ToAnimationMap(ref map);

			for (int reel = 0; reel < SlotMatrix.Reels; reel++)
			{
				for (int row = 0; row < SlotMatrix.Rows; row++)
				{
					if (map[reel, row] == 0)
						continue;

					SlotAnimationType type = AnimationHelper.WinPatternToType(grid.GetValues(reel, row), false);
					if (type != SlotAnimationType.None && !list.Contains(type))
						list.Add(type);
				}
			}
		}
	}
}
