using System;
using Microsoft.Xna.Framework;




namespace RENNONEX.Core.Animation
{
	/// <summary>
	/// Effektklasse, die die uebergebene Rectangleklasse staucht (oder streckt) wodurch ein Pulseffekt entsteht.
	/// </summary>
	internal class StretchAnimation : TimeBasedAnimation
	{
		private Vector2 stretch;


		/// <summary>
		/// Effekt starten
		/// </summary>
		public void Start(Vector2 stretch, TimeSpan duration, int dir)
		{
			this.stretch = stretch;

			this.Start(duration, dir);
		}


		/// <summary>
		/// Effekt
		/// </summary>
		public Rectangle StretchedRect(Rectangle rect)
		{
			// Once the animation has ended the rectangle is returned unchanged, so the pulse never
			// leaves a lasting size change.
			if (Enabled)
				return this.CalcStretchedRectangle(rect);

			return rect;
		}


		protected Rectangle CalcStretchedRectangle(Rectangle rect)
		{
			Rectangle result = rect;
			// The inflate amount is a fraction of the rectangle's own size, so the stretch factor
			// is relative: a 200x100 rect with stretch (-0.02, 0.03) ends at -4 and +3 pixels per
			// side.
			Vector2 between = new Vector2(rect.Width * stretch.X, rect.Height * stretch.Y);

			// SmoothStep eases the amount in and out over Position, so the pulse starts and ends
			// gently instead of linearly.
			between.X = MathHelper.SmoothStep(0, between.X, this.Position);
			between.Y = MathHelper.SmoothStep(0, between.Y, this.Position);

			// Inflate grows each side by the given amount, so the rect changes by twice that in
			// total and stays centred; a negative value shrinks it.
			result.Inflate((int)between.X, (int)between.Y);

			return result;
		}


		protected override void DoUpdateAnimation(GameTime gameTime)
		{
		}
	}
}
