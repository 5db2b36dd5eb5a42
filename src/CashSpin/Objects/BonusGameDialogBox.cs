using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;




namespace CashSpin.Objects
{
	/// <summary>
	/// Types der einzublendenden Dialogbox
	/// </summary>
	public enum DialogBoxType
	{
		/// <summary>
		/// Selects the dialog shown when free games start, are retriggered or end.
		/// </summary>
		FeatureStart,
		FeatureRetrigger,
		FeatureEnd
	}


	/// <summary>
	/// zu andernde Elemente
	/// </summary>
	public enum DialogElement
	{
		/// <summary>
		/// Values start at 1, so 0 never names an element.
		/// </summary>
		Twenty = 1,
		Five = 2,
		FreeGames = 3,
		Awarded = 4,
		FeatureWin = 5,
		Credits = 6,
		WinField = 7
	}
}
