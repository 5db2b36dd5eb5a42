using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using CashSpin.Reels;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using RENNONEX.Logic;
using RENNONEX.Objects;
using RENNONEX.UI;

namespace CashSpin.GameScreens
{
	/// <summary>
	/// The game's screen: the player, the slot machine, the game bar and the notifier, and the
	/// state of the game that the bar's buttons drive.
	/// </summary>
	public class GameplayScreen : Widget
	{
		public const int StartCredits = 1000;
		public const int StartBet = 10;
		/// <summary>
		/// The bets BetInc and BetDec step through.
		/// </summary>
		public static readonly int[] BetSteps = { 1, 2, 5, 10, 20, 50, 100 };

		private PlayerLogic logic;
		private Player player;
		private Slotmachine slotmachine;
		private Notifier notifier;
		private SlotGameBar gameBar;
		private GameState state = GameState.Normal;

		public GameplayScreen(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
			logic = new PlayerLogic();
			logic.Punkte = StartCredits;
			logic.Einsatz = StartBet;
			player = new Player(logic);

			slotmachine = new Slotmachine(manager, this);
			slotmachine.Player = player;
			slotmachine.Visible = true;
			slotmachine.OnLineWin += DoOnLineWin;
			slotmachine.OnFinished += DoOnFinished;

			notifier = new Notifier(manager, this);
			gameBar = new SlotGameBar(manager, this, logic);
			gameBar.Visible = true;
			gameBar.OnButton += DoOnButton;

			Visible = true;
		}

		public GameState State { get { return state; } }
		public PlayerLogic Logic { get { return logic; } }
		public Slotmachine Slotmachine { get { return slotmachine; } }
		public Notifier Notifier { get { return notifier; } }
		public SlotGameBar GameBar { get { return gameBar; } }

		public override void Initialize()
		{
			slotmachine.Initialize();
			base.Initialize();
		}

		public override void LoadContent(ContentManager content)
		{
			// The sounds the reels play, which nothing else loads.
			manager.SoundManager.LoadSound(content, "Games/Cash/Sounds/reelstop");
			manager.SoundManager.LoadMusic(content, "Games/Cash/Sounds/reelrun");
			manager.SoundManager.LoadMusic(content, "Games/Cash/Sounds/freegames");
			manager.SoundManager.LoadSound(content, "Games/Cash/Sounds/freegamescount");

			slotmachine.LoadContent(content);
			notifier.LoadContent(content);
			gameBar.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			slotmachine.UnLoadContent();
			notifier.UnLoadContent();
			gameBar.UnLoadContent();
			base.UnLoadContent();
		}

		public override void Update(GameTime gameTime)
		{
			slotmachine.Update(gameTime);
			slotmachine.Coins.Update(gameTime);
			slotmachine.Glows.Update(gameTime);
			slotmachine.Fireworks.Update(gameTime);
			notifier.Update(gameTime);
			gameBar.Update(gameTime);
			UpdateAutostart();

			if (state != GameState.Exiting && Keyboard.GetState().IsKeyDown(Keys.Escape))
			{
				state = GameState.Exiting;
				manager.ExitGame();
			}

			base.Update(gameTime);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			slotmachine.Draw(spriteBatch);

			if (slotmachine.Glows.Visible)
				slotmachine.Glows.Draw(spriteBatch);
			if (slotmachine.Coins.Visible)
				slotmachine.Coins.Draw(spriteBatch);
			if (slotmachine.Fireworks.Visible)
				slotmachine.Fireworks.Draw(spriteBatch);

			gameBar.Draw(spriteBatch);

			if (notifier.Visible)
				notifier.Draw(spriteBatch);
		}

		public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
			gameBar.HandleInput(touchState, gestures);
		}

		/// <summary>
		/// A spin is running or its result is being shown.
		/// </summary>
		protected bool InWinPresentation
		{
			get
			{
				return slotmachine.SlotState == SlotMachineState.Finished || slotmachine.SlotState == SlotMachineState.Animation;
			}
		}

		protected void DoOnButton(object sender, SlotGameBarEventArgs e)
		{
			switch (e.Button)
			{
				case SlotGameBarButton.Start:
					if (state == GameState.GameStarted && InWinPresentation)
						slotmachine.AbortWinAnimation(false);
					else if (state == GameState.Normal)
						StartGame();
					break;

				case SlotGameBarButton.BetInc:
				case SlotGameBarButton.BetDec:
					if (state == GameState.Normal)
					{
						int index = Array.IndexOf(BetSteps, logic.Einsatz) + (e.Button == SlotGameBarButton.BetInc ? 1 : -1);
						logic.Einsatz = BetSteps[MathHelper.Clamp(index, 0, BetSteps.Length - 1)];
					}
					break;

				case SlotGameBarButton.Autostart:
					slotmachine.AutoStart = !slotmachine.AutoStart;
					gameBar.AutostartOn = slotmachine.AutoStart;
					break;

				case SlotGameBarButton.Stop:
					if (state == GameState.GameStarted)
					{
						if (InWinPresentation)
							slotmachine.AbortWinAnimation(false);
						else
							slotmachine.Stop();
					}
					break;
			}
		}

		/// <summary>
		/// Takes the bet and spins, after clearing the last win presentation; with too few credits
		/// the notifier says why.
		/// </summary>
		public bool StartGame()
		{
			if (state != GameState.Normal || slotmachine.SlotState != SlotMachineState.Ready)
				return false;

			if (logic.Punkte < logic.Einsatz)
			{
				notifier.Show("Not enough credits for a bet of " + logic.Einsatz, TimeSpan.FromSeconds(2));
				return false;
			}

			slotmachine.StopWinAnimation();

			logic.Punkte -= logic.Einsatz;
			logic.PunkteGewinn = 0;
			state = GameState.GameStarted;
			slotmachine.Start();
			return true;
		}

		protected void DoOnLineWin(object sender, WinLineEventArgs e)
		{
			slotmachine.SlotAnimations.Animate(e.Line, slotmachine.Feature);
			slotmachine.SwitchLightByLine(e.Line, slotmachine.Feature);
		}

		protected void DoOnFinished(object sender, EventArgs e)
		{
			if (state != GameState.GameStarted)
				return;

			logic.PunkteGewinn = slotmachine.TotalWin;
			logic.Punkte += slotmachine.TotalWin;
			state = GameState.Normal;
		}

		/// <summary>
		/// The autostart spins again once the machine is ready, while the credits cover the bet.
		/// </summary>
		protected void UpdateAutostart()
		{
			if (!slotmachine.AutoStart || state != GameState.Normal || slotmachine.SlotState != SlotMachineState.Ready)
				return;

			if (!StartGame())
			{
				slotmachine.AutoStart = false;
				gameBar.AutostartOn = false;
			}
		}
	}
}
