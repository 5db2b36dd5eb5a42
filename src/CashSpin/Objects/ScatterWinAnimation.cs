/*
 * Plays the scatter-win presentation. A panel fades in at 878,218, and the scatter symbol pops in
 * to a 1.06 scale, settles, swells again and rests at 1.0. After that, a shine sweeps across a
 * mask of the symbol, and the sweep repeats after a pause. Setting Enabled to true resets the
 * scale and starts the fade and the first scale animation. Update then advances the three
 * TimeBasedAnimations and the timer and steps _state from 0 to 5, while Draw reads aniFade, _scale
 * and aniShine. LoadContent must run before Draw, because it loads the sheet and builds the
 * stencil, blend and alpha-test objects that ReleaseContent disposes.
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
using RENNONEX.Core.Timer;

namespace CashSpin.Objects
{
    public class ScatterWinAnimation : SlotAnimation
    {
        private SlotSymbol symbol;
        private Slotmachine slotmachine;
        private Texture2D textureBlank;

        private SpriteSheet sheet;

        /// <summary>
        /// Current draw scale of the symbol and of the shine mask: 0 on enable, peaking at 1.06
        /// during the bounce and left at 1.0 once it ends.
        /// </summary>
        private float _scale;
        private BlendState _blendstate;
        private DepthStencilState stencilMask;
        private DepthStencilState stencilTexture;
        private AlphaTestEffect alphaEffect;
        private GraphicsDevice device;

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            // Enabling restarts the whole sequence at state 0 with a 300 ms fade and a 400 ms grow
            // from scale 0. Disabling stops every animation and the timer and sets _state to -1,
            // which matches no case in Update.
            set
            {
                base.Enabled = value;
                if (value)
                {
                    _scale = 0.0f;
                    aniFade.Start(TimeSpan.FromMilliseconds(300), 1);
                    aniScale.Start(TimeSpan.FromMilliseconds(400), 1);
                    _state = 0;
                }
                else
                {
                    aniFade.Stop();
                    aniScale.Stop();
                    aniShine.Stop();
                    timer.Stop();
                    _state = -1;
                }
            }
        }

        /// <summary>
        /// Holds the 1000 ms pause between shine sweeps in state 5.
        /// </summary>
        private SimpleTimer timer = new SimpleTimer();
        private TimeSpan interval = TimeSpan.FromMilliseconds(200);

        private TimeBasedAnimation aniScale = new TimeBasedAnimation();
        private TimeBasedAnimation aniFade = new TimeBasedAnimation();
        private TimeBasedAnimation aniShine = new TimeBasedAnimation();

        /// <summary>
        /// -1 idle, 0 to 3 the four scale steps, 4 a shine sweep running, 5 waiting for the next
        /// sweep.
        /// </summary>
        private int _state = -1;
            
        /// <summary>
        /// Only stores references. The device is needed later by InitRenderStateObjects to create
        /// the AlphaTestEffect, and 15 goes to the base as the frame count.
        /// </summary>
        public ScatterWinAnimation(SlotSymbol symbol, Slotmachine slotmachine, SlotAnimationType slotanitype, GraphicsDevice device)
            : base(15, slotanitype)
        {
                this.symbol = symbol;
                this.slotmachine = slotmachine;
                this.device = device;
        }

        public override void LoadContent(ContentManager content)
        {
            // Draw uses frame 0 as the panel, frame 1 as the symbol, frame 2 as the shine strip
            // and frame 3 as the shine mask.
            sheet = content.Load<SpriteSheet>("Games/Cash/Textures/scatter");
            textureBlank = content.Load<Texture2D>("Core/Textures/blank");
            InitRenderStateObjects();
        }

        /// <summary>
        /// The sheet and blank texture came from the ContentManager, so they are only dereferenced
        /// here. The render-state objects this class created itself are disposed.
        /// </summary>
        public override void ReleaseContent()
        {
            sheet = null;
            textureBlank = null;
            ReleaseRenderStateObjects();
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, float scale, bool batch) {
            // The panel and symbol passes use the slot machine's StencilTexture depth-stencil
            // state, not this class's own stencil states.
            SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.AlphaBlend, null, this.slotmachine.StencilTexture, null);
                try {
                    // Draw Background
                    spriteBatch.Draw(textureBlank, new Rectangle(878, 218, 316, 388), Color.White * (1.5f * aniFade.Position));
                    spriteBatch.Draw(sheet.Texture, new Vector2(878, 218), sheet.SourceRectangle(0), Color.White * aniFade.Position);
                } finally {
                    spriteBatch.End();
                }

                SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.AlphaBlend, null, this.slotmachine.StencilTexture, null);
                try {
                    // Draw Symbol
                    Vector2 halfsymbol = new Vector2(sheet.SourceRectangle(1).Width / 2, sheet.SourceRectangle(1).Height / 2);
                    // The y value puts the symbol's centre at 412, which is 218 + 194, the
                    // vertical middle of the 388-high panel; x comes from the third entry of
                    // SlotLines. Adding halfsymbol and passing it as the origin makes _scale grow
                    // the sprite around its centre rather than its top-left corner.
                    Vector2 drawFrom = new Vector2(slotmachine.SlotLines[2].SlotX, 218 + 194 - sheet.SourceRectangle(1).Height / 2);
                    spriteBatch.Draw(sheet.Texture, drawFrom + halfsymbol, sheet.SourceRectangle(1), Color.White, 0.0f, halfsymbol, _scale, SpriteEffects.None, 0);
                } finally {
                    spriteBatch.End();
                }

                // aniShine is only started after state 3 has set _scale to 1.0, so the mask is
                // drawn at the symbol's resting size.
                if (aniShine.Enabled) {
                    // Resets the stencil to 0 so that only the mask drawn next marks pixels with
                    // 1.
                    device.Clear(ClearOptions.Stencil, Color.Transparent, 0, 0);
                    // Mask pass: _blendstate blocks all colour output, and stencilMask writes 1
                    // wherever a pixel survives the alpha test. This marks the visible shape of
                    // frame 3 without showing it.
                    SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Immediate, _blendstate, null, stencilMask, null, alphaEffect);
                    try {
                        Vector2 halfmask = new Vector2(sheet.SourceRectangle(3).Width / 2, sheet.SourceRectangle(3).Height / 2);
                        Vector2 drawFromMask = new Vector2(slotmachine.SlotLines[2].SlotX, 218 + 194 - sheet.SourceRectangle(3).Height / 2);
                        spriteBatch.Draw(sheet.Texture, drawFromMask + halfmask, sheet.SourceRectangle(3), Color.Transparent, 0.0f, halfmask, _scale, SpriteEffects.None, 0);
                    } finally {
                        spriteBatch.End();
                    }

                    // Shine pass: stencilTexture passes where the reference 1 is less than or
                    // equal to the stored value, so the strip appears only on pixels the mask pass
                    // marked.
                    SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Immediate, BlendState.AlphaBlend, null, stencilTexture, null, alphaEffect);
                    try {
                        // The strip's left edge moves from SlotX - 200 to SlotX + 200 as
                        // aniShine.Position goes from 0 to 1. At 0.5 the edge sits exactly at
                        // SlotX.
                        Vector2 drawFromShine = new Vector2(slotmachine.SlotLines[2].SlotX - 200 + 400 * aniShine.Position, 218 + 194 - sheet.SourceRectangle(2).Height / 2);
                        spriteBatch.Draw(sheet.Texture, drawFromShine, sheet.SourceRectangle(2), Color.White);
                    } finally {
                        spriteBatch.End();
                    }
                }
        }

        public override void Update(GameTime gameTime) {                                                        
            // Animations and the timer are advanced before the switch, so each state handler sees
            // this frame's positions and Enabled flags.
            base.Update(gameTime);
            if (Enabled) {
                aniScale.Update(gameTime);
                aniFade.Update(gameTime);
                aniShine.Update(gameTime);
                timer.Update(gameTime);

                // Peak of the bounce. Every step between 1.0 and this value moves the scale by
                // 0.06.
                const float maxScale = 1.06f;
                switch (_state) {
                    case 0:
                        UpdateScale_State0(maxScale);
                        break;
                    case 1:
                        UpdateScale_State1(maxScale);
                        break;
                    case 2:
                        UpdateScale_State2(maxScale);
                        break;
                    case 3:
                        UpdateScale_State3(maxScale);
                        break;
                    case 4:
                        UpdateShine_State4();
                        break;
                    case 5:
                        UpdateEndState_State5();
                        break;
                }
            }
        }

        /// <summary>
        /// Waits for the 1000 ms timer, then starts another 1100 ms sweep and returns to state 4.
        /// States 4 and 5 therefore alternate until Enabled is set to false.
        /// </summary>
        private void UpdateEndState_State5()
        {
            if (timer.Enabled) return;
            if (aniShine.Enabled) return;
            aniShine.Start(TimeSpan.FromMilliseconds(1100), 1);
            _state = 4;
        }

        /// <summary>
        /// When a sweep finishes, this starts the pause and moves to state 5.
        /// </summary>
        private void UpdateShine_State4()
        {
            if (aniShine.Enabled) return;
            timer.Start(TimeSpan.FromMilliseconds(1000));
            _state = 5;
        }

        /// <summary>
        /// Second settle from 1.06 toward 1.0 over 150 ms (a Position of 0.5 gives 1.03). On
        /// completion it snaps to exactly 1.0 and starts the first shine.
        /// </summary>
        private void UpdateScale_State3(float maxScale)
        {
            _scale = maxScale - 0.06f * aniScale.Position;
            if (!aniScale.Enabled)
            {
                _scale = 1.0f;
                aniShine.Start(TimeSpan.FromMilliseconds(1100), 1);
                _state = 4;
            }
        }

        /// <summary>
        /// Second swell over 100 ms from 1.0 toward 1.06. On completion it snaps to the peak and
        /// starts the 150 ms settle of state 3.
        /// </summary>
        private void UpdateScale_State2(float maxScale)
        {
            _scale = 1.0f + 0.06f * aniScale.Position;
            if (!aniScale.Enabled)
            {
                _scale = maxScale;
                aniScale.Start(TimeSpan.FromMilliseconds(150), 1);
                _state = 3;
            }
        }

        /// <summary>
        /// First settle over 150 ms from the peak back toward 1.0. The snap on completion discards
        /// whatever the last Position read left in _scale.
        /// </summary>
        private void UpdateScale_State1(float maxScale)
        {
            _scale = maxScale - 0.06f * aniScale.Position;
            if (!aniScale.Enabled)
            {
                _scale = 1.0f;
                aniScale.Start(TimeSpan.FromMilliseconds(100), 1);
                _state = 2;
            }
        }

        /// <summary>
        /// Pop-in over the 400 ms animation started by Enabled: scale is 1.06 times Position, so
        /// 0.5 gives 0.53. When the animation ends, it snaps to 1.06 and starts the 150 ms settle.
        /// </summary>
        private void UpdateScale_State0(float maxScale)
        {
            _scale = maxScale*aniScale.Position;
            if (!aniScale.Enabled)
            {
                _scale = maxScale;
                aniScale.Start(TimeSpan.FromMilliseconds(150), 1);
                _state = 1;
            }
        }

        /// <summary>
        /// Builds the two stencil states, the colour-blocking blend state and the AlphaTestEffect
        /// used by the shine passes. It needs the device, so it runs from LoadContent.
        /// </summary>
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
                stencilTexture.StencilFunction = CompareFunction.LessEqual;
                stencilTexture.StencilPass = StencilOperation.Keep;
                stencilTexture.ReferenceStencil = 1;
                stencilTexture.DepthBufferEnable = false;

                // Blend State used to write 0x01's into the stencil buffer
                // and block all color writes
                _blendstate = new BlendState();
                _blendstate.ColorDestinationBlend = Blend.Zero;
                _blendstate.ColorSourceBlend = Blend.One;
                _blendstate.ColorWriteChannels = ColorWriteChannels.None;

                // Maps 0 to VirtualWidth and 0 to VirtualHeight with top at 0, so y grows downward
                // like sprite pixel coordinates.
                Matrix _projMatrix =  Matrix.CreateOrthographicOffCenter(
                0,                                                    
                SpriteBatchExtension.VirtualWidth,
                SpriteBatchExtension.VirtualHeight,
                0, 
                0, 1);
  
                alphaEffect = new AlphaTestEffect(device);
                alphaEffect.Projection = _projMatrix;
                // Texels failing the alpha test against this reference are discarded, so they
                // write neither colour nor stencil.
                alphaEffect.ReferenceAlpha = 0x16;
        }
                            
        /// <summary>
        /// Only the Dispose calls are guarded, because the if statements have no braces; each field
        /// is set to null regardless. A second call therefore finds nulls and does nothing.
        /// </summary>
        protected void ReleaseRenderStateObjects() {
            if (_blendstate != null && !_blendstate.IsDisposed)
                _blendstate.Dispose();
                _blendstate = null;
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
