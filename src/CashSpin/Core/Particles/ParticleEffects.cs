/*
 * Combines star bursts and glow effects in one widget. Each Start overload builds a
 * ParticleStarSystem, a ParticleGlowEffect or both at a position and adds them to the items and
 * glows lists. Update advances and prunes both lists, and Draw renders them in an alpha-blended
 * pass followed by an additive pass. The enabled flag stays true while either list has entries,
 * and Draw skips all work while it is false. LoadContent has to run before the first Start,
 * because each effect keeps the texture it receives when it starts.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using SpriteBatchExtension = RENNONEX.Core.SpriteBatchExt.SpriteBatchExtension;

namespace CashSpin.Core.Particles
{
  public class ParticleEffects : Widget
  {
    private List<ParticleStarSystem> items = new List<ParticleStarSystem>();
    private List<ParticleGlowEffect> glows = new List<ParticleGlowEffect>();
    private bool enabled;
    private Texture2D textureParticle;
    private Texture2D textureParticleGlow;
    public string ParticleTextureName = "Textures/particle";

    public ParticleEffects(IWidgetManager manager, IWidget parent)
      : base(manager, parent)
    {
    }

    /// <summary>
    /// Always adds one star system and one glow that share colour and scale; the star system uses
    /// its own default lifetime and speed.
    /// </summary>
    public void Start(Vector2 position, int count, int delay, float scale, Color color)
    {
      ParticleStarSystem particleStarSystem = new ParticleStarSystem();
      particleStarSystem.ParticleColor = color;
      particleStarSystem.Scale = scale;
      particleStarSystem.Start(position, this.textureParticle, count, delay);
      this.items.Add(particleStarSystem);
      ParticleGlowEffect particleGlowEffect = new ParticleGlowEffect();
      particleGlowEffect.Color = color;
      particleGlowEffect.Scale = scale;
      particleGlowEffect.Start(position, this.textureParticleGlow, delay);
      this.glows.Add(particleGlowEffect);
      this.enabled = true;
    }

    /// <summary>
    /// Same as the overload above, except that lifeTime and speed are passed on to every star in
    /// the burst.
    /// </summary>
    public void Start(Vector2 position, int count, int delay, float scale, Color color, TimeSpan lifeTime, float speed)
    {
      ParticleStarSystem particleStarSystem = new ParticleStarSystem();
      particleStarSystem.ParticleColor = color;
      particleStarSystem.Scale = scale;
      particleStarSystem.Start(position, this.textureParticle, count, delay, lifeTime, speed);
      this.items.Add(particleStarSystem);
      ParticleGlowEffect particleGlowEffect = new ParticleGlowEffect();
      particleGlowEffect.Color = color;
      particleGlowEffect.Scale = scale;
      particleGlowEffect.Start(position, this.textureParticleGlow, delay);
      this.glows.Add(particleGlowEffect);
      this.enabled = true;
    }

    /// <summary>
    /// Builds only the parts asked for. Colours keep their White default, and layer and blending
    /// stay at 0 and non-additive, so these effects draw in the first pass on layer 0.
    /// </summary>
    public void Start(Vector2 position, int count, int delay, bool useParticle, bool useGlow, float scale)
    {
      if (useParticle)
      {
        ParticleStarSystem particleStarSystem = new ParticleStarSystem();
        particleStarSystem.Scale = scale;
        particleStarSystem.Start(position, this.textureParticle, count, delay);
        this.items.Add(particleStarSystem);
      }
      if (useGlow)
      {
        ParticleGlowEffect particleGlowEffect = new ParticleGlowEffect();
        particleGlowEffect.Scale = scale;
        particleGlowEffect.Start(position, this.textureParticleGlow, delay);
        this.glows.Add(particleGlowEffect);
      }
      this.enabled = useParticle || useGlow;
    }

    /// <summary>
    /// Colour, blend mode and layer are set on each part before its Start, because
    /// ParticleStarSystem copies them into its stars at that moment.
    /// </summary>
    public void Start(Vector2 position, int count, int delay, bool useParticle, Color particleColor, bool particleBlendAdditive, bool useGlow, Color glowColor, bool glowBlendAddtive, int layer, float scale)
    {
      if (useParticle)
      {
        ParticleStarSystem particleStarSystem = new ParticleStarSystem();
        particleStarSystem.Scale = scale;
        particleStarSystem.ParticleColor = particleColor;
        particleStarSystem.ParticleBlendAdditive = particleBlendAdditive;
        particleStarSystem.ParticleLayer = layer;
        particleStarSystem.Start(position, this.textureParticle, count, delay);
        this.items.Add(particleStarSystem);
      }
      if (useGlow)
      {
        ParticleGlowEffect particleGlowEffect = new ParticleGlowEffect();
        particleGlowEffect.Scale = scale;
        particleGlowEffect.Color = glowColor;
        particleGlowEffect.BlendAdditive = glowBlendAddtive;
        particleGlowEffect.Layer = layer;
        // The glow is placed 40 units up and left of the burst position; for example, (400, 300)
        // starts the glow at (360, 260).
        particleGlowEffect.Start(new Vector2(position.X - 40f, position.Y - 40f), this.textureParticleGlow, delay);
        this.glows.Add(particleGlowEffect);
      }
      this.enabled = useParticle || useGlow;
    }

    public override void LoadContent(ContentManager content)
    {
      this.textureParticle = content.Load<Texture2D>("Core/Textures/particle");
      this.textureParticleGlow = content.Load<Texture2D>("Core/Textures/particleglow");
    }

    public override void Update(GameTime gameTime)
    {
      if (this.enabled)
      {
        // Entries that become disabled during this update are collected and removed after the
        // loop, so the list is not changed while it is being indexed.
        List<ParticleStarSystem> finishedItems = new List<ParticleStarSystem>();
        for (int index = 0; index < this.items.Count; ++index)
        {
          if (this.items[index].Enabled)
          {
            this.items[index].Update(gameTime);
            if (!this.items[index].Enabled)
              finishedItems.Add(this.items[index]);
          }
        }
        for (int index = 0; index < finishedItems.Count; ++index)
          this.items.Remove(finishedItems[index]);
        List<ParticleGlowEffect> finishedGlows = new List<ParticleGlowEffect>();
        for (int index = 0; index < this.glows.Count; ++index)
        {
          if (this.glows[index].Enabled)
          {
            this.glows[index].Update(gameTime);
            if (!this.glows[index].Enabled)
              finishedGlows.Add(this.glows[index]);
          }
        }
        for (int index = 0; index < finishedGlows.Count; ++index)
          this.glows.Remove(finishedGlows[index]);
        // The widget stays enabled while any stars or glows remain; once both lists are empty,
        // Draw stops beginning sprite batches.
        this.enabled = this.items.Count > 0 || this.glows.Count > 0;
      }
      base.Update(gameTime);
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      // This override draws only layer 0; effects on another layer stay in the lists and keep
      // updating, but they are not shown here.
      this.Draw(spriteBatch, 0);
    }

    public void Stop()
    {
      this.enabled = false;
      this.items.Clear();
      this.glows.Clear();
      this.Visible = false;
    }

    protected void Draw(SpriteBatch batch, int layer)
    {
      if (!this.enabled)
        return;
      // The first pass uses the batch's default state and draws the non-additive effects on this
      // layer; glows are drawn before stars, so stars appear on top.
      SpriteBatchExtension.Begin(batch);
      try
      {
        for (int index = 0; index < this.glows.Count; ++index)
        {
          if (this.glows[index].Enabled && !this.glows[index].BlendAdditive && this.glows[index].Layer == layer)
            this.glows[index].Draw(batch);
        }
        for (int index = 0; index < this.items.Count; ++index)
        {
          if (this.items[index].Enabled && !this.items[index].ParticleBlendAdditive && this.items[index].ParticleLayer == layer)
            this.items[index].Draw(batch);
        }
      }
      finally
      {
        batch.End();
      }
      // The second pass draws the additive effects in a separate batch with BlendState.Additive,
      // so their colours add onto what the first pass drew.
      SpriteBatchExtension.Begin(batch, SpriteSortMode.Deferred, BlendState.Additive);
      try
      {
        for (int index = 0; index < this.glows.Count; ++index)
        {
          // Glows need no Enabled test here, because ParticleGlowEffect.Draw returns by itself
          // once its animation has ended.
          if (this.glows[index].BlendAdditive && this.glows[index].Layer == layer)
            this.glows[index].Draw(batch);
        }
        for (int index = 0; index < this.items.Count; ++index)
        {
          if (this.items[index].Enabled && this.items[index].ParticleBlendAdditive && this.items[index].ParticleLayer == layer)
            this.items[index].Draw(batch);
        }
      }
      finally
      {
        batch.End();
      }
    }
  }
}
