/*
 * The same three alignments as the UI enum, declared again for UI2.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;



namespace RENNONEX.Core.UI2
{
	public enum TextAlignment
	{
		taLeft,
		taCenter,
		taRight
	}
}
