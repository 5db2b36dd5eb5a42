/*
 * Animates a winning symbol from the Egypt symbol sheet by pulsing its size and sweeping two light
 * frames across it, clipped to the symbol's shape. Enabling starts a 350 ms scale animation and a
 * 750 ms shine animation. Update keeps the scale reversing direction and the shine restarting.
 * Draw first draws the scaled symbol while writing its visible pixels into the stencil buffer,
 * then draws the light only where that stencil is set. LoadContent must run first, since it loads
 * the sheet, caches the symbol's frame and creates the stencil states and AlphaTestEffect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CashSpin.Logic;
using SpriteSheetRuntime;
using CashSpin.Reels;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Animation;

namespace CashSpin.Objects {
    public class SymbolWinAnimation2 : SlotAnimation {
        private SpriteSheet sheet;
        private SlotSymbol symbol;
        /// <summary>
        /// Frame of this symbol, cached at load using (int)symbol as the index.
        /// </summary>
        private Rectangle sheetRect;
        private DepthStencilState stencilMask;
        private DepthStencilState stencilTexture;
        private AlphaTestEffect alphaEffect;
        private GraphicsDevice device;

        public override bool Enabled {
            get {
                return base.Enabled;
            }
            set {
                base.Enabled = value;
                // Enabling starts both animations with direction 1, and disabling stops both.
                if (Enabled) {
                    animationScale.Start(duration_scale, 1);
                    animationShine.Start(duration_shine, 1);
                } else {
                    animationScale.Stop();
                    animationShine.Stop();
                }
            }
        }

        TimeBasedAnimation animationScale = new TimeBasedAnimation();
        TimeBasedAnimation animationShine = new TimeBasedAnimation();

        TimeSpan duration_scale = TimeSpan.FromMilliseconds(350);
        TimeSpan duration_shine = TimeSpan.FromMilliseconds(750);

        public SymbolWinAnimation2(SlotSymbol symbol, GraphicsDevice device, SlotAnimationType slotanitype)
            : base(15, slotanitype) {
                this.symbol = symbol;
                this.device = device;
            }

        public override void LoadContent(ContentManager content) {            
            sheet = content.Load<SpriteSheet>(@"Games/Egypt/Symbols/symbols");
            sheetRect = sheet.SourceRectangle((int)symbol);
            InitRenderStateObjects();
        }

        /// <summary>
        /// Drops the sheet reference, which the ContentManager holds, and disposes the render-state
        /// objects this class created.
        /// </summary>
        public override void ReleaseContent() {
            sheet = null;
            ReleaseRenderStateObjects();
        }

        public override void Update(GameTime gameTime) {
            base.Update(gameTime);

            if (Enabled) {
                UpdateScaleAnimation(gameTime);
                UpdateLightLeftAnimation(gameTime);
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, float scale, bool batch) {

            // Resets the whole stencil buffer to 0, so marks left by an earlier draw cannot let
            // the light show outside this symbol.
            device.Clear(ClearOptions.Stencil, Color.Transparent, 0, 0);

            // Symbol pass: alpha blended, so the symbol itself is visible, while stencilMask
            // writes 1 under every pixel that passes the alpha test.
            SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Immediate, BlendState.AlphaBlend, null, stencilMask, null, alphaEffect);
            try {
                Vector2 half = new Vector2(sheetRect.Width / 2, sheetRect.Height / 2);
                // Scaled about its centre by 1 - 0.2 times Position, then by the caller's scale. A
                // Position of 0 gives full size, 0.5 gives 90 % and 1 gives 80 %.
                spriteBatch.Draw(sheet.Texture,
                                 drawPosition + half,
                                 sheetRect,
                                 Color.White,
                                 0f,
                                 half,
                                 (1f - animationScale.Position * 0.2f) * scale,
                                 SpriteEffects.None,
                                 0);
            } finally {
                spriteBatch.End();
            }

            // Light pass: additive, and stencilTexture with Equal 1 restricts it to the pixels the
            // symbol pass marked.
            SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Immediate, BlendState.Additive, null, stencilTexture, null, alphaEffect);
                try {
                    // just move in the specified direction by the "animation-size"
                    Vector2 half = new Vector2(sheetRect.Width / 2, sheetRect.Height / 2);
                    // The light's centre moves from one symbol width left of the symbol's centre
                    // to one width right as Position goes from 0 to 1. With a 100-wide symbol
                    // frame and a Position of 0.25, it sits 50 left of centre. Frame 14 is flipped
                    // and scaled by 1.3 about the symbol's half size, not its own.
                    spriteBatch.Draw(sheet.Texture,
                                     drawPosition + half - new Vector2(sheetRect.Width, 0f) + new Vector2(2 * sheetRect.Width * animationShine.Position, 0f),
                                     sheet.SourceRectangle(14), 
                                     Color.White,
                                     0.0f,
                                     half,
                                     1.3f,
                                     SpriteEffects.FlipHorizontally,
                                     0);
                    // This copy uses 1 - Position, so it travels the opposite way, and the two
                    // cross at the symbol's centre when Position is 0.5.
                    spriteBatch.Draw(sheet.Texture,
                                     drawPosition + half - new Vector2(sheetRect.Width, 0f) + new Vector2(2 * sheetRect.Width * (1f - animationShine.Position), 0f),
                                     sheet.SourceRectangle(14), 
                                     Color.White,
                                     0.0f,
                                     half,
                                     1.3f,
                                     SpriteEffects.None, 
                                     0);
                } finally {
                    spriteBatch.End();
                }
        }

        /// <summary>
        /// When a run ends, the scale animation restarts with Direction negated (1, then -1, then
        /// 1), so the pulse keeps reversing for as long as the animation is enabled.
        /// </summary>
        protected void UpdateScaleAnimation(GameTime gameTime) {
            animationScale.Update(gameTime);
            if (!animationScale.Enabled) {
                animationScale.Start(duration_scale, animationScale.Direction * -1);
            }
        }

        /// <summary>
        /// Restarts always use direction 1, so every sweep runs the same way. If the shine is not
        /// running, nothing is updated.
        /// </summary>
        protected void UpdateLightLeftAnimation(GameTime gameTime) {
            if (animationShine.Enabled) {
                animationShine.Update(gameTime);
                if (!animationShine.Enabled) {
                    animationShine.Start(duration_shine, 1);
                }
            }
        }

        protected void InitRenderStateObjects() {
                // stencilMask used for the mask (0x01 writes)
                stencilMask = new DepthStencilState();
                stencilMask.StencilEnable = true;
                stencilMask.StencilFunction = CompareFunction.Always;
                stencilMask.StencilPass = StencilOperation.Replace;
                stencilMask.ReferenceStencil = 1;
                stencilMask.DepthBufferEnable = false;

                // stencilTexture used for the masked texture (0x01 reads)
                stencilTexture = new DepthStencilState();
                stencilTexture.StencilEnable = true;
                stencilTexture.StencilFunction = CompareFunction.Equal;
                stencilTexture.StencilPass = StencilOperation.Keep;
                stencilTexture.ReferenceStencil = 1;
                stencilTexture.DepthBufferEnable = false;
 
                // Applies a half-pixel translation before the orthographic mapping of the virtual
                // resolution, which has y growing downward, to line texels up with pixel centres.
                Matrix projectionMatrix =   Matrix.CreateTranslation(-0.5f, -0.5f, 0) * 
                                            Matrix.CreateOrthographicOffCenter(0, 
                                                SpriteBatchExtension.VirtualWidth, 
                                                SpriteBatchExtension.VirtualHeight, 
                                                0, 
                                                0, 1);
  
                alphaEffect = new AlphaTestEffect(device);
                alphaEffect.Projection = projectionMatrix;
                // Texels failing the alpha test against this reference are discarded, so they
                // neither draw nor mark the stencil.
                alphaEffect.ReferenceAlpha = 0x16;
        }      

        /// <summary>
        /// Braces keep only the Dispose calls conditional. Each field is cleared regardless, so a
        /// repeated call does nothing.
        /// </summary>
        protected void ReleaseRenderStateObjects() {
            if (stencilMask != null && !stencilMask.IsDisposed) {
                stencilMask.Dispose();
            }
            stencilMask = null;
            if (stencilTexture != null && !stencilTexture.IsDisposed) {
                stencilTexture.Dispose();
            }
            stencilTexture = null;
            if (alphaEffect != null && !alphaEffect.IsDisposed) {
                alphaEffect.Dispose();
            }
            alphaEffect = null;
        }
    }
}
