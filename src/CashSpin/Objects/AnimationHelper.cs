/*
 * Static lookups from slot animation types to asset names and frame counts, and from a winning
 * symbol to its animation type.
 */
using CashSpin.Logic;

namespace CashSpin.Objects
{
	public class AnimationHelper
	{
		private static string[] names = new string[10]
		{
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			""
		};

		private static SlotAnimationType[,] symbolMap = new SlotAnimationType[7, 2]
		{
			{
				SlotAnimationType.Wild,
				SlotAnimationType.Wild
			},
			{
				SlotAnimationType.SevenRed,
				SlotAnimationType.SevenRed
			},
			{
				SlotAnimationType.SevenBlue,
				SlotAnimationType.SevenBlue
			},
			{
				SlotAnimationType.SevenGreen,
				SlotAnimationType.SevenGreen
			},
			{
				SlotAnimationType.Bar5,
				SlotAnimationType.Bar5
			},
			{
				SlotAnimationType.Bar,
				SlotAnimationType.Bar
			},
			{
				SlotAnimationType.FreeGames,
				SlotAnimationType.FreeGames
			}
		};

		private static int[] frames = new int[9]
		{
			0,
			15,
			15,
			15,
			15,
			15,
			15,
			15,
			15
		};

		/// <summary>
		/// The enum value is shifted by one before indexing, so a type with value 0 reads the
		/// second entry.
		/// </summary>
		public static string AnimationAssetName(SlotAnimationType type)
		{
			return names[(int)(type + 1)];
		}

		public static int AnimationFrameCount(SlotAnimationType type)
		{
			// This uses the same shift as the asset names, so value 0 reads frames[1], which is
			// 15.
			return frames[(int)(type + 1)];
		}

		public static SlotAnimationType WinPatternToType(SlotSymbol symbol, bool large)
		{
			// The symbol's numeric value picks the row and the size flag picks the column. Every
			// row holds the same type in both columns.
			return symbolMap[(int)symbol, large ? 1 : 0];
		}

		public static SlotAnimationType WinPatternToType(SlotSymbol symbol, int winCount)
		{
			// Five or more winning symbols select the large column.
			return WinPatternToType(symbol, winCount > 4);
		}
	}
}
