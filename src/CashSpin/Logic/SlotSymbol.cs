using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

using CashSpin.Objects;




namespace CashSpin.Logic
{
	/// <summary>
	/// Symbole die auf der Walze sind, fuer die Chance-Taste sind die Karten
	/// </summary>
	public enum SlotSymbol
	{
		/// <summary>
		/// Blank is -1 so the real symbols start at 0 and can index arrays.
		/// </summary>
		Blank = -1,
		Wild,
		SevenRed,
		SevenBlue,
		SevenGreen,
		Bar,
		Bar5,
		USpin
	}
}
