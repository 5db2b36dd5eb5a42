/*
 * Drives the widget list as a MonoGame DrawableGameComponent. Widgets present at Initialize or
 * LoadContent get those calls then, and later ones get them in AddWidget. Each Update advances the
 * shared timers, blink state and sound manager first. It then hands touch input to visible
 * widgets, with the mouse standing in when nothing touches. After that it updates widgets that ask
 * for it and raises AfterUpdate. Draw runs every visible widget's Draw before any PostRender.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;




namespace RENNONEX.Core.Managers
{
	/// <summary>
	/// The game component that holds the widgets: added in order, they are initialised, loaded,
	/// updated, drawn while visible and handed the touch input.
	/// </summary>
	public class WidgetManager : DrawableGameComponent, IWidgetManager
	{
		private readonly List<IWidget> widgets = new List<IWidget>();
		private readonly Dictionary<string, ContentManager> contents = new Dictionary<string, ContentManager>();
		private readonly TimerController timer = new TimerController();
		private readonly BlinkState blinkState = new BlinkState();
		private readonly SoundManager soundManager = new SoundManager();
		private SpriteBatch spriteBatch;
		private ContentManager defaultContent;
		private bool initialized;
		/// <summary>
		/// Set once the matching pass over the widgets has run, so AddWidget knows to catch up a
		/// late widget.
		/// </summary>
		private bool contentLoaded;

		// mouse as touch point
		private MouseState lastMouse;
		private Vector2 pressPosition;
		/// <summary>
		/// The previous mouse state, where the button went down, and whether the current press has
		/// moved far enough to count as a drag.
		/// </summary>
		private bool dragged;


		public WidgetManager(Game game)
			: base(game)
		{
			defaultContent = game.Content;
		}


		#region Properties
		public ISoundManager SoundManager { get { return soundManager; } }
		public ITimerController Timer { get { return timer; } }
		public Rectangle ScreenRect { get { return new Rectangle(0, 0, SpriteBatchExtension.VirtualWidth, SpriteBatchExtension.VirtualHeight); } }
		public IWidget FocusedWidget { get; private set; }
		public IBlinkState BlinkState { get { return blinkState; } }
		/// <summary>
		/// No purchase can be made here: the game always runs as the trial.
		/// </summary>
		public bool IsTrial { get { return true; } }
		public bool TrailLimitFlag { get; set; }
		public bool IsLowMemoryDevice { get { return false; } }
		public bool InGameLoading { get; set; }
		public bool IgnoreLowMemory { get; set; }
		#endregion


		#region Events
		public event EventHandler OnLoadingThread;
		public event EventHandler OnLoadingComplete;
		public event EventHandler OnExitGame;
		public event EventHandler AfterUpdate;
		#endregion


		#region Widgets
		public void AddWidget(IWidget widget)
		{
			widgets.Add(widget);
			// A late widget gets AddedToManager first, then Initialize and LoadContent, matching
			// the order early widgets went through.
			widget.AddedToManager();

			if (initialized)
				widget.Initialize();
			if (contentLoaded)
				widget.LoadContent(defaultContent);
		}

		public void RemoveWidget(IWidget widget)
		{
			if (widgets.Remove(widget))
				widget.RemovedFromManager();
		}

		public void FocusWidget(IWidget widget)
		{
			// The old widget loses focus before the new one gains it; passing null just clears
			// focus.
			if (FocusedWidget != null)
				FocusedWidget.KillFocus();

			FocusedWidget = widget;

			if (widget != null)
				widget.SetFocus();
		}
		#endregion


		#region Content
		public ContentManager ContentByName(string name)
		{
			lock (contents)
				return contents[name];
		}

		public void CreateContent(string name, string root)
		{
			lock (contents)
			{
				// A name already in use keeps its first manager, and the new root is ignored.
				if (!contents.ContainsKey(name))
					contents[name] = new ContentManager(Game.Services, root);
			}
		}

		public void CreateZipContent(string name, string zipFile, string root)
		{
			lock (contents)
			{
				if (!contents.ContainsKey(name))
					contents[name] = new ZipContentManager(Game.Services, zipFile, root);
			}
		}

		/// <summary>
		/// Reads the assets out of a zip file; an asset's entry is root/name.xnb.
		/// </summary>
		private class ZipContentManager : ContentManager
		{
			private readonly string zipFile;

			public ZipContentManager(IServiceProvider services, string zipFile, string root)
				: base(services, root)
			{
				this.zipFile = zipFile;
			}

			protected override Stream OpenStream(string assetName)
			{
				// The archive is opened for each asset and the entry copied into a MemoryStream.
				// The returned stream stays readable after the archive is disposed at the end of
				// this block.
				using (ZipArchive zip = ZipFile.OpenRead(zipFile))
				{
					// Backslashes become slashes and a leading slash is dropped. Root "Content"
					// with an asset written with backslashes as Core, Textures, coin gives
					// "Content/Core/Textures/coin.xnb"; an empty root gives
					// "Core/Textures/coin.xnb".
					string entryName = (RootDirectory + "/" + assetName + ".xnb").Replace('\\', '/').TrimStart('/');
					ZipArchiveEntry entry = zip.GetEntry(entryName);
					if (entry == null)
						throw new ContentLoadException("The asset " + assetName + " is not in " + zipFile);

					MemoryStream stream = new MemoryStream();
					using (Stream s = entry.Open())
						s.CopyTo(stream);
					stream.Position = 0;
					return stream;
				}
			}
		}
		#endregion


		#region GameComponent
		public override void Initialize()
		{
			// Widget loops throughout walk a copy, so a widget may add or remove widgets during
			// the call.
			foreach (IWidget widget in widgets.ToArray())
				widget.Initialize();
			initialized = true;

			base.Initialize();
		}

		protected override void LoadContent()
		{
			spriteBatch = new SpriteBatch(GraphicsDevice);
			// Hands the device to SpriteBatchExtension, whose Begin the widgets call, before any
			// widget loads.
			SpriteBatchExtension.device = GraphicsDevice;

			foreach (IWidget widget in widgets.ToArray())
				widget.LoadContent(defaultContent);
			contentLoaded = true;

			// Raised only after every widget present has loaded.
			if (OnLoadingComplete != null)
				OnLoadingComplete(this, EventArgs.Empty);
		}

		protected override void UnloadContent()
		{
			foreach (IWidget widget in widgets.ToArray())
				widget.UnLoadContent();
			contentLoaded = false;
		}

		public override void Update(GameTime gameTime)
		{
			// Timers, blink state and sound fades advance before input and widget updates, so
			// widgets see this frame's values.
			timer.Update(gameTime);
			blinkState.Update(gameTime);
			soundManager.UpdateSoundObjects(gameTime);

			HandleInput();

			foreach (IWidget widget in widgets.ToArray())
			{
				if (widget.NeedUpdate)
					widget.Update(gameTime);
			}

			if (AfterUpdate != null)
				AfterUpdate(this, EventArgs.Empty);

			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			IWidget[] drawn = widgets.ToArray();

			foreach (IWidget widget in drawn)
			{
				if (widget.Visible)
					widget.Draw(spriteBatch);
			}

			// A second pass, so PostRender output lies over everything that all widgets drew.
			foreach (IWidget widget in drawn)
			{
				if (widget.Visible)
					widget.PostRender(spriteBatch);
			}

			base.Draw(gameTime);
		}

		public void ExitGame()
		{
			if (OnExitGame != null)
				OnExitGame(this, EventArgs.Empty);

			Game.Exit();
		}
		#endregion


		#region Input
		protected void HandleInput()
		{
			TouchCollection touches = TouchPanel.GetState();
			List<GestureSample> gestures = new List<GestureSample>();

			if (touches.Count > 0)
			{
				// Gestures are read only on frames with touches; on other frames the mouse
				// emulation supplies its own.
				while (TouchPanel.IsGestureAvailable)
					gestures.Add(TouchPanel.ReadGesture());
			}
			else
			{
				touches = MouseTouches(Mouse.GetState(), gestures);
			}

			DispatchInput(touches, gestures);
		}

		/// <summary>
		/// Hands the input to the visible widgets, in the order they were added.
		/// </summary>
		public void DispatchInput(TouchCollection touches, List<GestureSample> gestures)
		{
			// Frames with neither touches nor gestures skip dispatch.
			if (touches.Count == 0 && gestures.Count == 0)
				return;

			foreach (IWidget widget in widgets.ToArray())
			{
				if (widget.Visible)
					widget.HandleInput(touches, gestures);
			}
		}

		/// <summary>
		/// The mouse as one touch point: a press, move or release; a release without movement is a
		/// Tap, a move with the button down a horizontal or vertical drag.
		/// </summary>
		public TouchCollection MouseTouches(MouseState mouse, List<GestureSample> gestures)
		{
			Vector2 position = new Vector2(mouse.X, mouse.Y);
			Vector2 last = new Vector2(lastMouse.X, lastMouse.Y);
			bool down = mouse.LeftButton == ButtonState.Pressed;
			bool wasDown = lastMouse.LeftButton == ButtonState.Pressed;
			// Gesture timestamps come from the wall clock, not from game time.
			TimeSpan now = TimeSpan.FromTicks(DateTime.Now.Ticks);
			TouchLocation[] locations = new TouchLocation[0];

			// Stored before the branches, so the next call compares against this state whichever
			// branch runs.
			lastMouse = mouse;

			if (down && !wasDown)
			{
				pressPosition = position;
				dragged = false;
				locations = new[] { new TouchLocation(1, TouchLocationState.Pressed, position) };
			}
			else if (down)
			{
				locations = new[] { new TouchLocation(1, TouchLocationState.Moved, position, TouchLocationState.Moved, last) };

				Vector2 delta = position - last;
				// A drag starts once the pointer is more than 8 px from the press point, and after
				// that every nonzero move counts. Pressed at (100,100), a move to (105,104) is 6.4
				// px away and adds nothing. A move to (110,100) is 10 px away and adds a drag
				// carrying the delta since the last update.
				if (delta != Vector2.Zero && (dragged || Vector2.Distance(position, pressPosition) > 8f))
				{
					dragged = true;
					// Ties go to horizontal: a delta of (3,-3) gives a HorizontalDrag.
					GestureType type = Math.Abs(delta.X) >= Math.Abs(delta.Y) ? GestureType.HorizontalDrag : GestureType.VerticalDrag;
					gestures.Add(new GestureSample(type, now, position, Vector2.Zero, delta, Vector2.Zero));
				}
			}
			else if (wasDown)
			{
				// A release without a drag becomes a Tap at the release point, even if the pointer
				// moved up to 8 px.
				locations = new[] { new TouchLocation(1, TouchLocationState.Released, position) };

				if (dragged)
					gestures.Add(new GestureSample(GestureType.DragComplete, now, position, Vector2.Zero, Vector2.Zero, Vector2.Zero));
				else
					gestures.Add(new GestureSample(GestureType.Tap, now, position, Vector2.Zero, Vector2.Zero, Vector2.Zero));
			}

			return new TouchCollection(locations);
		}
		#endregion
	}
}
