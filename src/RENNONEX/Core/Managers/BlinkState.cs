using System;

using Microsoft.Xna.Framework;

using RENNONEX.Core.Interfaces;




namespace RENNONEX.Core.Managers
{
	/// <summary>
	/// The shared on/off blink the manager advances: State flips every half period while Enabled,
	/// StatePosition runs 0..1 within each half.
	/// </summary>
	public class BlinkState : IBlinkState
	{
		private static readonly TimeSpan HalfPeriod = TimeSpan.FromMilliseconds(400);
		private TimeSpan elapsed;


		public bool Enabled { get; set; }
		public bool State { get; private set; }
		public float StatePosition { get { return (float)(elapsed.TotalMilliseconds / HalfPeriod.TotalMilliseconds); } }


		public void Update(GameTime gameTime)
		{
			if (!Enabled)
			{
				State = false;
				elapsed = TimeSpan.Zero;
				return;
			}

			elapsed += gameTime.ElapsedGameTime;
			while (elapsed >= HalfPeriod)
			{
				elapsed -= HalfPeriod;
				State = !State;
			}
		}
	}
}
