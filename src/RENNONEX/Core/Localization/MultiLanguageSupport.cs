using System.Globalization;




namespace RENNONEX.Core.Localization
{
	public static class MultiLanguageSupport
	{
		/// <summary>
		/// The asset of a localized texture: root/Textures/&lt;language&gt;/name, with "en" for any
		/// language that has no German texture.
		/// </summary>
		public static string FormatLocalizedTexture(string root, string name)
		{
			string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de" ? "de" : "en";
			return root + "/Textures/" + language + "/" + name;
		}
	}
}
