using CashSpin.Logic;

namespace CashSpin.Reels
{
	public static class WinLineHelper
	{
		/// <summary>
		/// Milliseconds for the win lines to play once: WinLines shows each for 800 ms.
		/// </summary>
		public static float WinAnimationDuration(PayLines payLines)
		{
			return payLines.WinCount * 800f;
		}
	}
}
