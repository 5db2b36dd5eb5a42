/*
 * Manages a burst of ParticleStar objects spread evenly around a centre point. The burst is held
 * back for a number of Update calls, then updated and pruned until no stars remain. Colour,
 * blending, layer and scale are copied into each star when it is created, so callers must set
 * those fields before calling Start.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Widgets;

namespace CashSpin.Core.Particles
{
  public class ParticleStarSystem
  {
    private List<ParticleStar> particles = new List<ParticleStar>();
    private bool enabled;
    private int delay;
    public Color ParticleColor = Color.White;
    public float Scale = 1f;
    public bool ParticleBlendAdditive;
    public int ParticleLayer;

    public bool Enabled
    {
      get
      {
        return this.enabled;
      }
    }

    public void Start(Vector2 center, Texture2D texture, int count, int delay)
    {
      // Angles start at one step rather than at 0: with count 8 the step is 45, and the stars get
      // 45, 90, and so on up to 360 degrees. With count 0 no star is made, and the first update
      // after the delay disables the system.
      float step = 360f / count;
      float angle = step;
      this.delay = delay;
      for (int index = 0; index < count; ++index)
      {
          // This overload always uses a 560 ms lifetime and a burst speed of 4.
          this.AddParticle(texture, center, angle, TimeSpan.FromMilliseconds(560.0), 4f);
        angle += step;
      }
      this.enabled = true;
    }

    public void Start(Vector2 center, Texture2D texture, int count, int delay, TimeSpan lifeTime, float speed)
    {
      float step = 360f / count;
      float angle = step;
      this.delay = delay;
      for (int index = 0; index < count; ++index)
      {
        this.AddParticle(texture, center, angle, lifeTime, speed);
        angle += step;
      }
      this.enabled = true;
    }

    public void Update(GameTime gameTime)
    {
      if (!this.enabled)
        return;
      // The call that brings delay down to 0 does not update the stars; they begin moving, and
      // counting their LifeTime, on the next call.
      if (this.delay > 0)
        --this.delay;
      else
      {
        List<ParticleStar> finished = new List<ParticleStar>();
        for (int index = 0; index < this.particles.Count; ++index)
        {
          if (this.particles[index].Enabled)
          {
            this.particles[index].Update(gameTime);
            if (!this.particles[index].Enabled)
              finished.Add(this.particles[index]);
          }
        }
        for (int index = 0; index < finished.Count; ++index)
          this.particles.Remove(finished[index]);
        this.enabled = this.particles.Count > 0;
      }
    }

    public void Draw(SpriteBatch batch)
    {
      if (!this.enabled)
        return;
      if (this.delay > 0)
        return;
      // The first Draw after the delay only sets it to -1 and draws nothing; later Draw calls
      // render the stars.
      if (this.delay == 0)
      {
        this.delay = -1;
      }
      else
      {
        for (int index = 0; index < this.particles.Count; ++index)
        {
            if (this.particles[index].Enabled)
                this.particles[index].Draw(batch);
        }
      }
    }

    /// <summary>
    /// Each star takes the system's current settings plus this call's angle, lifetime and speed,
    /// and starts at once, though it only moves when the system updates it.
    /// </summary>
    protected void AddParticle(Texture2D texture, Vector2 center, float angle, TimeSpan lifeTime, float speed)
    {
      ParticleStar particleStar = new ParticleStar();
      particleStar.Texture = texture;
      particleStar.Center = center;
      particleStar.Angle = angle;
      particleStar.LifeTime = lifeTime;
      particleStar.Color = this.ParticleColor;
      particleStar.BlendAdditive = this.ParticleBlendAdditive;
      particleStar.Layer = this.ParticleLayer;
      particleStar.Scale = this.Scale;
      particleStar.Speed = speed;
      particleStar.Start();
      this.particles.Add(particleStar);
    }
  }
}
