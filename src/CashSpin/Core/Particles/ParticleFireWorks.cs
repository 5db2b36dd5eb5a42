/*
 * Runs a fireworks display as a widget. StartWin sets the burst wait to zero, so the first Update
 * bursts at once and then once every 600 ms of game time. A burst adds a ring of 48 sparks from
 * one random centre in one colour. Update slows and drops the sparks and removes each when its age
 * reaches its own life. Draw fades them out with additive blending, and Stop clears and hides
 * everything.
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
  /// Fireworks of a big win: rockets burst into rings of sparks that fall and fade; a new rocket
  /// bursts every 600 ms until Stop.
  /// </summary>
  public class ParticleFireWorks : Widget
  {
    private class Spark
    {
      public Vector2 Position;
      public Vector2 Velocity;
      public Color Color;
      public TimeSpan Life;
      public TimeSpan Age;
    }

    private List<Spark> items = new List<Spark>();
    private Texture2D textureSpark;
    private bool enabled;
    private TimeSpan burstWait = TimeSpan.Zero;

    public ParticleFireWorks(IWidgetManager manager, IWidget parent)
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

    public void StartWin()
    {
      this.enabled = true;
      this.Visible = true;
      this.burstWait = TimeSpan.Zero;
    }

    public void Stop()
    {
      this.enabled = false;
      this.Visible = false;
      this.items.Clear();
    }

    protected void Burst()
    {
      Color[] colors = { Color.Gold, Color.Red, Color.White, Color.Lime, Color.Fuchsia, Color.Cyan };
      Vector2 center = new Vector2(CasinoRNG.GetNumberRange(200, 1080), CasinoRNG.GetNumberRange(120, 400));
      Color color = colors[CasinoRNG.GetNumberRange(0, 6)];
      for (int index = 0; index < 48; ++index)
      {
        // Spacing the 48 angles evenly over a full turn puts 7.5 degrees between sparks, so each
        // ring is a circle stretched only by each spark's own speed.
        float angle = MathHelper.TwoPi * index / 48f;
        float speed = CasinoRNG.GetNumberRange(30, 61) / 10f;
        this.items.Add(new Spark()
        {
          Position = center,
          Velocity = new Vector2((float) Math.Cos(angle), (float) Math.Sin(angle)) * speed,
          Color = color,
          Life = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(700, 1200))
        });
      }
    }

    public override void LoadContent(ContentManager content)
    {
      if (!this.CanLoadContent)
        return;
      this.textureSpark = content.Load<Texture2D>("Core/Textures/particleglow");
    }

    public override void UnLoadContent()
    {
      this.textureSpark = null;
      base.UnLoadContent();
    }

    public override void Update(GameTime gameTime)
    {
      if (!this.enabled)
        return;
      for (int index = this.items.Count - 1; index >= 0; --index)
      {
        Spark spark = this.items[index];
        spark.Age += gameTime.ElapsedGameTime;
        // Each update keeps 97% of the velocity and adds 0.08 px downward, so the ring spreads,
        // slows and sags. A spark launched at 6 px per update is down to about 4.4 after ten
        // updates, before gravity.
        spark.Velocity = spark.Velocity * 0.97f + new Vector2(0.0f, 0.08f);
        spark.Position += spark.Velocity;
        // Age grows before this check, so a spark is removed on the first update where its age
        // reaches its life and is never drawn with a negative fade.
        if (spark.Age >= spark.Life)
          this.items.RemoveAt(index);
      }
      this.burstWait -= gameTime.ElapsedGameTime;
      if (this.burstWait <= TimeSpan.Zero)
      {
        this.burstWait = TimeSpan.FromMilliseconds(600.0);
        this.Burst();
      }
      base.Update(gameTime);
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      if (this.textureSpark == null || this.items.Count == 0)
        return;
      Vector2 origin = new Vector2(this.textureSpark.Width / 2, this.textureSpark.Height / 2);
      // With additive blending, overlapping sparks add their colours, so dense parts of a ring
      // glow brighter.
      SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.Additive);
      try
      {
        foreach (Spark spark in this.items)
        {
          // Fade falls linearly with age: a spark 500 ms into a 1000 ms life is drawn at half
          // strength, scaled further by transitionPosition.
          float fade = 1f - (float) (spark.Age.TotalMilliseconds / spark.Life.TotalMilliseconds);
          spriteBatch.Draw(this.textureSpark, spark.Position, null, spark.Color * fade * this.transitionPosition, 0.0f, origin, 0.5f, SpriteEffects.None, 0.0f);
        }
      }
      finally
      {
        spriteBatch.End();
      }
    }
  }
}
