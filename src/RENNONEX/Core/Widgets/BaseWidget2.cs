/*
 * Declares a public slide axis and an internal set of transition states: on, active, off and
 * hidden.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;

using RENNONEX.Core.Interfaces;





namespace RENNONEX.Core.Widgets
{
	public enum Widget2SlideDirection
	{
		Horizontal,
		Vertical
	}


	internal enum Widget2State
	{
		TransitionOn,
		Active,
		TransitionOff,
		Hidden
	}
}
