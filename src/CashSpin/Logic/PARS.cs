using System;

namespace CashSpin.Logic
{
	/// <summary>
	/// The reel strips: each reel a ring of symbols, one per frame. USpin (the scatter) sits on the
	/// third reel only. The first reel holds mostly sevens and the second mostly bars, so that the
	/// lines pay back about 0.7 of the bet; a USpin shows in about one spin of 26.
	/// </summary>
	public class PARS
	{
		private static readonly SlotSymbol W = SlotSymbol.Wild, R = SlotSymbol.SevenRed, B = SlotSymbol.SevenBlue,
			G = SlotSymbol.SevenGreen, X = SlotSymbol.Bar, X5 = SlotSymbol.Bar5, U = SlotSymbol.USpin;

		private static readonly SlotSymbol[][] strips =
		{
			new[] { B, B, G, G, B, B, R, R, R, R, G, R, R, B, X, G },
			new[] { X5, X, X5, X5, X5, X, X, X, X, X5, X, X5, X, G, X, X5, X, X5, X },
			new[] { R, X, R, X, X, X5, X5, R, R, G, X5, B, B, W, X, X, X, X5, R, B, X, U, X5, R, X, G, X5, G, X5, X5, X5, X5, R, X5, X5, G, R, B, X },
		};

		private SlotSymbol[][] reels;


		public int ReelCount { get { return reels.Length; } }
		public int Rows { get; private set; }


		public void Initialize(int reels, int rows)
		{
			this.reels = new SlotSymbol[reels][];
			for (int i = 0; i < reels; i++)
				this.reels[i] = strips[i % strips.Length];
			Rows = rows;
		}


		public int StripLength(int reel)
		{
			return reels[reel].Length;
		}


		/// <summary>
		/// The symbol at a strip position, wrapping around the ring.
		/// </summary>
		public SlotSymbol Symbol(int reel, int index)
		{
			SlotSymbol[] strip = reels[reel];
			return strip[((index % strip.Length) + strip.Length) % strip.Length];
		}


		/// <summary>
		/// Fills stripe with the reel's strip around the stop reelIndex, which lands at stripe[5]
		/// (the reel's row 1 when it comes to rest on stripe[4..7]). A negative reelIndex picks a
		/// stop first.
		/// </summary>
		public void GenerateStripe(int[] stripe, int reel, int reelCount, ref int reelIndex)
		{
			if (reelIndex < 0)
				reelIndex = RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(0, StripLength(reel));

			for (int i = 0; i < stripe.Length; i++)
				stripe[i] = (int)Symbol(reel, reelIndex + i - 5);
		}
	}
}
