/*
 * Animates one glow particle as a small state machine that Start resets. State 0 fades in over a
 * random time through a TimeBasedAnimation, and state 1 holds for a random life time. State 2
 * fades out over 400 ms, after which the particle disables itself. The glow moves by its velocity
 * on every enabled update, whatever the state. Draw renders the Animation texture centred on the
 * position, in white scaled by the current fade.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Animation;
using RENNONEX.Core.RNG;

namespace CashSpin.Core.Particles
{
  /// <summary>
  /// One glow of GlowParticles: it fades in (ParticleState 0 until it has), drifts for its life
  /// time, then fades out and disables itself.
  /// </summary>
  public class ParticleGlow
  {
    private float fade;
    private TimeSpan delta = TimeSpan.Zero;
    private bool enabled;
    /// <summary>
    /// Holds -1 until the first Start; ParticleState clamps it so callers see 0.
    /// </summary>
    private int state = -1;
    private TimeBasedAnimation animation = new TimeBasedAnimation();
    private Vector2 position;
    private Vector2 velocity;
    private float scale = 1f;
    private TimeSpan lifeTime;
    public Texture2D Animation;

    public bool Enabled
    {
      get
      {
        return this.enabled;
      }
    }

    /// <summary>
    /// 0 while fading in, 1 while drifting, 2 while fading out.
    /// </summary>
    public int ParticleState
    {
      get
      {
        return Math.Max(this.state, 0);
      }
    }

    public void Start()
    {
      // Spread over the screen above the game bar, drifting slowly upwards.
      this.position = new Vector2(CasinoRNG.GetNumberRange(0, 1280), CasinoRNG.GetNumberRange(0, 668));
      this.velocity = new Vector2(CasinoRNG.GetNumberRange(-4, 4) * 0.1f, -CasinoRNG.GetNumberRange(2, 10) * 0.1f);
      this.scale = CasinoRNG.GetNumberRange(50, 101) / 100f;
      this.lifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(800, 2000));
      this.delta = TimeSpan.Zero;
      this.fade = 0.0f;
      this.state = 0;
      this.enabled = true;
      // Fade is zeroed before the animation starts, so a Draw before any Update is invisible. From
      // then on the animation's Position becomes the fade in state 0.
      this.animation.Start(TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(200, 600)), 1);
    }

    public void Release()
    {
      // Clearing the texture as well as the flag means Draw does nothing until a texture is
      // assigned and Start is called again.
      this.Animation = null;
      this.enabled = false;
    }

    public void Update(GameTime gameTime)
    {
      if (!this.enabled)
        return;
      this.position += this.velocity;
      switch (this.state)
      {
        case 0:
          this.animation.Update(gameTime);
          this.fade = this.animation.Position;
          if (this.animation.Enabled)
            break;
          this.state = 1;
          break;
        case 1:
          // The hold counts only in state 1. Fade-out begins on the first update where delta
          // exceeds lifeTime, for example one frame after 1000 ms for a 1000 ms life.
          this.delta += gameTime.ElapsedGameTime;
          if (this.delta <= this.lifeTime)
            break;
          this.state = 2;
          this.animation.Start(TimeSpan.FromMilliseconds(400.0), -1);
          break;
        case 2:
          this.animation.Update(gameTime);
          this.fade = this.animation.Position;
          if (this.animation.Enabled)
            break;
          this.enabled = false;
          break;
      }
    }

    public void Draw(SpriteBatch batch)
    {
      if (!this.enabled || this.Animation == null)
        return;
      Vector2 origin = new Vector2(this.Animation.Width / 2, this.Animation.Height / 2);
      batch.Draw(this.Animation, this.position, null, Color.White * this.fade, 0.0f, origin, this.scale, SpriteEffects.None, 0.0f);
    }
  }
}
