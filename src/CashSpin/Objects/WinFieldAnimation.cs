/*
 * Shows the win field: a panel that drops in from above the screen with a small bounce, a white
 * counter that counts from a base value to a target, and a highlight that sweeps across the panel,
 * clipped to the panel's shape by the stencil buffer. Start resets both state machines and starts
 * both timers. While enabled, DoUpdate takes the movement through states 0, 1 and 2 to -1 and
 * loops the sweep between states 0 and 1. DoDraw writes the stencil mask, draws the panel, then
 * draws the sweep only where the mask was written. The render-state objects are built after the
 * sheet loads and disposed on unload.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI2;
using RENNONEX.Core.Widgets;
using SpriteSheetRuntime;

namespace CashSpin.Objects
{
    public class WinFieldAnimation : Widget2
    {
        /// <summary>
        /// Frame 0 stacks two halves of equal height, the panel on top and the mask below; frame 1
        /// is the sweep highlight.
        /// </summary>
        private SpriteSheet sheet;
        private SpriteFontText text;
        private bool enabled;

        private DepthStencilState stencilMask;
         private DepthStencilState stencilTexture;
        private AlphaTestEffect alphaEffect;

        /// <summary>
        /// Sweep state: 0 is the 1800 ms run started with 1, 1 is the 900 ms run started with -1,
        /// and -1 means stopped.
        /// </summary>
        private int _state = -1;
        /// <summary>
        /// Movement state: 0 is the 200 ms drop, 1 and 2 are 50 ms bounce stages, and -1 means the
        /// panel has settled.
        /// </summary>
        private int _moveState = -1;

        /// <summary>
        /// Used to clear the stencil buffer each frame and to build the AlphaTestEffect.
        /// </summary>
        private GraphicsDevice device;
        
        private TimeBasedAnimation animation = new TimeBasedAnimation();
        private TimeBasedAnimation animation_move = new TimeBasedAnimation();

        public WinFieldAnimation(IWidgetManager manager, IWidget parent, GraphicsDevice device) : base (manager, parent)
        {
            this.device = device;
            
            text = new SpriteFontText(manager, this, "Games/Egypt/Textures/winfieldfont");
            text.ContentName = "winanimation";
            text.TextColor = Color.White;
            text.Spacing = -5.0f;
            text.Alignment = TextAlignment.taCenter;
            text.Text = "";
        }

        protected override void DoLoadContent(ContentManager defaultContent)
        {
            sheet = defaultContent.Load<SpriteSheet>("Games/Egypt/Textures/winfield");
            Width = sheet.SourceRectangle(0).Width;
            // Half the frame height, because the frame holds the panel above its mask.
            Height = sheet.SourceRectangle(0).Height / 2;

            // The stencil states and effect are made here, after the sheet loads, and
            // UnLoadContent disposes them.
            InitRenderStateObjects();
        }

        protected override void AfterLoadContent()
        {            
            TopLeft = Vector2.Zero;
            // Taken while TopLeft is zero, so the counter is placed from the panel's origin before
            // the panel moves.
            text.TopLeft = Position + new Vector2(546, 56);

            // Parks the panel centred horizontally at Y -192, which is where the case 0 formula in
            // DoUpdate starts.
            TopLeft = new Vector2(manager.ScreenRect.Width / 2 - Width / 2, -192);

            base.AfterLoadContent();
        }

        public override void UnLoadContent()
        {
            sheet = null;
            
            ReleaseRenderStateObjects();
            base.UnLoadContent();
        }

        public void Start(int basevalue, int value, TimeSpan time)
        {           
            enabled = true;
            text.Text = "";
            text.Text = basevalue.ToString();
            text.AnimateValue(value, time);
            animation.Start(TimeSpan.FromMilliseconds(1800), 1);
            _state = 0;
            _moveState = 0;
            Visible = true;
            text.Visible = true;
            // The drop lasts 200 ms; DoUpdate then chains two 50 ms stages to finish it.
            animation_move.Start(TimeSpan.FromMilliseconds(200), -1);
        }

        public void Stop()
        {          
            text.AbortAnimation();
            // Start resets _moveState and restarts animation_move, so a stopped panel drops in
            // again from the top on the next Start.
            animation.Stop();                                
            enabled = false;
            Visible = false;
            text.Visible = false;
            _state = -1;
        }

        public void Abort()
        {
            // Only the counter is aborted; the panel keeps moving and sweeping.
            if (enabled)
                text.AbortAnimation();
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {

            if (enabled)
            {
                // Clears the stencil to 0, so the mask left over from the previous frame does not
                // clip this one.
                device.Clear(ClearOptions.Stencil, Color.Transparent, 0, 0);

                // Pass 1 draws the mask half with stencilMask, writing 1 into the stencil for each
                // pixel that survives the alpha test.
                SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Immediate, BlendState.AlphaBlend, null, stencilMask, null, alphaEffect);

                try
                {
                    Rectangle source = sheet.SourceRectangle(0);
                    source.Height = Height;
                    // Cuts frame 0 to its lower half: the height is set to Height, then the
                    // rectangle is shifted down by Height.
                    source.Offset(0, Height);
                    spriteBatch.Draw(sheet.Texture, Position + new Vector2(1, 0), source,
                        Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                  

                }
                finally
                {
                    spriteBatch.End();
                }



                // Pass 2 draws the top half, the visible panel, with default states, tinted by the
                // widget color and scaled by Scale.
                SpriteBatchExtension.Begin(spriteBatch);


                try
                {                   
                    Rectangle source = new Rectangle(0, 0, this.Width, this.Height);
                    spriteBatch.Draw(sheet.Texture, Position, source,
                        color, 0.0f, Vector2.Zero, this.Scale, SpriteEffects.None, 0.0f);
                }
                finally
                {
                    spriteBatch.End();
                }


                // draw any children only visible int mask
                SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Immediate, BlendState.Additive, null, stencilTexture, null, alphaEffect);
                try
                {
                    // Pass 3 uses additive blend and stencilTexture, so the sweep shows only on
                    // masked pixels. Its X runs from Position.X - 500 at animation position 0 to
                    // Position.X + 900 at position 1.
                    spriteBatch.Draw(sheet.Texture, Position - new Vector2(500, 0) + new Vector2(1400, 0) * animation.Position,
                        sheet.SourceRectangle(1),
                        Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                }
                finally
                {
                    spriteBatch.End();
                }


            
            }
        }

        protected override void DoUpdate(GameTime gameTime)
        {
            if (enabled)
            {
                switch (_moveState)
                {
                    // animate up start
                    case 0:
                        animation_move.Update(gameTime);
                        if (!animation_move.Enabled)
                        {
                            animation_move.Start(TimeSpan.FromMilliseconds(50d), 1);
                            _moveState = 1;
                        }
                        else
                        {
                            // Y = 28 - 220 * Position: Position 1 gives the -192 start set in
                            // AfterLoadContent, and Position 0 gives 28.
                            TopLeft = new Vector2(manager.ScreenRect.Width / 2 - Width / 2,
                                28 - 220 * animation_move.Position);
                        }
                    break;

                    // animate down overlapp
                    case 1:
                        animation_move.Update(gameTime);
                        if (!animation_move.Enabled)
                        {
                            _moveState = 2;
                            animation_move.Start(TimeSpan.FromMilliseconds(50d), -1);
                            
                        }
                        else
                        {
                            // Spans Y 28 to 4, starting where the drop ended.
                            TopLeft = new Vector2(manager.ScreenRect.Width / 2 - Width / 2,
                                28 - 24 * animation_move.Position);
                        }
                        break;
                    // animate back to default position
                    case 2:
                        animation_move.Update(gameTime);
                        if (!animation_move.Enabled)
                        {
                            _moveState = -1;
                        }
                        else
                        {
                            // Spans Y 4 to 8, so the panel comes to rest 8 pixels from the top.
                            TopLeft = new Vector2(manager.ScreenRect.Width / 2 - Width / 2,
                                8 - 4 * animation_move.Position);
                        }
                        break;
                }


                // While enabled, the sweep loops forever: 1800 ms with 1, then 900 ms with -1.
                switch (_state)
                {
                    // animate up
                    case 0:

                        animation.Update(gameTime);
                        if (!animation.Enabled)
                        {
                            animation.Start(TimeSpan.FromMilliseconds(900), -1);
                            _state = 1;
                        }
                        
                        break;
                       
                    // animate down
                    case 1:

                        animation.Update(gameTime);
                        if (!animation.Enabled)
                        {
                            animation.Start(TimeSpan.FromMilliseconds(1800), 1);
                            _state = 0;
                        }
                        break;
                    
                    default:
                        break;
                } 
            }
           
            base.DoUpdate(gameTime);
        }

        protected void InitRenderStateObjects()
        {
            stencilMask = new DepthStencilState();
           
            stencilMask.StencilEnable = true;
            stencilMask.StencilFunction = CompareFunction.Always;
            stencilMask.StencilPass = StencilOperation.Replace;
            // With Always and Replace, each pixel that passes the alpha test sets its stencil
            // value to 1.
            stencilMask.ReferenceStencil = 1;
            stencilMask.DepthBufferEnable = false;

            stencilTexture = new DepthStencilState();
            
            stencilTexture.StencilEnable = true;
            // Passes where 1 <= stored stencil, which means only on pixels the mask wrote; Keep
            // leaves the stencil unchanged.
            stencilTexture.StencilFunction = CompareFunction.LessEqual;
            stencilTexture.StencilPass = StencilOperation.Keep;
            stencilTexture.ReferenceStencil = 1;
            stencilTexture.DepthBufferEnable = false;

            Matrix halfPixelOffset = Matrix.CreateTranslation(-0.5f, -0.5f, 0);
            // A custom effect replaces SpriteBatch's own projection, so this rebuilds it: an
            // orthographic projection over the virtual resolution, y pointing down, with a
            // half-pixel shift.
            Matrix projection = halfPixelOffset * Matrix.CreateOrthographicOffCenter(0,
               SpriteBatchExtension.VirtualWidth,
               SpriteBatchExtension.VirtualHeight,
               0, 0, 1);

            alphaEffect = new AlphaTestEffect(device);
            alphaEffect.Projection = projection;
            // With the effect's default Greater compare, pixels with alpha 22 or less (out of 255)
            // are discarded and write no stencil.
            alphaEffect.ReferenceAlpha = 22;
        }

        protected void ReleaseRenderStateObjects()
        {
            // The checks let this run even when content never loaded or was already released.
            if (stencilMask != null && !stencilMask.IsDisposed)
                stencilMask.Dispose();

            stencilMask = null;

            if (stencilTexture != null && !stencilTexture.IsDisposed)
                stencilTexture.Dispose();

            stencilTexture = null;

            if (alphaEffect != null && !alphaEffect.IsDisposed)
                alphaEffect.Dispose();

            alphaEffect = null;

        }


    }
}
