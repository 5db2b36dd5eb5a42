namespace CashSpin.Reels
{
	/// <summary>
	/// Size of one symbol frame and the rows a reel holds (the reel window shows two and a half).
	/// </summary>
	public static class ReelInfo
	{
		public const int Width = 300;
		public const int Height = 200;
		public const int ReelCount = 4;
		public const float Scale = 1f;
	}
}
