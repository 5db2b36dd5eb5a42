using System;
using System.Globalization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;




namespace RENNONEX.Core.UI2
{
	/// <summary>
	/// A line of text in a SpriteFont at TopLeft (the anchor of its alignment), drawn in its own
	/// batch. AnimateValue counts the shown number up to a value.
	/// </summary>
	public class SpriteFontText : Widget2
	{
		private readonly string fontAsset;
		private SpriteFont font;
		private int startValue;
		private int targetValue;
		private TimeSpan animationTime;
		private TimeSpan animationElapsed;
		private bool animating;


		public SpriteFontText(IWidgetManager manager, IWidget parent, string fontAsset)
			: base(manager, parent)
		{
			this.fontAsset = fontAsset;
			TextColor = Color.White;
			Text = "";
			Visible = true;
		}


		public Color TextColor { get; set; }
		public float Spacing { get; set; }
		public TextAlignment Alignment { get; set; }
		public string Text { get; set; }
		/// <summary>
		/// Every character takes the width of the widest digit, so a counting number keeps still.
		/// </summary>
		public bool DigitalFont { get; set; }
		public bool IsAnimating { get { return animating; } }


		public void AnimateValue(int value, TimeSpan time)
		{
			int.TryParse(Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out startValue);
			targetValue = value;
			animationTime = time;
			animationElapsed = TimeSpan.Zero;
			animating = true;

			if (time <= TimeSpan.Zero)
				AbortAnimation();
		}

		/// <summary>
		/// Ends the count at once on its value.
		/// </summary>
		public void AbortAnimation()
		{
			if (!animating)
				return;

			animating = false;
			Text = targetValue.ToString(CultureInfo.InvariantCulture);
		}

		protected override void DoLoadContent(ContentManager content)
		{
			ContentManager source = ContentName != null ? manager.ContentByName(ContentName) : content;
			font = source.Load<SpriteFont>(fontAsset);
		}

		public override void UnLoadContent()
		{
			font = null;
			base.UnLoadContent();
		}

		protected override void DoUpdate(GameTime gameTime)
		{
			if (!animating)
				return;

			animationElapsed += gameTime.ElapsedGameTime;
			if (animationElapsed >= animationTime)
			{
				AbortAnimation();
				return;
			}

			double p = animationElapsed.TotalMilliseconds / animationTime.TotalMilliseconds;
			Text = ((int)(startValue + (targetValue - startValue) * p)).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The width of the text as it is drawn.
		/// </summary>
		public float MeasureWidth(string text)
		{
			float digit = font.MeasureString("0").X;
			float width = 0f;

			foreach (char c in text)
				width += (DigitalFont ? digit : font.MeasureString(c.ToString()).X) + Spacing;

			return text.Length > 0 ? width - Spacing : 0f;
		}

		/// <summary>
		/// The left edge of the text for the alignment at TopLeft.
		/// </summary>
		public float StartX(string text)
		{
			switch (Alignment)
			{
				case TextAlignment.taCenter:
					return TopLeft.X - MeasureWidth(text) / 2f;
				case TextAlignment.taRight:
					return TopLeft.X - MeasureWidth(text);
				default:
					return TopLeft.X;
			}
		}

		protected override void DoDraw(SpriteBatch batch, Color color)
		{
			if (font == null || string.IsNullOrEmpty(Text))
				return;

			string text = Text;
			float digit = font.MeasureString("0").X;
			Vector2 position = new Vector2(StartX(text), TopLeft.Y);
			Color textColor = TextColor * (color.A / 255f);

			SpriteBatchExtension.Begin(batch);
			try
			{
				foreach (char c in text)
				{
					string s = c.ToString();
					float width = font.MeasureString(s).X;
					float cell = DigitalFont ? digit : width;

					batch.DrawString(font, s, new Vector2((float)Math.Round(position.X + (cell - width) / 2f), position.Y), textColor);
					position.X += cell + Spacing;
				}
			}
			finally
			{
				batch.End();
			}
		}
	}
}
