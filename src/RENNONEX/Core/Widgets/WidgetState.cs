/*
 * Public widget transition states; the members match the internal Widget2State, but the two are
 * separate types and need a cast to convert.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;

using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Animation;




namespace RENNONEX.Core.Widgets
{
	public enum WidgetState
	{
		TransitionOn,
		Active,
		TransitionOff,
		Hidden
	}
}
