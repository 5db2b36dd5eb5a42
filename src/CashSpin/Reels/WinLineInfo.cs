/*
 * Widget that shows one info texture at a fixed position. It loads the texture on a thread-pool
 * thread from its own named content manager and unloads that manager when its out-transition ends.
 * A static volatile flag, shared by all instances, reports whether a load is in progress.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using System.Threading;

namespace CashSpin.Reels
{
	public class WinLineInfo : Widget
	{
		private Texture2D texture;

		private static volatile bool isLoading;

		public static bool IsLoading => isLoading;

		public WinLineInfo(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
			// Content is loaded only through StartLoading, into the winlineinfo manager created
			// here.
			ManualLoading = true;
			manager.CreateContent("winlineinfo", "Content");
		}

		public void StartLoading()
		{
			// Both flags stay set until the worker has finished ManualLoadContent.
			manager.InGameLoading = true;
			isLoading = true;
			ThreadPool.QueueUserWorkItem(ThreadLoadContent);
		}

		protected void ThreadLoadContent(object stateInfo)
		{
			ContentManager content = manager.ContentByName("winlineinfo");
			ManualLoadContent(content);
			manager.InGameLoading = false;
			isLoading = false;
		}

		protected override void DoAfterOutTransition()
		{
			UnLoadContent();
			manager.ContentByName("winlineinfo").Unload();
			// The whole named content manager is unloaded first, then a full garbage collection is
			// forced.
			GC.Collect();
			base.DoAfterOutTransition();
		}

		public override void LoadContent(ContentManager content)
		{
			if (CanLoadContent)
			{
				texture = content.Load<Texture2D>("Moon/Textures/winlineInfo");
			}
			base.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			texture = null;
			base.UnLoadContent();
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				spriteBatch.Draw(texture, new Vector2(59f, 132f), FadeColor);
			}
			finally
			{
				spriteBatch.End();
			}
			base.Draw(spriteBatch);
		}

		protected override void DoInitWidget()
		{
			base.DoInitWidget();
		}
	}
}
