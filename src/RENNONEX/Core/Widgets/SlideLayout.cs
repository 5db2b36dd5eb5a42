/*
 * Declares a slide axis and two event argument types carrying an active flag or a new index; each
 * stores its value in a readonly field set only by the constructor.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Animation;




namespace RENNONEX.Core.Widgets
{
	public enum SlideDirection
	{
		SlideVertical,
		SlideHorizontal,
	}


	public class WidgetActiveEventArgs : EventArgs
	{
		public readonly bool Active;

		public WidgetActiveEventArgs(bool active)
		{
			this.Active = active;

		}
	}


	public class WidgetNewIndexEventArgs : EventArgs
	{
		public readonly int Index;

		public WidgetNewIndexEventArgs(int index)
		{
			this.Index = index;

		}
	}
}
