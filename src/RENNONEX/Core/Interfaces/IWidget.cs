/*
 * Declares the contract of a screen element: content loading and unloading against a
 * ContentManager, per-frame Update and Draw with a separate PostRender pass, touch input with
 * gestures, focus, and a parent link with child registration.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;




namespace RENNONEX.Core.Interfaces
{
	public interface IWidget
	{
		#region Properties
		bool Visible { get; set; }
		bool ThreadedLoading { get; set; }
		bool IsActive { get; }
		bool InTransition { get; }
		bool HasFocus { get; }
		bool NeedUpdate { get; }
		bool ExitFlag { get; }

		Color Color { get; }
		Vector2 Position { get; }

		IWidget Parent { get; set; }

		string ContentName { get; }
		#endregion


		#region Methods
		void LoadContent(ContentManager defaultContent);
		void UnLoadContent();
		void Update(GameTime gameTime);
		void Draw(SpriteBatch batch);
		void PostRender(SpriteBatch batch);

		void HandleInput(TouchCollection touchState, List<GestureSample> gestures);

		void SetFocus();
		void KillFocus();

		void Initialize();

		void RegisterChild(IWidget widget);
		void UnregisterChild(IWidget widget);

		/// <summary>
		/// Notification hooks for joining and leaving a widget manager.
		/// </summary>
		void AddedToManager();
		void RemovedFromManager();
		#endregion
	}
}
