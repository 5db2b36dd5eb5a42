/*
 * Names the screen-level states of the game, including separate loading states for the card
 * gamble, pay table, wheel and menu screens.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using CashSpin.Reels;
using RENNONEX.Core.Widgets;



namespace CashSpin.GameScreens
{
	/// <summary>
	/// Spielstati
	/// </summary>
	public enum GameState
	{
		/// <summary>
		/// Normal is the first member, so it is the value of an unset GameState field.
		/// </summary>
		Normal,
		Choose,
		GambleCards,
		GameStarted,
		Collect,
		PayTable,
		GambleCardsLoading,
		PayTableLoading,
		Exiting,
		FeatureStart,
		FeatureEnd,
		FeatureRetrigger,
		Refilling,
		WheelLoading,
		Wheel,
		WheelFinished,
		MenuLoading,
		Menu,
        RefillStarted
	}
}
