/*
 * Runs a batch of falling confetti pieces as a widget. Start and StartRandom create
 * ParticleConfetti objects using the texture from LoadContent. Update advances each live piece and
 * drops the ones that have finished, and Draw renders the rest inside one sprite batch. The
 * enabled flag is shared state: any Start sets it, Update clears it once the list is empty, and
 * Draw does nothing while it is false. LoadContent must run before any Start, because each piece
 * keeps the texture reference it was handed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.RNG;
using RENNONEX.Core.Widgets;
using SpriteBatchExtension = RENNONEX.Core.SpriteBatchExt.SpriteBatchExtension;

namespace CashSpin.Core.Particles
{
  public class ConfettiEffects : Widget
  {
    private List<ParticleConfetti> items = new List<ParticleConfetti>();
    private bool enabled;
    private Texture2D textureParticle;
    public string TextureParticleName = "Core/Textures/particleConfetti";

    public ConfettiEffects(IWidgetManager manager, IWidget parent)
      : base(manager, parent)
    {
    }

    public void Start(Vector2 position, int delay, float scale, Color color)
    {
      ParticleConfetti particleConfetti = new ParticleConfetti();
      particleConfetti.Color = color;
      particleConfetti.Scale = scale;
      particleConfetti.Position = position;
      particleConfetti.Texture = this.textureParticle;
      particleConfetti.LifeTime = TimeSpan.FromSeconds(7.0);
      particleConfetti.Start();
      this.items.Add(particleConfetti);
      this.enabled = true;
    }

    public void StartRandom()
    {
      Color[] colors = { Color.Blue, Color.Yellow, Color.Red, Color.Fuchsia, Color.White, Color.Lime };
      for (int index = 0; index < 90; ++index)
      {
        // Each piece starts above the top edge, 30 to 400 units up as drawn by CasinoRNG, so
        // pieces fall into view at different moments; X is spread across 0 to 800.
        Vector2 position = new Vector2(0.0f, -CasinoRNG.GetNumberRange(30, 400));
        position.X = CasinoRNG.GetNumberRange(0, 800);
        this.Start(position, CasinoRNG.GetNumberRange(0, 100), 1f, colors[CasinoRNG.GetNumberRange(0, 6)]);
      }
    }

    public void StartRandom(Color color)
    {
      for (int index = 0; index < 90; ++index)
      {
        Vector2 position = new Vector2(0.0f, -CasinoRNG.GetNumberRange(30, 400));
        position.X = CasinoRNG.GetNumberRange(0, 800);
        this.Start(position, CasinoRNG.GetNumberRange(0, 100), 1f, color);
      }
    }

    public override void LoadContent(ContentManager content)
    {
      this.textureParticle = content.Load<Texture2D>(this.TextureParticleName);
    }

    public override void Update(GameTime gameTime)
    {
      if (this.enabled)
      {
        // Pieces that finish during this update are collected first and removed after the loop,
        // because removing from items while indexing through it would skip entries.
        List<ParticleConfetti> finished = new List<ParticleConfetti>();
        for (int index = 0; index < this.items.Count; ++index)
        {
          if (this.items[index].Enabled)
          {
            this.items[index].Update(gameTime);
            if (!this.items[index].Enabled)
              finished.Add(this.items[index]);
          }
        }
        for (int index = 0; index < finished.Count; ++index)
          this.items.Remove(finished[index]);
        // Once the list is empty the widget goes idle and Draw stops opening a sprite batch.
        this.enabled = this.items.Count > 0;
      }
      base.Update(gameTime);
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      this.Draw(spriteBatch, 0);
    }

    public void Stop()
    {
      // Stop drops every piece at once and hides the widget; Start does not set Visible back.
      this.enabled = false;
      this.items.Clear();
      this.Visible = false;
    }

    protected void Draw(SpriteBatch batch, int layer)
    {
      if (!this.enabled)
        return;
      // End sits in finally, so the batch is closed even if a piece's Draw throws and is ready for
      // the next Begin.
      SpriteBatchExtension.Begin(batch);
      try
      {
        for (int index = 0; index < this.items.Count; ++index)
        {
          if (this.items[index].Enabled)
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
