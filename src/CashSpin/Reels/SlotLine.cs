/*
 * Runs one reel column of the slot machine as a widget. It keeps the symbols shown at rest in
 * stops, builds a longer symbol strip in slots from the parent's PARSheet, and hands that strip to
 * a VirtualReel, which draws it at SpinPosition. Spin loads a new result and prepares the strip.
 * Update then scrolls it each frame toward stopValue, runs a short bounce, raises OnStop and marks
 * the line stopped, while Stop jumps straight to the end of the scroll. At rest, Draw paints the
 * stops directly and dims rows whose light is off, and CopyTo, CopyFrom and Restore exchange the
 * row lineIndex with a SlotMatrix.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CashSpin.Logic;
using RENNONEX.Core.Interfaces;
using RENNONEX;
using RENNONEX.Core.Managers;
using RENNONEX.Core;

namespace CashSpin.Reels
{
    public class SlotLine : RENNONEX.Core.Widgets.Widget
    {
        private Slotmachine slotMachine;

        /// <summary>
        /// Symbol ids for the rows of this line, cast to and from SlotSymbol; Draw paints them once
        /// the reel rests.
        /// </summary>
        int[] stops = new int[ReelInfo.ReelCount];

        /// <summary>
        /// Strip the VirtualReel scrolls through; Spin reallocates it to the length the virtual
        /// reel is initialised with.
        /// </summary>
        int[] slots;

        /// <summary>
        /// Rows flagged here are skipped by the static draw and by the dimming pass.
        /// </summary>
        bool[] animated = new bool[ReelInfo.ReelCount];
        /// <summary>
        /// False dims that row at rest; every row starts true.
        /// </summary>
        bool[] light = new bool[ReelInfo.ReelCount];
        /// <summary>
        /// The spin has two phases: spinningFlag while scrolling toward stopValue, then stopFlag
        /// during the bounce. IsSpinning reports either one.
        /// </summary>
        bool spinningFlag;
        bool stopFlag;
        bool breakFlag;
        /// <summary>
        /// Target SpinPosition: ReelCount heights, or 100 less on a blank line, matching the
        /// 100-pixel shift Draw and SlotY apply to blank lines.
        /// </summary>
        int stopValue;
        /// <summary>
        /// Pixels left to scroll before the stop phase; reduced by speed each frame.
        /// </summary>
        int distance;
        int speed;
        bool stopEventTriggered;
        public event EventHandler OnStop;
        bool stopped;

        int lineIndex;

        VirtualReel virtualReel;
        /// <summary>
        /// -1 while scrolling, 0 to 5 for the bounce steps, 15 for the settling step.
        /// </summary>
        int state;
        bool blur;
        /// <summary>
        /// Passed by ref to GenerateStripe and written to SlotMatrix.ReelIndex by CopyTo; starts at
        /// -1.
        /// </summary>
        int reelIndex = -1;
        bool spinEnd;
        public override Vector2 Position {get{return this.position;}set{position=value;}}
        Vector2 position;

        public SlotLine(IWidgetManager manager, IWidget parent, int lineIndex)
            : base(manager, parent)
        {
            // The cast throws InvalidCastException if the parent is not a Slotmachine.
            slotMachine = (Slotmachine)parent;

            this.lineIndex = lineIndex;

            for (int i = 0; i < ReelInfo.ReelCount; i++) light[i] = true;

            slots = new int[4*ReelInfo.ReelCount + lineIndex*(ReelInfo.ReelCount+3)];
            virtualReel = new VirtualReel(4*ReelInfo.ReelCount + lineIndex*(ReelInfo.ReelCount+3), slotMachine);
        }

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            base.UnLoadContent();
        }

        public int SlotX
        {
            get { return (int)Position.X; }
        }

        /// <summary>
        /// On a blank line every row moves down 100 pixels. Otherwise row 0 is pushed down one
        /// Height onto row 1's y, which is why DrawLight shows stops[1] for slot 0 and skips slot
        /// 1.
        /// </summary>
        public int SlotY(int index)
        {
            if (blank)
            {
                return (int)Position.Y + index * ReelInfo.Height + 100;
            }
            else
            {
                int y = (int)Position.Y + index * ReelInfo.Height;
                if (index == 0) y += ReelInfo.Height;
                return y;
            }
        }

        public SlotSymbol Symbol(int index)
        {
            return (SlotSymbol)stops[index];
        }

        public void SwitchSymbol(int index, SlotSymbol symbol)
        {
            stops[index] = (int)symbol;
        }

        
        bool blank;

        public override void Update(GameTime gameTime)
        {
            if (spinningFlag || stopFlag)
            {
                // Speed starts at 72, so the first rule does nothing here. Once fewer than 150
                // pixels remain, speed drops by 5 per frame while above 30: 72, 67, ... 32, 27,
                // then holds at 27.
                if (state == -1)
                {
                    if (speed < 40) speed += 5;
                    if (distance < 150 && speed > 30) speed -= 5;
                }

                // Each bounce step only sets the next speed, which the else branch below applies
                // because state is no longer -1. The moves of 5, 0, -5, -5, 5 and 5 pixels wobble
                // the reel, then state 15 snaps it to stopValue and clears both phase flags.
                if (stopFlag && !breakFlag)
                {
                    switch (state)
                    {
                        case 0:
                            speed = 5;
                            state = 1;
                            break;

                        case 1:
                            speed = 0;
                            state = 2;
                            break;

                        case 2:
                            speed = -5;
                            state = 3;
                            blur = false;
                            break;

                        case 3:
                            speed = -5;
                            state = 4;
                            break;

                        case 4:
                            speed = 5;
                            state = 5;
                            break;

                        case 5:
                            speed = 5;
                            state = 15;
                            break;

                        case 15:
                            stopFlag = false;
                            spinningFlag = false;
                            breakFlag = false;
                            virtualReel.SpinPosition = stopValue;
                            stopped = true;
                            speed = 0;
                            break;
                    }

                    // Fires on the first frame after the scroll ends, and only once per spin
                    // because Spin clears stopEventTriggered.
                    if (!stopEventTriggered)
                    {
                        stopEventTriggered = true;
                        if (OnStop != null) OnStop(this, EventArgs.Empty);
                    }
                }

                // Reached when the scroll runs out or when Stop has zeroed distance. It snaps to
                // the target and hands over to the bounce, which starts at state 0 on the next
                // frame.
                if (distance <= 0 && state == -1)
                {
                    virtualReel.SpinPosition = stopValue;

                    stopFlag = true;

                    spinningFlag = false;
                    speed = 20;
                    distance = 0;

                    // The reel-stop sound plays unless this line or the whole machine reports
                    // stopped.
                    if (!stopped && !slotMachine.Stopped) manager.SoundManager.PlaySoundNew("reelstop");

                    // A scatter on this line plays the free-games music and shows its border; any
                    // other line reaching this point calls HideBorder instead.
                    if (slotMachine.StopValues.HasScatter(lineIndex))
                    {
                        manager.SoundManager.PlayMusicNew("freegames");
                        slotMachine.ShowBorder(lineIndex);
                    }   
                    else
                    {
                        slotMachine.HideBorder();
                    }

                    state = 0;
                }
                else
                {
                    distance -= speed;

                    virtualReel.SpinPosition -= speed;

                    // Wraps below zero to the strip end minus the overshoot: with 20 slots,
                    // ReelCount 4 and Height 100, a position of -30 becomes 1600 - 30 = 1570.
                    if (virtualReel.SpinPosition < 0)
                    {
                        virtualReel.SpinPosition = (virtualReel.SlotCount - ReelInfo.ReelCount)*ReelInfo.Height - Math.Abs(virtualReel.SpinPosition);
                    }
                }
            }


            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Reel viewport is ReelCount rows tall and starts two rows above Position.
            Rectangle r = new Rectangle((int)this.position.X,
                (int)this.position.Y - ReelInfo.Height*2, ReelInfo.Width, ReelInfo.Height*ReelInfo.ReelCount);

            if (spinningFlag || stopFlag)
            {
                if (!breakFlag)
                {
                    virtualReel.DrawDirect(spriteBatch, r, blur, FadeColor, speed, spinEnd);
                    base.Draw(spriteBatch);
                    return;
                }
            }

            bool animationFlag = false;

            for (int i = 0; i < ReelInfo.ReelCount; i++)
            {
                if (animated[i]) { animationFlag = true; break; }
            }

            // While any row animates, or once the reel rests exactly on stopValue, the stops are
            // painted directly instead of the strip.
            if (animationFlag || ((virtualReel.SpinPosition == stopValue) && !breakFlag))
            {
                Vector2 realPosition = Position;
                if (blank) realPosition += new Vector2(0, 100);

                for (int i = 0; i < ReelInfo.ReelCount; i++)
                {
                    if (!animated[i])
                    {
                        int stop = stops[i];
                        spriteBatch.Draw(slotMachine.SheetSymbols.Texture, realPosition,
                            slotMachine.SheetSymbols.SourceRectangle(stop), FadeColor);
                    }

                    realPosition.Y += ReelInfo.Height;
                }

                // light and animated are indexed by payline row, which SlotY places over the rows
                // drawn above, so the dimming follows them.
                for (int i = 0; i < 3; i++)
                {
                    if (!animated[i] && !light[i]) DrawLight(spriteBatch, i, false);
                }

                base.Draw(spriteBatch);
                return;
            }

            // Neither moving, nor resting on the target, nor animating: the strip is drawn without
            // blur.
            virtualReel.DrawDirect(spriteBatch, r, false, FadeColor, speed, spinEnd);

            base.Draw(spriteBatch);
        }

        public override void Initialize()
        {
            // Fills the strip and the stops before the first spin.
            GenerateSlots();
        }

        public void CopyTo(SlotMatrix matrix)
        {
            for (int i = 0; i < ReelInfo.ReelCount; i++)
            {
                // Writes this line's row of the matrix, plus its reel index, so CopyFrom can
                // rebuild the strip later.
                matrix.SetValues(lineIndex, i, (SlotSymbol)stops[i]);
            }
            matrix.ReelIndex[lineIndex] = reelIndex;
        }

        public void CopyFrom(SlotMatrix matrix)
        {
            for (int i = 0; i < ReelInfo.ReelCount; i++)
            {
                stops[i] = (int)matrix.GetValues(lineIndex, i);
            }

            int[] stripe = new int[virtualReel.SlotCount];
            // The saved reel index rebuilds the strip around the saved stop.
            reelIndex = matrix.ReelIndex[lineIndex];
            slotMachine.PARSheet.GenerateStripe(stripe, LineIndex, ReelInfo.ReelCount, ref reelIndex);

            for (int i = this.slots.GetLowerBound(0); i <= this.slots.GetUpperBound(0); i++)
                this.slots[i] = stripe[i];

            // Writes stops[0..ReelCount-1] into slots SlotCount-ReelCount-1 through SlotCount-2,
            // leaving the last slot as generated. With 16 slots and ReelCount 4, these are slots
            // 11 to 14.
            int j = ReelInfo.ReelCount + 1;
            int index = 0;

            while (j >= 2)
            {
                this.slots[virtualReel.SlotCount - j] = stops[index];
                j--;
                index++;
            }
 
            virtualReel.SetSlots(this.slots);
            // Places the view ReelCount rows before the end of the strip.
            virtualReel.SpinPosition = ReelInfo.Height*(virtualReel.SlotCount - ReelInfo.ReelCount);
        }

        public override void AddedToManager()
        {
            base.AddedToManager();
        }

        public override void RemovedFromManager()
        {
            base.RemovedFromManager();
        }

        public bool IsSpinning { get { return spinningFlag || stopFlag; } }

        public bool Stopped { get { return stopped; } }

        public void SwitchLight(int index, bool value)
        {
            light[index] = value;
        }

        /// <summary>
        /// Dims the symbol in payline row slot. On a reel resting on the row line the middle row is
        /// the gap between two symbols and has nothing to dim.
        /// </summary>
        public void DrawLight(SpriteBatch batch, int slot, bool batchDraw)
        {
            if (!blank && slot == 1) return;

            int row = (!blank && slot == 0) ? 1 : slot;

            // With batchDraw true, the method opens its own batch using the parent's stencil
            // state, and the finally block ends it even if Draw throws. Draw passes false because
            // its batch is already open.
            if (batchDraw) batch.Begin(samplerState: null, depthStencilState: slotMachine.StencilTexture);
            try
            {
                batch.Draw(slotMachine.SheetSymbols.Texture, new Vector2(SlotX, SlotY(slot)),
                    slotMachine.SheetSymbols.SourceRectangle(stops[row]), Color.Black * 0.6f * transitionPosition);
            }
            finally
            {
                if (batchDraw) batch.End();
            }
        }

        protected void GenerateSlots()
        {
            slotMachine.PARSheet.GenerateStripe(slots, LineIndex, ReelInfo.ReelCount, ref reelIndex);

            // Reads the stops from near the tail: with 16 slots and ReelCount 4, stops[0..3] come
            // from slots 10 to 13.
            int symbolPos = ReelInfo.ReelCount + 2;

            for (int i = stops.GetLowerBound(0); i <= stops.GetUpperBound(0); i++)
            {
                stops[i] = slots[virtualReel.SlotCount - symbolPos];
                symbolPos--;
            }

            virtualReel.SetSlots(slots);
        }

        public int LineIndex { get { return lineIndex; } }

        public void Restore(SlotMatrix matrix)
        {
            // The four tail slots and stops take the four rows.
            int[] temp = virtualReel.GetSlots;
            temp[virtualReel.SlotCount - 5] = (int)matrix.GetValues(lineIndex, 0);
            temp[virtualReel.SlotCount - 4] = (int)matrix.GetValues(lineIndex, 1);
            temp[virtualReel.SlotCount - 3] = (int)matrix.GetValues(lineIndex, 2);
            temp[virtualReel.SlotCount - 2] = (int)matrix.GetValues(lineIndex, 3);
            virtualReel.SetSlots(temp);

            // The same four values go into stops so the static draw matches the strip;
            // SpinPosition is left unchanged.
            stops[0] = (int)matrix.GetValues(lineIndex, 0);
            stops[1] = (int)matrix.GetValues(lineIndex, 1);
            stops[2] = (int)matrix.GetValues(lineIndex, 2);
            stops[3] = (int)matrix.GetValues(lineIndex, 3);
        }

        public bool Light(int slot)
        {
            return light[slot];
        }

        public void SetAnimation(int index, bool value)
        {
            animated[index] = value;
        }

        public void Spin(SlotMatrix matrix, int order)
        {
            // Strip length grows with order: with ReelCount 4 and order 2, the strip has 16 + 8 +
            // 2 = 26 slots.
            virtualReel.Init(4 * ReelInfo.ReelCount + order * ReelInfo.ReelCount + 2);
            slots = new int[virtualReel.SlotCount];

            // The previous result is saved before stops is overwritten, because it is placed into
            // the new strip below.
            int[] old = new int[ReelInfo.ReelCount];
            for (int i = 0; i < ReelInfo.ReelCount; i++) old[i] = stops[i];

            for (int i = 0; i < ReelInfo.ReelCount; i++)
            {
                stops[i] = (int)matrix.GetValues(LineIndex, i);
            }

            int[] temp = new int[virtualReel.SlotCount];
            
            // The reel index comes from the machine's StopValues, not from the matrix passed in.
            reelIndex = slotMachine.StopValues.ReelIndex[lineIndex];
            slotMachine.PARSheet.GenerateStripe(temp, LineIndex, ReelInfo.ReelCount, ref reelIndex);

            for (int i = this.slots.GetLowerBound(0); i <= this.slots.GetUpperBound(0); i++)
                this.slots[i] = temp[i];
            
            // The new result goes into slots 4 to 6, and the previous one into SlotCount-5 to
            // SlotCount-3 near where the scroll begins.
            slots[4] = stops[0];
            slots[5] = stops[1];
            slots[6] = stops[2];

            slots[virtualReel.SlotCount - 5] = old[0];
            slots[virtualReel.SlotCount - 4] = old[1];
            slots[virtualReel.SlotCount - 3] = old[2];

            blank = matrix.IsBlank(lineIndex);

            spinningFlag = true;
            stopFlag = false;
            virtualReel.SetSlots(slots);
            virtualReel.SpinPosition = ReelInfo.Height*(virtualReel.SlotCount - (ReelInfo.ReelCount+3));
            stopValue = ReelInfo.ReelCount * ReelInfo.Height;
            if (blank) stopValue -= 100;
            // With 26 slots, ReelCount 4 and Height h, the start is 19h, the target is 4h and the
            // distance is 15h. Each extra order adds ReelCount rows of travel.
            distance = virtualReel.SpinPosition - stopValue;
            speed = 72;
            stopEventTriggered = false;
            stopped = false;
            blur = true;

            state = -1;
            spinEnd = false;
        }

        public void Stop()
        {
            // Acts only while scrolling: it jumps to the target and zeroes distance so the next
            // Update enters the stop branch. During the bounce it does nothing.
            if (spinningFlag)
            {
                virtualReel.SpinPosition = stopValue;

                distance = 0;

                manager.SoundManager.StopMusic("bonusreelrun");
                manager.SoundManager.StopMusic("bonusteaser");
            }
        }
    }
}
