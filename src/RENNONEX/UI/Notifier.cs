/*
 * Shows a timed, full-width notice with centred multi-line text. Show stores the colours, splits
 * the text, starts the shared "tmrNotifier" timer, sizes the band and fades in. Update fades the
 * notice out once that timer reports it is done. Draw scales both colours by transitionPosition,
 * so the fade controls visibility. LoadContent must run before Show, because sizing reads the
 * font.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using CashSpin.Core.Particles;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI;
using RENNONEX.Core.Widgets;
using System;

namespace RENNONEX.UI
{
    public class Notifier : Widget
    {
        private SpriteFont font;
        private Texture2D texture;
        private string[] text;
        private Rectangle bkRect;
        private Vector2 textPos;
        private bool enabled;
        private Color textColor;
        private Color bkColor;

        public Notifier(IWidgetManager manager, IWidget widget) : base(manager, widget)
        {            
            // Registers the timer name on the manager's shared timer service once. Show then only
            // restarts it with a new duration.
            manager.Timer.AddTimer("tmrNotifier", TimeSpan.Zero);

        }

        public void Show(string text, TimeSpan duration, Color textColor, Color bkColor)
        {
            this.textColor = textColor;
            this.bkColor = bkColor;
            // Lines are separated by the literal two-character text "/n", not by a newline. For
            // example, "Win/nBig" becomes ["Win", "Big"].
            this.text = text.Split(new string[] { "/n" }, StringSplitOptions.None);
            manager.Timer.StartTimer("tmrNotifier", duration);

            CalcDimensions();

            enabled = true;

            FadeInTransition(TimeSpan.FromMilliseconds(400));
        }

        public void Show(string text, TimeSpan duration)
        {
            Show(text, duration, Color.White, Color.Black);
        }

        public override void LoadContent(ContentManager content)
        {
            font = content.Load<SpriteFont>("Menu/Notifier/fontMenu");
            texture = content.Load<Texture2D>("Core/Textures/blank");
        }

        public override void UnLoadContent()
        {
            font = null;
            texture = null;
            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            font.Spacing = 2f;

            spriteBatch.Begin();

            try
            {
                spriteBatch.Draw(texture, bkRect, bkColor * 0.8f * transitionPosition);
                TextHelper.DrawTextMultiline(spriteBatch, font, text, 40, textPos, TextAlignment.taCenter, 1, textColor * transitionPosition);
            }
            finally
            {
                spriteBatch.End();
            }

            base.Draw(spriteBatch);
        }

        public override void Update(GameTime gameTime)
        {
            // enabled is cleared here, so the fade-out starts only once for each Show.
            if (enabled && manager.Timer.CheckTimer("tmrNotifier"))
            {
                enabled = false;
                FadeOutTransition(TimeSpan.FromMilliseconds(400));
            }

            base.Update(gameTime);
        }

        protected void CalcDimensions()
        {
            // Spacing is set before measuring, so the measured size uses the same spacing as Draw.
            font.Spacing = 2f;

            Vector2 textDimensions = TextHelper.MeasureString(text, 10, font);
            int height = (int)textDimensions.Y + 60;

            // The band is as tall as the text plus 60 and centred within the screen height minus
            // 150. For example, with a 768-pixel screen and 100-pixel text, height is 160 and y is
            // 309 − 80 = 229.
            bkRect = new Rectangle(0, (manager.ScreenRect.Height - 150) / 2 - (height / 2), manager.ScreenRect.Width, height);
            // With the same numbers, the text is placed at y = (768 − 146) / 2 − 50 = 261,
            // horizontally centred at half the screen width.
            textPos = new Vector2(manager.ScreenRect.Width / 2, (manager.ScreenRect.Height - 146) / 2 - textDimensions.Y / 2);
        }
    }
}
