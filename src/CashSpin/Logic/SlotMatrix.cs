using System;

using CashSpin.Reels;
using RENNONEX.Core.RNG;

namespace CashSpin.Logic
{
	/// <summary>
	/// One spin's result: per reel its stop on the strip (ReelIndex), the four symbols drawn from
	/// row 0 to row 3, and whether it stopped half a symbol lower (IsBlank).
	/// </summary>
	public class SlotMatrix
	{
		public const int Reels = 3;
		public const int Rows = 3;

		private readonly SlotSymbol[,] values;
		private readonly bool[] blank = new bool[Reels];

		public int[] ReelIndex = new int[Reels];


		public SlotMatrix()
			: this(ReelInfo.ReelCount)
		{
		}

		private SlotMatrix(int rows)
		{
			values = new SlotSymbol[Reels, rows];
		}


		public SlotSymbol GetValues(int reel, int row)
		{
			return values[reel, row];
		}

		public void SetValues(int reel, int row, SlotSymbol symbol)
		{
			values[reel, row] = symbol;
		}

		public bool IsBlank(int reel)
		{
			return blank[reel];
		}

		public void SetBlank(int reel, bool value)
		{
			blank[reel] = value;
		}

		/// <summary>
		/// Whether the reel shows a USpin in the reel window.
		/// </summary>
		public bool HasScatter(int reel)
		{
			SlotMatrix grid = Normalize();
			for (int row = 0; row < Rows; row++)
			{
				if (grid.GetValues(reel, row) == SlotSymbol.USpin)
					return true;
			}
			return false;
		}

		public int ScatterCount
		{
			get
			{
				SlotMatrix grid = Normalize();
				int count = 0;
				for (int reel = 0; reel < Reels; reel++)
				{
					for (int row = 0; row < Rows; row++)
					{
						if (grid.GetValues(reel, row) == SlotSymbol.USpin)
							count++;
					}
				}
				return count;
			}
		}

		public void CopyTo(SlotMatrix matrix)
		{
			Array.Copy(values, matrix.values, values.Length);
			Array.Copy(blank, matrix.blank, blank.Length);
			Array.Copy(ReelIndex, matrix.ReelIndex, ReelIndex.Length);
		}

		/// <summary>
		/// Picks each reel's stop and whether it rests half a symbol lower; the stop symbol is row 1.
		/// </summary>
		public void Generate(PARS pars, bool feature, bool teaser, bool force)
		{
			for (int reel = 0; reel < Reels; reel++)
			{
				int stop = CasinoRNG.GetNumberRange(0, pars.StripLength(reel));

				ReelIndex[reel] = stop;
				blank[reel] = CasinoRNG.GetNumberRange(0, 2) == 1;

				for (int row = 0; row < values.GetLength(1); row++)
					values[reel, row] = pars.Symbol(reel, stop + row - 1);
			}
		}

		/// <summary>
		/// The 3x3 payline grid [reel, row] the window shows: a reel resting on the row line shows
		/// its rows 1 and 2 on the top and bottom paylines with Blank between; a reel half a symbol
		/// lower shows its row 1 on the middle payline with Blank above and below.
		/// </summary>
		public SlotMatrix Normalize()
		{
			SlotMatrix grid = new SlotMatrix(Rows);

			for (int reel = 0; reel < Reels; reel++)
			{
				grid.blank[reel] = blank[reel];
				grid.ReelIndex[reel] = ReelIndex[reel];

				if (blank[reel])
				{
					grid.values[reel, 0] = SlotSymbol.Blank;
					grid.values[reel, 1] = values[reel, 1];
					grid.values[reel, 2] = SlotSymbol.Blank;
				}
				else
				{
					grid.values[reel, 0] = values[reel, 1];
					grid.values[reel, 1] = SlotSymbol.Blank;
					grid.values[reel, 2] = values[reel, 2];
				}
			}

			return grid;
		}
	}
}
