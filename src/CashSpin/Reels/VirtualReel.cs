using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CashSpin.Reels
{
	/// <summary>
	/// The moving strip of one reel: slot k of the strip lies k frames below the strip's top, and
	/// SpinPosition is the strip pixel at the reel's row 0. At SpinPosition == 4 * Height slots 4..7
	/// stand where SlotLine draws its four resting rows.
	/// </summary>
	public class VirtualReel
	{
		private readonly Slotmachine slotMachine;
		private int[] slots;


		public VirtualReel(int slotCount, Slotmachine slotMachine)
		{
			this.slotMachine = slotMachine;
			Init(slotCount);
		}


		public int SpinPosition { get; set; }
		public int SlotCount { get { return slots.Length; } }
		public int[] GetSlots { get { return slots; } }


		public void Init(int slotCount)
		{
			slots = new int[slotCount];
		}

		public void SetSlots(int[] values)
		{
			if (values.Length != slots.Length)
				slots = new int[values.Length];
			Array.Copy(values, slots, values.Length);
		}

		/// <summary>
		/// Draws the strip into the reel column; r is the column two rows above row 0. The strip
		/// wraps every SlotCount - ReelCount frames, as SlotLine wraps SpinPosition.
		/// </summary>
		public void DrawDirect(SpriteBatch batch, Rectangle r, bool blur, Color color, int speed, bool spinEnd)
		{
			int rowZero = r.Y + 2 * ReelInfo.Height;
			int wrap = (SlotCount - ReelInfo.ReelCount) * ReelInfo.Height;
			Texture2D texture = slotMachine.SheetSymbols.Texture;

			for (int k = 0; k < SlotCount; k++)
			{
				Rectangle source = slotMachine.SheetSymbols.SourceRectangle(slots[k]);
				int y = rowZero + k * ReelInfo.Height - SpinPosition;

				for (int shift = -wrap; shift <= wrap; shift += wrap)
				{
					int top = y + shift;
					if (top + ReelInfo.Height <= r.Y || top >= r.Bottom + 2 * ReelInfo.Height)
						continue;

					batch.Draw(texture, new Vector2(r.X, top), source, color);

					// A fast strip is smeared along its way down.
					if (blur && speed > 0)
						batch.Draw(texture, new Vector2(r.X, top - speed / 2), source, color * 0.35f);
				}

				if (wrap == 0)
					break;
			}
		}
	}
}
