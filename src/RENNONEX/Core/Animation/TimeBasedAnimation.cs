using System;
using Microsoft.Xna.Framework;




namespace RENNONEX.Core.Animation
{
	/// <summary>
	/// Runs Position from 0 to 1 (direction 1) or from 1 to 0 (direction -1) over a time span; at
	/// the end Position holds the end value and Enabled turns false.
	/// </summary>
	public class TimeBasedAnimation
	{
		private TimeSpan duration;
		private TimeSpan elapsed;


		public bool Enabled { get; private set; }
		public float Position { get; private set; }
		public int Direction { get; private set; }


		public void Start(TimeSpan duration, int direction)
		{
			this.duration = duration;
			this.elapsed = TimeSpan.Zero;
			Direction = direction;
			Position = direction < 0 ? 1f : 0f;
			Enabled = true;
		}


		public void Stop()
		{
			Enabled = false;
		}


		public void Update(GameTime gameTime)
		{
			if (!Enabled)
				return;

			elapsed += gameTime.ElapsedGameTime;
			float progress = duration.Ticks <= 0 ? 1f : MathHelper.Clamp((float)elapsed.Ticks / duration.Ticks, 0f, 1f);
			Position = Direction < 0 ? 1f - progress : progress;

			DoUpdateAnimation(gameTime);

			if (progress >= 1f)
				Enabled = false;
		}


		protected virtual void DoUpdateAnimation(GameTime gameTime)
		{
		}
	}
}
