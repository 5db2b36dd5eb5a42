/*
 * Shows a panel over the screen that announces free games being awarded or, at the end of the
 * feature, the feature win. ShowMessageBox sets the layout, starts a 200 ms fade-in and takes
 * keyboard focus. The overload with a duration also starts a named timer on the manager.
 * EndMessageBox closes the panel only when that timer check passes and the OnCanClose handlers
 * allow it. HideMessageBox fades the panel out, gives focus back to the widget that had it before,
 * and raises OnClose. DoDraw picks one of two layouts from the stored DialogBoxType.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI;
using RENNONEX.Core.Widgets;
using System;

namespace CashSpin.Objects
{
    /// <summary>
    /// Passed to OnCanClose handlers. All handlers share one instance, so the CanClose value left
    /// after the last handler runs is what DoCanClose returns.
    /// </summary>
    public class DialogBoxEventArgs : EventArgs
    {
        public DialogBoxType DialogType
        {
            get;
            set;
        }
        public bool CanClose
        {
            get;
            set;
        }
    }
    public class DialogBox : Widget2
    {
        /// <summary>
        /// Registered with the manager's timer in the constructor, started by the timed
        /// ShowMessageBox overload and checked by EndMessageBox. Every DialogBox instance uses this
        /// same name.
        /// </summary>
        private string timerName = "timerDialog";
        private DialogBoxType type;
        /// <summary>
        /// Holds the widget that was focused before the box was shown. HideMessageBox refocuses it,
        /// and null skips that step.
        /// </summary>
        private IWidget saveFocus;
        /// <summary>
        /// Drawing offset inside the box: X is the horizontal middle and Y is half the height plus
        /// 12. It is set in ShowMessageBox.
        /// </summary>
        private Vector2 center;
        private int featureGewinn;
        private int freispiele;
        /// <summary>
        /// Both texts are updated by the property setters, so DoDraw reads a ready string instead
        /// of formatting the number each frame.
        /// </summary>
        private string featureGewinnText = "0";
        private string freispieleText = "0";
        private Texture2D textureBlank;
        private SpriteFont fontLarge;
        private SpriteFont fontSmall;

        /// <summary>
        /// The text of each DialogElement but WinField, which shows FeatureGewinn.
        /// </summary>
        private static readonly string[] elementText = { "20", "5", "FREE GAMES", "AWARDED", "FEATURE WIN", "CREDITS" };
        /// <summary>
        /// Box rectangle on screen, with Position truncated to whole pixels. It is used for the
        /// background fill and for vertical text centering.
        /// </summary>
        protected Rectangle Bounds
        {
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, Width, Height);
            }
        }
        /// <summary>
        /// Raised by HideMessageBox as soon as the fade-out starts, not when it finishes.
        /// </summary>
        public event EventHandler OnClose;
        public DialogBoxType DialogType
        {
            get
            {
                return this.type;
            }
        }
        public int Freispiele
        {
            get
            {
                return freispiele;
            }

            set
            {
                freispiele = value;
                freispieleText = freispiele.ToString();
            }
        }
        public int FeatureGewinn
        {
            get
            {
                return featureGewinn;
            }

            set
            {
                featureGewinn = value;
                featureGewinnText = featureGewinn.ToString();
            }
        }
        public event EventHandler<DialogBoxEventArgs> OnCanClose;
        public DialogBox(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            // Registers timerName with a one-second value. The timed show later restarts it with
            // the caller's duration.
            manager.Timer.AddTimer(timerName, TimeSpan.FromSeconds(1));

        }
        protected override void DoLoadContent(ContentManager content)
        {
            // When content cannot be loaded, the method returns before the size is set, so Width
            // and Height keep their previous values.
            if (!base.CanLoadContent)
            {
                return;
            }
            textureBlank = content.Load<Texture2D>("Core/Textures/blank");
            fontLarge = content.Load<SpriteFont>("Games/Cash/Textures/Feature/font_bonus_large");
            fontSmall = content.Load<SpriteFont>("Games/Cash/Textures/Feature/font_bonus_tiny");
            // The box fills the screen between TopLeft (258, 121) and the same margin on the
            // other sides.
            Width = 764;
            Height = 526;
        }
        public override void UnLoadContent()
        {
            textureBlank = null;
            fontLarge = null;
            fontSmall = null;
            base.UnLoadContent();
        }
        /// <summary>
        /// Every alpha is scaled by color.A / 255, so the panel fades with the widget's transition;
        /// for example, A = 128 gives about 0.5 opacity. The y values are offsets from the top of
        /// the box.
        /// </summary>
        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                spriteBatch.Draw(textureBlank, Bounds, new Color(30, 20, 90) * (color.A / 255f));
                if (type == DialogBoxType.FeatureEnd)
                {
                    DrawElement(spriteBatch, DialogElement.FeatureWin, 140, color);
                    DrawElement(spriteBatch, DialogElement.WinField, 250, color);
                    DrawElement(spriteBatch, DialogElement.Credits, 360, color);
                }
                else
                {
                    // FeatureStart and FeatureRetrigger: the games awarded.
                    DrawText(spriteBatch, freispieleText, 150, fontLarge, Color.Gold * (color.A / 255f));
                    DrawElement(spriteBatch, DialogElement.FreeGames, 260, color);
                    DrawElement(spriteBatch, DialogElement.Awarded, 340, color);
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        /// <summary>
        /// Refuses, changing nothing, while the box is already visible or fading in or out. This
        /// includes a fade-out still in progress.
        /// </summary>
        public bool ShowMessageBox(DialogBoxType type)
        {
            if (this.Visible || this.InTransition)
            {
                return false;
            }
            this.type = type;
                this.TopLeft = new Vector2 (258, 121);

                // Width and Height come from DoLoadContent, so content must be loaded first. With
                // 764 × 526 the center is (382, 275), using integer halves.
                this.center = new Vector2(this.Width / 2, this.Height / 2+12);

                this.FadeInTransition(TimeSpan.FromMilliseconds(200));
            // Focus is saved before the box focuses itself; in the other order saveFocus would
            // hold the box.
            this.saveFocus = this.manager.FocusedWidget;
            this.manager.FocusWidget(this);
            return true;
        }

        public bool ShowMessageBox(DialogBoxType type, TimeSpan duration)
        {
            bool result = this.ShowMessageBox(type);
            // The timer starts only when the show succeeded, so a refused call leaves a running
            // timer untouched.
            if (result)
            {
                this.manager.Timer.StartTimer(this.timerName, duration);
            }
            return result;
        }
        public void HideMessageBox(bool slide)
        {
            // Does nothing unless the box is fully shown and not in a transition. Focus is
            // restored right away, not after the fade.
            if (this.Visible && !this.InTransition)
            {
                    this.FadeOutTransition(TimeSpan.FromMilliseconds(200));

                if (this.saveFocus != null)
                {
                    this.manager.FocusWidget(this.saveFocus);
                }
                if (this.OnClose != null)
                {
                    this.OnClose(this, EventArgs.Empty);
                }
            }
        }
        public bool EndMessageBox(bool slide)
        {
            if (this.Visible && !this.InTransition)
            {
                // The && short-circuits, so DoCanClose and its OnCanClose handlers run only once
                // the timer check returns true.
                bool result = this.manager.Timer.CheckTimer(this.timerName) && this.DoCanClose();
                if (result)
                {
                    this.HideMessageBox(slide);
                }
                return result;
            }
            // A hidden or transitioning box reports false without consulting the timer or the
            // handlers.
            return false;
        }
        /// <summary>
        /// With no subscribers the answer is true, so the timer check alone decides whether the box
        /// closes.
        /// </summary>
        protected bool DoCanClose()
        {
            DialogBoxEventArgs args = new DialogBoxEventArgs();
            args.DialogType = this.type;
            args.CanClose = true;
            if (this.OnCanClose != null)
            {
                this.OnCanClose(this, args);
            }
            return args.CanClose;
        }
        /// <summary>
        /// The vertical position comes from centering the text in Bounds; the horizontal position
        /// is the box's middle, center.X.
        /// </summary>
        protected void DrawCenteredText(SpriteBatch batch, string text, SpriteFont f, Color color)
        {
            Vector2 centered = TextHelper.CenterText(text, f, this.Bounds);
            TextHelper.DrawTextEx(batch, f, text, new Vector2(this.Position.X + this.center.X, centered.Y), TextAlignment.taCenter, 1f, color);
        }
        protected void DrawCenteredText(SpriteBatch batch, string[] text, int linespace, SpriteFont f, Color color)
        {
            Vector2 centered = TextHelper.CenterText(text, f, linespace, this.Bounds);
            // Unlike the single-line version, the block is nudged 3 px right and 5 px down.
            TextHelper.DrawTextMultiline(batch, f, text, linespace, new Vector2(this.Position.X + this.center.X + 3f, centered.Y + 5f), TextAlignment.taCenter, 1f, color);
        }
        /// <summary>
        /// y is measured from the top of the box, and the text is centered on center.X.
        /// </summary>
        protected void DrawText(SpriteBatch batch, string text, int y, SpriteFont f, Color color)
        {
            TextHelper.DrawTextEx(batch, f, text, this.Position + new Vector2(this.center.X, y), TextAlignment.taCenter, 1f, color);
        }
        /// <summary>
        /// p is an offset from the box's Position; the text is still centered on it.
        /// </summary>
        protected void DrawText(SpriteBatch batch, string text, Vector2 p, SpriteFont f, Color color)
        {
            TextHelper.DrawTextEx(batch, f, text, this.Position + p, TextAlignment.taCenter, 1f, color);
        }
        protected void DrawText(SpriteBatch batch, string[] text, int linespace, int y, SpriteFont f, Color color)
        {
            TextHelper.DrawTextMultiline(batch, f, text, linespace, this.Position + new Vector2(this.center.X, y), TextAlignment.taCenter, 1f, color);
        }
        /// <summary>
        /// WinField draws the cached feature win in large gold. Every other element takes its text
        /// from elementText at its enum value minus one, so those values must line up with the
        /// array order.
        /// </summary>
        protected void DrawElement(SpriteBatch batch, DialogElement element, int y, Color color)
        {
            if (element == DialogElement.WinField)
                DrawText(batch, featureGewinnText, y, fontLarge, Color.Gold * (color.A / 255f));
            else
                DrawText(batch, elementText[(int)element - 1], y, fontSmall, color);
        }
    }
}
