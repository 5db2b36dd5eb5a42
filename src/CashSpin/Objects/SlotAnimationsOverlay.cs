/*
 * Draws the overlay layer of the given SlotAnimations as a widget of its own, only while that
 * SlotAnimations is enabled; DrawOverlay begins and ends its own sprite batch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;

namespace CashSpin.Objects
{
    public class SlotAnimationsOverlay : Widget
    {
        private SlotAnimations animations;

        public SlotAnimationsOverlay(IWidgetManager manager, IWidget parent, SlotAnimations animations)
            : base(manager, parent)
        {
            this.animations = animations;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (animations.Enabled)
            {
                animations.DrawOverlay(spriteBatch);
            }
        }
    }
}
