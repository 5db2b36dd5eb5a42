/*
 * Runs an endless glow effect of batches of 100 particles. Start creates a batch, Update advances
 * and prunes it, and a fresh batch is emitted once the list empties. While a batch is still fading
 * in, Draw first writes a stencil rectangle and then limits the particles to it. Once every
 * particle reports a positive ParticleState, the particles are drawn without the stencil.
 * LoadContent must run before Draw, because it creates the textures and both stencil states.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

namespace CashSpin.Core.Particles
{
    public class GlowParticles:Widget
    {
        /// <summary>
        /// Live particles of the current batch. Update removes disabled ones, and Emitt refills the
        /// list only when it is empty.
        /// </summary>
        private List<ParticleGlow> items = new List<ParticleGlow>();

        //	declaracion de variables
        private Texture2D animation;
        /// <summary>
        /// Writes reference value 1 into the stencil buffer for every pixel covered while it is
        /// bound.
        /// </summary>
        private DepthStencilState stencilMask;
        /// <summary>
        /// Passes only pixels whose stencil value already equals 1, and leaves the buffer
        /// unchanged.
        /// </summary>
        private DepthStencilState stencilTexture;
        private Texture2D textureBlank;

        private bool enabled;
        /// <summary>
        /// False while the current batch is still fading in, which keeps the particles clipped by
        /// the stencil. Update sets it to true, and Emitt resets it for each new batch.
        /// </summary>
        private bool renderFlag;

        public GlowParticles(IWidgetManager manager, IWidget parent) 
            : base(manager, parent)
        {
            ManualLoading = true;
        }

        public void Start()
        {
            Emitt();
            Visible = true;
        }

        /// <summary>
        /// Hides and disables the effect, then releases and drops every particle, so a later Start
        /// begins with an empty list.
        /// </summary>
        public void Stop()
        {
            Visible = false;
            enabled = false;

            for (int i = items.Count-1; i >=0; i--)
            {
                items[i].Release();
            }

            items.Clear();
        }

        /// <summary>
        /// Builds a batch of 100 particles that share the loaded animation texture, and switches
        /// back to stencil-clipped drawing.
        /// </summary>
        protected void Emitt()
        {
            renderFlag = false;

            for (int i = 0; i < 100; i++)
            {
                var particle = new ParticleGlow();
                particle.Animation = animation;
                particle.Start();

                items.Add(particle);

                enabled = true;
            }
        }

        public override void LoadContent(ContentManager content)
        {
            if (CanLoadContent)
            {
                textureBlank = content.Load<Texture2D>("Core/Textures/blank");
                animation = content.Load<Texture2D>("Core/Textures/particleshpere");

                InitRenderStateObjects();
            }
        }

        public override void UnLoadContent()
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].Release();
            }

            animation = null;                
            
            ReleaseRenderStateObjects();

            textureBlank = null;

            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Particles are only advanced, counted and pruned while the effect is enabled.
            // Otherwise just the base update runs.
            if(enabled)
            {
                var fadedIn = 0;
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].Enabled)
                        items[i].Update(gameTime);

                    // A particle counts here whether or not it is still enabled, because pruning
                    // happens after this loop.
                    if (items[i].ParticleState > 0)
                        fadedIn++;
                }

                // The fadedIn > 0 check keeps an empty list from counting as "all faded in", since
                // 0 == 0.
                if (fadedIn > 0 && fadedIn == items.Count)
                    renderFlag = true;

                // Walks backwards so that RemoveAt does not shift the indices still to be visited.
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    if (!items[i].Enabled)
                    {
                        items[i].Release();
                        items.RemoveAt(i);
                    }
                }

                // Re-emitting as soon as the last particle is gone makes the effect loop until
                // Stop is called.
                if (items.Count == 0)
                    Emitt();
            }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!renderFlag) // draw stencil;
            {
                spriteBatch.Begin(
                    blendState: BlendState.AlphaBlend,
                    depthStencilState: stencilMask
                );

                try
                {
                    // The transparent draw adds no colour, but it stamps value 1 into the stencil
                    // over the rectangle from (0,0) to (1280,668).
                    spriteBatch.Draw(
                        textureBlank,
                        new Rectangle(0, 0, 1280, 668), // screen
                        Color.Transparent
                        );                    
                }
                finally
                {
                    spriteBatch.End();
                }
            }

            // The stencil test against 1 restricts particles to the rectangle stamped just above.
            // After the fade-in completes, the batch starts without a depth-stencil state.
            if(!renderFlag) // draw particle effects until all particles are fadein
                spriteBatch.Begin(
                    blendState: BlendState.Additive,
                    depthStencilState: stencilTexture
                    );
            else // draw particles effect outside mask
                spriteBatch.Begin(
                    blendState: BlendState.Additive
                    );

            try
            {
                for (int i = 0; i < items.Count; i++)
                    items[i].Draw(spriteBatch);
            }
            finally
            {
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Reference 1 ties the two states together: the mask writes 1, and the texture state draws
        /// only where 1 was written.
        /// </summary>
        protected void InitRenderStateObjects()
        {
            this.stencilMask = new DepthStencilState();
            this.stencilMask.StencilEnable = true;
            this.stencilMask.StencilFunction = CompareFunction.Always;
            this.stencilMask.StencilPass = StencilOperation.Replace;
            this.stencilMask.ReferenceStencil = 1;
            this.stencilTexture = new DepthStencilState();
            this.stencilTexture.StencilEnable = true;
            this.stencilTexture.StencilPass = StencilOperation.Keep;
            this.stencilTexture.StencilFunction = CompareFunction.Equal;
            this.stencilTexture.ReferenceStencil = 1;
        }

        protected void ReleaseRenderStateObjects()
        {
            if (stencilMask != null && !stencilMask.IsDisposed)
                stencilMask.Dispose();
            stencilMask = null;

            if (stencilTexture != null && !stencilTexture.IsDisposed)
                stencilTexture.Dispose();
            stencilTexture = null;
        }
    }

}
