using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Animation;




namespace CashSpin.Objects
{
	/// <summary>
	/// Die Win-Texttypen, die im Hintergrund eingebelnedet werden koennen
	/// </summary>
	public enum WinTextType
	{
		/// <summary>
		/// Win texts shown in the background, one per win class.
		/// </summary>
		FiveOfAKind,
		BigWin,
		SuperBigWin,
	}
}
