/*
 * Dims the whole screen by stretching a blank texture over the screen rectangle in black, faded by
 * Opacity and the widget's transition position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.SpriteBatchExt;

namespace CashSpin.Objects
{
    public  class BackgroundLight : Widget
    {
        private Texture2D texture;
        public  float Opacity = 0.6f;

        public BackgroundLight(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
        }

        public override void LoadContent(ContentManager content)
        {
         texture = content.Load<Texture2D>("Core/Textures/blank");
        }

        public override void UnLoadContent()
        {
           texture = null;
            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {                                                
                    // With Opacity 0.6 and transitionPosition 0.5, the black is drawn at 0.3
                    // alpha; at transition 0 nothing shows.
                    spriteBatch.Draw(texture, manager.ScreenRect, Color.Black * Opacity * transitionPosition);

            }
            finally
            {
                // Ends the batch even if Draw throws, so the next Begin on this SpriteBatch is not
                // left facing an open batch.
                spriteBatch.End();
            }

        }

    }
}
