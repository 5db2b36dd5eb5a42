/*
 * Names the states the slot machine can be in; Ready, the first member, is the value of an unset
 * field.
 */
using CashSpin.Logic;
using CashSpin.Objects;
using RENNONEX.Core.Timer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Animation;




namespace CashSpin.Reels
{
	/// <summary>
	/// Mögliche Zustände der Slot-Maschine
	/// </summary>
	public enum SlotMachineState
	{
		Ready,
		Starting,
		Spinning,
		Finished,
		Animation,
	}
}
