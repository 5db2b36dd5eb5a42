/*
 * Keeps one pre-built SlotAnimation per animation type, created from the parent Slotmachine when
 * this widget is constructed, and hands them out by type. Callers queue types into an update list,
 * either directly or from winning pay lines, and Update ticks the enabled ones. Content is loaded
 * in one of three ways: eagerly for every type, on demand for queued ones, or one at a time from a
 * load list. UnloadAnimations disables and clears the queue, and it releases content only on
 * low-memory devices that never preloaded everything.
 */
using System;
using System.Collections.Generic;
using CashSpin.Logic;
using CashSpin.Reels;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;

namespace CashSpin.Objects
{
    public class AnimationPlayer : Widget
    {
        /// <summary>
        /// Static, so it is shared by every AnimationPlayer; Update on any instance returns early
        /// while StartLoading runs.
        /// </summary>
        private static bool isLoading;
        /// <summary>
        /// Set only by LoadAll; once true, StartLoading does nothing and UnloadAnimations keeps
        /// content loaded.
        /// </summary>
        private bool allLoaded;
        public int Multiplier = 1;

        /// <summary>
        /// Indexed by the integer value of SlotAnimationType, so element i holds the animation for
        /// enum value i.
        /// </summary>
        private SlotAnimation[] animations = new SlotAnimation[7]; // count enums
        private List<SlotAnimation> updateList = new List<SlotAnimation>();
        private List<SlotAnimation> loadList = new List<SlotAnimation>();        

        public AnimationPlayer(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {

            // The parent is cast to Slotmachine, so any other parent type throws
            // InvalidCastException here.
            CreateAnimations((Slotmachine)parent);

        }

        public override void Update(GameTime gameTime)
        {
          
            if (isLoading)
                return;

            foreach (SlotAnimation ani in updateList)
            {
                if (ani.Enabled)
                    ani.Update(gameTime);
            }

        }
           
        public override void UnLoadContent()
        {
            UnloadAnimations();
            base.UnLoadContent();
        }

        public void AddAnimation(SlotAnimationType aniType) 
        {
            SlotAnimation animation = GetAnimation(aniType);
         
            // Keeps each animation in the list at most once, so a type reported by several pay
            // lines is not ticked twice per frame.
            if (!updateList.Contains(animation))
                updateList.Add(animation);
        }

        public void AddFromPayLines(PayLines lines, Slotmachine slotmachine)
        {
            List<SlotAnimationType> winLines = new List<SlotAnimationType>();
            lines.ToAnimationList(winLines, slotmachine);
            foreach (SlotAnimationType type in winLines)
                AddAnimation(type);


        }

        public SlotAnimation GetAnimation(SlotAnimationType aniType)
        {
            // No bounds check: a type value outside 0 to 6 throws IndexOutOfRangeException.
            return animations[(int)aniType];
        }

        public void StartLoading()
        {
            if (!allLoaded && updateList.Count > 0)
            {
                isLoading = true;
                foreach (SlotAnimation animation in updateList)
                {
                    if (!animation.isLoaded)
                    {
                        // Drops it from the load list so LoadNextFromLoadList will not visit it
                        // again.
                        animation.LoadContent(manager.ContentByName("winanimation"));
                        RemoveFromLoadList(animation);
                    }
                }
                isLoading = false;
            }
        }

        public void LoadAnimationDirect(SlotAnimationType aniType)
        {
            SlotAnimation animation = GetAnimation(aniType);
            if (!animation.isLoaded)
            {
                animation.LoadContent(manager.ContentByName("winanimation"));
                RemoveFromLoadList(animation);
            }
        }

        public void LoadAll()
        {
            // Low-memory devices never preload; they rely on StartLoading or LoadAnimationDirect
            // and release content on unload.
            if (manager.IsLowMemoryDevice)
                return;
            
            for (int i = animations.GetLowerBound(0); i <= animations.GetUpperBound(0); ++i)
                animations[i].LoadContent(manager.ContentByName("winanimation"));

            allLoaded = true;
        }

        public void LoadNextFromLoadList()
        {
            if (loadList.Count > 0)
            {
               // Always takes the head, so animations load in the order they were queued.
               int index = 0; // from top (lowest number )
               SlotAnimation animation = loadList[index];
               if (!animation.IsLoaded)
                {
                    animation.LoadContent(manager.ContentByName("winanimation"));
                }

                // Removed whether it was just loaded or already loaded, so each call shrinks the
                // list by one.
                loadList.RemoveAt(index); // newly created or already loaded
            }       

        }

        public void UnloadAnimations()
        {
            foreach (SlotAnimation animation in updateList)
            {
                animation.Enabled = false;
                // Content is kept when LoadAll preloaded everything, or on devices not flagged as
                // low-memory.
                if (manager.IsLowMemoryDevice && !allLoaded)
                    animation.ReleaseContent();
            }

            updateList.Clear();
           
        }

        protected void CreateAnimations(Slotmachine slotmachine)

        {          
            for (int i = animations.GetLowerBound(0); i <= animations.GetUpperBound(0); ++i)
                animations[i] = AnimationFactory.CreateAnimation((SlotAnimationType)(i), manager, slotmachine);
        }

        protected void RemoveFromLoadList(SlotAnimation animation)
        {
            if (loadList.Contains(animation))
                loadList.Remove(animation);

        }

    }
 }
