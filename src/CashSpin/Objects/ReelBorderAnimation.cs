/*
 * Blinks a reel border by alternating every 80 ms between the left and right halves of a two-frame
 * texture, while enabled. Start shows the border and begins the timer at frame 0, and Stop hides
 * it and resets to frame 0. Update flips the frame and restarts the timer each time a run ends.
 * Both Draw overloads paint the current half: one at Position, the other at a point the caller
 * gives.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.SpriteBatchExt;
using CashSpin.Reels;

namespace CashSpin.Objects
{
    public class ReelBorderAnimation : Widget
    {
        private Texture2D texture;
        private bool enabled;
        private int _state;

        private Vector2 position;
        /// <summary>
        /// Backed by its own field, so setting it only moves where the parameterless Draw paints.
        /// </summary>
        public override Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        private SimpleTimer timer = new SimpleTimer();
        private TimeSpan interval = TimeSpan.FromMilliseconds(80);

        public ReelBorderAnimation(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
        }

        public void Start()
        {
           Visible = true;
            _state = 0;
            timer.Start(interval);
            enabled = true;
        }
        
        public void Stop()
        {
            Visible = false;
            enabled = false;
            _state = 0;
            timer.Stop();
        }
       
        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("Games/Cash/Textures/reelborder");
        }

        public override void UnLoadContent()
        {
            texture = null;
            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Checks enabled rather than Visible, so nothing is drawn before Start or after Stop.
            if (enabled)
            {

            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                spriteBatch.Draw(texture, Position, SourceRect(_state), FadeColor);                    
            }
            finally
            {
                spriteBatch.End();
            }
             }
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 drawPosition)
        {
            if (enabled)
            {
                SpriteBatchExtension.Begin(spriteBatch);
                try
                {
                    spriteBatch.Draw(texture, drawPosition, SourceRect(_state), FadeColor);
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                timer.Update(gameTime);
                // Once a run ends, the timer is restarted and the frame toggles, giving a full 160
                // ms blink cycle of two 80 ms halves.
                if (!timer.Enabled)
                {
                    timer.Start(interval);
                    if (_state == 0)
                        _state = 1;
                    else
                        _state = 0;
                }
            }

            // Runs even while disabled.
            base.Update(gameTime);
        }

        protected Rectangle SourceRect(int index)
        {
            // For a 200-pixel-wide texture, index 0 gives x 0 and index 1 gives x 100, each 100
            // wide and the full texture height.
            return new Rectangle(index * texture.Width / 2, 0, texture.Width / 2, texture.Height);
        }


    }
}
