// Replacement for the outside SpriteSheetRuntime library (no registry serves it): a texture with
// its frame rectangles, and the reader that ContentManager.Load<SpriteSheet> finds by the name
// "SpriteSheetRuntime.SpriteSheetReader, CashSpin". Its .xnb payload: an external reference to the
// built texture, an int32 frame count, then each frame as four int32 (x, y, width, height).
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
	public class SpriteSheet
	{
		private readonly List<Rectangle> frames;

		public SpriteSheet(Texture2D texture, List<Rectangle> frames)
		{
			Texture = texture;
			this.frames = frames;
		}

		public Texture2D Texture { get; private set; }

		public Rectangle SourceRectangle(int index)
		{
			return frames[index];
		}
	}


	public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
	{
		protected override SpriteSheet Read(ContentReader input, SpriteSheet existingInstance)
		{
			Texture2D texture = input.ReadExternalReference<Texture2D>();
			int count = input.ReadInt32();
			List<Rectangle> frames = new List<Rectangle>(count);

			for (int i = 0; i < count; i++)
				frames.Add(new Rectangle(input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32()));

			return new SpriteSheet(texture, frames);
		}
	}
}
