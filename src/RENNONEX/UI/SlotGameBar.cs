/*
 * Draws the bottom bar of the game screen: a dark strip showing the credits, bet and last win,
 * read from PlayerLogic each frame, and a row of seven buttons. Drawing and tap hit-testing both
 * take the button positions from ButtonRect, so the two always agree. A tap raises OnButton for
 * each button it lands in, and DoButton raises the same event from code. Everything fades with the
 * widget's transitionPosition.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI;
using RENNONEX.Core.Widgets;
using RENNONEX.Logic;




namespace RENNONEX.UI
{
	/// <summary>
	/// The bar below the reels: the player's credits, bet and last win, and a button for each job
	/// of the game; a tap on a button raises OnButton.
	/// </summary>
	public class SlotGameBar : Widget
	{
		/// <summary>
		/// This order sets each button's slot in the row and must match labels index for index.
		/// </summary>
		private static readonly SlotGameBarButton[] buttons =
		{
			SlotGameBarButton.Paytable, SlotGameBarButton.MoreInfo, SlotGameBarButton.BetDec, SlotGameBarButton.BetInc,
			SlotGameBarButton.Autostart, SlotGameBarButton.Stop, SlotGameBarButton.Start
		};
		private static readonly string[] labels = { "PAY", "INFO", "BET -", "BET +", "AUTO", "STOP", "START" };

		private readonly PlayerLogic player;
		private Texture2D texture;
		private SpriteFont font;

		public event EventHandler<SlotGameBarEventArgs> OnButton;

		/// <summary>
		/// Shown lit while the autostart is on.
		/// </summary>
		public bool AutostartOn;


		public SlotGameBar(IWidgetManager manager, IWidget parent, PlayerLogic player)
			: base(manager, parent)
		{
			this.player = player;
		}


		public static Rectangle ButtonRect(SlotGameBarButton button)
		{
			int index = Array.IndexOf(buttons, button);
			// Buttons are 116 wide with an 8 pixel gap; for example Start, at index 6, spans x
			// 1156 to 1272. A button not in the array gets index -1 and so x 288.
			return new Rectangle(412 + index * 124, 684, 116, 72);
		}

		/// <summary>
		/// Loads only the two assets this bar draws with.
		/// </summary>
		public override void LoadContent(ContentManager content)
		{
			texture = content.Load<Texture2D>("Core/Textures/blank");
			font = content.Load<SpriteFont>("Menu/Notifier/fontMenu");
		}

		public override void UnLoadContent()
		{
			texture = null;
			font = null;
			base.UnLoadContent();
		}

		public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
			foreach (GestureSample gesture in gestures)
			{
				if (gesture.GestureType != GestureType.Tap)
					continue;

				// Maps the gesture position into the coordinates the bar is drawn in before
				// hit-testing.
				Vector2 p = SpriteBatchExtension.Transform(gesture.Position);
				foreach (SlotGameBarButton button in buttons)
				{
					// The rectangles do not overlap, so a tap hits at most one button.
					if (ButtonRect(button).Contains((int)p.X, (int)p.Y))
						DoButton(button);
				}
			}
		}

		public void DoButton(SlotGameBarButton button)
		{
			if (OnButton != null)
				OnButton(this, new SlotGameBarEventArgs { Button = button });
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				// A 100 pixel strip from y 668 across the full 1280 width, behind the texts and
				// buttons.
				spriteBatch.Draw(texture, new Rectangle(0, 668, 1280, 100), new Color(10, 10, 20) * transitionPosition);

				TextHelper.DrawText(spriteBatch, font, "CREDITS " + player.Punkte, new Vector2(16, 676), TextAlignment.taLeft, 1f, FadeColor);
				TextHelper.DrawText(spriteBatch, font, "BET " + player.Einsatz, new Vector2(16, 720), TextAlignment.taLeft, 1f, FadeColor);
				TextHelper.DrawText(spriteBatch, font, "WIN " + player.PunkteGewinn, new Vector2(230, 720), TextAlignment.taLeft, 1f, Color.Gold * transitionPosition);

				for (int i = 0; i < buttons.Length; i++)
				{
					Rectangle r = ButtonRect(buttons[i]);
					// Only the Autostart button lights, in orange, and only while AutostartOn is
					// set.
					bool lit = buttons[i] == SlotGameBarButton.Autostart && AutostartOn;
					spriteBatch.Draw(texture, r, (lit ? Color.DarkOrange : new Color(40, 60, 120)) * transitionPosition);
					TextHelper.DrawTextMax(spriteBatch, font, labels[i], new Vector2(r.Center.X, r.Center.Y), TextAlignment.taCenter, 0.8f, FadeColor);
				}
			}
			finally
			{
				spriteBatch.End();
			}
		}
	}
}
