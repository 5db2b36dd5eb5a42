using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;




namespace RENNONEX.Core.SpriteBatchExt
{
	/// <summary>
	/// SpriteBatch.Begin on the virtual 1280x768 screen, scaled to the back buffer.
	/// </summary>
	public static class SpriteBatchExtension
	{
		public const int VirtualWidth = 1280;
		public const int VirtualHeight = 768;


		private static Matrix ScaleMatrix(GraphicsDevice device)
		{
			PresentationParameters pp = device.PresentationParameters;
			return Matrix.CreateScale((float)pp.BackBufferWidth / VirtualWidth, (float)pp.BackBufferHeight / VirtualHeight, 1f);
		}


		public static void Begin(SpriteBatch batch)
		{
			Begin(batch, SpriteSortMode.Deferred, BlendState.AlphaBlend);
		}


		public static void Begin(SpriteBatch batch, SpriteSortMode sort, BlendState blend)
		{
			Begin(batch, sort, blend, null, null, null, null);
		}


		public static void Begin(SpriteBatch batch, SpriteSortMode sort, BlendState blend, SamplerState sampler,
			DepthStencilState depthStencil, RasterizerState rasterizer)
		{
			Begin(batch, sort, blend, sampler, depthStencil, rasterizer, null);
		}


		public static void Begin(SpriteBatch batch, SpriteSortMode sort, BlendState blend, SamplerState sampler,
			DepthStencilState depthStencil, RasterizerState rasterizer, Effect effect)
		{
			batch.Begin(sort, blend, sampler, depthStencil, rasterizer, effect, ScaleMatrix(batch.GraphicsDevice));
		}


		/// <summary>
		/// From back-buffer coordinates back to the virtual screen.
		/// </summary>
		public static Vector2 Transform(Vector2 point)
		{
			if (device == null)
				return point;

			return Vector2.Transform(point, Matrix.Invert(ScaleMatrix(device)));
		}


		/// <summary>
		/// The device whose back buffer Transform maps from; the manager sets it.
		/// </summary>
		internal static GraphicsDevice device;
	}
}
