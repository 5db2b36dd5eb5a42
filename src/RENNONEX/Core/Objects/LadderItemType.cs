/*
 * Distinguishes the two kinds of ladder entries, a number and a playoff.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;




namespace RENNONEX.Core.Objects
{
	internal enum LadderItemType
	{
		Number,
		Playoff
	}
}
