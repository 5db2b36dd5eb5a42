/*
 * Drives a three-reel, three-row slot game widget through a state machine advanced once per frame
 * by Update. Start only acts in the Ready state: it generates the stop matrix and computes the
 * wins before any reel moves, and Update then walks Starting, Spinning, Finished and Animation.
 * Once every reel has stopped, win-animation content is loaded on a thread-pool worker, and
 * volatile flags let the game loop wait for it. After a timer, Update raises events and starts the
 * win-line playback, whose finished callback returns the machine to Ready. Draw writes a stencil
 * mask so that the reels render only inside the reel window. LinePositions maps 1-based win-line
 * numbers to a screen position and a texture path.
 */
using System;
using System.Collections.Generic;
using RENNONEX.Core.Widgets;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SpriteSheetRuntime;
using RENNONEX.Core.Interfaces;
using CashSpin.Core.Particles;
using CashSpin.Objects;
using CashSpin.Logic;
using RENNONEX.Core.SpriteBatchExt;
using System.Threading;

namespace CashSpin.Reels
{
	/// <summary>
	/// Child widgets are built in the constructor and most stay hidden until a win or free games
	/// need them. Player must be set before Start, Update or ThreadLoadContent read Player.Logic.
	/// </summary>
	public class Slotmachine : Widget
	{
		// reel background
		private Texture2D gameBoard;
		// reel symbol chart
		private Texture2D textureReel;
		// basegame frame 
		private Texture2D textureHeaderBase;
		// symbols
		internal SpriteSheet sheetSymbols;
		// Playing reels
		private List<SlotLine> slotLines;
		// actual reel stop location
		private SlotMatrix stopValues;
		/// <summary>
		/// Receives a copy of stopValues before each base-game spin, so it holds the previous
		/// base-game result.
		/// </summary>
		private SlotMatrix oldStopValues;
		// actual winnings
		private PayLines payLines;
		// par sheet
		private PARS parSheet = new PARS();
		// actual animation map
		private int[,] animationMap;
		// machine state
		private SlotMachineState slotState;
		// winlines animation
		private WinLines winLines;
		// win alert active
		private bool winalert;
		// Animation player
		private AnimationPlayer aniPlayer;
		// Animations glows and particles
		private SlotAnimations slotAnimations;
		private SlotAnimationsOverlay slotAnimationsOverlay;
		// Animation properties
		private volatile bool animationStarted;
		/// <summary>
		/// Set by a manual Stop, so repeated Stop calls in the same spin do nothing. Start resets
		/// it.
		/// </summary>
		private bool stopped;
		/// <summary>
		/// Free-game mode. It makes totalWin accumulate, silences the reel-run sound, decrements
		/// FreeGames on each Start and selects wheelFeatureFields.
		/// </summary>
		private bool feature;
		// Animation state properties
		private volatile bool animationLoading;
		/// <summary>
		/// Marks that LoadSlotAnimations already ran for the current stop, so it is called only
		/// once. It is cleared on entering Finished.
		/// </summary>
		private volatile bool animationLoadingStarted;
		/// <summary>
		/// Tells UnloadWinAnimations that there is "winanimation" content to stop and release.
		/// </summary>
		private volatile bool animationLoaded;
		private bool winLineAnimation;
		// blank texture for stencil masking
		private Texture2D textureBlank;
		// reel spin wait frames
		private int waitframes;
		// reel run sound state
		private bool reelrunstopped;
		// reel run sound asset
		private string reelrunAsset = "reelrun";
		// animation enabled indicator
		private bool animationEnabled;
		// indicates that machine can be stopped manually underwin
		private bool canstop;
		// win amount
		private int totalWin;
		// scatter win count
		private int scatterCount;
		// border animation
		private ReelBorderAnimation aniBorder;
		// borders to show
		private bool[] border = new bool[3];
		// particle effects
		private CoinParticles coins;
		/// <summary>
		/// The coin, glow and firework content is loaded by the worker only for a win alert.
		/// </summary>
		private GlowParticles glows;
		private ParticleFireWorks fireworks;
		// win wheel
		private WheelWinField wheelWinField;
		/// <summary>
		/// Loaded separately through LoadFeatureContent and drawn only while feature is true.
		/// </summary>
		private WheelFeatureFields wheelFeatureFields;
        // Render state objects
        private DepthStencilState stencilMask;
        /// <summary>
        /// Both states are created in LoadContent and disposed in UnLoadContent, so they are null
        /// outside that span.
        /// </summary>
        private DepthStencilState stencilTexture;
		// autostart indicator
		public bool AutoStart;
		// retriggered freegames count
		public int FreeGames;

		/// <summary>
		/// Lets other draw code clip to the reel window written by the mask pass. It is null before
		/// LoadContent and after UnLoadContent.
		/// </summary>
		public DepthStencilState StencilTexture {
			get { return stencilTexture; }
		}

		public List<SlotLine> SlotLines {
			get { return slotLines; }
		}

		public PayLines PayLines {
			get { return payLines; }
		}

		public RENNONEX.Objects.Player Player { get; set; }
		public bool Stopped { get { return stopped; } }
		public SlotMachineState SlotState { get { return slotState; } }
		public SlotAnimations SlotAnimations { get { return slotAnimations; } }
		public AnimationPlayer AnimationPlayer { get{ return aniPlayer; }}
		public SlotMatrix StopValues { get { return stopValues; } }
		public PARS PARSheet { get { return parSheet; } }
		public bool WinlineAnimation { get { return winLineAnimation; } }
		public bool CanStop { get { return canstop; } }
		public int TotalWin { get { return totalWin; } }

		/// <summary>
		/// The setter pushes the flag into payLines, so win calculation follows the mode. Clearing
		/// it also resets scatterCount to 0.
		/// </summary>
		public bool Feature {
			get { return this.feature; }
			set { 
				this.feature = value;
				payLines.Feature = value;
				if( !value ) {
					this.scatterCount = 0;
				}
			}
		}

		public CoinParticles Coins { get { return coins; } }
		public GlowParticles Glows { get { return glows; } }
		public ParticleFireWorks Fireworks { get { return fireworks; } }
		public int ScatterCount { get { return scatterCount; } }
		public bool AnimationAborted { get { return winLines.Aborted; } }
		public SpriteSheet SheetSymbols { get { return sheetSymbols; } }

		public event EventHandler <WinLineEventArgs> OnLineWin;
		public event EventHandler OnFinished, OnWin, OnStartWinning, AfterWin, OnWinAlert, OnStopAnimation, OnStopWinAnimation;
		public event EventHandler OnFeatureScatter;

		/// <summary>
		/// Builds the reels first, then the child widgets. The three winLines handlers carry the
		/// flow: a per-line event becomes OnLineWin, loop start becomes AfterWin, and finishing
		/// becomes OnFinished plus the Ready state.
		/// </summary>
		public Slotmachine (IWidgetManager manager, IWidget parent) : base(manager, parent) {
			// initialize slot lines
			slotLines = new List<SlotLine>();
			// init slot machine reels
			InitLines();
			// set stop position matrix
			stopValues = new SlotMatrix();
			// old from basegame
			oldStopValues = new SlotMatrix();
			// Create paylines object
			payLines = new PayLines();
			// Animation map initialize
			animationMap = new int[3,3];

			// Animations and special effects
			// Animation player
			aniPlayer = new AnimationPlayer(manager, this);
			aniPlayer.Visible = true;
			// slot animations
			slotAnimations = new SlotAnimations(manager, this, aniPlayer, slotLines, this);
			slotAnimations.Visible = true;
			// slotMachine animationsoverlay
			slotAnimationsOverlay = new SlotAnimationsOverlay(manager, this, slotAnimations);
			slotAnimationsOverlay.Visible = true;
			// Holds the same payLines instance, so it plays whatever CalculateWinning last
			// computed.
			winLines = new WinLines (manager, this, payLines, slotAnimations, this);
			winLines.Visible = false;
			winLines.OnWinLineAnimation += DoOnWinLineAnimation;
			winLines.OnAnimationFinished += DoOnWinLinesAnimationFinished;
			winLines.OnAnimationStartLoop += DoOnWinLinesAnimationLoopStart;
			// Coins particles
			coins = new CoinParticles(manager, this);
			coins.Visible = false;
			// Glow particles
			glows = new GlowParticles(manager, this);
			glows.Visible = false;
			// Fireworks
			fireworks = new ParticleFireWorks(manager, this);
			// Wheel win field object
			wheelWinField = new WheelWinField(manager, this);
			wheelWinField.Visible = false;
			// wheel feature field object
			wheelFeatureFields = new WheelFeatureFields(manager, this);
			wheelFeatureFields.Visible = false;

			// Reel border animation
			aniBorder = new ReelBorderAnimation(manager, this);
			aniBorder.Visible = false;
        }

		/// <summary>
		/// Registers the timers with default durations. Update restarts "finished_wait" and
		/// "animation_wait" with durations that depend on the case.
		/// </summary>
		public override void Initialize () {
			PARSheet.Initialize(3, 3);

			manager.Timer.AddTimer("finished_wait", TimeSpan.FromMilliseconds(320));
			manager.Timer.AddTimer("animation_wait", TimeSpan.FromSeconds(2));
			manager.Timer.AddTimer("animation_delay", TimeSpan.FromMilliseconds(500));

			foreach (SlotLine lines in slotLines) {
				lines.Initialize();
			}
			
			base.Initialize ();
		}

		/// <summary>
		/// The stencil states are created here, after the textures, and Draw needs them before it
		/// can run.
		/// </summary>
		public override void LoadContent (ContentManager content) {
			sheetSymbols = content.Load<SpriteSheet>("Games/Cash/Symbols/symbols");

			foreach (var line in slotLines) {
				line.LoadContent(content);
			}

			aniPlayer.LoadAll();

			textureBlank = content.Load<Texture2D>("Core/Textures/blank");

			gameBoard = content.Load<Texture2D>("Games/Cash/Backgrounds/background");
			textureReel = content.Load<Texture2D>("Games/Cash/Textures/reelshadow");
			textureHeaderBase = content.Load<Texture2D>("Games/Cash/Textures/Feature/top_basegame");

			aniBorder.LoadContent(content);

			// Create stencil objects for masking
			InitRenderStateObjects();

			base.LoadContent (content);
		}

		/// <summary>
		/// Drops the base textures and the reel content. Content in the "winanimation" manager is
		/// released by UnloadWinAnimations instead.
		/// </summary>
		public override void UnLoadContent () {
			gameBoard = null;
			textureBlank = null;
			sheetSymbols = null;
			textureReel = null;
			textureHeaderBase = null;

			foreach (var line in slotLines) {
				line.UnLoadContent ();
			}

			slotAnimations.UnLoadContent ();
			aniPlayer.UnLoadContent();

			aniBorder.UnLoadContent ();
            // release render state objects
            ReleaseRenderStateObjects();
		}

		/// <summary>
		/// Children update first. The state blocks are then checked in sequence, so one call can
		/// move from Finished into Animation and launch the effects in the same frame.
		/// </summary>
		public override void Update (GameTime gameTime) {
			aniBorder.Update (gameTime);

			wheelFeatureFields.Update (gameTime);

			foreach (var line in slotLines) {
				line.Update (gameTime);
			}

			// The worker thread is still filling aniPlayer and winLines, so these updates are
			// skipped until it finishes.
			if (!animationLoading) {
				aniPlayer.Update (gameTime);
				winLines.Update (gameTime);
				wheelWinField.Update (gameTime);
			}

			// Starting lasts one frame: StartSlotsSpinning switches the state to Spinning.
			if (slotState == SlotMachineState.Starting) {
				StartSlotsSpinning ();
			}

			if (slotState == SlotMachineState.Spinning) {

				bool reelTurning = false;

				// A single reel still turning keeps the machine in Spinning.
				foreach (SlotLine line in slotLines) {
					if (!line.Stopped) {
						reelTurning = true;
						break;
					}
				}

				if (!reelTurning) {

					// reelrunstopped makes the teaser and reel-run sounds stop once per spin.
					if (!reelrunstopped) {
						manager.SoundManager.StopMusic("teaser2");
						StopReelRunSound ();
						reelrunstopped = true;
					}

					// With waitframes at 3, the count goes 3 to 2, 2 to 1 and 1 to 0 over three
					// frames, and loading starts on the fourth frame after all reels stopped.
					if (!animationLoadingStarted) {
						if (waitframes > 0) {
							waitframes--;
						} else {
							LoadSlotAnimations ();
						}
						// Returning here also skips base.Update for this frame.
						return;
					} else {
						// With no win, LoadSlotAnimations never sets animationLoading, so the
						// frame after it runs goes straight to Finished.
						if (!animationLoading) {
							slotState = SlotMachineState.Finished;
							animationLoadingStarted = false;

							// The pause before results is 620 ms for a win with exactly one
							// scatter, 420 ms for any other win, 520 ms for no win in free games
							// and 320 ms otherwise.
							if (payLines.WinCount > 0) {
								if (scatterCount == 1) {
									manager.Timer.StartTimer ("finished_wait", TimeSpan.FromMilliseconds (620));
								} else {
									manager.Timer.StartTimer ("finished_wait", TimeSpan.FromMilliseconds (420));
								}
							} else {
								if (Feature) {
									manager.Timer.StartTimer ("finished_wait", TimeSpan.FromMilliseconds (520));
								} else {
									manager.Timer.StartTimer ("finished_wait", TimeSpan.FromMilliseconds (320));
								}
							}
						} else {
							return;
						}
					}
				}
			}

			// With a win, this raises OnWin, lights the winning symbols and enters Animation. With
			// no win, it raises OnFinished and returns to Ready.
			if (slotState == SlotMachineState.Finished) {
				if (manager.Timer.CheckTimerState ("finished_wait")) {
					if (payLines.WinCount != 0) {
						DoWin ();

						if (payLines.ScatterWin && feature) {
							manager.SoundManager.FadeOutSong (true, false, 0.0f, TimeSpan.FromMilliseconds (400));
						}

						StartSlotAnimationByMap (false);
						slotState = SlotMachineState.Animation;
						this.winalert = payLines.WinAlert;

						// A win alert delays the Animation launch until "animation_wait" (1800 ms)
						// expires.
						if (winalert) {
							manager.SoundManager.PlaySound ("winalert", false);
							manager.Timer.StartTimer ("animation_wait", TimeSpan.FromMilliseconds (1800));
							DoWinAlert ();
						}
					} else {
						DoOnWinLinesAnimationFinished (this, EventArgs.Empty);
					}
				}
			}

			if (slotState == SlotMachineState.Animation) {

				// Without a win alert the launch is immediate. With one, this block is re-checked
				// each frame until the timer fires.
				if (!winalert || manager.Timer.CheckTimerState("animation_wait")) {
					if (!animationStarted) {

						// Particles and fireworks run only for an alert win that is not a scatter
						// win.
						if (winalert && !payLines.ScatterWin) {
							coins.Start ();
							glows.Start ();
							fireworks.StartWin ();
						} 

						// A base-game wheel win shows wheelWinField. In free games
						// wheelFeatureFields is shown instead. Both take a duration from
						// WinLineHelper.
						if (payLines.WheelWin > 0 && !feature) {
							wheelWinField.Start (Player.Logic.PunkteGewinn, payLines.CalcTotalWin(),
								TimeSpan.FromMilliseconds (WinLineHelper.WinAnimationDuration(PayLines))
							);
						} else if (feature) {
							wheelFeatureFields.Start (Player.Logic.PunkteGewinn, payLines.CalcTotalWin (),
								TimeSpan.FromMilliseconds (WinLineHelper.WinAnimationDuration (PayLines))
							);

						}

						// When an alert has more than one win, the symbol animation is started
						// again here.
						if (payLines.WinAlert && payLines.WinCount > 1) {
							StartSlotAnimationByMap (true);
						}
					
						// The second argument tells winLines whether more than one win has to be
						// cycled.
						winLines.PlayAnimation (feature, payLines.WinCount > 1);
						animationStarted = true;
					
						DoOnStartWinning ();
						// A manual stop becomes possible only after the win playback has begun.
						canstop = true;
					}
				}
			}

			base.Update (gameTime);
		}


		/// <summary>
		/// The layer order is: background and header, stencil mask, clipped reels, symbol
		/// animations, unclipped reel shadows, win lines, overlay, wheel fields, border.
		/// </summary>
		public override void Draw (SpriteBatch spriteBatch) {
			spriteBatch.Begin ();
			try {
				spriteBatch.Draw (gameBoard, Vector2.Zero, FadeColor);

				// The base-game header is hidden in free games and while the wheel win field
				// shows.
				if (!wheelWinField.Visible && !feature) {
					spriteBatch.Draw (textureHeaderBase, new Vector2(208, 12), FadeColor);	
				}
			} finally {
				spriteBatch.End ();
			}
			
			// draw masking area
			spriteBatch.Begin (SpriteSortMode.Deferred, BlendState.AlphaBlend, samplerState:null, 
				depthStencilState:stencilMask, rasterizerState:null );

			try {
				// Marks the reel window at x 108 to 1180 and y 222 to 602. Reel pixels outside it
				// fail the stencil test below.
				Rectangle stencilrect = new Rectangle(108, 222, 1072, 380);
				spriteBatch.Draw (textureBlank, stencilrect, Color.Transparent);
			} finally {
				spriteBatch.End ();
			}

			// Only pixels where the mask pass wrote 1 pass this state's Equal test.
			spriteBatch.Begin (samplerState: null, depthStencilState: stencilTexture);

			// draw base game reels within stencil
			try {
				foreach (var line in slotLines) {
					line.Draw (spriteBatch);
				}
			} finally {
				spriteBatch.End ();
			}

			slotAnimations.Draw (spriteBatch);

			spriteBatch.Begin ();
			try {
				foreach (var line in slotLines) {
					// Each shadow is drawn 210 pixels below its reel's position, outside the
					// stencil, so it is not clipped.
					spriteBatch.Draw (textureReel, line.Position + new Vector2 (0, 210), FadeColor);
				}
			} finally {
				spriteBatch.End ();
			}

			if (winLines.Visible) {
				winLines.Draw (spriteBatch);
			}
			
			slotAnimations.DrawOverlay (spriteBatch);

			if (wheelWinField.Visible) {
				wheelWinField.Draw (spriteBatch);
			}

			if (feature && wheelFeatureFields.Visible) {
				wheelFeatureFields.Draw (spriteBatch);
			}

			// Only border index 2 is drawn, at a fixed position.
			if (border[2]) {
				aniBorder.Draw (spriteBatch, new Vector2(858, 205));
			}

		}

		/// <summary>
		/// An index outside 0 to 2 throws. Index 2 also starts the border animation.
		/// </summary>
		public void ShowBorder(int index) {
			border [index] = true;
			if (index == 2) {
				aniBorder.Start ();
			}
		}
		/// <summary>
		/// Clears all three flags and stops the animation whether it was running or not.
		/// </summary>
		public void HideBorder() {
			for (int i = 0; i < 3; i++) {
				border [i] = false;
			}
			aniBorder.Stop ();
		}

		public override void HandleInput (TouchCollection touchState, List<GestureSample> gestures) {
			base.HandleInput (touchState, gestures);
		}

		public override void FadeInTransition (TimeSpan time) {
			foreach (var line in slotLines) {
				line.FadeInTransition (time);
			}
			base.FadeInTransition (time);
		}

		public override void FadeOutTransition (TimeSpan time) {
			foreach (var line in slotLines) {
				line.FadeOutTransition (time);
			}
			base.FadeOutTransition (time);
		}

		protected override void DoInitWidget () {
			base.DoInitWidget ();
		}

		/// <summary>
		/// Creates three hidden reels at y 12. Their x starts at 108 and steps by ReelInfo.Width +
		/// 86, and each reel gets its index and the DoOnSlotStop handler.
		/// </summary>
		protected void InitLines() {
			// lines y start position
			int startY = 12;
			// lines x start position
			int startX = 108;

			for (int i = 0; i < 3; i++) {
				SlotLine line = new SlotLine (manager, this, i);
				line.Position = new Vector2 (startX, startY);
				line.Visible = false;
				line.OnStop += DoOnSlotStop;

				// Add line to list
				slotLines.Add (line);

				// next line position
				startX += ReelInfo.Width + 86;
			}
		}

		/// <summary>
		/// Stops the win lines and the symbol animations before unloading the shared "winanimation"
		/// content they draw from, then forces a collection. Nothing happens when nothing is
		/// loaded.
		/// </summary>
		protected void UnloadWinAnimations() {
			if (animationLoaded) {
				winLines.StopAnimation ();
				StopSlotAnimation ();

				wheelWinField.UnLoadContent ();

				manager.ContentByName("winanimation").Unload ();
				GC.Collect ();

				animationLoaded = false;
			}
		}

		/// <summary>
		/// The outcome is fixed here, before the spin: the matrix is generated, then scatterCount,
		/// the wins and totalWin are derived from it. For example, free spins winning 10 and then 5
		/// leave totalWin at 15, and the next base spin replaces it. canstop is cleared even
		/// outside Ready.
		/// </summary>
		public void Start () {
			canstop = false;

			if (slotState == SlotMachineState.Ready) {
				this.payLines.Einsatz = Player.Logic.Einsatz;
				// 3 frame wait to slot reel start
				this.waitframes = 3;

				// Set stop position matrix
				if (!feature) {
					stopValues.CopyTo (oldStopValues);
				}

				payLines.WheelWin = 0;
				// calculate win and scatter count
				stopValues.Generate (PARSheet, feature, false, false);
				scatterCount = stopValues.ScatterCount;
				payLines.CalculateWinning (stopValues);

				if (feature) {
					totalWin += payLines.CalcTotalWin ();
				} else {
					totalWin = payLines.CalcTotalWin ();	
				}

				// calculate animation map
				payLines.ToSlotMap (ref animationMap);

				// start spinning
				slotState = SlotMachineState.Starting;

				animationStarted = false;
				// update actual state stop value
				stopped = false;
				reelrunstopped = false;

				// One free game is used per feature Start, and the player is then updated.
				if (feature) {
					FreeGames--;
				}
				Player.ActionUpdateFreispiele ();
			}
		}

		/// <summary>
		/// Has effect only during Spinning and only once per spin. It stops every reel, the
		/// reel-run sound and plays the stop sound.
		/// </summary>
		public void Stop() {
			if (slotState == SlotMachineState.Spinning && !stopped) {
				foreach (var line in slotLines) {
					line.Stop ();
				}
				stopped = true;
				StopReelRunSound ();
				// play slot stop
				manager.SoundManager.PlaySound ("reelstop", false);
			}
		}

		/// <summary>
		/// Each reel gets a growing pre-spin delay: reel 0 waits 3 frames, reel 1 waits 7 and reel
		/// 2 waits 11, so they start one after another.
		/// </summary>
		protected void StartSlotsSpinning() {
			// pre spin wait 3 frames
			int wait = 3;

			for (int i = 0; i < SlotLines.Count; i++) {
				slotLines [i].Spin (stopValues, wait);
				if (i < slotLines.Count - 1) {
					wait += 4;
				}
			}

			slotState = SlotMachineState.Spinning;
			PlaySoundReelRun ();
		}


		/// <summary>
		/// With no win, only the started flag is set and no worker is queued. animationLoading is
		/// set before queuing, so Update already sees it as true.
		/// </summary>
		public void LoadSlotAnimations() {
			this.animationLoadingStarted = true;

			if (payLines.WinCount > 0) {
				animationLoaded = false;
				animationLoading = true;

				manager.InGameLoading = true;
				ThreadPool.QueueUserWorkItem (new WaitCallback (ThreadLoadContent));
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread. The flags are cleared last, so the game loop sees loading
		/// done only after the content and animations are in place.
		/// </summary>
		protected void ThreadLoadContent (object stateInfo) {

			if (payLines.WinAlert) {
				coins.ManualLoadContent (manager.ContentByName("winanimation"));
				glows.ManualLoadContent (manager.ContentByName ("winanimation"));
				fireworks.ManualLoadContent (manager.ContentByName ("winanimation"));
			}

			// From payline map to slot animation
			if (payLines.WheelWin > 0 && !feature) {
				wheelWinField.ManualLoadContent (manager.ContentByName ("winanimation"));
				wheelWinField.Visible = true;
			}

			aniPlayer.AddFromPayLines (payLines, this);
			aniPlayer.StartLoading ();

			winLines.StartLoading ();

			animationLoaded = true;
			animationLoading = false;
			manager.InGameLoading = false;
		}

		// Start slot animation base on map
		public void StartSlotAnimationByMap(bool force) {
			int[,] map = new int[3, 3];
			payLines.ToAnimationMap (ref map);

			SlotMatrix normalized = stopValues.Normalize (); 

			bool winAlert = PayLines.WinAlert;
			
			// animate
			for( int y = map.GetLowerBound( 0 ); y <= map.GetUpperBound( 0 ); y++) {
				for (int x = map.GetLowerBound (1); x <= map.GetUpperBound (1); x++) {
					
					if (map [y, x] != 0) {

						SlotAnimationType type = AnimationHelper.WinPatternToType (normalized.GetValues (y, x), false);

						if (type != SlotAnimationType.None) {
							slotAnimations.Animate (y, x, type, false, map [y, x] > 1);
							slotLines [y].SetAnimation (x, true);
						}

					} 
				}
			}
			slotAnimations.Enabled = true;
			animationEnabled = true;
		}

		/// <summary>
		/// Lights the cells that take part in any win and darkens the rest.
		/// </summary>
		public void SwitchLightByMap() {
			int[,] map = new int[3, 3];
			payLines.ToAnimationMap (ref map);

			// animate
			for( int y = map.GetLowerBound( 0 ); y <= map.GetUpperBound( 0 ); y++) {
				for (int x = map.GetLowerBound (1); x <= map.GetUpperBound (1); x++) {
					slotLines[y].SwitchLight(x,  (map [y, x] != 0));
				}
			}
		}

		/// <summary>
		/// Same as SwitchLightByMap, but only for the cells of one pay line.
		/// </summary>
		public void SwitchLightByLine(PayLine line, bool feature) {
			int[,] map = new int[3, 3];
			line.ToAnimationMap (ref map, true);

			for( int y = map.GetLowerBound( 0 ); y <= map.GetUpperBound( 0 ); y++) {
				for (int x = map.GetLowerBound (1); x <= map.GetUpperBound (1); x++) {
					slotLines[y].SwitchLight(x,  (map [y, x] != 0));
				}
			}
		}

		public void StopWinLineAnimation() {
			winLines.StopAnimation ();
		}

		/// <summary>
		/// Follows the same win or no-win split as the Finished state, without the alert sound, the
		/// timer or the song fade.
		/// </summary>
		public void StartWinning() {
			if (payLines.WinCount != 0) {
				DoWin ();
				StartSlotAnimationByMap (false);
				slotState = SlotMachineState.Animation;

			} else {
				DoOnWinLinesAnimationFinished (this, EventArgs.Empty);
			}

		}

		/// <summary>
		/// The teardown runs once per activation. OnStopWinAnimation is raised on every call, even
		/// when nothing was running.
		/// </summary>
		public void StopSlotAnimation() {
			if (animationEnabled) {
				foreach (SlotLine line in slotLines) {
					for (int i = 0; i < 3; i++) {
						line.SetAnimation (i, false);
						line.SwitchLight (i, true);
					}
				}
				slotAnimations.Enabled = false;
				slotAnimations.Reset ();
				aniPlayer.UnloadAnimations ();

				winLines.UnLoadContent ();

				coins.Stop ();
				glows.Stop ();
				fireworks.Stop ();

				coins.UnLoadContent ();
				glows.UnLoadContent ();
				fireworks.UnLoadContent ();
				wheelWinField.Stop ();

				if (OnStopAnimation != null) {
					OnStopAnimation (this, EventArgs.Empty);
				}
				animationEnabled = false;
			}
			if (OnStopWinAnimation != null) {
				OnStopWinAnimation (this, EventArgs.Empty);
			}
		}

		public void SwitchLight(bool value) {
			foreach (SlotLine line in slotLines) {
				for (int i = 0; i < 3; i++) {
					line.SwitchLight (i, value);
				}
			}
		}

		public void StopWinAnimation() {
			UnloadWinAnimations ();
			HideBorder ();
		}

		/// <summary>
		/// The win lines are aborted only outside Finished, while both wheel fields are always
		/// aborted.
		/// </summary>
		public void AbortWinAnimation(bool autostart) {

			if (slotState != SlotMachineState.Finished) {
				winLines.AbortAnimation (autostart);
			}

			wheelWinField.Abort ();
			wheelFeatureFields.Abort ();
		}

		/// <summary>
		/// The reels are already stopped and waitframes is at 0, so the next Update loads the
		/// animations again at once, using totalWin set to the wheel amount. The reel-run sound is
		/// not restarted.
		/// </summary>
		public void WheelWin() {
			canstop = false;
			scatterCount = 0;

			totalWin = payLines.WheelWin;
			animationStarted = false;
			slotState = SlotMachineState.Spinning;
			ShowBorder (2);
		}

		/// <summary>
		/// Without animation the count is set directly, and a negative value falls back to
		/// FreeGames.
		/// </summary>
		public void UpdateFeatureCount(int value, bool animate) {

			if (!animate) {
				wheelFeatureFields.FreeGames = value >= 0 ? value : FreeGames;
			} else {
				wheelFeatureFields.StartFreeGames (value);
			}
		}

		/// <summary>
		/// Free-game wheel content comes from a content manager the caller supplies, not from the
		/// widget's own loading.
		/// </summary>
		public void LoadFeatureContent(ContentManager content) {
			wheelFeatureFields.ManualLoadContent (content);
			wheelFeatureFields.Visible = true;
		}

		/// <summary>
		/// Hides before unloading, so Draw skips the fields once their content is gone.
		/// </summary>
		public void UnloadFeatureContent() {
			wheelFeatureFields.Visible = false;
			wheelFeatureFields.UnLoadContent ();
		}

		/// <summary>
		/// Tests a 4×4 box starting one pixel up and left of the point, so (10,10) becomes the box
		/// at (9,9).
		/// </summary>
		protected bool IntersectWith(Vector2 position, Rectangle bounds) {
			Rectangle r = new Rectangle ((int)position.X - 1, (int)position.Y - 1, 4, 4);
			return bounds.Intersects (r);
		}

		/// <summary>
		/// The reel-run sound plays only in the base game.
		/// </summary>
		protected void PlaySoundReelRun() {
			if (!feature) {
				manager.SoundManager.PlayMusic (reelrunAsset, false);
			}
		}

		internal void StopReelRunSound() {
			manager.SoundManager.StopMusic (reelrunAsset);
		}

		protected void DoOnWinLineAnimation(object sender, WinLineEventArgs args) {
			DoLineWin (args);
		}

		/// <summary>
		/// Ready is set after OnFinished is raised, so a Start call made from that handler still
		/// sees the old state and does nothing.
		/// </summary>
		protected void DoOnWinLinesAnimationFinished (object sender, EventArgs args) {
			if (OnFinished != null) {
				OnFinished (this, EventArgs.Empty);
			}
			slotState = SlotMachineState.Ready;
		}

		/// <summary>
		/// Raised when winLines starts its loop.
		/// </summary>
		protected void DoOnWinLinesAnimationLoopStart (object sender, EventArgs args) {
			if (AfterWin != null) {
				AfterWin (this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raised as the win sequence begins.
		/// </summary>
		protected void DoWin () {
			if (OnWin != null) {
				OnWin (this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raised right after the Animation state has launched the win playback.
		/// </summary>
		protected void DoOnStartWinning () {
			if (OnStartWinning != null) {
				OnStartWinning (this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// A reel that stops with a scatter during the free games raises OnFeatureScatter.
		/// </summary>
		protected void DoOnSlotStop (object sender, EventArgs args) {
			if (feature && stopValues.HasScatter (((SlotLine)sender).LineIndex)) {
				DoOnSlotFeatureScatter (this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Forwards the per-reel scatter event with the machine as sender.
		/// </summary>
		private void DoOnSlotFeatureScatter(object sender, EventArgs e) {
			if (OnFeatureScatter != null) {
				OnFeatureScatter (this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Passes each win line's arguments straight through to OnLineWin.
		/// </summary>
		protected void DoLineWin (WinLineEventArgs args) {
			if (OnLineWin != null) {
				OnLineWin (this, args);
			}
		}

		/// <summary>
		/// Raised together with the alert sound.
		/// </summary>
		protected void DoWinAlert () {
			if (OnWinAlert != null) {
				OnWinAlert (this, EventArgs.Empty);
			}
		}
        /// <summary>
        /// Initialize render states
        /// </summary>
        protected void InitRenderStateObjects()
        {       
            // Stencil-write pass: the Never compare means the mask quad never reaches the color
            // buffer; the failed test takes StencilFail, Replace, so the reference value 1 is
            // written into the stencil wherever the quad is drawn.
            stencilMask = new DepthStencilState();
            stencilMask.StencilEnable = true;
            stencilMask.StencilFunction = CompareFunction.Never;
            stencilMask.StencilPass = StencilOperation.Replace;
            stencilMask.StencilFail = StencilOperation.Replace;
            stencilMask.ReferenceStencil = 1;

            // Equal against reference 1 draws only where the mask wrote 1. Keep leaves the stencil
            // unchanged, so the mask holds for the whole reel pass.
            stencilTexture = new DepthStencilState();
            stencilTexture.StencilEnable = true;
            stencilTexture.StencilPass = StencilOperation.Keep;
            stencilTexture.StencilFunction = CompareFunction.Equal;
            stencilTexture.ReferenceStencil = 1;
        }

        /// <summary>
        /// Release render states
        /// </summary>
        protected void ReleaseRenderStateObjects()
        {
            // release the render states
            if (stencilMask != null && !stencilMask.IsDisposed)
            {
                stencilMask.Dispose();
            }
            stencilMask = null;

            if (stencilTexture != null && !stencilTexture.IsDisposed)
            {
                stencilTexture.Dispose();
            }
            stencilTexture = null;           
        }
    }

    class LinePositions {

        /// <summary>
        /// Every line starts at x 108, the same x as the first reel. Only y differs.
        /// </summary>
        private static Vector2[] lineCoords = { 
            new Vector2(108, 411), new Vector2(108, 304), new Vector2(108, 510),    // 1-3
            new Vector2(108, 249), new Vector2(108, 249), new Vector2(108, 282),    // 4-6
            new Vector2(108, 406), new Vector2(108, 278), new Vector2(108, 411),    // 7-9
            new Vector2(108, 304), new Vector2(108, 406), new Vector2(108, 405),    // 10-12
            new Vector2(108, 302), new Vector2(108, 406), new Vector2(108, 304),    // 13-15
            new Vector2(108, 242), new Vector2(108, 311), new Vector2(108, 242),    // 16-18
            new Vector2(108, 244), new Vector2(108, 241), new Vector2(108, 243),    // 19-21
            new Vector2(108, 303), new Vector2(108, 406), new Vector2(108, 242),    // 22-24
            new Vector2(108, 244), new Vector2(108, 242), new Vector2(108, 240)     // 25-27
            };

        private static string[] assetNames = {
            "winline123","winline123","winline123","winline4","winline5",       // 1-5
            "winline6","winline7","winline7","winline6","winline10",               // 6-10
            "winline11","winline10","winline11","winline14","winline15",         // 11-15
            "winline16","winline17","winline18","winline19","winline20",        // 16-20
            "winline21","winline14","winline15","winline24","winline25",        // 21-25
            "winline26","winline27"                                              // 26-27
            };

        public static Vector2 Position(int line) {
            return LinePositions.lineCoords [line - 1];
        }

        public static string LineAssetName(int line) {
            return "Games/Cash/Textures/Winlines/" + LinePositions.assetNames [line - 1];
        }
    }
}
