/*
 * Builds the animation for a type: FreeGames gets a scatter animation, which also takes the
 * graphics device, and any other type gets a symbol animation. Both receive the type cast
 * numerically to a symbol.
 */
using CashSpin.Reels;
using RENNONEX.Core.Interfaces;

namespace CashSpin.Objects
{
	public class AnimationFactory
	{
		public static SlotAnimation CreateAnimation(SlotAnimationType type, IWidgetManager manager, Slotmachine slotmachine)
		{
			if (type == SlotAnimationType.FreeGames)
			{
				return new ScatterWinAnimation((Logic.SlotSymbol)type, slotmachine, type, manager.Game.GraphicsDevice);
			}
			return new SymbolWinAnimation((Logic.SlotSymbol)type, slotmachine, type);
		}
	}
}
