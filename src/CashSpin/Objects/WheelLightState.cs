/*
 * Runs one light's pulse. After Delay, scale animates up from 0 over 100 ms, holds at 1 for 100
 * ms, then animates for 250 ms in the -1 direction. It ends with scale 0 and Enabled false until
 * Start is called again. Update must be called every frame to move it along.
 */
using System;
using Microsoft.Xna.Framework;

using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Timer;

namespace CashSpin.Objects
{
	public class WheelLightState
	{
		private float scale;
		private float fade;
		private bool enabled;
		private TimeSpan delay;
		TimeBasedAnimation aniScale = new TimeBasedAnimation();
		TimeBasedAnimation aniFade = new TimeBasedAnimation();
		SimpleTimer timer = new SimpleTimer();

		int _state = -1;
		
		public float Scale
		{
			get
			{
				return scale;
			}
		}
		
		public TimeSpan Delay
		{
			get
			{
				return delay;
			}
			set
			{
				delay = value;
			}
		}
		
		public bool Enabled
		{
			get{ return enabled; }
		}
		
		public void Start()
		{
			// Restarts from any state. aniScale is started here but only advanced once the delay
			// timer has run out.
			timer.Start(delay);
			scale = 0;
			_state = 0;
			aniScale.Start(TimeSpan.FromMilliseconds(100),1);
			enabled = true;
		}
		
		public void Stop()
		{
			enabled = false;
			_state = -1;
			aniFade.Stop();
			aniScale.Stop();
			timer.Stop();
		}
		
		public void Update(GameTime gameTime)
		{
			if (enabled)
			{
				aniFade.Update(gameTime);
				fade = aniFade.Position;
				switch(_state)
				{
					case 0: //Show
						timer.Update(gameTime);
						// During the delay nothing changes and scale stays 0.
						if (timer.Enabled)
						{
							return;
						}
						aniScale.Update(gameTime);
						scale = aniScale.Position;
						if (!aniScale.Enabled)
						{
							timer.Start(TimeSpan.FromMilliseconds(100));
							scale = 1;
							_state = 1;
						}
						break;
					case 1: //Wait
						timer.Update(gameTime);
						if (timer.Enabled)
						{
							return;
						}
						_state = 2;
						aniScale.Start(TimeSpan.FromMilliseconds(250), -1);
						break;
					case 2:
						aniScale.Update(gameTime);
						scale = aniScale.Position;
						if (!aniScale.Enabled)
						{
							scale = 0;
							// The timer is re-armed but not updated while disabled; Start arms it
							// again anyway.
							timer.Start(delay);
							_state = -1;
							enabled = false;
						}
						break;
				}
			}
		}
	}
}
