/*
 * Keeps a tree of Widget2 children and passes LoadContent, Update, Draw and UnLoadContent down it,
 * each parent before its children. A fade state (Active, TransitionOn, TransitionOff, Hidden) is
 * stepped in Update through Widget.StepTransition, and Draw reads it as the alpha of Color.
 * Subclasses fill the Do* hooks. LoadContent runs DoLoadContent, then the children, then
 * AfterLoadContent, and only then marks the widget loaded, so Draw starts drawing it. A widget
 * that sets ManualLoading loads only through ManualLoadContent.
 */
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
	/// Second widget hierarchy: content goes through DoLoadContent/AfterLoadContent, drawing through
	/// DoDraw with the faded colour. A Widget2 child (one created with a Widget2 parent) is loaded,
	/// updated and drawn with its parent.
	/// </summary>
	public class Widget2 : IWidget
	{
		protected IWidgetManager manager;
		protected bool isLoaded;

		private readonly List<Widget2> children = new List<Widget2>();
		private Widget2State state = Widget2State.Active;
		/// <summary>
		/// Starts at 1, so a widget that never fades draws at full colour; Color multiplies white
		/// by it, so 0.5 gives half-alpha white.
		/// </summary>
		private float transitionPosition = 1f;
		private TimeSpan transitionTime;
		/// <summary>
		/// Set only while ManualLoadContent runs, so CanLoadContent lets LoadContent through for a
		/// ManualLoading widget.
		/// </summary>
		private bool manualLoadingActive;
		private bool hasFocus;


		public Widget2(IWidgetManager manager, IWidget parent)
		{
			this.manager = manager;
			Parent = parent;
			Scale = 1f;

			// Only a Widget2 parent gets this widget added to a child list; with any other IWidget
			// parent, no child list here holds it.
			if (parent is Widget2)
				((Widget2)parent).children.Add(this);
		}


		#region Properties
		public bool Visible { get; set; }
		public bool ThreadedLoading { get; set; }
		public bool IsActive { get { return state == Widget2State.Active; } }
		public bool InTransition { get { return state == Widget2State.TransitionOn || state == Widget2State.TransitionOff; } }
		public bool HasFocus { get { return hasFocus; } }
		public bool NeedUpdate { get { return true; } }
		public bool ExitFlag { get { return false; } }
		public Color Color { get { return Color.White * transitionPosition; } }
		public Vector2 Position { get { return TopLeft; } }
		public Vector2 TopLeft { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public float Scale { get; set; }
		public IWidget Parent { get; set; }
		public string ContentName { get; set; }

		protected bool ManualLoading { get; set; }
		/// <summary>
		/// True unless ManualLoading is set and no ManualLoadContent call is running.
		/// </summary>
		protected bool CanLoadContent { get { return !ManualLoading || manualLoadingActive; } }
		#endregion


		#region Methods
		public virtual void Initialize()
		{
		}

		public void LoadContent(ContentManager content)
		{
			// A ManualLoading widget returns here without marking itself loaded, and its children
			// are skipped as well.
			if (!CanLoadContent)
				return;

			DoLoadContent(content);
			foreach (Widget2 child in children)
				child.LoadContent(content);
			// Runs after every child has loaded, so it can use their content.
			AfterLoadContent();
			isLoaded = true;
		}

		protected void ManualLoadContent(ContentManager content)
		{
			manualLoadingActive = true;
			// The finally clears the flag even if loading throws, so later plain LoadContent calls
			// are skipped again.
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
			foreach (Widget2 child in children)
				child.UnLoadContent();
			// Cleared so that Draw skips this widget until it loads again.
			isLoaded = false;
		}

		public virtual void Update(GameTime gameTime)
		{
			if (InTransition)
			{
				// Moves the position toward 1 on TransitionOn and toward 0 on TransitionOff; the
				// checks below end the transition once the position reaches its end.
				transitionPosition = Widget.StepTransition(transitionPosition, transitionTime, gameTime, state == Widget2State.TransitionOn);

				if (state == Widget2State.TransitionOn)
				{
					if (transitionPosition >= 1f)
						state = Widget2State.Active;
				}
				else if (transitionPosition <= 0f)
				{
					// At the end of a fade-out the widget hides itself, so Draw stops drawing it,
					// and only then runs the hook.
					state = Widget2State.Hidden;
					Visible = false;
					DoAfterOutTransition();
				}
			}

			// Runs every frame, during transitions too, and before the children update.
			DoUpdate(gameTime);

			foreach (Widget2 child in children)
				child.Update(gameTime);
		}

		public void Draw(SpriteBatch batch)
		{
			// Needs both the visible flag and loaded content; a fade-out that reached Hidden has
			// cleared Visible.
			if (!Visible || !isLoaded)
				return;

			DoDraw(batch, Color);

			foreach (Widget2 child in children)
				child.Draw(batch);
		}

		public virtual void PostRender(SpriteBatch batch)
		{
		}

		public virtual void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
		}

		protected void FadeInTransition(TimeSpan time)
		{
			transitionTime = time;
			transitionPosition = 0f;
			state = Widget2State.TransitionOn;
			Visible = true;
		}

		protected void FadeOutTransition(TimeSpan time)
		{
			transitionTime = time;
			// Fades from the current position, so a fade-out started halfway through a fade-in
			// begins at that partial alpha.
			state = Widget2State.TransitionOff;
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
			// The Contains check stops a widget the constructor already added from being stored,
			// and so updated and drawn, twice.
			if (widget is Widget2 && !children.Contains((Widget2)widget))
				children.Add((Widget2)widget);
			widget.Parent = this;
		}

		public void UnregisterChild(IWidget widget)
		{
			if (widget is Widget2)
				children.Remove((Widget2)widget);
		}

		public virtual void AddedToManager()
		{
		}

		public virtual void RemovedFromManager()
		{
		}

		protected virtual void DoLoadContent(ContentManager content)
		{
		}

		protected virtual void AfterLoadContent()
		{
		}

		protected virtual void DoDraw(SpriteBatch batch, Color color)
		{
		}

		protected virtual void DoUpdate(GameTime gameTime)
		{
		}

		protected internal virtual void DoAfterOutTransition()
		{
		}
		#endregion
	}
}
