/*
 * Read-only event data holding the pay line being shown plus the sequence's loop and finished
 * flags when it was raised.
 */
using System;
using CashSpin.Logic;

namespace CashSpin.Reels
{
	public class WinLineEventArgs : EventArgs
	{
		private PayLine payLine;

		private bool loop;

		private bool finished;

		public PayLine Line => payLine;

		public bool Loop => loop;

		public bool Finished => finished;

		public WinLineEventArgs(PayLine payLine, bool loop, bool finished)
		{
			this.payLine = payLine;
			this.loop = loop;
			this.finished = finished;
		}
	}
}
