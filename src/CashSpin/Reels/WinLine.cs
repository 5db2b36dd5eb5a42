/*
 * Highlight widget for one pay line. When started, a 300 ms timer toggles visstate so the line
 * blinks. Draw renders the line texture only in visible phases and only for non-scatter lines,
 * which alone load a texture. Child widgets are drawn in every case.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;

namespace CashSpin.Reels
{
	public class WinLine : Widget
	{
		private static int[] borderMap = new int[5]
		{
			0,
			0,
			0,
			1,
			2
		};

		private Logic.PayLine line = null;

		private Logic.PayLines lines = null;

		private SimpleTimer timer = new SimpleTimer();

		private List<SlotLine> slotLines;

		private Texture2D textureLine;

		private WinLines winlines;

		private bool visstate = true;

		private bool started;

		private TimeSpan interval = TimeSpan.FromMilliseconds(300.0);


		public Logic.PayLine PayLine => line;

		public WinLine(RENNONEX.Core.Interfaces.IWidgetManager manager, RENNONEX.Core.Interfaces.IWidget parent, WinLines winlines, Logic.PayLine line, Logic.PayLines lines, List<SlotLine> slotLines)
			: base(manager, parent)
		{
			this.slotLines = slotLines;
			this.line = line;
			this.lines = lines;
			this.winlines = winlines;
		}

		public override void LoadContent(ContentManager content)
		{
			// Scatter wins load no line texture, and Draw never reaches DrawLine for them.
			if (!line.Scatter)
			{
				textureLine = content.Load<Texture2D>(LinePositions.LineAssetName(line.Line));
			}
			base.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			if (!line.Scatter)
			{
				textureLine = null;
			}
			base.UnLoadContent();
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			// Render draws the children too; off-phases of the blink and a stopped line draw no line.
			if (!line.Scatter && visstate)
			{
				Render(spriteBatch);
			}
			else
			{
				base.Draw(spriteBatch);
			}
		}

		public override void Update(GameTime gameTime)
		{
			if (started)
			{
				timer.Update(gameTime);
				// Each expiry flips the phase and restarts the timer, giving 300 ms on and 300 ms
				// off.
				if (!timer.Enabled)
				{
					visstate = !visstate;
					timer.Start(interval);
				}
			}
			base.Update(gameTime);
		}

		public void Start()
		{
			// Repeated calls are ignored, and a start always begins in the visible phase.
			if (!started)
			{
				started = true;
				visstate = true;
				timer.Start(interval);
			}
		}

		public void Stop()
		{
			// Setting visstate false keeps Draw from rendering the line after stopping.
			if (started)
			{
				started = false;
				visstate = false;
				timer.Stop();
			}
		}

		public void Render(SpriteBatch spriteBatch)
		{
			DrawLine(spriteBatch);
			base.Draw(spriteBatch);
		}

		protected void DrawLine(SpriteBatch batch)
		{
			// The first pass draws the texture at 80% of FadeColor with the default blend. The
			// second adds it again at 50% with additive blending over the same pixels. Each pass
			// opens and closes its own batch.
			Vector2 position = LinePositions.Position(line.Line);
			SpriteBatchExtension.Begin(batch);
			try
			{
				batch.Draw(textureLine, position, FadeColor * 0.8f);
			}
			finally
			{
				batch.End();
			}
			SpriteBatchExtension.Begin(batch, SpriteSortMode.Deferred, BlendState.Additive);
			try
			{
				batch.Draw(textureLine, position, FadeColor * 0.5f);
			}
			finally
			{
				batch.End();
			}
		}
	}
}
