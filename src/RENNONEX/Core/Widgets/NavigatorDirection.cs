/*
 * Internal left or right direction for a navigator.
 */
using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;




namespace RENNONEX.Core.Widgets
{
	internal enum NavigatorDirection
	{
		Left,
		Right
	}
}
