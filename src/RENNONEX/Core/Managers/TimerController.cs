/*
 * Keeps named countdown timers in a locked dictionary, and Update advances every running one with
 * game time. When a timer reaches zero it stops and sets its State flag. The flag stays set until
 * the timer is started again or reset, so it can be read on any later frame. Every method except
 * AddTimer and RemoveTimer indexes the dictionary directly. A name must therefore be added first,
 * or a KeyNotFoundException is thrown.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using RENNONEX.Core.Interfaces;




namespace RENNONEX.Core.Managers
{
	/// <summary>
	/// Named timers advanced with game time. CheckTimer is true while a timer is not running;
	/// CheckTimerState is a flag set when it runs out (or by SetTimerState), cleared by StartTimer
	/// and ResetTimerState.
	/// </summary>
	public class TimerController : ITimerController
	{
		private class TimerItem
		{
			public TimeSpan Duration;
			public TimeSpan Left;
			public bool Running;
			public bool State;
		}

		private readonly Dictionary<string, TimerItem> timers = new Dictionary<string, TimerItem>();


		public void AddTimer(string name, TimeSpan duration)
		{
			lock (timers)
			{
				TimerItem item;
				if (timers.TryGetValue(name, out item))
					item.Duration = duration;
				else
					timers[name] = new TimerItem { Duration = duration };
			}
		}

		public void RemoveTimer(string name)
		{
			lock (timers)
				timers.Remove(name);
		}

		public void StartTimer(string name)
		{
			StartTimer(name, timers[name].Duration);
		}

		public void StartTimer(string name, TimeSpan time)
		{
			lock (timers)
			{
				TimerItem item = timers[name];
				item.Left = time;
				item.Running = true;
				item.State = false;
			}
		}

		public void StopTimer(string name)
		{
			lock (timers)
				timers[name].Running = false;
		}

		public bool CheckTimerState(string name)
		{
			lock (timers)
				return timers[name].State;
		}

		public bool CheckTimer(string name)
		{
			lock (timers)
				return !timers[name].Running;
		}

		public void ResetTimerState(string name)
		{
			lock (timers)
				timers[name].State = false;
		}

		public void SetTimerState(string name)
		{
			lock (timers)
				timers[name].State = true;
		}

		public TimeSpan TimerTimeLeft(string name)
		{
			lock (timers)
			{
				TimerItem item = timers[name];
				// A stopped or finished timer reports zero left, even if StopTimer halted it
				// midway.
				return item.Running ? item.Left : TimeSpan.Zero;
			}
		}

		public void Update(GameTime gameTime)
		{
			lock (timers)
			{
				foreach (TimerItem item in timers.Values)
				{
					if (!item.Running)
						continue;

					item.Left -= gameTime.ElapsedGameTime;
					// Overshoot is discarded: with 10 ms left and a 16 ms frame, Left becomes zero
					// rather than -6 ms.
					if (item.Left <= TimeSpan.Zero)
					{
						item.Left = TimeSpan.Zero;
						item.Running = false;
						item.State = true;
					}
				}
			}
		}
	}
}
