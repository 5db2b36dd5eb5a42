/*
 * Shows the pay table as a widget that slides in from below, settles with a small bounce and
 * slides away again. It draws a payout for each of eight symbols, computed from player.Einsatz.
 * Its textures live in a dedicated "paytable" content manager. StartLoading loads that manager on
 * a thread-pool thread while the loading flags are set, DoLoadContent clears the flags, and
 * ReleaseContent unloads everything. ShowPayTable and HidePaytable only set up an animation and a
 * state; DoUpdate then drives the motion.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Localization;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;
using RENNONEX.Logic;
using SpriteBatchExtension = RENNONEX.Core.SpriteBatchExt.SpriteBatchExtension;
using CashSpin.Logic;

namespace CashSpin.GameScreens
{
  internal class PayTableHelper
  {
    /// <summary>
    /// Offsets, relative to the widget's position, for the eight payout texts: two columns of four
    /// rows, at X 526 and X 1155.
    /// </summary>
    public static Vector2[] Position = new Vector2[8]
    {
      new Vector2(526f, 85f),
      new Vector2(526f, 173f),
      new Vector2(526f, 257f),
      new Vector2(526f, 341f),
      new Vector2(1155f, 85f),
      new Vector2(1155f, 173f),
      new Vector2(1155f, 257f),
      new Vector2(1155f, 341f)
    };
    public static int[] TextCount = new int[12] { 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3 };
    public static int[] TextLineOffset = new int[12] { 38, 38, 38, 38, 38, 38, 38, 38, 38, 38, 38, 38 };

    /// <summary>
    /// Copies Position[index]; index must be 0..7 or the array access throws.
    /// </summary>
    public static Vector2 TextPosition(int index)
    {
      return PayTableHelper.Position[index];
    }

    public static string FormatPayout(int payout, SpriteFont font)
    {
        return payout.ToString();
    }
  }

  internal class PayTableScreen : Widget2
  {
    /// <summary>
    /// Maps each payout row to the SlotSymbol value passed to OddsTable.GetMultiplier; for example,
    /// row 4 uses symbol 7 and row 6 uses symbol 4.
    /// </summary>
    private int[] symbol_map = new int[8] { 0, 1, 2, 3, 7, 5, 4, 8 };
    private Texture2D sheet;
    private string[] text = new string[8];
    private PlayerLogic player;
    private TimeBasedAnimation animation = new TimeBasedAnimation();
    private SimpleTimer timer = new SimpleTimer();
    private Texture2D texture_font;
    private int pageIndex;
    /// <summary>
    /// Static, so every instance reads the same loading state.
    /// </summary>
    private static bool isLoading;
    private int _state;
    private bool enabled;

    public static bool IsLoading
    {
      get
      {
        return PayTableScreen.isLoading;
      }
    }

    public PayTableScreen(IWidgetManager manager, IWidget parent, PlayerLogic player)
      : base(manager, parent)
    {
      this.ManualLoading = true;
      this.player = player;
      this.Width = SpriteBatchExtension.VirtualWidth;
      this.Height = SpriteBatchExtension.VirtualHeight;
      this.TopLeft = new Vector2(0.0f, 0.0f);
      // Registers the content manager that ThreadLoadingContent fills and ReleaseContent unloads.
      manager.CreateContent("paytable", "Content");
     
    }

    protected override void DoLoadContent(ContentManager content)
    {
      if (!this.CanLoadContent)
        return;
      this.sheet = content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture("Games/Cash", "paytable"));
      this.texture_font = content.Load<Texture2D>("Games/Cash/Textures/font_paytable");
      this.Width = this.SourceRect(0).Width;
      this.Height = this.SourceRect(0).Height;
      // Clearing both flags ends the loading phase that StartLoading began.
      PayTableScreen.isLoading = false;
      this.manager.InGameLoading = false;
    }

    public override void UnLoadContent()
    {
      this.sheet = null;
      this.texture_font = null;
      base.UnLoadContent();
    }

    protected override void DoDraw(SpriteBatch spriteBatch, Color color)
    {
      SpriteBatchExtension.Begin(spriteBatch);
      try
      {
        spriteBatch.Draw(this.sheet, this.Position, this.SourceRect(0), color);
        switch (this.pageIndex)
        {
          case 0:
            for (int textIndex = this.text.GetLowerBound(0); textIndex < 8; ++textIndex)
            {
              for (int index = 0; index < PayTableHelper.TextCount[textIndex]; ++index)
                this.DrawScore(spriteBatch, textIndex, index, color);
            }
            break;
        }
      }
      finally
      {
        spriteBatch.End();
      }
    }

    protected override void DoUpdate(GameTime gameTime)
    {
      if (!this.enabled)
        return;
      switch (this._state)
      {
        case 0:
          // State 0 slides the sheet from Y 620 up to -10 over the 200 ms set in ShowPayTable,
          // then starts the settle animation behind a 40 ms timer.
          if (this.UpdateAnimation(gameTime))
          {
            this.TopLeft = new Vector2(0.0f, MathHelper.SmoothStep(620f, -10f, this.animation.Position));
            break;
          }
          this.TopLeft = new Vector2(0, -10);
          this.animation.Start(TimeSpan.FromMilliseconds(100.0), 1);
          this._state = 1;
          this.timer.Start(TimeSpan.FromMilliseconds(40.0));
          break;
        case 1:
          // The 100 ms animation is only updated after the timer has run out, so the settle from
          // -10 down to 20 plays after that pause; state -1 then leaves the sheet resting at Y 20.
          if (!this.CheckTimer(gameTime))
            break;
          if (this.UpdateAnimation(gameTime))
          {
            this.TopLeft = new Vector2(0.0f, MathHelper.SmoothStep(-10f, 20f, this.animation.Position));
            break;
          }
          this.TopLeft = new Vector2(0f, 20f);
          this._state = -1;
          break;
        case 2:
          // Hiding reverses the bounce: the sheet moves from 20 up to -10, pauses for 90 ms, then
          // slides from 11 down to 740 in state 3.
          if (this.UpdateAnimation(gameTime))
          {
            this.TopLeft = new Vector2(0.0f, MathHelper.SmoothStep(20f, -10f, this.animation.Position));
            break;
          }
          this.TopLeft = new Vector2(0, -10);
          this.animation.Start(TimeSpan.FromMilliseconds(150.0), 1);
          this.timer.Start(TimeSpan.FromMilliseconds(90.0));
          this._state = 3;
          break;
        case 3:
          if (!this.CheckTimer(gameTime))
            break;
          if (this.UpdateAnimation(gameTime))
            this.TopLeft = new Vector2(0.0f, MathHelper.SmoothStep(11f, 740f, this.animation.Position));
          else
            this._state = 4;
          break;
        // State 4 runs one update after the exit slide, releasing the content and returning to
        // idle.
        case 4:
          this._state = -1;
          this.ReleaseContent();
          break;
      }
    }

    protected bool UpdateAnimation(GameTime gameTime)
    {
      this.animation.Update(gameTime);
      return this.animation.Enabled;
    }

    protected bool CheckTimer(GameTime gameTime)
    {
      this.timer.Update(gameTime);
      return !this.timer.Enabled;
    }

    protected internal override void DoAfterOutTransition()
    {
      this.ReleaseContent();
      base.DoAfterOutTransition();
    }

    public void StartLoading()
    {
      PayTableScreen.isLoading = true;
      this.manager.InGameLoading = true;
      ThreadPool.QueueUserWorkItem(new WaitCallback(this.ThreadLoadingContent));
    }

    public void ReleaseContent()
    {
      // Does nothing unless content is loaded; otherwise it hides the widget, unloads this
      // widget's textures and the whole "paytable" content manager, then forces a garbage
      // collection.
      if (!this.isLoaded)
        return;
      this.Visible = false;
      this.UnLoadContent();
          manager.ContentByName("paytable").Unload();
      GC.Collect();
    }

    public void ShowPayTable()
    {
      this.pageIndex = 0;
      this.UpdatePayOut(this.player.Einsatz);
      this.TopLeft = new Vector2(0.0f, 620f);
      this.animation.Start(TimeSpan.FromMilliseconds(200.0), 1);
      this._state = 0;
      this.enabled = true;
      this.Visible = true;
    }

    public void HidePaytable()
    {
      this.Visible = true;
      this.animation.Start(TimeSpan.FromMilliseconds(100.0), 1);
      this._state = 2;
    }

    public void UpdatePayTable()
    {
      this.UpdatePayOut(this.player.Einsatz);
    }

    protected void UpdatePayOut(float value)
    {
      for (int index = this.text.GetLowerBound(0); index <= this.text.GetUpperBound(0); ++index)
      {
          // The cast truncates toward zero; for example, a multiplier of 5 with a stake of 0.5
          // gives 2.5, which shows as 2.
          int payout = (int)(OddsTable.GetMultiplier((SlotSymbol)this.symbol_map[index], 3) * value);
          this.text[index] = payout.ToString();
      }
    }

    protected void DrawScore(SpriteBatch batch, int row, int group, Color color)
    {
      Vector2 pos = PayTableHelper.TextPosition(row) + this.Position;
      this.DrawText(batch, pos, this.text[row], -3);
    }

    protected void DrawText(SpriteBatch batch, Vector2 pos, string s, int spacing)
    {
      // The font texture is a strip of ten equal glyphs, with digit d at X equal to d times width,
      // so s must hold only digits; int.Parse throws on any other character, such as a minus sign.
      int width = this.texture_font.Width / 10;
      int height = this.texture_font.Height;
      int textWidth = 0;
      for (int index = 0; index < s.Length; ++index)
      {
        // Every character adds width plus spacing. For example, width 20 and spacing -3 make "150"
        // 51 wide, so pos.X moves left by 25 (integer division) to centre the text.
        textWidth += width;
        if (index < s.Length)
          textWidth += spacing;
      }
      pos.X -= textWidth / 2;
      foreach (char ch in s)
      {
        Rectangle rectangle = new Rectangle(int.Parse(Convert.ToString(ch)) * width, 0, width, height);
        batch.Draw(this.texture_font, pos, rectangle, Color.White);
        pos.X += width + spacing;
      }
    }

    protected void ThreadLoadingContent(object stateInfo)
    {
            // Runs on the thread-pool thread queued by StartLoading.
            ManualLoadContent(this.manager.ContentByName("paytable"));
    }

    protected Rectangle SourceRect(int page)
    {
      // Page 0 covers the whole sheet; page 1 and any other value return fixed 1083 by 317 regions
      // starting at Y 599 and Y 916.
      switch (page)
      {
        case 0:
          return new Rectangle(0, 0, this.sheet.Width, this.sheet.Height);
        case 1:
          return new Rectangle(0, 599, 1083, 317);
        default:
          return new Rectangle(0, 916, 1083, 317);
      }
    }
  }
}
