using System;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Animation;




namespace RENNONEX.Core.Animation
{
	/// <summary>
	/// Effektklasse fuer die s.g. Buttonstretch Animation. Ein Rectangle Objekt wird periodisch zusammengestaucht, wodurch ein "Puls" entsteht.
	/// </summary>
	internal class ButtonStretchAnimation
	{
		// Animation fuer stauchen des Rectangle Objektes
		private StretchAnimation animationDown = new StretchAnimation();

		// Animationszeitablauf
		private TimeBasedAnimation animationState = new TimeBasedAnimation();

		// Status
		private bool enabled;
		private bool isDown;
		/// <summary>
		/// -1 means idle; 0 is the press-in stage, 1 the release stage, 2 waiting for the state
		/// timer to run out.
		/// </summary>
		private int _state = -1;

		/// <summary>
		/// When set, IsDown stays true after the release stage and StatePosition reports 1.0 while
		/// down.
		/// </summary>
		public bool AllowDown;

		public event EventHandler OnClick;
		public event EventHandler AfterClick;


		public bool Enabled
		{
			get
			{
				return enabled;
			}
		}


		public bool IsDown
		{
			get
			{
				return isDown;
			}

			set
			{
				isDown = value;
			}
		}


		public void Start(Vector2 factor)
		{
			isDown = false;

			// Both animations run for the same 150 ms, so the press-in stage ends when the stretch
			// reaches its full amount.
			this.animationDown.Start(factor, TimeSpan.FromMilliseconds(150), 1);
			this.animationState.Start(TimeSpan.FromMilliseconds(150), 1);

			_state = 0;
			enabled = true;
		}


		public void Start()
		{
			// The default shrinks the width by 2% per side and grows the height by 3% per side.
			this.Start(new Vector2(-0.02f, 0.03f));
		}


		public void Update(GameTime gameTime)
		{
			if (enabled)
				switch (_state)
				{
					case 0:  // Button down started; stretching the button down until Position reached 1.0
						this.animationState.Update(gameTime);
						this.animationDown.Update(gameTime);

						if (!this.animationDown.Enabled)
						{
							isDown = true;
							_state = 1;

							// The stretch runs back in 100 ms, while the state timer runs 250 ms,
							// so stage 2 waits the remaining time before AfterClick fires.
							this.animationDown.Start(TimeSpan.FromMilliseconds(100), -1);
							this.animationState.Start(TimeSpan.FromMilliseconds(250), -1);

							// OnClick fires at the deepest point of the press, before the release;
							// AfterClick fires only after all timers end.
							if (OnClick != null)
								OnClick(this, EventArgs.Empty);
						}
						break;

					case 1:  // hold position until animation finished (which then marks animation as finished)
						this.animationState.Update(gameTime);
						this.animationDown.Update(gameTime);

						if (!this.animationDown.Enabled)
						{
							if (!AllowDown)
								isDown = false;

							_state = 2;
						}
						break;

					case 2:  // wait till animation has finished
						this.animationState.Update(gameTime);

						if (!this.animationState.Enabled)
						{
							_state = -1;
							// Enabled is cleared before AfterClick is raised, so a handler may
							// call Start again.
							enabled = false;

							if (AfterClick != null)
								AfterClick(this, EventArgs.Empty);
						}
						break;
				}
		}


		public Rectangle StretchedRect(Rectangle rect)
		{
			return this.animationDown.StretchedRect(rect);
		}


		public bool StateEnabled
		{
			get
			{
				return this.animationState.Enabled;
			}
		}


		public float StatePosition
		{
			get
			{
				// A held button reports a fixed full position instead of the running state timer.
				if (isDown && AllowDown)
					return 1.0f;
				else
					return this.animationState.Position;
			}
		}
	}
}
