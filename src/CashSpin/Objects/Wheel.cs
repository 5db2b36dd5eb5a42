/*
 * Runs the bonus wheel: thirty 12-degree segments take their sprite column from parts and their
 * printed value from numbers, with a jackpot panel, a rim of pegs and a WheelArrow pointer around
 * them. Start(false) plays the intro. Start(true) draws a weighted result from parsheet and sets
 * destRot. Update then eases rot to destRot, raises OnHit, holds the result for four seconds,
 * starts the shared TransitionParticles, and raises OnFinished once that transition signals. While
 * idle, touch drags turn the wheel with decaying momentum. Content loads on a pool thread through
 * BeginLoading, and Stop releases it again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using SpriteSheetRuntime;

using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.RNG;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Timer;
using RENNONEX.Core.UI;
using RENNONEX.Core.Widgets;

using CashSpin.Core.Particles;


namespace CashSpin.Objects
{
	public class Wheel : Widget
	{
		/// <summary>
		/// JackpotValue is in hundredths, and the format keeps at least two integer digits with
		/// grouping: 50000 shows as 500.00, 500 as 05.00 and 123456 as 1,234.56, with separators
		/// following the current culture.
		/// </summary>
		protected string JackpotValueFmt
		{
			get
			{
				return String.Format("{0:0,0.00}", JackpotValue / 100f);
			}
		}
		public bool JackpotWon
		{
			get
			{
				// Only meaningful after Start has picked destIndex; with destIndex at -1 (the intro,
				// which Draw reads too), TranslateIndex gives 6, and the answer is that segment's.
				return parts[TranslateIndex(destIndex)] == 0;
			}
		}
		public static bool IsLoading
		{
			get
			{
				return isLoading;
			}
		}
		/// <summary>
		/// OnHit is raised from Update when the spin settles on its result. OnFinished is raised
		/// after the transition has raised OnTransition.
		/// </summary>
		public event EventHandler OnHit;
		public event EventHandler OnFinished;

		/// <summary>
		/// Volatile because ThreadLoadContent clears it on a pool thread while the game loop reads
		/// IsLoading. Static, so every Wheel instance shares it.
		/// </summary>
		private static volatile bool isLoading = false;
		protected SpriteSheet sheet;
		protected Texture2D textureBlank;
		protected SpriteFont font;
		protected float scale = 0.74f;
		
		/// <summary>
		/// rot is the wheel angle in radians, applied to segments, digits, pegs, hub and rim
		/// points. startRot and destRot bound the current spin. smooth is idle drag momentum in
		/// degrees per frame.
		/// </summary>
		protected float rot;
		protected float destRot;
		protected float startRot;
		protected float smooth;
		protected int partWidth;
		protected int partHeight;
		/// <summary>
		/// -1 while idle. Otherwise it holds an entry of parsheet, which is already passed through
		/// TranslateIndex, so reading parts or numbers needs TranslateIndex once more.
		/// </summary>
		protected int destIndex = -1;

		protected WheelLights lights = new WheelLights();
		
		public bool ShowJackpot = true;
		public int JackpotValue = 50000;

		/// <summary>
		/// Scale and origin for each digit position: the first digit sits farthest out along the
		/// segment at full size, and later digits sit nearer the hub and smaller. There are four
		/// entries, so a segment number may have at most four digits.
		/// </summary>
		static protected float[] text_scale = new float[] 
		{
			1.0f,
			0.92f,
			0.76f,
			0.63f
		};
		
		static protected Vector2[] text_origin = new Vector2[] 
		{
				new Vector2(47 , 685),
				new Vector2(47 , 625),
				new Vector2(47 , 620),
				new Vector2(47 , 608)
		};
		
		TimeBasedAnimation aniSpin = new TimeBasedAnimation();
		SimpleTimer timerWait = new SimpleTimer();
		SimpleTimer timerWinner = new SimpleTimer();

		bool enabled;
		bool freegames;

		WheelStopperState stopperLights = new WheelStopperState();

		/// <summary>
		/// -1 idle, 0 spinning, 1 holding the result, 2 waiting for the transition, 3 set by
		/// transition_OnTransition so the next Update raises OnFinished.
		/// </summary>
		int _state = -1;

		/// <summary>
		/// Sign of the last drag, +1 or -1. It is passed to the arrow every frame to pick which way
		/// the rim points push it.
		/// </summary>
		int drag_dir = 1;

		int win;
		
		/// <summary>
		/// Indexed by a segment's parts value (0..7) to tint the outline of its digits. Values 0
		/// and 1 get no visible outline.
		/// </summary>
		Color[] part_colors = new Color[] 
		{
			Color.Transparent,
			Color.Transparent,
			new Color(13 , 17 , 70),
			new Color(173 , 0 , 0),
			new Color(217 , 66 , 13),
			new Color(54 , 96 , 0),
			new Color(73 , 0 , 115),
			new Color(154 , 31 , 112)
		};
		
		/// <summary>
		/// Sprite column (0..7) for each of the 30 segments in drawing order. JackpotWon, Start and
		/// InitParsheet read 0 as a jackpot segment and 1 as a free-games segment.
		/// </summary>
		int[] parts = new int[] 
		{
			0x4 , 0x2 , 0x7 , 0x0 , 0x4 , 0x2 , 0x3 , 0x7,
			0x1 , 0x5 , 0x4 , 0x6 , 0x0 , 0x3 , 0x5 , 0x7,
			0x1 , 0x4 , 0x5 , 0x6 , 0x2 , 0x0 , 0x3 , 0x2,
			0x7 , 0x5 , 0x1 , 0x3 , 0x6 , 0x5
		};
		
		/// <summary>
		/// Value printed on each segment and paid by Start. A 0 prints nothing and, unless the
		/// segment is free games, pays JackpotValue when ShowJackpot is set.
		/// </summary>
		int[] numbers = new int[] 
		{
			1500, 600, 800, 0, 200, 7500, 1800, 600, 0, 300,  
			2500, 1700,0, 1400, 4000, 700, 0, 1000, 200, 7500, 
			800, 0, 1500, 6000, 1100, 450, 0, 200, 600, 150
		};

		/// <summary>
		/// 120 points, one every 3 degrees around the rim, used for the pointer collision.
		/// </summary>
		Vector2[] pts = new Vector2[120];
		List<int> parsheet = new List<int>();

		public bool FreeGames
		{
			get
			{ 
				return freegames;
			}
		}

		/// <summary>
		/// A free-games result reports the fixed 12 in place of any amount; otherwise this is the
		/// win chosen in Start.
		/// </summary>
		public int Win
		{
			get
			{ 
				if (freegames)
				{
					return 12;
				}
				return win;
			}
		}

		/// <summary>
		/// Builds the weighted draw list, adding each segment's translated index several times.
		/// Numbers 2..1999 get 3 entries, other segments 2, a jackpot (parts 0) 1, and a free-games
		/// segment outside that number range 5. With the default tables that makes 19×3 + 5×2 + 3×1
		/// + 3×5 = 85 entries, 3 of them jackpots. It must run again whenever parts or numbers
		/// change, as Init does.
		/// </summary>
		protected void InitParsheet()
		{
			parsheet.Clear();
			for (int i = numbers.GetLowerBound(0); i <= numbers.GetUpperBound(0); i++)
			{
				if (numbers[i] < 2000 && numbers[i] > 1)
				{
					parsheet.Add(TranslateIndex(i));
					parsheet.Add(TranslateIndex(i));
					parsheet.Add(TranslateIndex(i));
				}
				else
				{ //Bonus
					if (parts[i] > 0)
					{
						parsheet.Add(TranslateIndex(i));
						parsheet.Add(TranslateIndex(i));
					}
					else
					{ //Jackpot
						parsheet.Add(TranslateIndex(i));
					}
					if (parts[i] == 1)
					{ //FreeGames
						parsheet.Add(TranslateIndex(i));
						parsheet.Add(TranslateIndex(i));
						parsheet.Add(TranslateIndex(i));
					}
				}
			}
		}
		
		/// <summary>
		/// Creates the named "wheel" content manager that ThreadLoadContent and UnLoadContent use.
		/// ManualLoading leaves loading to BeginLoading. The arrow starts hidden and only the intro
		/// shows it.
		/// </summary>
		public Wheel(IWidgetManager manager, IWidget parent, TransitionParticles transition) : base(manager, parent)
		{
			ManualLoading = true;
			manager.CreateContent("wheel", "Content");

			arrow = new WheelArrow(manager, this);
			arrow.Visible = false;
			arrow.Position = new Vector2(940, 145);

			InitParsheet();

			this.transition = transition;
		}

		/// <summary>
		/// Both tables must cover the 30 segments that Draw and TranslateIndex index; the draw list
		/// is rebuilt from them.
		/// </summary>
		public void Init(int[] parts, int[] numbers)
		{
			this.parts = parts;
			this.numbers = numbers;
			InitParsheet();
		}

		TransitionParticles transition;
		
		WheelArrow arrow;
		
		/// <summary>
		/// Acts only while a round is in progress, moving the state to 3 so the next Update raises
		/// OnFinished.
		/// </summary>
		private void transition_OnTransition(object sender, EventArgs e)
		{
			if (enabled)
			{
				_state = 3;
			}
		}

		private void transition_OnFinished(object sender, EventArgs e)
		{
			stopperLights.Start();
		}

		public override void LoadContent(ContentManager content)
		{
			if (CanLoadContent)
			{
				sheet = content.Load<SpriteSheet>("Games/Cash/Wheel/wheel");
				textureBlank = content.Load<Texture2D>("Core/Textures/blank");
				if (ShowJackpot)
				{
					font = content.Load<SpriteFont>("Games/Cash/Wheel/font_jackpot");
				}
				arrow.LoadContent(content);
				// Sprite 7 is a strip of eight segment images side by side, one per parts value.
				partWidth = sheet.SourceRectangle(7).Width / 8;
				partHeight = sheet.SourceRectangle(7).Height;
				manager.SoundManager.LoadSong(content, "Games/Cash/Sounds/Wheel/wheelspin2");
				manager.SoundManager.LoadMusic(content, "Games/Cash/Sounds/Wheel/wheelintro_voice");
				manager.SoundManager.LoadMusic(content, "Games/Cash/Sounds/Wheel/wheelintro_loop");
				transition.OnTransition += transition_OnTransition;
				transition.OnFinished += transition_OnFinished;
			}
			base.LoadContent(content);
		}

		protected void ThreadLoadContent(object state)
		{
			// LoadContent attaches these handlers, so detaching them first keeps each one
			// subscribed once across reloads. The loading flags are cleared only after the load
			// returns.
			transition.OnTransition -= transition_OnTransition;
			transition.OnFinished -= transition_OnFinished;
			ManualLoadContent(manager.ContentByName("wheel"));
			isLoading = false;
			manager.InGameLoading = false;
		}

		/// <summary>
		/// Drops every asset reference, unloads the whole "wheel" content manager and forces a
		/// collection so the memory is reclaimed at once. Draw needs content loaded again before it
		/// can run.
		/// </summary>
		public override void UnLoadContent()
		{
			sheet = null;
			textureBlank = null;
			font = null;
			arrow.UnLoadContent();
			manager.SoundManager.RemoveSong("wheelspin2");
			manager.SoundManager.RemoveMusic("wheelintro_voice");
			manager.SoundManager.RemoveMusic("wheelintro_loop");
			manager.ContentByName("wheel").Unload();
			GC.Collect();
			GC.WaitForPendingFinalizers();
			base.UnLoadContent();
		}
		
		/// <summary>
		/// Draws back to front in one batch: backdrop darkened by transitionPosition, segments and
		/// digits, win lights, rim pegs, the full-screen frame, the rotating hub, the status
		/// message and the jackpot panel. The batch is ended in finally so an exception doesn't
		/// leave it open. The arrow draws afterwards because it begins its own batch.
		/// </summary>
		public override void Draw(SpriteBatch spriteBatch)
		{
			SpriteBatchExtension.Begin(spriteBatch);
			
			try
			{
				//BG
				spriteBatch.Draw(textureBlank, manager.ScreenRect, null ,Color.Black * transitionPosition);
				
				//Parts
				float part_rot = 0;
				for (int i = 0; i < 30; i++)
				{
					DrawWheelPart(spriteBatch, i, part_rot);
					
					// Each digit is drawn twice with the same placement: the outline row in the
					// segment colour first, then the fill on top.
					if (numbers[i] > 0)
					{
						String strNumber = numbers[i].ToString();
						
						for (int j = 0; j < strNumber .Length; j++)
						{
							DrawCharacter(spriteBatch, 
								Int32.Parse(Convert.ToString(strNumber[j])), 
								true, 
								part_colors[parts[i]],
								new Vector2(366,534),
								text_origin[j],
								part_rot + rot,
								text_scale[j]);
							DrawCharacter(spriteBatch, 
								Int32.Parse(Convert.ToString(strNumber[j])), 
								false, 
								FadeColor, 
								new Vector2(366,534),
								text_origin[j],
								part_rot + rot,
								text_scale[j]);
						}
					}
					
					part_rot += MathHelper.ToRadians(12);
				}
				
				if (lights.Enabled)
				{
					// Lights go on segment 35 - destIndex, the same segment Start reads through
					// TranslateIndex. When a spin ends this angle plus rot comes to 60° clockwise
					// from the top plus jitter, whatever the result. For destIndex 5: 360° + 780°
					// = 1140°, which is 60°.
					part_rot = MathHelper.ToRadians((35 - destIndex) * 12);
					DrawWheelLight(spriteBatch, part_rot);
				}

				part_rot = 0;
				// Rim pegs every 3 degrees; pegInSegment cycles 2,3,0,1 so one of four (one per
				// 12-degree segment) uses the left half of the sprite and gets the stopper glow.
				int pegInSegment = 2;
				for (int i = 0; i <= pts.GetUpperBound(0); i++)
				{
					int sheetPartWidth = sheet.SourceRectangle(3).Width;
					int sheetPartHeight = sheet.SourceRectangle(3).Height;
					Rectangle sheetRect = sheet.SourceRectangle(3);
					Rectangle atl = new Rectangle(sheetRect.X + (pegInSegment != 0 ? sheetPartWidth / 2 : 0) , 
						sheetRect.Y , 
						sheetPartWidth / 2, 
						sheetPartHeight);
					// The origin is the centre of the half-width peg, 580 px out from the pivot,
					// so every peg orbits the wheel centre.
					spriteBatch.Draw(
						sheet.Texture, 
						new Vector2(366, 534),
						atl , 
						FadeColor,
						part_rot + rot,
						new Vector2(sheetPartWidth / 4, 580),
						1f,
						SpriteEffects.None,
						0f);

					// pegInSegment is 0 for pegs 2, 6, 10 and so on, at 6°, 18°, 30°, halfway
					// between the centre lines of neighbouring segments. Their glow fades with
					// stopperLights.Position.
					if (pegInSegment == 0)
					{
						if (stopperLights.Enabled)
						{
							spriteBatch.Draw(
								sheet.Texture, 
								new Vector2(366, 534),
								sheet.SourceRectangle(9) , 
								FadeColor * stopperLights.Position,
								part_rot + rot,
								new Vector2(sheet.SourceRectangle(9).Width / 2 , 640),
								1f,
								SpriteEffects.None,
								0f);
						}
					}

					part_rot += MathHelper.ToRadians(3);
					pegInSegment++;
					if (pegInSegment >= 4)
					{
						pegInSegment = 0;
					}
				}

				spriteBatch.Draw(
						sheet.Texture, 
						manager.ScreenRect,
						sheet.SourceRectangle(0) , 
						FadeColor);
				
				//main
				spriteBatch.Draw(
						sheet.Texture, 
						new Vector2(370, 538),
						sheet.SourceRectangle(1) , 
						FadeColor,
						rot,
						new Vector2(sheet.SourceRectangle(1).Width / 2 , sheet.SourceRectangle(1).Height / 2),
						1f,
						SpriteEffects.None,
						0f);
						
				DrawMessage(spriteBatch, enabled);
				if (ShowJackpot)
				{
					spriteBatch.Draw(
							sheet.Texture, 
							new Vector2(manager.ScreenRect.Width - sheet.SourceRectangle(10).Width, 0),
							sheet.SourceRectangle(10) , 
							FadeColor);
					// The value shows during the spin and for any result that isn't a jackpot.
					// After a jackpot lands, sprite 11 blinks instead, following wintextstate.
					if (!JackpotWon || _state == 0)
					{
						font.Spacing = 4f;
						TextHelper.DrawText(spriteBatch, font, JackpotValueFmt, new Vector2(1080, 44), TextAlignment.taCenter, 1f, Color.Red * transitionPosition);
					}
					else
					{
						if (wintextstate)
						{
							spriteBatch.Draw(
								sheet.Texture, 
								new Vector2(966, 19),
								sheet.SourceRectangle(11) , 
								Color.Red * transitionPosition);
						}
					}
				}
			}
			finally
			{
				spriteBatch.End();
			}

			arrow.Draw(spriteBatch);
		}

		/// <summary>
		/// Quintic ease-out, c·((t/d − 1)^5 + 1) + b, running from b at t = 0 to b + c at t = d. At
		/// t/d = 0.5 it has covered 1 − 0.5^5 ≈ 96.9% of c, so the wheel covers most of its travel
		/// early and then stops slowly.
		/// </summary>
		public static double QuinticOut( double t, double b, double c, double d ) 
		{
			t=t/d;
			return c*((t-=1)*t*t*t*t+1)+b;
		}

		public override void Update(GameTime gameTime)
		{
			// Rim points are rebuilt from rot as it stands before this frame's spin or drag step,
			// then handed to the arrow with the last drag direction.
			UpdatePts();
			arrow.Update(gameTime);
			arrow.CheckCollision(pts, drag_dir);
			lights.Update(gameTime);
			stopperLights.Update(gameTime);
			timerWinner.Update(gameTime);

			if (enabled)
			{
				// Toggles the jackpot blink every 400 ms once the spin has settled on a jackpot.
				if (ShowJackpot && JackpotWon && _state > 0 && !timerWinner.Enabled)
				{
					timerWinner.Start(TimeSpan.FromMilliseconds(400));
					wintextstate = !wintextstate;
				}

				switch (_state)
				{
					case 0: //Spinning
						if (aniSpin.Enabled)
						{
							aniSpin.Update(gameTime);
							// Passing 11.5·Position with d = 11.5 makes the easing input
							// aniSpin.Position itself, carrying rot from startRot to destRot.
							rot = (float)QuinticOut(11.5f * aniSpin.Position, startRot, destRot - startRot, 11.5f);
							// The 0.006 rad cut-off ends the spin inside the quintic tail, where
							// movement is slight.
							if (!aniSpin.Enabled || (destRot - rot) < 0.006f)
							{
								timerWait.Start(TimeSpan.FromMilliseconds(4000));
								// On a jackpot the stopper glow loops and blinking starts now;
								// otherwise the glow plays once, because the intro set Loop to
								// false.
								if (ShowJackpot && JackpotWon)
								{
									timerWinner.Start(TimeSpan.FromMilliseconds(400));
									stopperLights.Loop = true;
									wintextstate = true;
								}
								stopperLights.Start();
								lights.Start();
								_state = 1;
								if (OnHit != null)
								{
									OnHit(this, EventArgs.Empty);
								}
							}
						}
						break;
					case 1: //Waiting
						// Holds the result for the 4000 ms started in state 0, then starts the
						// transition; state 2 waits for transition_OnTransition.
						timerWait.Update(gameTime);
						if (!timerWait.Enabled)
						{
							transition.Start();
							_state = 2;
						}
						break;
					case 3:
						// Raised once before returning to -1. enabled stays true, so Start ignores
						// calls until Stop.
						if (OnFinished != null)
						{
							OnFinished(this, null);
						}
						_state = -1;
						break;

				}
			}
			else
			{
				// Idle momentum: each frame turns the wheel by smooth degrees and keeps 95% of it.
				// For smooth 10 that is 10°, 9.5°, 9.025° and so on, about 200° in total before
				// |smooth| drops to 0.01 and is zeroed.
				if (Math.Abs(smooth) > 0.01f)
				{
					rot += MathHelper.ToRadians(smooth);
					smooth -= smooth / 20f;
				}
				else
				{
					smooth = 0.0f;
				}
			}

			base.Update(gameTime);
		}

		public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
			// Only while idle, and only for gestures within 540 px of the wheel centre after the
			// screen transform.
			if (!enabled)
			{			
				foreach (GestureSample gesture in gestures)
				{
					Vector2 point = SpriteBatchExtension.Transform(gesture.Position);
					if (ContainsPoint(new Vector2(366,534), 540, point))
					{
						if (gesture.GestureType == GestureType.VerticalDrag)
						{
							Vector2 delta = gesture.Delta;

							// A fast flick, more than 60 along Y with X below 5, starts the spin
							// when positive and is swallowed when negative. Either way the return
							// skips the remaining gestures and base input handling.
							if (Math.Abs(delta.Y) > 60f && delta.X < 5)
							{
								if (delta.Y > 0)
								{
									Start(true);
								}
								return;
							}

							// A normal drag turns the wheel at once by delta/80 degrees and adds
							// the same to the momentum. A 40-unit drag turns 0.5° and adds 0.5°
							// per frame.
							rot += MathHelper.ToRadians(delta.Y/80f);
							smooth += delta.Y/80f;

							if (delta.Y > 0)
							{
								drag_dir = 1;
							}
							else if (delta.Y < 0)
							{
								drag_dir = -1;
							}
						}
						else if (gesture.GestureType == GestureType.HorizontalDrag)
						{
							Vector2 delta = gesture.Delta;


							// Same rules as the vertical drag, with the axes swapped.
							if (Math.Abs(delta.X) > 60f && delta.Y < 5)
							{
								if (delta.X > 0)
								{
									Start(true);
								}
								return;
							}


							rot += MathHelper.ToRadians(delta.X/80f);
							smooth += delta.X/80f;

							if (delta.X > 0)
							{
								drag_dir = 1;
							}
							else if (delta.X < 0)
							{
								drag_dir = -1;
							}
						}

					}
				}
			}
			base.HandleInput(touchState, gestures);
		}

		public void BeginLoading()
		{
			// Both flags are set before queuing, so IsLoading is already true when this returns;
			// ThreadLoadContent clears them.
			isLoading = true;
			manager.InGameLoading = true;
			System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ThreadLoadContent));
		}

		public void Start(bool startGame)
		{
			// Ignored while a round is in progress. Start(false) is the intro: arrow shown, a 400
			// ms fade-in, and a voice clip whose end starts the music loop through
			// WheelIntroCallback.
			if (!enabled)
			{
				if (!startGame)
				{
					stopperLights.Loop = false;
					arrow.Visible = true;
					FadeInTransition(TimeSpan.FromMilliseconds(400));
					manager.SoundManager.PlayMusicCallback("wheelintro_voice", WheelIntroCallback);
					return;
				}
				// Within one turn, so the spin to destRot (at least two turns) always goes forward.
				rot %= MathHelper.TwoPi;
				startRot = rot;

				// The entry is already translated; TranslateIndex maps it back to the segment in
				// parts and numbers.
				destIndex = parsheet[CasinoRNG.GetNumberRange(0, parsheet.Count)];

				freegames = (parts[TranslateIndex(destIndex)] == 1);

				win = numbers[TranslateIndex(destIndex)];
				// A zero number pays the jackpot when it is shown. Free games keep win at 0 and
				// report through Win instead.
				if (win == 0 && ShowJackpot && !freegames)
				{
					win = JackpotValue;
				}

				// Two full turns plus destIndex segments of 12°, offset by a random whole-degree
				// value from the -4..4 range so the wheel stops off-centre within the segment.
				// destIndex 5 gives about 780°. The 11500 ms below matches the 11.5 used with
				// QuinticOut.
				destRot = MathHelper.ToRadians(720.0f + destIndex * 12) + MathHelper.ToRadians(CasinoRNG.GetNumberRange(-4 , 4));
				aniSpin.Start(TimeSpan.FromMilliseconds(11500), 1);
				_state = 0;
				enabled = true;

				manager.SoundManager.StopMusicLoop();
				manager.SoundManager.PlaySong("wheelspin2", false, 0.5f);
			}
		}

		protected void WheelIntroCallback(string name)
		{
			// Once a spin has begun, the end of the voice clip must not restart the intro loop.
			if (enabled)
			{
				return;
			}
			if (name == "wheelintro_voice")
			{
				manager.SoundManager.PlayMusicLoop("wheelintro_loop");
			}
		}

		/// <summary>
		/// Toggled every 400 ms by Update so Draw can blink the jackpot-won sprite.
		/// </summary>
		bool wintextstate = false;

		public void Stop()
		{
			// Returns every piece of spin state to idle, hides the widget and unloads content, so
			// the next round needs BeginLoading again. The transition handlers stay attached, but
			// transition_OnTransition ignores them while enabled is false.
			_state = -1;
			smooth = 0f;
			destIndex = -1;
			enabled = false;
			Visible = false;
			aniSpin.Stop();
			timerWait.Stop();
			timerWinner.Stop();
			arrow.Visible = false;
			lights.Stop();
			destRot = 0;
			rot = 0;
			manager.SoundManager.StopSong();
			UnLoadContent();
		}
		
		protected void DrawWheelPart(SpriteBatch batch, int index, float partRot)
		{
			// Takes column parts[index] of the segment strip and rotates it about its bottom
			// centre, so at rotation 0 the segment points straight up from the wheel centre.
			Rectangle sheetPart = sheet.SourceRectangle(7);
			Rectangle atl = new Rectangle(sheetPart.X + parts[index] * partWidth , 
										  sheetPart.Y , 
										  partWidth, 
										  partHeight);
			batch.Draw(
					sheet.Texture, 
					new Vector2(366, 534),
                   atl , 
                   FadeColor,
                   partRot + rot,
                   new Vector2(partWidth / 2, partHeight),
                   scale,
                   SpriteEffects.None,
                   0f);

			
		}

		protected void DrawWheelLight(SpriteBatch batch, float partRot)
		{
			// Draws 14 pairs of lights along both edges of the segment, ±6° from partRot, 30 px
			// apart from 542 px out down to 152 px. lights.Item(13) is outermost and Item(0)
			// innermost, each sized by its own pulse.
			Rectangle sheetPart = sheet.SourceRectangle(8);

			int radius = -8;

			for (int i = 13; i >= 0; i--)
			{
				float scale = lights.Item(i).Scale;
				float delta = MathHelper.ToRadians(6f);
				Vector2 pos = RotateVector2(new Vector2(366, radius), partRot + rot + delta, new Vector2(366, 534));
				batch.Draw(
					sheet.Texture, 
					pos,
                    sheetPart , 
                    FadeColor,
                    0,
                    new Vector2(sheetPart.Width / 2 - 1, sheetPart.Height / 2),
                    scale,
                    SpriteEffects.None,
                    0f);

				pos = RotateVector2(new Vector2(366, radius), partRot + rot - delta, new Vector2(366, 534));
				batch.Draw(
					sheet.Texture, 
					pos,
                    sheetPart , 
                    FadeColor,
                    0,
                   new Vector2(sheetPart.Width / 2 + 1 , sheetPart.Height / 2),
                    scale,
                    SpriteEffects.None,
                    0f);
				radius += 30;
			}

			
		}

		protected void DrawCharacter(SpriteBatch batch, int index, bool border, Color color, Vector2 pos, Vector2 origin, float rotation, float txtscale)
		{
			// Glyphs are 94×108 cells in sprite 6: index picks the column, and border picks the
			// second row.
			Rectangle sheetPart = sheet.SourceRectangle(6);
			Rectangle atl = new Rectangle(sheetPart.X + index * 94, 
					sheetPart.Y + (border ? 108 : 0) , 
					94, 
					108);

			batch.Draw(sheet.Texture, pos,
                    atl , 
                    border ? color * transitionPosition : FadeColor,
                    rotation,
                    origin,
                    scale * txtscale,
                    SpriteEffects.None,
                    0f);
		}

		protected void DrawMessage(SpriteBatch batch, bool spinning)
		{
			// Sprite 5 while a round is in progress, sprite 4 otherwise.
			batch.Draw(sheet.Texture, new Vector2(1057, 164), sheet.SourceRectangle(spinning ? 5 : 4) , FadeColor);	
		}
		
		
		//Helper functions
		
		Vector2 RotateVector2(Vector2 point, float radians, Vector2 pivot)
		{
			// With screen y pointing down, a positive angle turns clockwise: a point 100 px above
			// the pivot rotated 90° lands 100 px to its right.
			float cosRadians = (float)Math.Cos(radians);
			float sinRadians = (float)Math.Sin(radians);
			
			Vector2 pt;
			pt.X = point.X - pivot.X;
			pt.Y = point.Y - pivot.Y;
			
			Vector2 returnPt;
			returnPt.X = pt.X * cosRadians - pt.Y * sinRadians + pivot.X;
			returnPt.Y = pt.X * sinRadians + pt.Y * cosRadians + pivot.Y;

			return returnPt;
		}

		private bool ContainsPoint(Vector2 centre, float radius, Vector2 toTest)
		{
			float width = Math.Abs(toTest.X - centre.X);
			float height = Math.Abs(toTest.Y - centre.Y);

			float distance = (float)Math.Sqrt(
				width * width +
				height * height);

			// Inclusive, so a point exactly radius away counts as inside.
			return radius >= distance;
		}

		private bool ContainsPoint(Vector2 centre, float radius, Vector2 toTest, out float distance)
		{
			float width = Math.Abs(toTest.X - centre.X);
			float height = Math.Abs(toTest.Y - centre.Y);

			float w = width * width + height * height;

			distance = (float)Math.Sqrt(w);

			return (radius >= distance);
		}

		protected void UpdatePts()
		{
			// Points lie on a circle of radius partHeight·scale + 25 about the wheel centre, the
			// first straight up, all turned by rot.
			int index = 0;
			float t = 0;
			while(index < pts.Length)
			{
				Vector2 o = new Vector2(366, 534) - new Vector2(0, partHeight * scale + 25);
				pts[index] = RotateVector2(o, t + rot, new Vector2(366, 534));
				t += MathHelper.ToRadians(3);
				index++;
			}
		}

		/// <summary>
		/// Maps i to (35 − i) mod 30 for inputs -1..35: 0→5, 5→0, 6→29, 29→6, -1→6. Applied twice
		/// it gives back the input, so parsheet can hold translated indices and Start can translate
		/// them back.
		/// </summary>
		protected int TranslateIndex(int index)
		{
			int ret = 35 - index;
			if (ret >= 30)
			{
				ret -= 30;
			}
			return ret;
		}

	}
}
