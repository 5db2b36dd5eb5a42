using System;
using Microsoft.Xna.Framework;




namespace RENNONEX.Core.Timer
{
	/// <summary>
	/// A one-shot timer: Enabled while it runs, false once its time is over or it is stopped.
	/// </summary>
	public class SimpleTimer
	{
		private TimeSpan left;


		public bool Enabled { get; private set; }


		public void Start(TimeSpan time)
		{
			left = time;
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

			left -= gameTime.ElapsedGameTime;
			if (left <= TimeSpan.Zero)
				Enabled = false;
		}
	}
}
