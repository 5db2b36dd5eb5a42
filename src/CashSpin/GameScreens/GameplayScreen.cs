using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using CashSpin.Core.Particles;
using CashSpin.Objects;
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
		/// <summary>
		/// The free games a scatter during the free games adds.
		/// </summary>
		public const int RetriggerGames = 12;

		private PlayerLogic logic;
		private Player player;
		private Slotmachine slotmachine;
		private Notifier notifier;
		private SlotGameBar gameBar;
		private PayTableScreen payTable;
		private WinLineInfo winLineInfo;
		private bool winLineInfoLoading;
		private TransitionParticles transition;
		private Wheel wheel;
		private DialogBox dialog;
		private BackgroundLight backgroundLight;
		private int featureGewinn;
		private bool featureScatter;
		private GameState state = GameState.Normal;

		public GameplayScreen(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
			logic = new PlayerLogic();
			logic.Punkte = StartCredits;
			logic.Einsatz = StartBet;
			player = new Player(logic);
			player.OnUpdateFreispiele += DoOnUpdateFreispiele;

			slotmachine = new Slotmachine(manager, this);
			slotmachine.Player = player;
			slotmachine.Visible = true;
			slotmachine.OnLineWin += DoOnLineWin;
			slotmachine.OnFinished += DoOnFinished;
			slotmachine.OnFeatureScatter += DoOnFeatureScatter;

			notifier = new Notifier(manager, this);
			gameBar = new SlotGameBar(manager, this, logic);
			gameBar.Visible = true;
			gameBar.OnButton += DoOnButton;

			payTable = new PayTableScreen(manager, this, logic);
			winLineInfo = new WinLineInfo(manager, this);

			transition = new TransitionParticles(manager, this);
			wheel = new Wheel(manager, this, transition);
			wheel.OnFinished += DoOnWheelFinished;
			backgroundLight = new BackgroundLight(manager, this);
			dialog = new DialogBox(manager, this);
			dialog.OnClose += DoOnDialogClose;
			manager.CreateContent("feature", "Content");

			Visible = true;
		}

		public GameState State { get { return state; } }
		public PlayerLogic Logic { get { return logic; } }
		public Slotmachine Slotmachine { get { return slotmachine; } }
		public Notifier Notifier { get { return notifier; } }
		public SlotGameBar GameBar { get { return gameBar; } }
		internal PayTableScreen PayTable { get { return payTable; } }
		public WinLineInfo WinLineInfo { get { return winLineInfo; } }
		public Wheel Wheel { get { return wheel; } }
		public DialogBox Dialog { get { return dialog; } }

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
			transition.LoadContent(content);
			backgroundLight.LoadContent(content);
			dialog.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			slotmachine.UnLoadContent();
			notifier.UnLoadContent();
			gameBar.UnLoadContent();
			transition.UnLoadContent();
			backgroundLight.UnLoadContent();
			dialog.UnLoadContent();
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
			payTable.Update(gameTime);
			winLineInfo.Update(gameTime);
			if (wheel.Visible)
				wheel.Update(gameTime);
			transition.Update(gameTime);
			backgroundLight.Update(gameTime);
			dialog.Update(gameTime);
			UpdateAutostart();

			// The pay table and the pay-line info show once their threads have loaded them.
			if (state == GameState.PayTableLoading && !PayTableScreen.IsLoading)
			{
				payTable.ShowPayTable();
				state = GameState.PayTable;
			}
			if (winLineInfoLoading && !WinLineInfo.IsLoading)
			{
				winLineInfoLoading = false;
				winLineInfo.FadeInTransition(TimeSpan.FromMilliseconds(300));
			}
			if (state == GameState.WheelLoading && !Wheel.IsLoading)
			{
				wheel.Start(false);
				state = GameState.Wheel;
			}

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
			if (wheel.Visible)
				wheel.Draw(spriteBatch);
			if (transition.Visible)
				transition.Draw(spriteBatch);
			if (backgroundLight.Visible)
				backgroundLight.Draw(spriteBatch);
			dialog.Draw(spriteBatch);
			payTable.Draw(spriteBatch);

			if (winLineInfo.Visible)
				winLineInfo.Draw(spriteBatch);
			if (notifier.Visible)
				notifier.Draw(spriteBatch);
		}

		public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
			// The wheel takes the drags and flicks; a tap closes a dialog once it may close.
			if (state == GameState.Wheel)
			{
				wheel.HandleInput(touchState, gestures);
				return;
			}
			bool tap = gestures.Exists(g => g.GestureType == GestureType.Tap);
			if (dialog.Visible)
			{
				if (tap)
					dialog.EndMessageBox(false);
				return;
			}
			// A tap anywhere hides the pay table or the pay-line info.
			if (state == GameState.PayTable || WinLineInfoShown)
			{
				if (tap)
					HideOverlays();
				return;
			}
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
					if (state == GameState.Normal && !slotmachine.Feature)
					{
						int index = Array.IndexOf(BetSteps, logic.Einsatz) + (e.Button == SlotGameBarButton.BetInc ? 1 : -1);
						logic.Einsatz = BetSteps[MathHelper.Clamp(index, 0, BetSteps.Length - 1)];
						payTable.UpdatePayTable();
					}
					break;

				case SlotGameBarButton.Paytable:
					if (state == GameState.Normal)
					{
						payTable.StartLoading();
						state = GameState.PayTableLoading;
					}
					else
						HideOverlays();
					break;

				case SlotGameBarButton.MoreInfo:
					if (state == GameState.Normal && !winLineInfo.Visible && !winLineInfoLoading)
					{
						winLineInfo.StartLoading();
						winLineInfoLoading = true;
					}
					else
						HideOverlays();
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
		/// The pay-line info has faded in and is not fading out.
		/// </summary>
		protected bool WinLineInfoShown
		{
			get { return winLineInfo.IsActive && winLineInfo.Visible; }
		}

		/// <summary>
		/// The shown pay table slides away and the shown pay-line info fades out; each releases its
		/// content itself.
		/// </summary>
		protected void HideOverlays()
		{
			if (state == GameState.PayTable)
			{
				payTable.HidePaytable();
				state = GameState.Normal;
			}
			if (WinLineInfoShown)
				winLineInfo.FadeOutTransition(TimeSpan.FromMilliseconds(300));
		}

		/// <summary>
		/// Takes the bet (a free game instead while the feature runs) and spins, after clearing the
		/// last win presentation; with too few credits the notifier says why.
		/// </summary>
		public bool StartGame()
		{
			if (state != GameState.Normal || slotmachine.SlotState != SlotMachineState.Ready)
				return false;

			if (!slotmachine.Feature && logic.Punkte < logic.Einsatz)
			{
				notifier.Show("Not enough credits for a bet of " + logic.Einsatz, TimeSpan.FromSeconds(2));
				return false;
			}

			slotmachine.StopWinAnimation();

			if (!slotmachine.Feature)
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
			if (state == GameState.WheelFinished)
			{
				// The wheel's cash, counted up from the win already paid.
				logic.PunkteGewinn += slotmachine.TotalWin;
				logic.Punkte += slotmachine.TotalWin;
				state = GameState.Normal;
				return;
			}
			if (state != GameState.GameStarted)
				return;

			if (slotmachine.Feature)
			{
				// The free games' wins are paid together at their end.
				logic.PunkteGewinn = slotmachine.PayLines.CalcTotalWin();
				featureGewinn += logic.PunkteGewinn;

				if (featureScatter)
				{
					featureScatter = false;
					dialog.Freispiele = RetriggerGames;
					slotmachine.FreeGames += RetriggerGames;
					slotmachine.UpdateFeatureCount(RetriggerGames, true);
					// The count-up adds a game every 430 ms; the dialog stays until it is done.
					ShowDialog(DialogBoxType.FeatureRetrigger, GameState.FeatureRetrigger, TimeSpan.FromMilliseconds(430 * (RetriggerGames + 1)));
				}
				else if (slotmachine.FreeGames <= 0)
				{
					dialog.FeatureGewinn = featureGewinn;
					ShowDialog(DialogBoxType.FeatureEnd, GameState.FeatureEnd, TimeSpan.FromSeconds(2));
				}
				else
					state = GameState.Normal;
				return;
			}

			logic.PunkteGewinn = slotmachine.TotalWin;
			logic.Punkte += slotmachine.TotalWin;

			// A USpin leads to the wheel.
			if (slotmachine.PayLines.ScatterWin)
			{
				state = GameState.WheelLoading;
				wheel.BeginLoading();
			}
			else
				state = GameState.Normal;
		}

		/// <summary>
		/// The wheel has stopped and its transition covers the screen: cash is paid through the
		/// reels, free games start the feature.
		/// </summary>
		protected void DoOnWheelFinished(object sender, EventArgs e)
		{
			bool freeGames = wheel.FreeGames;
			int win = wheel.Win;
			wheel.Stop();
			state = GameState.WheelFinished;

			if (freeGames)
			{
				dialog.Freispiele = win;
				ShowDialog(DialogBoxType.FeatureStart, GameState.FeatureStart, TimeSpan.FromSeconds(2));
				return;
			}

			slotmachine.StopWinAnimation();
			slotmachine.PayLines.WheelWin = win;
			slotmachine.WheelWin();
		}

		protected void DoOnFeatureScatter(object sender, EventArgs e)
		{
			featureScatter = true;
		}

		protected void DoOnUpdateFreispiele(object sender, EventArgs e)
		{
			slotmachine.UpdateFeatureCount(-1, false);
		}

		protected void ShowDialog(DialogBoxType type, GameState dialogState, TimeSpan duration)
		{
			backgroundLight.FadeInTransition(TimeSpan.FromMilliseconds(200));
			dialog.ShowMessageBox(type, duration);
			state = dialogState;
		}

		protected void DoOnDialogClose(object sender, EventArgs e)
		{
			backgroundLight.FadeOutTransition(TimeSpan.FromMilliseconds(200));

			switch (dialog.DialogType)
			{
				case DialogBoxType.FeatureStart:
					featureGewinn = 0;
					slotmachine.Feature = true;
					slotmachine.FreeGames = dialog.Freispiele;
					slotmachine.LoadFeatureContent(manager.ContentByName("feature"));
					slotmachine.UpdateFeatureCount(slotmachine.FreeGames, false);
					break;

				case DialogBoxType.FeatureEnd:
					logic.PunkteGewinn = featureGewinn;
					logic.Punkte += featureGewinn;
					slotmachine.Feature = false;
					slotmachine.UnloadFeatureContent();
					manager.ContentByName("feature").Unload();
					break;
			}
			state = GameState.Normal;
		}

		/// <summary>
		/// The autostart, and the free games, spin again once the machine is ready, while the
		/// credits cover the bet.
		/// </summary>
		protected void UpdateAutostart()
		{
			if (!slotmachine.AutoStart && !slotmachine.Feature || state != GameState.Normal || slotmachine.SlotState != SlotMachineState.Ready)
				return;

			if (!StartGame())
			{
				slotmachine.AutoStart = false;
				gameBar.AutostartOn = false;
			}
		}
	}
}
