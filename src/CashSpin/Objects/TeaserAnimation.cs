/*
 * Fades frame 11 of the slot machine's symbol sheet in over 150 ms and out over 400 ms, then hides
 * itself and raises OnFinished. Start arms the fade-in and sets state 0. Update moves to state 1
 * when the first timer run ends, and to idle state -1 when the second run ends. All three Draw
 * overloads multiply the widget color by the timer position, so the same opacity applies to the
 * default frame, to a source rectangle the caller chooses, and to the scaled variant.
 */
using System;
using CashSpin.Reels;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;

namespace CashSpin.Objects
{
    public class TeaserAnimation : Widget
    {
        private Slotmachine slotmachine;
        private bool enabled;
        private Vector2 position;
        public override Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public bool Enabled { get { return enabled; } }

        public event EventHandler OnFinished;
        /// <summary>
        /// -1 means idle; Update acts only on states 0 and 1.
        /// </summary>
        private int _state = -1;

        private TimeBasedAnimation timer = new TimeBasedAnimation();

        public  TeaserAnimation(IWidgetManager manager, IWidget parent, Slotmachine slotmachine): base (manager, parent)
        {
            this.slotmachine = slotmachine;                        
        }

        public  void Start()
        {
            timer.Start(TimeSpan.FromMilliseconds(150), 1);
            _state = 0;
            enabled = true;
            Visible = true;
        }

        public  override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
           
        }

        public override void UnLoadContent()
        {
            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // No batch is begun here, so the caller must already have one open.
            if (enabled)
                spriteBatch.Draw(slotmachine.SheetSymbols.Texture, position,
                    slotmachine.SheetSymbols.SourceRectangle(11), Color * timer.Position);
        }

        public  void Draw(SpriteBatch spriteBatch, Vector2 dp, Rectangle sourceRect)
        {
            if (enabled)
                spriteBatch.Draw(slotmachine.SheetSymbols.Texture, dp,
                    sourceRect, Color * timer.Position);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 dp, Rectangle sourceRect, float scale)
        {
            if (enabled)
                spriteBatch.Draw(slotmachine.SheetSymbols.Texture, dp,
                    sourceRect, Color * timer.Position, 0.0f, Vector2.Zero, scale, SpriteEffects.None,0.0f);
        }

        public override void Update(GameTime gameTime)
        {
           if (enabled)
            {
                timer.Update(gameTime);

                switch (_state)
                {             
                    case 0: // Fadein
                        if (!timer.Enabled)
                        {
                            _state = 1;
                            // This 400 ms run with -1 is the fade-out phase.
                            timer.Start(TimeSpan.FromMilliseconds(400), -1);
                        }

                break;
                    // fade out
                    case 1:
                        if (!timer.Enabled)
                        {
                            Visible = false;
                            _state = -1;
                            enabled = false;
                            // Raised after enabled is cleared and the state is reset, so a handler
                            // can call Start again to run a new teaser.
                            if (OnFinished != null)
                                OnFinished(this, EventArgs.Empty);
                        }
                        break;


                    default:
                        break;

                }
           }

            // Runs whether or not the teaser is active.
            base.Update(gameTime);
        }


    }
}
