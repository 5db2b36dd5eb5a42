using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CashSpin.GameScreens;
using RENNONEX.Core.Managers;
using RENNONEX.Core.SpriteBatchExt;

namespace CashSpin
{
	/// <summary>
	/// The game: a 1280x768 window with a stencil buffer, the widget manager and the game screen.
	/// </summary>
	public class CashSpinGame : Game
	{
		private readonly GraphicsDeviceManager graphics;
		private readonly WidgetManager manager;

		public CashSpinGame()
		{
			graphics = new GraphicsDeviceManager(this);
			graphics.PreferredBackBufferWidth = SpriteBatchExtension.VirtualWidth;
			graphics.PreferredBackBufferHeight = SpriteBatchExtension.VirtualHeight;
			graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
			Content.RootDirectory = "Content";
			IsMouseVisible = true;

			manager = new WidgetManager(this);
			manager.CreateContent("winanimation", "Content");
			Components.Add(manager);
		}

		/// <summary>
		/// The screen is made once the graphics device exists: the slot machine's animations take it.
		/// </summary>
		protected override void Initialize()
		{
			manager.AddWidget(new GameplayScreen(manager, null));
			base.Initialize();
		}

		protected override void Draw(GameTime gameTime)
		{
			GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer | ClearOptions.Stencil, Color.Black, 1f, 0);
			base.Draw(gameTime);
		}

		public static void Main()
		{
			using (CashSpinGame game = new CashSpinGame())
				game.Run();
		}
	}
}
