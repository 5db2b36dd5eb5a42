using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
	/// <summary>
	/// A list of icons for the message box.
	/// </summary>
	public enum MessageBoxIcon
	{
		/// <summary>
		/// Displays an exclamation mark icon in a yellow triangle.
		/// </summary>
		Alert,

		/// <summary>
		/// Displays an exclamation mark icon in a red triangle.
		/// </summary>
		Error,

		/// <summary>
		/// Displays no icon.
		/// </summary>
		None,

		/// <summary>
		/// Displays an exclamation mark icon in a yellow triangle.
		/// </summary>
		Warning
	}
}
