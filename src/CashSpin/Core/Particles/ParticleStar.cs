/*
 * Models one star of a burst: it travels outward from Center along its own angle, slows down to a
 * floor speed, and fades out after LifeTime. Update computes drawPosition by moving a point along
 * X and rotating it about Center. Draw only renders that stored position, so a Draw before the
 * first Update draws at (0, 0).
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Animation;

namespace CashSpin.Core.Particles
{
  public class ParticleStar
  {
    private float fade = 1f;
    private Vector2 position = Vector2.Zero;
    private Vector2 drawPosition = Vector2.Zero;
    private TimeSpan delta = TimeSpan.Zero;
    private bool enabled;
    private int state = -1;
    private TimeBasedAnimation animation = new TimeBasedAnimation();
    private float rot;
    public Texture2D Texture;
    public Vector2 Center = Vector2.Zero;
    public float Speed = 2.3f;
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
      this.position = this.Center;
      this.state = 0;
      this.enabled = true;
      this.delta = TimeSpan.Zero;
      this.rot = 0.0f;
    }

    public void Draw(SpriteBatch batch)
    {
        batch.Draw(this.Texture, this.drawPosition, null, this.Color * this.fade, 0.0f, Vector2.Zero, this.Scale, SpriteEffects.None, 0.0f);
    }

    public void Update(GameTime gameTime)
    {
      if (!this.enabled)
        return;
      this.position.X += this.Speed;
      // position moves only along X away from Center; rotating it by Angle turns that straight
      // line into the star's direction. For example, Angle 90 sends it along +Y, which is downward
      // on screen.
      this.drawPosition = this.RotateVector2(this.position, MathHelper.ToRadians(this.Angle), this.Center);
      this.drawPosition = this.RotateVector2(this.drawPosition, this.rot, this.Center);
      // Slows by 0.1 per frame from Speed down to 2.3 (from 4, 17 frames), then clamps to 2.3.
      if (this.Speed > 2.3f)
        this.Speed -= 0.1f;
      else if (this.Speed < 2.3f)
        this.Speed = 2.3f;
      switch (this.state)
      {
            case 0:
            this.delta += gameTime.ElapsedGameTime;
                // Once the accumulated time passes LifeTime, the 400 ms fade starts; in state 1,
                // fade tracks animation.Position until the animation ends and the star disables
                // itself.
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
              this.fade = this.animation.Position;
              break;
            }
            return;
      }
    }

    private Vector2 RotateVector2(Vector2 point, float radians, Vector2 pivot)
    {
      // Standard 2D rotation about pivot: an offset of (10, 0) turned by 90 degrees becomes (0,
      // 10), which is then added back to pivot.
      float cos = (float) Math.Cos(radians);
      float sin = (float) Math.Sin(radians);
      Vector2 offset = point - pivot;
      return new Vector2(offset.X * cos - offset.Y * sin + pivot.X, offset.X * sin + offset.Y * cos + pivot.Y);
    }
  }
}
