using System;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Animation;

namespace CashSpin.Objects
{
	/// <summary>
	/// The stopper's glow: Start fades Position up and back down; with Loop it pulses again until
	/// Loop is cleared.
	/// </summary>
	public class WheelStopperState
	{
		private TimeBasedAnimation animation = new TimeBasedAnimation();
		private bool enabled;

		public bool Loop { get; set; }

		public bool Enabled
		{
			get { return enabled; }
		}

		public float Position
		{
			get { return animation.Position; }
		}

		public void Start()
		{
			animation.Start(TimeSpan.FromMilliseconds(300), 1);
			enabled = true;
		}

		public void Update(GameTime gameTime)
		{
			if (!enabled)
				return;

			animation.Update(gameTime);

			if (!animation.Enabled)
			{
				if (animation.Direction > 0)
					animation.Start(TimeSpan.FromMilliseconds(300), -1);
				else if (Loop)
					animation.Start(TimeSpan.FromMilliseconds(300), 1);
				else
					enabled = false;
			}
		}
	}
}
