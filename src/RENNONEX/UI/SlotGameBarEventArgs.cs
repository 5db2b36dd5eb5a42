/*
 * Event data that carries the SlotGameBarButton an event refers to. Its only member is the public
 * Button field.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI;
using RENNONEX.Core.Widgets;


namespace RENNONEX.UI
{
    public class SlotGameBarEventArgs : EventArgs
    {
        public SlotGameBarButton Button;
    }
}
