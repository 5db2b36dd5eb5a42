/*
 * Timed frame stepper for a slot symbol animation; subclasses load and draw it. Update advances
 * animationIndex at a fixed 12 frames per second, after an optional start delay. For Loop it wraps
 * back to LoopAt with an optional pause; for any other type it stops and raises OnFinished. The
 * Scale setter precomputes an offset that keeps the scaled image centred in Width by Height.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Timer;
using System;

namespace CashSpin.Objects
{
	public class SlotAnimation
	{
		internal int animationIndex;

		internal int animationFrameCount;

		internal int animationFramesPerSecond;

		internal float elapsedTime;

		internal bool isLoaded;

		internal bool animation;

		internal Vector2 scaleOffset = Vector2.Zero;

		private bool enabled;

		private bool loop;

		private float scale = 1f;

		public int LoopAt;

		public TimeSpan LoopWait = TimeSpan.Zero;

		public int Width;

		public int Height;

		public int StartIndex;

		public float Rotation;

		public TimeSpan StartDelay = TimeSpan.Zero;

		internal SimpleTimer loopwait = new SimpleTimer();

		internal SimpleTimer startWait = new SimpleTimer();

		public SlotAnimationType SlotAniType;

		public virtual bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				// Only a change resets the index to StartIndex and the elapsed time. animation
				// mirrors the new value, and Update later clears enabled once animation has
				// stopped.
				if (enabled != value)
				{
					enabled = value;
					animationIndex = StartIndex;
					elapsedTime = 0f;
					loop = false;
					animation = value;
					if (StartDelay != TimeSpan.Zero)
					{
						startWait.Start(StartDelay);
					}
				}
			}
		}

		public bool IsLoaded => isLoaded;

		public int DrawOffsetX
		{
			get;
			set;
		}

		public int DrawOffsetY
		{
			get;
			set;
		}

		public AnimationType Type
		{
			get;
			set;
		}

		public bool IsAnimating => animation;

		public float Scale
		{
			get
			{
				return scale;
			}
			set
			{
				if (scale != value)
				{
					scale = value;
					// Offset = Width/2 - Width*Scale/2, with Width/2 in integer arithmetic; both
					// branches compute the same thing. Width 100 gives 25 at scale 0.5 and -50 at
					// scale 2. Set Width and Height before Scale, because later changes do not
					// recompute the offset.
					if (scale != 1f)
					{
						if (scale < 1f)
						{
							scaleOffset.X = Width / 2 - Width * Scale / 2f;
							scaleOffset.Y = Height / 2 - Height * Scale / 2f;
						}
						else
						{
							scaleOffset.X = -(Width * Scale / 2f - Width / 2);
							scaleOffset.Y = -(Height * Scale / 2f - Height / 2);
						}
					}
					else
					{
						scaleOffset = Vector2.Zero;
					}
				}
			}
		}

		public event EventHandler OnFinished;

		public SlotAnimation(int frameCount, SlotAnimationType slotanitype)
		{
			animationFramesPerSecond = 12;
			animationFrameCount = frameCount;
			Type = AnimationType.Loop;
			SlotAniType = slotanitype;
		}

		public virtual void Update(GameTime gameTime)
		{
			if (Enabled)
			{
				if (animation)
				{
					if (StartDelay != TimeSpan.Zero)
					{
						startWait.Update(gameTime);
						if (startWait.Enabled)
						{
							return;
						}
					}
					loopwait.Update(gameTime);
					// After a loop wrap with LoopWait set, frames are held while that timer runs.
					if (!loopwait.Enabled)
					{
						elapsedTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
						// Frame length uses integer division, 1000 / 12 = 83 ms. Elapsed time is
						// reset after each step, so any excess is dropped.
						if (elapsedTime >= 1000 / animationFramesPerSecond)
						{
							animationIndex++;
							// The step onto index frameCount - 1 counts as the end. With 15
							// frames, Loop replaces index 14 with LoopAt at once, while other
							// types keep 14 and stop.
							if (animationIndex >= animationFrameCount - 1)
							{
								if (Type == AnimationType.Loop)
								{
									if (!loop)
									{
										loop = true;
									}
									if (loop)
									{
										animationIndex = LoopAt;
										if (LoopWait > TimeSpan.Zero)
										{
											loopwait.Start(LoopWait);
										}
									}
									else
									{
										animationIndex = 0;
									}
								}
								else
								{
									animation = false;
									if (this.OnFinished != null)
									{
										this.OnFinished(this, EventArgs.Empty);
									}
								}
							}
							elapsedTime = 0f;
						}
					}
				}
				else
				{
					// Clears the field directly, bypassing the setter's reset, after a non-looping
					// run has finished.
					enabled = false;
				}
			}
		}

		public virtual void LoadContent(ContentManager content)
		{
		}

		public virtual void ReleaseContent()
		{
			isLoaded = false;
		}

		public virtual void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, float scale, bool batch)
		{
		}
	}
}
