/*
 * Highlights a winning symbol with a blink. It draws the symbol's normal frame from the slot
 * machine's symbol sheet and, on alternate 200 ms intervals, an additive highlight frame over it.
 * Enabling starts the interval timer with the overlay visible, Update flips visstate and restarts
 * the timer each time it expires, and Draw shows the overlay only while visstate is true.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CashSpin.Logic;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Content;
using CashSpin.Reels;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Timer;

namespace CashSpin.Objects {
    public class SymbolWinAnimation : SlotAnimation {
        private SlotSymbol symbol;
        private Slotmachine slotmachine;
        /// <summary>
        /// True while the additive overlay is drawn. It is reset to true on every enable, so each
        /// win starts lit.
        /// </summary>
        private Boolean visstate = true;
        private SimpleTimer timer = new SimpleTimer();

        public override bool Enabled {
            get {
                return base.Enabled;
            }
            set {
                base.Enabled = value;
                if (value) {
                    visstate = true;
                    timer.Start(interval);
                } else {
                    timer.Stop();
                }
            }
        }

        /// <summary>
        /// Half of the blink period: 200 ms on, then 200 ms off.
        /// </summary>
        private TimeSpan interval = TimeSpan.FromMilliseconds(200);

        public SymbolWinAnimation(SlotSymbol symbol, Slotmachine slotmachine, SlotAnimationType slotanitype)
            : base(15, slotanitype) {
                this.symbol = symbol;
                this.slotmachine = slotmachine;
            }

        /// <summary>
        /// Nothing to load, since both frames come from slotmachine.sheetSymbols.
        /// </summary>
        public override void LoadContent(ContentManager content) {            
        }

        public override void ReleaseContent() {
        }

        /// <summary>
        /// The scale and batch arguments are not used. Both passes always begin and end their own
        /// batches under the slot machine's StencilTexture state.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, float scale, bool batch) {

            SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.AlphaBlend, null, this.slotmachine.StencilTexture, null);
            try {
                // The SlotSymbol value is used directly as the frame index in the symbol sheet.
                spriteBatch.Draw(slotmachine.sheetSymbols.Texture, 
                                 drawPosition, 
                                 slotmachine.sheetSymbols.SourceRectangle((int)symbol), 
                                 Color.White);
            } finally {
                spriteBatch.End();
            }

            if (!visstate) return;

            SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.Additive, null, this.slotmachine.StencilTexture, null);
            try {
                // Additive overlay at 80 % strength, drawn at the same position as the base frame.
                spriteBatch.Draw(slotmachine.sheetSymbols.Texture, 
                                 drawPosition, 
                                 HotSourceRect(symbol), 
                                 Color.White * 0.8f);
            } finally {
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Wild uses frame 7, the three sevens share frame 8, Bar uses 9, Bar5 uses 10, and every
        /// other symbol uses 11.
        /// </summary>
        protected Rectangle HotSourceRect(SlotSymbol symbol) {
            switch (symbol) {
                case SlotSymbol.Wild:
                    return slotmachine.sheetSymbols.SourceRectangle(7);
                case SlotSymbol.SevenBlue:
                case SlotSymbol.SevenGreen:
                case SlotSymbol.SevenRed:
                    return slotmachine.sheetSymbols.SourceRectangle(8);
                case SlotSymbol.Bar:
                    return slotmachine.sheetSymbols.SourceRectangle(9);
                case SlotSymbol.Bar5:
                    return slotmachine.sheetSymbols.SourceRectangle(10);
                default:
                    return slotmachine.sheetSymbols.SourceRectangle(11);
            }
        }

        public override void Update(GameTime gameTime) {
            base.Update(gameTime);

            // The timer is advanced only while it runs. Once it expires, the flag toggles and a
            // new 200 ms interval starts, so the blink continues until the animation is disabled.
            if (Enabled && timer.Enabled) {
                timer.Update(gameTime);
                if (!timer.Enabled) {
                    visstate = !visstate;
                    timer.Start(interval);
                }
            }
        }
    }
}
