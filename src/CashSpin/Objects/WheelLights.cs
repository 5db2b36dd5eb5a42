using System;
using Microsoft.Xna.Framework;

namespace CashSpin.Objects
{
	/// <summary>
	/// The 14 light pairs along the winning segment, lit one after another from the hub outward.
	/// </summary>
	public class WheelLights
	{
		private WheelLightState[] items = new WheelLightState[14];

		public WheelLights()
		{
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = new WheelLightState();
				items[i].Delay = TimeSpan.FromMilliseconds(40 * i);
			}
		}

		/// <summary>
		/// True while any light still runs.
		/// </summary>
		public bool Enabled
		{
			get
			{
				foreach (WheelLightState item in items)
				{
					if (item.Enabled)
						return true;
				}
				return false;
			}
		}

		public WheelLightState Item(int index)
		{
			return items[index];
		}

		public void Start()
		{
			foreach (WheelLightState item in items)
				item.Start();
		}

		public void Stop()
		{
			foreach (WheelLightState item in items)
				item.Stop();
		}

		public void Update(GameTime gameTime)
		{
			foreach (WheelLightState item in items)
				item.Update(gameTime);
		}
	}
}
