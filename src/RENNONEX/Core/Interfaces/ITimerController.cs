/*
 * Declares a controller of named timers: a timer is added with a duration, then started, stopped,
 * queried and removed by its string name.
 */
using System;




namespace RENNONEX.Core.Interfaces
{
	public interface ITimerController
	{
		#region Methods
		void AddTimer(string name, TimeSpan duration);
		void RemoveTimer(string name);
		void StartTimer(string name);
		void StartTimer(string name, TimeSpan time);
		void StopTimer(string name);

		bool CheckTimerState(string name);
		bool CheckTimer(string name);

		void ResetTimerState(string name);
		void SetTimerState(string name);

		TimeSpan TimerTimeLeft(string name);
		#endregion
	}
}
