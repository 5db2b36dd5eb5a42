using System.Collections.Generic;
using CashSpin.Logic;
using CashSpin.Reels;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using SpriteSheetRuntime;


namespace CashSpin.Objects
{
    public class SlotAnimations : Widget
    {
        private AnimationPlayer aniPlayer;
        private List<SlotLine> slotLines;
        private Slotmachine slotmachine;
        private bool enabled;

        public bool Enabled
        {
            get { return enabled; }
            set 
            { 
                enabled = value;
                // Recomputes the cell positions every time the widget is enabled, so they follow
                // the current slot line layout.
                if (value)
                    InitDrawPositions();
            }
        }

        protected Slotmachine Slotmachine
        {
            get { return (Slotmachine)Parent; }
        }

        /// <summary>
        /// Indexed [line, slot] on the 3x3 reel window. Overlay entries are drawn in a separate
        /// pass by DrawOverlay.
        /// </summary>
        private SlotAnimation[,] animations = new SlotAnimation[3, 3];
        private SlotAnimation[,] animationsOverlay = new SlotAnimation[3, 3];

        private Vector2[,] drawPositions = new Vector2[3, 3];

        public SlotAnimations(IWidgetManager manager, IWidget parent, AnimationPlayer aniPlayer, List<SlotLine> slotLines, Slotmachine slotmachine) : base (manager, parent)
        {
            this.aniPlayer = aniPlayer;
            this.slotLines = slotLines;
            this.slotmachine = slotmachine;
            InitDrawPositions();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (Enabled)
            {
                for (int line = 0; line < 3; ++line)
                    for (int slot = 0; slot < 3; ++slot)
                    {
                        SlotAnimation ani = animations[line, slot];
                        if (ani != null && ani.Enabled)
                        {
                            Vector2 dp = drawPositions[line, slot];
                            // Passes batch false, so the caller's SpriteBatch must already be
                            // begun.
                            ani.Draw(spriteBatch, dp, ReelInfo.Scale, false);
                        }

                        // if animation is there or was there, light should stay
                        // Keeps the slot light drawn while an animation is active, unless the line
                        // already reports the light on. No batch is begun here, so DrawLight
                        // begins its own.
                        if ((ani != null && ani.Enabled) && !slotLines[line].Light(slot))
                        {
                            slotLines[line].DrawLight(spriteBatch, slot,  true);
                        }
                    }
            }
        }

        public void DrawOverlay(SpriteBatch spriteBatch)
        {
            if (Enabled)
            {
                // The overlay pass begins and ends its own batch, unlike Draw.
                SpriteBatchExtension.Begin(spriteBatch);
                try
                {
                    for (int line = 0; line < 3; ++line)
                        for (int slot = 0; slot < 3; ++slot)
                        {
                            SlotAnimation ani = animationsOverlay[line, slot];
                            if (ani != null && ani.Enabled)
                            {
                                Vector2 dp = drawPositions[line, slot];
                                ani.Draw(spriteBatch, dp, ReelInfo.Scale, false);
                            }
                        }

                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }

        public void Animate(int line, int slot, SlotAnimationType aniType, bool overlay, bool winalert)
        {
            if (overlay)
            {
                animationsOverlay[line, slot] = aniPlayer.GetAnimation(aniType);
                if (!animationsOverlay[line, slot].Enabled)
                    animationsOverlay[line, slot].Enabled = true;
            }
            else
            {
                animations[line, slot] = aniPlayer.GetAnimation(aniType);
                if (!animations[line, slot].Enabled)
                    animations[line, slot].Enabled = true;
            }

        }
        
        public void Animate(PayLine winLine, bool feature)
        {
            // stop all current animations
            StopAnimation();

            int symbol = 0;
            // get slot map for current winline
            int[,] slotMap = new int[3, 3];
            // Slot map values: 0 means no symbol and -2 means wild, and both are skipped. A value
            // above 1 selects the win-alert variant.
            winLine.ToSlotMap(ref slotMap, true);

            for (int line = slotMap.GetLowerBound(0); line <= slotMap.GetUpperBound(0); ++line)
                for (int slot = slotMap.GetLowerBound(1); slot <= slotMap.GetUpperBound(1); ++slot)
                {
                    if (slotMap[line, slot] != 0 && slotMap[line,slot] != -2) // ignore symbol 0(none) and wilds, wilds don't have there own animation
                    {
                        SlotAnimationType aniType = AnimationHelper.WinPatternToType(winLine.Symbol(symbol), slotMap[line, slot] > 1);
                        Animate(line, slot, aniType, false, slotMap[line,slot] > 1);

                        slotLines[line].SetAnimation(slot, true);

                        // For the paylines 1 to 27 the symbol index only advances on animated
                        // cells. For the win lines after them it advances on every cell, including
                        // skipped ones.
                        if (winLine.Line <= 27) // first 27 are paylines other winlines has wild line at first so can't count array for symbol
                            symbol++;


                    }
                     // if no animation this slot must be off
                    else
                        slotLines[line].SetAnimation(slot, false);


                    if (winLine.Line > 27) // first 27 are paylines other winlines has wild line at first so can't count array for symbol
                        symbol++;

                } // for slotMap
        }

        public void StopAnimation()
        {
            // stop all current line animation - but not Feature symbol ani, this should run until next animation
            for (int line = 0; line < 3; ++line)
                for (int slot = 0; slot < 3; ++slot)
                {
                    SlotAnimation ani = animations[line, slot];
                    // Only SymbolWinAnimation instances are cleared. Other animations, such as the
                    // feature symbol, keep running across win lines.
                    if (ani != null && ani is SymbolWinAnimation)
                    {
                        ani.Enabled = false;
                        animations[line, slot] = null;
                    }

                    ani = animationsOverlay[line, slot];
                    if (ani != null && ani is SymbolWinAnimation)
                    {
                        ani.Enabled = false;
                        animationsOverlay[line, slot] = null;
                    }
                }


        }

        public void Reset()
        {
            // Unlike StopAnimation, Reset clears every animation type. Setting Enabled to false
            // first stops drawing.
            Enabled = false;

            for (int line = 0; line < 3; ++line)
                for (int slot = 0; slot < 3; ++slot)
                { 
                    // ugly hack, should be in de steps
                    SlotAnimation ani = animations[line, slot];
                    if (ani != null)
                    {
                        ani.Enabled = false;
                        animations[line, slot] = null;
                    }
                    ani = animationsOverlay[line, slot];
                    if (ani != null)
                    {
                        ani.Enabled = false;
                        animationsOverlay[line, slot] = null;
                    }
                        
                }
        }

        protected void InitDrawPositions()
        {
            for (int line = 0; line < 3; line++)
            {
                for (int slot = 0; slot < 3; ++slot)
                {
                    drawPositions[line, slot] = new Vector2(slotLines[line].SlotX, slotLines[line].SlotY(slot));
                }
            }
        }

        protected Vector2 DrawPosition(Vector2 position)
        {
            return position;
        }


    }
}
