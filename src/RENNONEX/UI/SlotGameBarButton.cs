/*
 * The explicit values are declared out of order but cover 0 to 8 with each used once, so they can
 * index a nine-slot array.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;




namespace RENNONEX.UI
{
	/// <summary>
	/// Glow-Button, adressierbar
	/// </summary>
	public enum SlotGameBarButton
	{
		Start = 0,
		Paytable = 8,
		Gamble = 3,
		Collect = 1,
		Autostart = 4,
		Stop = 5,
		MoreInfo = 2,
		BetInc = 6,
		BetDec = 7
	}
}
