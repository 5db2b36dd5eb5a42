/*
 * Horizontal text alignment for the UI namespace: left, centre or right.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;



namespace RENNONEX.Core.UI
{
	public enum TextAlignment
	{
		taLeft,
		taCenter,
		taRight
	}
}
