/*
 * Draws a single glow sprite that grows and fades over an 800 ms animation, and Enabled mirrors
 * that animation. The start can be held back for a number of Update calls.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Animation;

namespace CashSpin.Core.Particles
{
  public class ParticleGlowEffect
  {
    private TimeBasedAnimation animation = new TimeBasedAnimation();
    private Vector2 drawPosition;
    private Texture2D texture;
    private int delay;
    public Color Color = Color.White;
    public bool BlendAdditive;
    public int Layer;
    public float Scale = 1f;

    public bool Enabled
    {
      get
      {
        return this.animation.Enabled;
      }
    }

    public void Start(Vector2 position, Texture2D texture, int delay)
    {
      this.texture = texture;
      this.drawPosition = position;
      this.delay = delay;
      this.animation.Start(TimeSpan.FromMilliseconds(800.0), 1);
    }

    public void Update(GameTime gameTime)
    {
      // The delay is counted in Update calls before the glow starts.
      if (this.delay > 0)
        --this.delay;
      else
        this.animation.Update(gameTime);
    }

    public void Draw(SpriteBatch batch)
    {
      if (!this.animation.Enabled)
        return;
      if (this.delay > 0)
        return;
      // When the delay reaches 0, the first Draw only sets it to -1 and draws nothing, so the glow
      // appears from the following Draw.
      if (this.delay == 0)
      {
        this.delay = -1;
      }
      else
      {
        // Size grows with animation.Position while alpha falls. For example, Scale 1 and Position
        // 0.5 give size 1.5, an offset of (-32, -32) that keeps the point 64 units in from
        // drawPosition fixed, and half the colour.
        float size = this.Scale + this.animation.Position;
        batch.Draw(this.texture, this.drawPosition + new Vector2(64f - 64f * size, 64f - 64f * size), null, this.Color * (1f - this.animation.Position), 0.0f, Vector2.Zero, size, SpriteEffects.None, 0.0f);
      }
    }
  }
}
