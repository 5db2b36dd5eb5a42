using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;




namespace RENNONEX.Core.Objects
{
	/// <summary>
	/// Button in der Ladder-Screen-Widget ('collect', 'gamble')
	/// </summary>
	internal enum LadderButtonType
	{
		/// <summary>
		/// The two buttons of the ladder screen.
		/// </summary>
		Gamble,
		Collect
	}
}
