/*
 * Drives a frame counter for a widget from elapsed game time, and subclasses supply the
 * UpdateAnimation and DrawAnimation hooks. While enabled, Update turns the seconds since enabling
 * into a frame index and calls UpdateAnimation whenever that index changes. Draw calls
 * DrawAnimation once an index has been reached. RunOnce disables itself when the index wraps, and
 * StopAt disables it on a chosen frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;

namespace CashSpin.Objects
{
	public class Animation : Widget
	{
		private bool enabled;

		private int animationFrameCount;

		private int animationFramesPerSecond;

		private AnimationType animationType = AnimationType.Loop;

		internal int animationIndex;

		private int totalAnimationFrames;

		private int stopAtIndex;

		private bool stoppingAt;

		private float time;

		public int AnimationFrameCount
		{
			get
			{
				return animationFrameCount;
			}
			set
			{
				animationFrameCount = value;
			}
		}

		public int AnimationFramesPerSecond
		{
			get
			{
				return animationFramesPerSecond;
			}
			set
			{
				animationFramesPerSecond = value;
			}
		}

		public AnimationType AnimationType
		{
			get
			{
				return animationType;
			}
			set
			{
				animationType = value;
			}
		}

		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				// Only a real change resets the state. animationIndex -1 keeps Draw idle until the
				// first Update computes a frame.
				if (enabled != value)
				{
					enabled = value;
					totalAnimationFrames = 0;
					animationIndex = -1;
					stopAtIndex = 0;
					stoppingAt = false;
					time = 0f;
				}
			}
		}

		public int X
		{
			get;
			set;
		}

		public int Y
		{
			get;
			set;
		}

		public Animation(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
		}

		public override void Update(GameTime gameTime)
		{
			if (Enabled)
			{
				time += (float)gameTime.ElapsedGameTime.TotalSeconds;
				int previousIndex = animationIndex;
				// The frame is the number of whole frames elapsed, modulo the count: 12 fps, 15
				// frames and 1.5 s give 18 % 15 = 3. A frame count of zero throws
				// DivideByZeroException.
				animationIndex = (int)(time * animationFramesPerSecond) % animationFrameCount;
				totalAnimationFrames += (int)(time * animationFramesPerSecond / AnimationFrameCount);
				if (animationType == AnimationType.RunOnce)
				{
					// A wrap, where the index is smaller than before, ends a RunOnce pass.
					// Disabling resets the state, and after that the index is set one past the
					// last frame.
					Enabled = (previousIndex <= animationIndex);
					if (!Enabled)
					{
						animationIndex = AnimationFrameCount;
						UpdateAnimation(gameTime, animationIndex);
					}
				}
				if (stoppingAt)
				{
					Enabled = (animationIndex != stopAtIndex);
				}
				if (previousIndex != animationIndex)
				{
					UpdateAnimation(gameTime, animationIndex);
				}
			}
			base.Update(gameTime);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if (enabled && animationIndex >= 0)
			{
				DrawAnimation(spriteBatch);
			}
			base.Draw(spriteBatch);
		}

		protected virtual void UpdateAnimation(GameTime gameTime, int animationFrame)
		{
		}

		protected virtual void DrawAnimation(SpriteBatch spriteBatch)
		{
		}

		/// <summary>
		/// Changing Enabled clears this request, so call it after enabling. Each later Update
		/// disables the widget once the computed index equals the given one.
		/// </summary>
		public void StopAt(int animationIndex)
		{
			stoppingAt = true;
			stopAtIndex = animationIndex;
		}
	}
}
