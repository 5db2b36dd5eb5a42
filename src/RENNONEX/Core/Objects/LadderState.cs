/*
 * Names the ladder's states; None, the first member, is the value of an unset field.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using RENNONEX.Core.Interfaces;

using UI2 = RENNONEX.Core.UI2;




namespace RENNONEX.Core.Objects
{
	internal enum LadderState
	{
		None,
		Switch,
		Playoff,
		GameOver,
		Collect,
		TopWin
	}
}
