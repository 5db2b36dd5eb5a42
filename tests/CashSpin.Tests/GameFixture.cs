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

		public GameFixture()
		{
			Game = new TestGame();
			Game.RunOneFrame();
		}

		public WidgetManager Manager { get { return Game.Manager; } }

		/// <summary>
		/// Advances the manager (timers, sounds) and runs the step, frames times 16 ms.
		/// </summary>
		public void Run(int frames, Action<GameTime> step)
		{
			for (int i = 0; i < frames; i++)
			{
				GameTime time = new GameTime(TimeSpan.FromMilliseconds(16 * i), TimeSpan.FromMilliseconds(16));
				Manager.Update(time);
				step(time);
			}
		}

		public void Dispose()
		{
			Game.Dispose();
		}
	}


	[CollectionDefinition("Game")]
	public class GameCollection : ICollectionFixture<GameFixture>
	{
	}
}
