/*
 * Drives the wheel's pointer, which springs back to rest and is pushed aside by the wheel's rim
 * points. Each frame the owner calls CheckCollision with those points and the drag direction. That
 * call first relaxes rot toward 0, then turns the arrow in small steps until its little bounding
 * circle clears every point. Draw renders sprite 2 at Position, turned 45° plus rot.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using SpriteSheetRuntime;

using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

namespace CashSpin.Objects
{
	public class WheelArrow : Widget
	{
		private Vector2 position;
		protected SpriteSheet sheet;

		public override Vector2 Position
		{
			get{ return position; }
			set{ position = value; }
		}

		/// <summary>
		/// The pointer tip sits 118 px below Position, or at (-1, 120) for a non-positive
		/// direction, and turns with the sprite. At rot 0 it lies about 83 px left of and 83 px
		/// below Position, toward the wheel.
		/// </summary>
		protected Vector2 BoundingCenter
		{
			get
			{ 
				if (bound_dir > 0)
				{
					return RotateVector2(Position + new Vector2(0, 118), MathHelper.ToRadians(45) + rot, Position);
				}
				else
				{
					return RotateVector2(Position + new Vector2(-1, 120), MathHelper.ToRadians(45) + rot, Position);
				}
			}
		}

		float rot = 0;
		float bounding_r = 6;
		int bound_dir = 0;

		public WheelArrow(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
		}

		public override void LoadContent(ContentManager content)
		{
			sheet = content.Load<SpriteSheet>("Games/Cash/Wheel/wheel");
			base.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			sheet = null;
			base.UnLoadContent();
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				spriteBatch.Draw(sheet.Texture, 
				 	Position, 
				 	sheet.SourceRectangle(2) , 
				 	FadeColor,
				 	MathHelper.ToRadians(45) + rot,
				 	new Vector2(36, 24),
				 	1.0f,
				 	SpriteEffects.None,
				 	0f);
			}
			finally
			{
				spriteBatch.End();
			}
		}
		
		protected bool Collision(Vector2[] pt, out float distance)
		{
			// Returns true at the first overlapping point, with distance then 0.1. With no
			// overlap, distance is 0.
			Vector2 center = BoundingCenter;
			foreach (Vector2 p in pt)
			{
				ContainsPoint(center, bounding_r, p, out distance);
				if (Math.Abs(distance) > 0f)
				{
					return true;
				}
			}
			distance = 0f;
			return false;
		}

		public void CheckCollision(Vector2[] pt, int dir)
		{
			// Set first so BoundingCenter uses the offset for this direction.
			bound_dir = dir;
			
			// Moves rot 0.09 rad (about 5°) toward 0 each frame and clamps at 0, so a deflected
			// arrow swings back.
			if (rot > 0)
			{
				rot -= 0.09f;
				if (rot < 0)
				{
					rot = 0;
				}
			}
			else
			{
				rot += 0.09f;
				if (rot > 0)
				{
					rot = 0;
				}
			}

			float distance;
			// Overlap reports distance 0.1, so each step is max(0.1, 0.05) = 0.1°, made negative
			// for a positive drag direction.
			while(Collision(pt, out distance))
			{
				float step = Math.Max(0.1f, distance/2f);
				if (dir > 0)
				{
					step *= -1;
				}
				rot += MathHelper.ToRadians(step);
			}
		}

		protected Vector2 RotateVector2(Vector2 point, float radians, Vector2 pivot)
		{
			float cosRadians = (float)Math.Cos(radians);
			float sinRadians = (float)Math.Sin(radians);
			
			Vector2 pt;
			pt.X = point.X - pivot.X;
			pt.Y = point.Y - pivot.Y;
			
			Vector2 returnPt;
			returnPt.X = pt.X * cosRadians - pt.Y * sinRadians + pivot.X;
			returnPt.Y = pt.X * sinRadians + pt.Y * cosRadians + pivot.Y;

			return returnPt;
		}

		private bool ContainsPoint(Vector2 centre, float radius, Vector2 toTest)
		{
			float width = Math.Abs(toTest.X - centre.X);
			float height = Math.Abs(toTest.Y - centre.Y);

			float distance = (float)Math.Sqrt(
				width * width +
				height * height);

			return radius >= distance;
		}

		private bool ContainsPoint(Vector2 centre, float radius, Vector2 toTest, out float distance)
		{
			distance = 0f;

			// Spheres of radius r and 1 overlap when their centres are at most r + 1 apart, 7 px
			// for the arrow. Collision uses only the overlap and the 0.1 reported with it.
			BoundingSphere sphere = new BoundingSphere(new Vector3(centre, 0f), radius);
			BoundingSphere point = new BoundingSphere(new Vector3(toTest, 0f), 1f);

			bool intersect = false;
			sphere.Intersects(ref point, out intersect);
			if (intersect)
			{
				float width = Math.Abs(toTest.X - centre.X);
				float height = Math.Abs(toTest.Y - centre.Y);
				float w = width * width + height * height;

				distance = (float)Math.Sqrt(w);

				if (distance < 0)
				{
					distance = -0.1f;
				}
				else
				{
					distance = 0.1f;
				}
			}
			return intersect;
		}



	}
}
