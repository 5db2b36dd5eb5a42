/*
 * Draws ten line-number markers down each screen edge from one sprite sheet. Each marker is lit or
 * dimmed according to a disabled flag for its sheet row. The SwitchState overloads set those flags
 * for all rows, for one mapped line, or so that exactly one row is lit.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

namespace CashSpin.Reels
{
	/// <summary>
	/// EventArgs payload whose CanClick flag and Lines count are public writable fields.
	/// </summary>
	public class WinLinePointsCanClickArgs : EventArgs
	{
		public bool CanClick;

		public int Lines;
	}

	public class WinLinePoints : Widget
	{
		/// <summary>
		/// Marker slot i on the left uses sheet row PosIndexMap[i]. The right side uses
		/// PosIndexMapRight, which swaps rows 5 and 6 relative to the left.
		/// </summary>
		private static int[] PosIndexMap = new int[10]
		{
			3,
			5,
			1,
			9,
			7,
			0,
			8,
			2,
			6,
			4
		};

		private static int[] PosIndexMapRight = new int[10]
		{
			3,
			6,
			1,
			9,
			7,
			0,
			8,
			2,
			5,
			4
		};

		/// <summary>
		/// Vertical offsets of the slots below y = 124, so slot 4 sits at 124 + 202 = 326.
		/// </summary>
		private static int[] OffsetMap = new int[10]
		{
			0,
			24,
			48,
			72,
			202,
			226,
			250,
			403,
			427,
			451
		};

		private bool[] disabled = new bool[10];

		private Texture2D texture;

		private const int itemWidth = 26;

		private const int itemHeight = 24;

		private const int leftX = 12;

		private const int rightX = 1242;

		public bool Enabled = true;

		public WinLinePoints(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
		}

		public override void LoadContent(ContentManager content)
		{
			texture = content.Load<Texture2D>("Moon/Textures/winlinepoints");
			base.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			texture = null;
			base.UnLoadContent();
		}

		public void SwitchState(bool value)
		{
			for (int i = 0; i < 10; i++)
			{
				disabled[i] = !value;
			}
		}

		protected void SwitchState(int line, bool value)
		{
			disabled[PosIndexMap[line - 1]] = !value;
		}

		public void SwitchState(int line)
		{
			for (int i = 0; i < 10; i++)
			{
				// Here line - 1 is used as the row directly, without the table. A line outside 1
				// to 10 leaves every row disabled.
				disabled[i] = (i != line - 1);
			}
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				int y = 124;
				for (int i = 0; i < 10; i++)
				{
					spriteBatch.Draw(texture, new Vector2(leftX, y + OffsetMap[i]), SrcRect(PosIndexMap[i], !disabled[PosIndexMap[i]]), FadeColor);
					spriteBatch.Draw(texture, new Vector2(rightX, y + OffsetMap[i]), SrcRect(PosIndexMapRight[i], !disabled[PosIndexMapRight[i]]), FadeColor);
				}
			}
			finally
			{
				spriteBatch.End();
			}
			base.Draw(spriteBatch);
		}

		protected Rectangle SrcRect(int index, bool enabled)
		{
			if (enabled)
			{
				return new Rectangle(0, index * itemHeight, itemWidth, itemHeight);
			}
			// Dimmed rows start 240 px, ten rows of 24, below the lit ones.
			return new Rectangle(0, index * itemHeight + 240, itemWidth, itemHeight);
		}
	}
}
