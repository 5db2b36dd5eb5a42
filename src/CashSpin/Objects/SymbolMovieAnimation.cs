/*
 * Plays a flip-book symbol animation from a named sprite sheet, drawing the frame chosen by the
 * base class's animationIndex. LoadContent loads the sheet and takes Width and Height from frame
 * 0, and Clone produces a copy that shares the loaded sheet. Every Draw overload draws nothing
 * while loopwait runs, while disabled, or while animationIndex is negative. Each opens and closes
 * its own SpriteBatch only when batch is true; otherwise it draws into the caller's open batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using RENNONEX.Core.SpriteBatchExt;

namespace CashSpin.Objects {
    public class SymbolMovieAnimation : SlotAnimation {
        /// <summary>
        /// Shared by reference with any clone, so clones do not load the sheet again.
        /// </summary>
        internal SpriteSheet sheet = null;
        String sheetName = String.Empty;

        /// <summary>
        /// Read only by the float-scale Draw overload, to choose additive rather than alpha
        /// blending.
        /// </summary>
        public bool BlendAdditive = false;

        /// <summary>
        /// Tint for the float-scale Draw and overridable by subclasses. The other overloads take a
        /// colour parameter or use white.
        /// </summary>
        protected virtual Color Color {
            get {
                return Color.White;
            }
        }

        /// <summary>
        /// frameCount goes to the base, and fps is stored in the base's animationFramesPerSecond.
        /// </summary>
        public SymbolMovieAnimation(String sheetName, int frameCount, int fps, SlotAnimationType slotanitype)
            : base(frameCount, slotanitype) {
                this.sheetName = sheetName;
                animationFramesPerSecond = fps;
            }

        public override void LoadContent(ContentManager content) {
            sheet = content.Load<SpriteSheet>(sheetName);
            // SourceRect is the same size for every symbol
            Width = sheet.SourceRectangle(0).Width;
            Height = sheet.SourceRectangle(0).Height;
            isLoaded = true;
        }

        public override void ReleaseContent() {
            if (sheet != null) {
                sheet = null;
            }
            base.ReleaseContent();
        }

        /// <summary>
        /// Skips LoadContent by copying the sheet reference and size and marking the clone loaded.
        /// It should therefore be called on an instance that has already loaded, or the clone's
        /// sheet is null.
        /// </summary>
        public SymbolMovieAnimation Clone() {
            SymbolMovieAnimation clone = new SymbolMovieAnimation(sheetName, animationFrameCount, animationFramesPerSecond, SlotAniType);
            clone.sheet = sheet;
            clone.Width = Width;
            clone.Height = Height;
            clone.isLoaded = true;

            return clone;
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, float scale, bool batch) {

            if (loopwait.Enabled)
                return;

            if (Enabled && animationIndex >= 0) {
                Vector2 pos = drawPosition;
                pos.X += DrawOffsetX;
                pos.Y += DrawOffsetY;

                if (batch) {
                    SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendAdditive ? BlendState.Additive : BlendState.AlphaBlend);
                }
                try {
                    // With a zero origin, Rotation and scale pivot on the top-left corner at pos +
                    // scaleOffset.
                    spriteBatch.Draw(sheet.Texture, pos + scaleOffset, sheet.SourceRectangle(animationIndex), Color, Rotation, Vector2.Zero, scale, SpriteEffects.None, 0);
                } finally {
                    if (batch) {
                        spriteBatch.End();
                    }
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, Color fadeColor, bool batch) {

            if (loopwait.Enabled)
                return;

            if (Enabled && animationIndex>=0) {
                Vector2 pos = drawPosition;
                pos.X += DrawOffsetX;
                pos.Y += DrawOffsetY;

                if (batch) {
                    SpriteBatchExtension.Begin(spriteBatch);
                }
                try {
                    // Takes its scale from the Scale property, not from an argument.
                    spriteBatch.Draw(sheet.Texture, pos + scaleOffset, sheet.SourceRectangle(animationIndex), fadeColor, Rotation, Vector2.Zero, Scale, SpriteEffects.None, 0);
                } finally {
                    if (batch) {
                        spriteBatch.End();
                    }
                }
            }
        }
        /// <summary>
        /// Crops the current frame vertically: srcRect.Y is added to the frame's top, and
        /// srcRect.Height replaces its height, while srcRect's X and Width are not used. For
        /// example, a frame at Y 200 with srcRect Y 30 and Height 50 draws rows 230 to 279.
        /// DrawOffsetX and DrawOffsetY are not applied here.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, Rectangle srcRect, Color fadeColor, bool batch) {

            if (loopwait.Enabled)
                return;

            if (Enabled && animationIndex >= 0) {
                if (batch) {
                    SpriteBatchExtension.Begin(spriteBatch);
                }
                try {
                    Rectangle animframerect = sheet.SourceRectangle(animationIndex);
                    animframerect.Y += srcRect.Y;
                    animframerect.Height = srcRect.Height;

                    spriteBatch.Draw(sheet.Texture, drawPosition + scaleOffset, animframerect, Color.White, Rotation, Vector2.Zero, Scale, SpriteEffects.None, 0);
                } finally {
                    if (batch) {
                        spriteBatch.End();
                    }
                }
            }
        }

        /// <summary>
        /// Stretches the current frame to fill destRect, with no offsets, rotation or scaleOffset.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Rectangle destRect, Color fadeColor, bool batch) {

            if (loopwait.Enabled)
                return;

            if (Enabled && animationIndex >= 0) {
                if (batch) {
                    SpriteBatchExtension.Begin(spriteBatch);
                }
                try {
                    spriteBatch.Draw(sheet.Texture, destRect, sheet.SourceRectangle(animationIndex), fadeColor); 
                } finally {
                    if (batch) {
                        spriteBatch.End();
                    }
                }
            } 
        }
    }
}
