using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Animation;




namespace CashSpin.Objects
{
	/// <summary>
	/// Animationstypen, die fuer Gewinne da sind.
	/// Sie werden den Symbolen zugeordnet.
	/// </summary>
	public enum SlotAnimationType
	{
		/// <summary>
		/// None is -1 so the animated symbols start at 0; Bar5 and Bar are in the opposite order
		/// from SlotSymbol.
		/// </summary>
		None = -1,
		Wild,
		SevenRed,
		SevenBlue,
		SevenGreen,
		Bar5,
		Bar,
		FreeGames
	}
}
