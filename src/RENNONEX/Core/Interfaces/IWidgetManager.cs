/*
 * Declares a game component, also disposable, that holds the widgets and their focus, the sound,
 * timer and blink services, the screen rectangle, and named content managers rooted in a folder or
 * in a zip file. Loading, completion, exit and post-update moments are raised as events.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;




namespace RENNONEX.Core.Interfaces
{
	/// <summary>
	/// Widget-Manager interface
	/// </summary>
	public interface IWidgetManager : IGameComponent, IDisposable
	{
		#region Properties
		ISoundManager SoundManager { get; }
		ITimerController Timer { get; }

		Rectangle ScreenRect { get; }

		IWidget FocusedWidget { get; }
		IBlinkState BlinkState { get; }

		bool IsTrial { get; }
		bool TrailLimitFlag { get; set; }
		bool IsLowMemoryDevice { get; }
		bool InGameLoading { get; set; }
		bool IgnoreLowMemory { get; set; }

		Game Game { get; }
		GraphicsDevice GraphicsDevice { get; }
		#endregion


		#region Methods
		/// <summary>
		/// Achtung, nie zweimal das selbe Widget hinzufuegen!
		/// </summary>
		void AddWidget(IWidget widget);
		void RemoveWidget(IWidget widget);
		void FocusWidget(IWidget widget);

		/// <summary>
		/// Looks up by name, the same key passed to CreateContent or CreateZipContent.
		/// </summary>
		ContentManager ContentByName(string name);
		void CreateContent(string name, string root);
		void CreateZipContent(string name, string zipFile, string root);

		void ExitGame();
		#endregion


		#region Events
		event EventHandler OnLoadingThread;
		event EventHandler OnLoadingComplete;
		event EventHandler OnExitGame;
		event EventHandler AfterUpdate;
		#endregion
	}
}
