namespace CashSpin.Logic
{
	/// <summary>
	/// Line pays in times the bet. Besides the SlotSymbol values, 7 is any mix of sevens and 8 any
	/// mix of bars.
	/// </summary>
	public static class OddsTable
	{
		public const SlotSymbol AnySeven = (SlotSymbol)7;
		public const SlotSymbol AnyBar = (SlotSymbol)8;

		private static readonly int[] multiplier = { 100, 50, 25, 15, 4, 10, 0, 5, 2 };


		public static int GetMultiplier(SlotSymbol symbol, int count)
		{
			if (count != 3 || symbol < SlotSymbol.Wild || (int)symbol >= multiplier.Length)
				return 0;

			return multiplier[(int)symbol];
		}
	}
}
