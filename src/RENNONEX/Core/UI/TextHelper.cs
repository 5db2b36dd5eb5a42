using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;




namespace RENNONEX.Core.UI
{
	/// <summary>
	/// Draws and measures text with a SpriteFont. The x of a position is the left edge, the centre
	/// or the right edge of the text, as the alignment says.
	/// </summary>
	public static class TextHelper
	{
		/// <summary>
		/// The top-left corner of text whose anchor is position.
		/// </summary>
		public static Vector2 AlignedPosition(Vector2 size, Vector2 position, TextAlignment align)
		{
			switch (align)
			{
				case TextAlignment.taCenter:
					return new Vector2(position.X - size.X / 2f, position.Y);
				case TextAlignment.taRight:
					return new Vector2(position.X - size.X, position.Y);
				default:
					return position;
			}
		}

		/// <summary>
		/// y is the top of the text.
		/// </summary>
		public static void DrawText(SpriteBatch batch, SpriteFont font, string text, Vector2 position, TextAlignment align, float scale, Color color)
		{
			Vector2 size = font.MeasureString(text) * scale;
			batch.DrawString(font, text, AlignedPosition(size, position, align), color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
		}

		/// <summary>
		/// As DrawText, on whole pixels.
		/// </summary>
		public static void DrawTextEx(SpriteBatch batch, SpriteFont font, string text, Vector2 position, TextAlignment align, float scale, Color color)
		{
			Vector2 size = font.MeasureString(text) * scale;
			Vector2 p = AlignedPosition(size, position, align);
			batch.DrawString(font, text, new Vector2((float)Math.Round(p.X), (float)Math.Round(p.Y)), color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
		}

		/// <summary>
		/// y is the middle of the text's full line height.
		/// </summary>
		public static void DrawTextMax(SpriteBatch batch, SpriteFont font, string text, Vector2 position, TextAlignment align, float scale, Color color)
		{
			DrawTextEx(batch, font, text, new Vector2(position.X, position.Y - font.LineSpacing * scale / 2f), align, scale, color);
		}

		/// <summary>
		/// The lines lineSpace pixels apart, from the top at position.Y.
		/// </summary>
		public static void DrawTextMultiline(SpriteBatch batch, SpriteFont font, string[] text, int lineSpace, Vector2 position, TextAlignment align, float scale, Color color)
		{
			for (int i = 0; i < text.Length; i++)
				DrawTextEx(batch, font, text[i], position + new Vector2(0, i * lineSpace), align, scale, color);
		}

		/// <summary>
		/// The top-left corner that centres the text in bounds.
		/// </summary>
		public static Vector2 CenterText(string text, SpriteFont font, Rectangle bounds)
		{
			Vector2 size = font.MeasureString(text);
			return new Vector2(bounds.X + (bounds.Width - size.X) / 2f, bounds.Y + (bounds.Height - size.Y) / 2f);
		}

		public static Vector2 CenterText(string[] text, SpriteFont font, int lineSpace, Rectangle bounds)
		{
			Vector2 size = MeasureString(text, lineSpace, font);
			return new Vector2(bounds.X + (bounds.Width - size.X) / 2f, bounds.Y + (bounds.Height - size.Y) / 2f);
		}

		/// <summary>
		/// The widest line, and the height of lines lineSpace apart.
		/// </summary>
		public static Vector2 MeasureString(string[] text, int lineSpace, SpriteFont font)
		{
			Vector2 result = Vector2.Zero;

			for (int i = 0; i < text.Length; i++)
			{
				Vector2 size = font.MeasureString(text[i]);
				result.X = Math.Max(result.X, size.X);
				result.Y = i * lineSpace + size.Y;
			}

			return result;
		}
	}
}
