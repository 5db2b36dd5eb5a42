/*
 * Runs a coin shower as a widget. Start turns it on and emits 40 coins. Each Update then moves
 * every coin by its velocity, pulls it down and spins it. It drops coins that pass y 800 and adds
 * 6 more every 150 ms of game time. Draw tints the live coins with the widget's FadeColor, and
 * Stop clears them all, so Count is the number in flight. Motion is stepped once per update and is
 * not scaled by elapsed time.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.RNG;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

namespace CashSpin.Core.Particles
{
  /// <summary>
  /// Coins of a big win: they burst up from below the reels, fall back under gravity and are
  /// retired once off screen; the shower goes on until Stop.
  /// </summary>
  public class CoinParticles : Widget
  {
    private class Coin
    {
      public Vector2 Position;
      public Vector2 Velocity;
      public float Angle;
      public float Scale;
    }

    private List<Coin> items = new List<Coin>();
    private Texture2D textureCoin;
    private bool enabled;
    /// <summary>
    /// Starts at zero, so the first enabled Update emits a batch of 6 on top of the 40 from Start.
    /// </summary>
    private TimeSpan emitWait = TimeSpan.Zero;

    public CoinParticles(IWidgetManager manager, IWidget parent)
      : base(manager, parent)
    {
      this.ManualLoading = true;
    }

    public int Count
    {
      get
      {
        return this.items.Count;
      }
    }

    public void Start()
    {
      this.enabled = true;
      this.Visible = true;
      this.Emitt(40);
    }

    public void Stop()
    {
      this.enabled = false;
      this.Visible = false;
      this.items.Clear();
    }

    protected void Emitt(int count)
    {
      // Each coin starts at y 700. The Y velocity is negated, so coins start upward, with a small
      // sideways drift. Velocities are in tenths: a draw of 220 gives -22 px per update, which
      // under 0.4 px of gravity climbs about 600 px before falling back.
      for (int index = 0; index < count; ++index)
        this.items.Add(new Coin()
        {
          Position = new Vector2(CasinoRNG.GetNumberRange(340, 940), 700f),
          Velocity = new Vector2(CasinoRNG.GetNumberRange(-60, 61) / 10f, -CasinoRNG.GetNumberRange(140, 220) / 10f),
          Angle = CasinoRNG.GetNumberRange(0, 360),
          Scale = CasinoRNG.GetNumberRange(60, 101) / 100f
        });
    }

    public override void LoadContent(ContentManager content)
    {
      if (!this.CanLoadContent)
        return;
      this.textureCoin = content.Load<Texture2D>("Core/Textures/coin");
    }

    public override void UnLoadContent()
    {
      this.textureCoin = null;
      base.UnLoadContent();
    }

    public override void Update(GameTime gameTime)
    {
      if (!this.enabled)
        return;
      // Per frame: gravity 0.4 px, a coin is retired once it falls below the screen.
      for (int index = this.items.Count - 1; index >= 0; --index)
      {
        // Walking the list backwards lets RemoveAt drop a coin without shifting coins still to be
        // visited.
        Coin coin = this.items[index];
        coin.Velocity.Y += 0.4f;
        coin.Position += coin.Velocity;
        coin.Angle += 4f;
        if (coin.Position.Y > 800f)
          this.items.RemoveAt(index);
      }
      // The wait is reset to 150 ms rather than carrying the overshoot, so at most one batch of 6
      // is added per update.
      this.emitWait -= gameTime.ElapsedGameTime;
      if (this.emitWait <= TimeSpan.Zero)
      {
        this.emitWait = TimeSpan.FromMilliseconds(150.0);
        this.Emitt(6);
      }
      base.Update(gameTime);
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      if (this.textureCoin == null || this.items.Count == 0)
        return;
      Vector2 origin = new Vector2(this.textureCoin.Width / 2, this.textureCoin.Height / 2);
      SpriteBatchExtension.Begin(spriteBatch);
      // The try/finally makes End run even if a Draw call throws, so the batch is never left begun
      // for the next widget.
      try
      {
        foreach (Coin coin in this.items)
          spriteBatch.Draw(this.textureCoin, coin.Position, null, this.FadeColor, MathHelper.ToRadians(coin.Angle), origin, coin.Scale, SpriteEffects.None, 0.0f);
      }
      finally
      {
        spriteBatch.End();
      }
    }
  }
}
