/*
 * Shows a bonus win panel: a background texture with a red digital-font counter that counts from a
 * base value to a target over a given time. Start sets the base text, begins the count and shows
 * the widget. Stop aborts the count, resets the text to "0" and hides the widget, while Abort only
 * halts the count where it stands. Content loads only when CanLoadContent allows it, because
 * loading is manual.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI2;
using RENNONEX.Core.Widgets;

namespace CashSpin.Objects
{
    public class WheelWinField : Widget
    {
        private Texture2D texture;
        private SpriteFontText text;

        public WheelWinField(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {         
            ManualLoading = true;
            
            text = new SpriteFontText(manager, this, "Games/Cash/Textures/Feature/font_bonus_large");
            text.TextColor = Color.Red;
            text.Spacing = 0.0f;
            text.Alignment = TextAlignment.taCenter;
            text.Text = "0";
            // Fixed screen coordinates, not relative to this widget; Draw likewise paints the
            // panel at (200, 16).
            text.TopLeft = new Vector2(643, 116);
            text.DigitalFont = true;
        }

        public void Start(int basevalue, int value, TimeSpan time) 
        {          
                        
            text.Text = basevalue.ToString();
            // The text shows basevalue first and is then counted to value over time.
            text.AnimateValue(value, time);

            Visible = true;
        }

        public void Stop()
        {          
            text.AbortAnimation();
            text.Text = "0";
            Visible = false;
        }

        public void Abort()
        {          
            text.AbortAnimation();
        }

       

        public override void LoadContent(ContentManager content)
        {
            // With ManualLoading set, the texture and font load only when CanLoadContent reports
            // true; otherwise texture stays null.
            if (CanLoadContent)
            {
                texture = content.Load<Texture2D>("Games/Cash/Textures/Feature/top_bonuswin");
                text.LoadContent(content);
            }

            // Runs even when CanLoadContent is false.
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            texture = null;
            text.UnLoadContent();
            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
 
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                spriteBatch.Draw(texture, new Vector2(200,16),  FadeColor);
            }
            finally 
            {
              spriteBatch.End();
             }
          
            // Drawn after the panel batch has ended, so the counter lies on top of the panel.
            text.Draw(spriteBatch);
          
        }
       

        public override void Update(GameTime gameTime)
        {
            // The text must be updated every frame for its value animation to advance.
            text.Update(gameTime);
            base.Update(gameTime);
        }


    }
}
