using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using RENNONEX.Core.Interfaces;




namespace RENNONEX.Core.Widgets
{
	/// <summary>
	/// Base of the widgets. Parents drive their children themselves: the base neither updates nor
	/// draws them.
	/// </summary>
	public class Widget : IWidget
	{
		protected IWidgetManager manager;
		/// <summary>
		/// 0 hidden .. 1 fully shown; a widget that was never faded is fully shown.
		/// </summary>
		protected float transitionPosition = 1f;

		private TimeSpan transitionTime;
		private bool manualLoading;
		private bool manualLoadingActive;
		private bool hasFocus;
		private Vector2 position;
		private readonly List<IWidget> children = new List<IWidget>();


		public Widget(IWidgetManager manager, IWidget parent)
		{
			this.manager = manager;
			Parent = parent;
			State = WidgetState.Active;
			Color = Color.White;
		}


		#region Properties
		public bool Visible { get; set; }
		public bool ThreadedLoading { get; set; }
		public bool IsActive { get { return State == WidgetState.Active; } }
		public bool InTransition { get { return State == WidgetState.TransitionOn || State == WidgetState.TransitionOff; } }
		public bool HasFocus { get { return hasFocus; } }
		public bool NeedUpdate { get { return true; } }
		public bool ExitFlag { get; protected set; }
		public Color Color { get; set; }
		public virtual Vector2 Position { get { return position; } set { position = value; } }
		public IWidget Parent { get; set; }
		public string ContentName { get; protected set; }
		public WidgetState State { get; protected set; }

		protected Color FadeColor { get { return Color * transitionPosition; } }

		/// <summary>
		/// ManualLoading widgets are skipped by the manager's load: they load only inside
		/// ManualLoadContent.
		/// </summary>
		protected bool ManualLoading { get { return manualLoading; } set { manualLoading = value; } }
		protected bool CanLoadContent { get { return !manualLoading || manualLoadingActive; } }
		#endregion


		#region Methods
		public virtual void Initialize()
		{
			DoInitWidget();
		}

		public virtual void LoadContent(ContentManager content)
		{
		}

		/// <summary>
		/// Loads a ManualLoading widget with the given content manager (often on a pool thread).
		/// </summary>
		public void ManualLoadContent(ContentManager content)
		{
			manualLoadingActive = true;
			try
			{
				LoadContent(content);
			}
			finally
			{
				manualLoadingActive = false;
			}
		}

		public virtual void UnLoadContent()
		{
		}

		public virtual void Update(GameTime gameTime)
		{
			if (!InTransition)
				return;

			transitionPosition = StepTransition(transitionPosition, transitionTime, gameTime, State == WidgetState.TransitionOn);

			if (State == WidgetState.TransitionOn)
			{
				if (transitionPosition >= 1f)
					State = WidgetState.Active;
			}
			else if (transitionPosition <= 0f)
			{
				State = WidgetState.Hidden;
				Visible = false;
				DoAfterOutTransition();
			}
		}

		/// <summary>
		/// One frame of a fade that takes time from 0 to 1: the position moved toward 1 (on) or 0.
		/// Widget2 fades the same way.
		/// </summary>
		internal static float StepTransition(float position, TimeSpan time, GameTime gameTime, bool on)
		{
			float delta = time.TotalMilliseconds <= 0 ? 1f
				: (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

			return on ? Math.Min(1f, position + delta) : Math.Max(0f, position - delta);
		}

		public virtual void Draw(SpriteBatch batch)
		{
		}

		public virtual void PostRender(SpriteBatch batch)
		{
		}

		public virtual void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
		}

		public virtual void FadeInTransition(TimeSpan time)
		{
			transitionTime = time;
			transitionPosition = 0f;
			State = WidgetState.TransitionOn;
			Visible = true;
		}

		public virtual void FadeOutTransition(TimeSpan time)
		{
			transitionTime = time;
			State = WidgetState.TransitionOff;
		}

		public void SetFocus()
		{
			hasFocus = true;
		}

		public void KillFocus()
		{
			hasFocus = false;
		}

		public void RegisterChild(IWidget widget)
		{
			children.Add(widget);
			widget.Parent = this;
		}

		public void UnregisterChild(IWidget widget)
		{
			children.Remove(widget);
		}

		public virtual void AddedToManager()
		{
		}

		public virtual void RemovedFromManager()
		{
		}

		protected virtual void DoInitWidget()
		{
		}

		protected virtual void DoAfterOutTransition()
		{
		}
		#endregion
	}
}
