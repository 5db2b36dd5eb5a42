/*
 * Drives a full-screen transition built from 33 glowing particles and a darkened background. Each
 * TransitionParticle waits out its delay and grows while it fades in, holds, and fades out, then
 * disables itself. TransitionParticles creates the particles in its constructor, and LoadContent
 * hands them their shared texture. Start restarts them together with the overlay fade and two
 * timers. Update raises OnTransition once after 1.8 s, fades the overlay out after 2.03 s, and
 * raises OnFinished and hides the widget once no particle is enabled. Draw paints the overlay,
 * then each particle in its own batch with either additive or default blending.
 */
using RENNONEX.Core.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Timer;

namespace CashSpin.Core.Particles
{
    /// <summary>
    /// A single particle with three phases. Its state is 0 while fading in, 1 while holding, and 2
    /// while fading out. It becomes disabled after the fade-out ends.
    /// </summary>
    public class TransitionParticle
    {
        //properties
        public Vector2 Position;
        /// <summary>
        /// Shared texture assigned by the owner's LoadContent. Draw reads its size, so it must be
        /// set before an enabled particle is drawn.
        /// </summary>
        public Texture2D ParticleTexture;
        /// <summary>
        /// Holds the particle back after Start. Only a positive value starts the delay timer, so
        /// TimeSpan.Zero shows the particle at once.
        /// </summary>
        public TimeSpan Delay = TimeSpan.Zero;
        /// <summary>
        /// Read only by TransitionParticles.Draw to pick additive or default blending for this
        /// particle.
        /// </summary>
        public bool Additive;

        //variables
        SimpleTimer timerDelay = new SimpleTimer();

        private float _fade = 0;

        public bool Enabled { get { return enabled; } }
        private bool enabled = false;

        /// <summary>
        /// Hold timer started by Start for 1.05 s. State 1 moves to the fade-out once it is no
        /// longer enabled.
        /// </summary>
        SimpleTimer timer = new SimpleTimer();
        TimeBasedAnimation ani_fade = new TimeBasedAnimation();
        TimeBasedAnimation ani_scale = new TimeBasedAnimation();

        int _state = -1;
        private float _scale = 0.2f;

        /// <summary>
        /// Resets fade, scale and state and starts all the timers. This means a particle can be
        /// restarted after it has disabled itself.
        /// </summary>
        public void Start()
        {
            _fade = 0;
            _scale = 0.2f;

            this.timer.Start(TimeSpan.FromSeconds(1.05f));
            this.ani_scale.Start(TimeSpan.FromMilliseconds(2000), 1);
            this.ani_fade.Start(TimeSpan.FromMilliseconds(400), 1);

            if (this.Delay > TimeSpan.Zero)
                this.timerDelay.Start(this.Delay);

            _state = 0;
            enabled = true;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (!enabled)
                return;

            if (timerDelay.Enabled)
                return;

            // Pivots the sprite around the texture centre, so scaling grows it outwards from
            // Position. Integer division rounds odd sizes down.
            var origin = new Vector2(ParticleTexture.Width / 2, ParticleTexture.Height / 2);

            spriteBatch.Draw(
                ParticleTexture,
                Position,
                null,
                Color.White * _fade,
                0,
                origin,
                _scale,
                SpriteEffects.None,
                0f
                );
        }

        public void Update(GameTime gameTime)
        {
            if (!enabled)
                return;

            // While the delay runs, the updates of the hold timer and both animations are skipped.
            timerDelay.Update(gameTime);

            if (timerDelay.Enabled)
                return;

            ani_scale.Update(gameTime);
            ani_fade.Update(gameTime);
            timer.Update(gameTime);

            // Maps the scale animation onto 0.2 to 8.12. For example, a Position of 0.5 gives 0.2
            // + 7.92 × 0.5 = 4.16.
            _scale = 0.2f + 7.92f * ani_scale.Position;

            switch (_state)
            {
                case 0: // mostrar

                    _fade = ani_fade.Position;

                    // When the 400 ms fade-in ends, fade is pinned to exactly 1 before the
                    // particle switches to the hold state.
                    if (!ani_fade.Enabled)
                    {
                        _fade = 1;
                        _state = 1;
                    }

                    break;
                case 1: // esperar

                    if (!timer.Enabled)
                    {
                        // Restarts the fade animation with direction -1 for 900 ms, so the
                        // fade-out runs for longer than the fade-in.
                        ani_fade.Start(TimeSpan.FromMilliseconds(900), -1);
                        _state = 2;
                    }
                    break;

                case 2: // ocultar

                    _fade = ani_fade.Position;

                    if (!ani_fade.Enabled)
                    {
                        // Stops both animations and disables the particle, which Draw and Update
                        // then skip. TransitionParticles counts a disabled particle as finished.
                        ani_scale.Stop();
                        ani_fade.Stop();
                        enabled = false;
                    }

                    break;
            }
        }
    }

    public class TransitionParticles: Widget
    {
        /// <summary>
        /// Va a ocurrir cuando se activen todos los efectos de transicion, se usa para cambiar pantallas o efectos si es necesario si no la transicion se considera finalizar cuando todas las particulas se terminaron de ocultraes
        /// </summary>
        public event EventHandler OnTransition;

        /// <summary>
        /// Evento que se va a disparar cuando se terminan las particula de ocultarme y queda solo el background, se usa para cambiar cosas al final de la transicion codigo que no cambia de pantalla si no que lo refresca
        /// </summary>
        public event EventHandler OnFinished;
        /// <summary>
        /// Filled once by the constructor, in draw order, and reused on every Start.
        /// </summary>
        private List<TransitionParticle> items = new List<TransitionParticle>();

        /// <summary>
        /// Drives the opacity of the black overlay. It fades in on Start and fades out once timer
        /// expires.
        /// </summary>
        private TimeBasedAnimation animation_fade = new TimeBasedAnimation();

        Texture2D texture;
        Texture2D textureBlank;

        private bool enabled; // determina si las animaciones estan activas o no
        /// <summary>
        /// Keeps OnTransition to a single call per Start.
        /// </summary>
        private bool triggered; // determina si la rutina en mid de las animaciones ya se disparo o no

        public TransitionParticles(RENNONEX.Core.Interfaces.IWidgetManager manager, RENNONEX.Core.Interfaces.IWidget parent)
            : base(manager, parent)
        {
            // efectos de show
            AddItem(new Vector2(640, 384), TimeSpan.Zero, false);
            // The first group holds 11 particles. Six of them, including this one, use default
            // blending, and five are additive.
            AddItem(new Vector2(354, 512 - 112), TimeSpan.FromMilliseconds(600), false);
            AddItem(new Vector2(672 + 128, 512 + 24), TimeSpan.FromMilliseconds(300), false);
            AddItem(new Vector2(354, 278), TimeSpan.FromMilliseconds(700), false);
            AddItem(new Vector2(1024 + 28, 256 + 2), TimeSpan.FromMilliseconds(500), false);
            AddItem(new Vector2(832 + 224, 128 - 6), TimeSpan.FromMilliseconds(800), true);
            AddItem(new Vector2(536 + 128, 384), TimeSpan.FromMilliseconds(900), false);
            AddItem(new Vector2(52 + 168, 512 + 74), TimeSpan.FromMilliseconds(800), true);
            AddItem(new Vector2(992 + 124, 512 + 108), TimeSpan.FromMilliseconds(1000), true);
            AddItem(new Vector2(26 + 128, 0 + 134), TimeSpan.FromMilliseconds(700), true);
            AddItem(new Vector2(538 + 128, 64 + 130), TimeSpan.FromMilliseconds(1100), true);

            Vector2 offset = new Vector2(10, 10);

            // The second group repeats the first group's positions shifted by (10,10), with 400 ms
            // more delay, and all of it is additive. For example, the particle at (354,400) with
            // 600 ms appears again here at (364,410) with 1000 ms.
            AddItem(new Vector2(640, 384) + offset, TimeSpan.Zero + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(354, 512 - 112) + offset, TimeSpan.FromMilliseconds(600) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(672 + 128, 512 + 24) + offset, TimeSpan.FromMilliseconds(300) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(354, 278) + offset, TimeSpan.FromMilliseconds(700) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(1024 + 28, 256 + 2) + offset, TimeSpan.FromMilliseconds(500) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(832 + 224, 128 - 6) + offset, TimeSpan.FromMilliseconds(800) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(536 + 128, 384) + offset, TimeSpan.FromMilliseconds(900) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(52 + 168, 512 + 74) + offset, TimeSpan.FromMilliseconds(800) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(992 + 124, 512 + 108) + offset, TimeSpan.FromMilliseconds(1000) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(26 + 128, 0 + 134) + offset, TimeSpan.FromMilliseconds(700) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(538 + 128, 64 + 130) + offset, TimeSpan.FromMilliseconds(1100) + TimeSpan.FromMilliseconds(400), true);

            // The third group uses the same pattern shifted by (10,480) instead, which places
            // these copies lower on the screen.
            offset = new Vector2(10, 480);

            AddItem(new Vector2(640, 384) + offset, TimeSpan.Zero + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(354, 512 - 112) + offset, TimeSpan.FromMilliseconds(600) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(672 + 128, 512 + 24) + offset, TimeSpan.FromMilliseconds(300) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(354, 278) + offset, TimeSpan.FromMilliseconds(700) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(1024 + 28, 256 + 2) + offset, TimeSpan.FromMilliseconds(500) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(832 + 224, 128 - 6) + offset, TimeSpan.FromMilliseconds(800) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(536 + 128, 384) + offset, TimeSpan.FromMilliseconds(900) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(52 + 168, 512 + 74) + offset, TimeSpan.FromMilliseconds(800) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(992 + 124, 512 + 108) + offset, TimeSpan.FromMilliseconds(1000) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(26 + 128, 0 + 134) + offset, TimeSpan.FromMilliseconds(700) + TimeSpan.FromMilliseconds(400), true);
            AddItem(new Vector2(538 + 128, 64 + 130) + offset, TimeSpan.FromMilliseconds(1100) + TimeSpan.FromMilliseconds(400), true);
        }

        SimpleTimer timer = new SimpleTimer();
        SimpleTimer timer_mid = new SimpleTimer();

        /// <summary>
        /// Restarts every particle and both timers. timer_mid (1.8 s) triggers OnTransition, and
        /// timer (2.03 s) begins the overlay fade-out.
        /// </summary>
        public void Start()
        {
            triggered = false;

            foreach (var i in items)
                i.Start();

            // Overlay fade-in of 400 ms. Draw multiplies its position by 0.7, so the screen
            // darkens to at most 70 % black.
            this.animation_fade.Start(TimeSpan.FromMilliseconds(400), 1);
            this.timer.Start(TimeSpan.FromSeconds(2.03f));
            this.timer_mid.Start(TimeSpan.FromSeconds(1.8f));

            _state = 0;

            enabled = true;
            Visible = true;

            manager.SoundManager.PlayMusic("transition", false);
        }

        protected void AddItem(Vector2 position, TimeSpan delay, bool additive)
        {
            var particle = new TransitionParticle();
            particle.Position = position;
            particle.Delay = delay;
            particle.Additive = additive;

            items.Add(particle);
        }

        /// <summary>
        /// Also loads the transition music that Start plays and UnLoadContent removes by the name
        /// "transition".
        /// </summary>
        public override void LoadContent(ContentManager content)
        {
            if (CanLoadContent)
            {
                this.texture = content.Load<Texture2D>("Games/Cash/Textures/transition");
                this.textureBlank = content.Load<Texture2D>("Core/Textures/blank");
                foreach (var i in items)
                {
                    i.ParticleTexture = texture;
                }

                manager.SoundManager.LoadMusic(content, "Games/Cash/Sounds/Wheel/transition");

            }
        }

        public override void UnLoadContent()
        {
            foreach (var i in items)
            {
                i.ParticleTexture = null;
            }

            manager.SoundManager.RemoveMusic("transition");

            this.texture = null;
            this.textureBlank = null;
        }

        /// <summary>
        /// -1 before any Start. Start sets it to 0, and it becomes 1 once the overlay fade-out has
        /// begun, which keeps that fade-out from restarting.
        /// </summary>
        int _state = -1;

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                animation_fade.Update(gameTime);
                timer.Update(gameTime);
                timer_mid.Update(gameTime);

                if (!timer_mid.Enabled)
                {
                    // Both operands are evaluated, but the handler is only invoked when one is
                    // attached and triggered is still false.
                    if (this.OnTransition != null & !triggered)
                        this.OnTransition(this, EventArgs.Empty);

                    triggered = true;
                }

                // Starts the overlay fade-out only once per Start, after 2.03 s.
                if (!timer.Enabled && _state == 0)
                {
                    _state = 1;
                    animation_fade.Start(TimeSpan.FromMilliseconds(400), -1);

                }

                var running = 0;

                foreach (var i in items)
                {
                    i.Update(gameTime);
                    if (i.Enabled)
                        running++;
                }

                // The transition ends only when every particle is disabled. The last one has 1500
                // ms of delay, so the end comes well after the 1.8 s OnTransition.
                enabled = running > 0;

                if (!enabled)
                {
                    // Runs once per Start, because enabled is now false and this block is skipped
                    // from then on.
                    if (this.OnFinished != null)
                        this.OnFinished(this, EventArgs.Empty);

                    Visible = false;

                }
            }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (enabled)
            {                
                spriteBatch.Begin();

                try
                {
                    // The overlay alpha is 0.7 times the fade position. For example, a position of
                    // 0.5 gives 35 % black over manager.ScreenRect.
                    spriteBatch.Draw(textureBlank, manager.ScreenRect, Color.Black * 0.7f * animation_fade.Position);
                }
                finally
                {
                    spriteBatch.End();
                }

                // Each particle gets its own Begin/End, so its blend state can differ from its
                // neighbours' while the list order still sets the layering.
                foreach (var i in items)
                {
                    if (i.Additive)
                    {
                        spriteBatch.Begin(
                        blendState: BlendState.Additive
                        );

                        try
                        {
                            i.Draw(spriteBatch);
                        }
                        finally
                        {
                            spriteBatch.End();
                        }
                    }
                    else
                    {
                        spriteBatch.Begin();

                        try
                        {
                            i.Draw(spriteBatch);
                        }
                        finally
                        {
                            spriteBatch.End();
                        }
                    }                    
                }
            }
        }
    }
}
