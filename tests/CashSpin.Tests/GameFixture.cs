using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

using RENNONEX.Core.Managers;

namespace CashSpin.Tests
{
	/// <summary>
	/// One game window (under Xvfb) with the widget manager, shared by the tests that need a
	/// graphics device; they run one after another.
	/// </summary>
	public class GameFixture : IDisposable
	{
		public class TestGame : Game
		{
			public readonly WidgetManager Manager;

			public TestGame()
			{
				GraphicsDeviceManager graphics = new GraphicsDeviceManager(this);
				graphics.PreferredBackBufferWidth = 1280;
				graphics.PreferredBackBufferHeight = 768;
				graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
				Content.RootDirectory = "Content";
				Manager = new WidgetManager(this);
				Manager.CreateContent("winanimation", "Content");
				Components.Add(Manager);
			}
		}

		public readonly TestGame Game;

		/// <summary>
		/// What the game loop does each frame for other threads' graphics calls (MonoGame's own).
		/// </summary>
		private static readonly System.Reflection.MethodInfo runUIThreadQueue = typeof(Game).Assembly
			.GetType("Microsoft.Xna.Framework.Threading")
			.GetMethod("Run", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);

		public GameFixture()
		{
			Game = new TestGame();
			Game.RunOneFrame();
		}

		public WidgetManager Manager { get { return Game.Manager; } }

		/// <summary>
		/// Advances the manager (timers, sounds) and runs the step, frames times 16 ms of game time.
		/// </summary>
		public void Run(int frames, Action<GameTime> step)
		{
			for (int i = 0; i < frames; i++)
			{
				GameTime time = new GameTime(TimeSpan.FromMilliseconds(16 * i), TimeSpan.FromMilliseconds(16));
				Manager.Update(time);
				step(time);
				// a spin's win content loads on a pool thread, whose graphics calls wait for this one
				System.Threading.Thread.Sleep(1);
				runUIThreadQueue.Invoke(null, null);
				// frees the sounds that have ended, as each tick of the game does
				FrameworkDispatcher.Update();
			}
		}

		/// <summary>
		/// The game stays until the process ends: a spin's content may still be loading on a pool
		/// thread.
		/// </summary>
		public void Dispose()
		{
		}
	}


	[CollectionDefinition("Game")]
	public class GameCollection : ICollectionFixture<GameFixture>
	{
	}
}
