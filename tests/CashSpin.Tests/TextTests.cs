/*
 * Checks text placement helpers and the counting animation of SpriteFontText. Positions are
 * derived from the measured text width relative to an anchor, and AnimateValue moves the displayed
 * number towards a target over a time span, driven by the elapsed time given to Update.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

using RENNONEX.Core.UI;
using RENNONEX.Core.UI2;
using Alignment2 = RENNONEX.Core.UI2.TextAlignment;

namespace CashSpin.Tests
{
	[Collection("Game")]
	public class TextTests
	{
		private readonly GameFixture fixture;

		public TextTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		private static GameTime Frame(int ms)
		{
			return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms));
		}

		[Fact]
		public void AlignmentPutsTheMeasuredTextLeftCentredOrRightOfTheAnchor()
		{
			Vector2 size = new Vector2(100, 20);
			Vector2 anchor = new Vector2(400, 50);

			// With a width of 100, left keeps the anchor, centre moves it back by 50 and right by
			// 100; Y never changes.
			Assert.Equal(new Vector2(400, 50), TextHelper.AlignedPosition(size, anchor, RENNONEX.Core.UI.TextAlignment.taLeft));
			Assert.Equal(new Vector2(350, 50), TextHelper.AlignedPosition(size, anchor, RENNONEX.Core.UI.TextAlignment.taCenter));
			Assert.Equal(new Vector2(300, 50), TextHelper.AlignedPosition(size, anchor, RENNONEX.Core.UI.TextAlignment.taRight));

			SpriteFont font = fixture.Manager.ContentByName("winanimation").Load<SpriteFont>("Menu/Notifier/fontMenu");
			// The block is as wide as its widest line, and its height is 40 plus the height of one
			// measured line.
			Vector2 lines = TextHelper.MeasureString(new[] { "1", "1234" }, 40, font);
			Assert.Equal(font.MeasureString("1234").X, lines.X);
			Assert.Equal(40 + font.MeasureString("1234").Y, lines.Y);

			SpriteFontText text = new SpriteFontText(fixture.Manager, null, "Menu/Notifier/fontMenu");
			text.LoadContent(fixture.Manager.ContentByName("winanimation"));
			// StartX counts back from TopLeft.X: the full width for right alignment and half of it
			// for centre.
			text.TopLeft = new Vector2(400, 0);
			float width = text.MeasureWidth("123");
			text.Alignment = Alignment2.taRight;
			Assert.Equal(400 - width, text.StartX("123"));
			text.Alignment = Alignment2.taCenter;
			Assert.Equal(400 - width / 2, text.StartX("123"));
		}

		[Fact]
		public void AnimateValueCountsUpToItsValueAndAbortShowsItAtOnce()
		{
			SpriteFontText text = new SpriteFontText(fixture.Manager, null, "Menu/Notifier/fontMenu");
			text.Text = "100";

			text.AnimateValue(200, TimeSpan.FromMilliseconds(1000));
			// Half of the 1000 ms gives a value strictly between the start of 100 and the target
			// of 200.
			text.Update(Frame(500));
			int halfway = int.Parse(text.Text);
			Assert.InRange(halfway, 101, 199);

			// A total of 1100 ms passes the end, so the text settles on 200 and the animation
			// stops.
			text.Update(Frame(600));
			Assert.Equal("200", text.Text);
			Assert.False(text.IsAnimating);

			text.AnimateValue(500, TimeSpan.FromMilliseconds(1000));
			text.Update(Frame(100));
			// Aborting jumps straight to the target, and later updates leave it unchanged.
			text.AbortAnimation();
			Assert.Equal("500", text.Text);
			text.Update(Frame(100));
			Assert.Equal("500", text.Text);
		}
	}
}
