/*
 * Pulses a named texture over one reel cell as a slot animation of 20 frames at 30 frames per
 * second. Each frame index maps through transFrameMap to an opacity that rises from 0 to 1 and
 * falls back to 0. The texture is stretched to ReelInfo's width and height at the draw position,
 * and it is loaded by the name given to the constructor.
 */
using System;
using CashSpin.Reels;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.SpriteBatchExt;

namespace CashSpin.Objects
{
    public class WinAlertGlowAnimation : SlotAnimation
    {
        private Texture2D texture;
        private String name;

        /// <summary>
        /// One opacity per frame, 20 entries to match the frame count passed to the base; index 9
        /// is full opacity.
        /// </summary>
        private static float[] transFrameMap = new float[]{0.0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.9f, 1f,
            0.9f, 0.8f,0.7f, 0.6f, 0.5f, 0.4f, 0.3f, 0.2f, 0.1f, 0.0f};

        public WinAlertGlowAnimation(String name) : base(20, SlotAnimationType.None)
        {
            this.name = name;
            // 20 frames at 30 per second make one pulse last about 667 ms.
            animationFramesPerSecond = 30;
        }

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(name);
            isLoaded = true;
        }

        public override void ReleaseContent()
        {
            texture = null;
            base.ReleaseContent();
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, float scale, bool batch)
        {
            // A negative animationIndex means no frame is current yet, so nothing is drawn.
            if (Enabled && animationIndex >= 0)
            {
                // When batch is false, the caller must already have a batch open.
                if (batch)
                    SpriteBatchExtension.Begin(spriteBatch);

                try
                {
                    float opacity = transFrameMap[animationIndex];

                    spriteBatch.Draw(texture,
                        new Rectangle((int)drawPosition.X, (int)drawPosition.Y , ReelInfo.Width, ReelInfo.Height),
                        Color.White * opacity);

                }
                finally
                {
                    if (batch)
                        spriteBatch.End();
                }
            }

        }

    }
}
