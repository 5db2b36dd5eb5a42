/*
 * Models one confetti piece that drifts downward while spinning and then fades out. Start
 * randomises angle, scale and flip, Update moves the piece on each call and runs a two-state
 * timer, and Draw renders it scaled by the current fade.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Animation;
using RENNONEX.Core.RNG;

namespace CashSpin.Core.Particles
{
  public class ParticleConfetti
  {
    private float fade = 1f;
    private TimeSpan delta = TimeSpan.Zero;
    private bool enabled;
    private int state = -1;
    private TimeBasedAnimation animation = new TimeBasedAnimation();
    private SpriteEffects effect;
    public Texture2D Texture;
    public Vector2 Position;
    public float Speed = 3f;
    public float Angle;
    public TimeSpan LifeTime;
    public Color Color = Color.White;
    public bool BlendAdditive;
    public int Layer;
    public float Scale = 1f;

    public bool Enabled
    {
      get
      {
        return this.enabled;
      }
    }

    public void Start()
    {
      this.state = 0;
      this.enabled = true;
      this.delta = TimeSpan.Zero;
      this.Angle = CasinoRNG.GetNumberRange(0, 360);
      this.Speed = 2.7f;
      this.Scale = CasinoRNG.GetNumberRange(50, 101) / 100f;
      // A first roll above 5 gives a vertical flip; otherwise a second roll below 5 gives a
      // horizontal flip, and any other result leaves effect as it was.
      if (CasinoRNG.GetNumberRange(0, 10) > 5)
      {
        this.effect = SpriteEffects.FlipVertically;
      }
      else
      {
        if (CasinoRNG.GetNumberRange(0, 10) >= 5)
          return;
        this.effect = SpriteEffects.FlipHorizontally;
      }
    }

    public void Draw(SpriteBatch batch)
    {
      batch.Draw(this.Texture, this.Position, null, this.Color * this.fade, MathHelper.ToRadians(this.Angle), Vector2.Zero, this.Scale, this.effect, 0.0f);
    }

    public void Update(GameTime gameTime)
    {
      if (!this.enabled)
        return;
      // Movement is per Update call, not per elapsed time: each call moves the piece 2.7 down and
      // 0.02 right and spins it 0.5 degrees.
      this.Position.Y += this.Speed;
      this.Position.X += 0.02f;
      this.Angle += 0.5f;
      switch (this.state)
      {
        case 0:
          this.delta += gameTime.ElapsedGameTime;
          // State 0 lasts until the accumulated game time passes LifeTime; then the fade animation
          // starts and state 1 takes over.
          if (this.delta <= this.LifeTime)
            break;
          this.state = 1;
          this.animation.Start(TimeSpan.FromMilliseconds(400.0), -1);
          break;
        case 1:
          if (this.animation.Enabled)
          {
            this.animation.Update(gameTime);
            if (!this.animation.Enabled)
            {
              this.state = -1;
              this.enabled = false;
            }
            // fade follows animation.Position and scales the colour in Draw, including after the
            // final update that disables the piece.
            this.fade = this.animation.Position;
            break;
          }
          break;
      }
    }
  }
}
