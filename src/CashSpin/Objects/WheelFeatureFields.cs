/*
 * Draws the top bar of the wheel feature: a background, the free-game count and multiplier, a
 * counter text, and a blinking highlight while free games are added. Start sets the counter and
 * animates it toward a target; Stop resets and hides it; Abort only halts the animation.
 * StartFreeGames puts Update into state 0, where a 200 ms ping-pong animation drives the blink. In
 * state 0 a 430 ms timer adds one to FreeGames per tick, with a sound, until the requested amount
 * is used up, then returns to state -1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Timer;
using RENNONEX.Core.UI;
using RENNONEX.Core.Widgets;
using System;

namespace CashSpin.Objects
{
    public class WheelFeatureFields : Widget
    {
        private Texture2D texture;

        private Texture2D texture_animation;

        private SpriteFont font;

        private RENNONEX.Core.UI2.SpriteFontText text;

        private TimeBasedAnimation animation = new TimeBasedAnimation();

        /// <summary>
        /// Drawn every frame and incremented by Update while free games are being counted in.
        /// </summary>
        public int FreeGames = 12;

        public int Multiplier = 2;

        /// <summary>
        /// Games still to add during counting. Update decrements it once per timer tick.
        /// </summary>
        private int addValue = 0;

        private SimpleTimer timer = new SimpleTimer();

        /// <summary>
        /// -1 is idle and 0 is counting with the highlight blinking. Update handles no other value.
        /// </summary>
        private int _state = -1;
        public WheelFeatureFields (IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            base.ManualLoading = true;
            this.text = new RENNONEX.Core.UI2.SpriteFontText(manager, this, "Games/Cash/Textures/Feature/font_bonus_large");
            this.text.TextColor = Color.Red;
            this.text.Spacing = 0f;
            this.text.Alignment = RENNONEX.Core.UI2.TextAlignment.taCenter;
            this.text.Text = "0";
            this.text.TopLeft = new Vector2(643f, 116f);
            this.text.DigitalFont = true;
        }
        public void Start (int basevalue, int value, TimeSpan time)
        {
            // The text is set to basevalue first, so AnimateValue begins from there toward value
            // over time.
            this.text.Text = basevalue.ToString();
            this.text.AnimateValue(value, time);
            this.Visible = true;
        }
        public void Stop ()
        {
            // Only addValue, the timer and the text are reset; _state and the blink animation are
            // left as they are.
            this.addValue = 0;
            this.text.Text = "0";
            this.timer.Stop();
            this.text.AbortAnimation();
            this.text.Text = "0";
            this.Visible = false;
        }
        public void Abort ()
        {
            this.text.AbortAnimation();
        }
        public void StartFreeGames (int value)
        {
            this.addValue = value;
            // Starts the blink at direction 1. A negative value skips the counting branch in
            // Update, so state 0 then only keeps blinking.
            this.animation.Start(TimeSpan.FromMilliseconds(200), 1);
            _state = 0;
        }
        public override void LoadContent (ContentManager content)
        {
            if (this.CanLoadContent)
            {
                this.texture = content.Load<Texture2D>("Games/Cash/Textures/Feature/top_bonus_feature");
                this.texture_animation = content.Load<Texture2D>("Games/Cash/Textures/Feature/top_freegames_blink");
                this.font = content.Load<SpriteFont>("Games/Cash/Textures/Feature/font_bonus_tiny");
                this.text.LoadContent(content);
            }
            base.LoadContent(content);
        }
        public override void UnLoadContent ()
        {
            this.font = null;
            this.texture = null;
            this.texture_animation = null;
            this.text.UnLoadContent();
            base.UnLoadContent();
        }

        public override void Draw (SpriteBatch spriteBatch)
        {
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                spriteBatch.Draw(this.texture, new Vector2(200f, 16f), FadeColor);
                // Both numbers are red, scaled by transitionPosition, so they fade with the
                // widget.
                TextHelper.DrawTextMax(spriteBatch, this.font, FreeGames.ToString(), new Vector2(372f, 105f), TextAlignment.taCenter, 1f, Color.Red * this.transitionPosition);
                TextHelper.DrawTextMax(spriteBatch, this.font, Multiplier.ToString(), new Vector2(916f, 105f), TextAlignment.taCenter, 1f, Color.Red * this.transitionPosition);
                if (this.animation.Enabled)
                {
                    // Cross-fades the two 176×79 halves of the blink texture at the same spot: the
                    // left half is weighted by Position and the right half by 1 − Position.
                    spriteBatch.Draw(this.texture_animation, new Vector2(285f, 65f), new Rectangle(0, 0, 176, 79), FadeColor * this.animation.Position);
                    spriteBatch.Draw(this.texture_animation, new Vector2(285f, 65f), new Rectangle(176, 0, 176, 79), FadeColor * (1f - this.animation.Position));
                }
            }
            finally
            {
                spriteBatch.End();
            }
            this.text.Draw(spriteBatch);
        }
        public override void Update (GameTime gameTime)
        {
            this.text.Update(gameTime);
            switch (this._state)
            {
                case 0:
                this.animation.Update(gameTime);
                if (!this.animation.Enabled)
                {
                    // Restarting in the opposite direction each time the animation ends makes the
                    // highlight swing back and forth every 200 ms.
                    this.animation.Start(TimeSpan.FromMilliseconds(200.0), this.animation.Direction * -1);
                }
                if (this.addValue >= 0)
                {
                    this.timer.Update(gameTime);
                    // Trace for StartFreeGames(3): each time the timer is not running, addValue
                    // goes to 2, 1, then 0, adding one game each time for three in all. The next
                    // tick takes it to -1, which adds nothing and stops the timer, the blink and
                    // the counting.
                    if (!this.timer.Enabled)
                    {
                        this.addValue--;
                        if (this.addValue >= 0)
                        {
                            this.FreeGames ++;
                            this.manager.SoundManager.PlaySoundNew("freegamescount");
                        }
                        if (this.addValue == -1)
                        {
                            this.timer.Stop();
                                this.animation.Stop();
                            _state = -1;
                            }
                        else
                        {
                            this.timer.Start(TimeSpan.FromMilliseconds(430.0));
                        }
                    }
                }
                    break;


            }
            base.Update(gameTime);
        }
    }
}
