namespace Common.Localization
{
	public class Translator
	{
		/// <summary>
		/// This is the one shared instance used by the Translate extension.
		/// </summary>
		public static Translator Instance { get; } = new Translator();

		/// <summary>
		/// Text in the current language. English, the only language shipped, is the language of the texts themselves.
		/// </summary>
		public string Translate(string text)
		{
			return text;
		}

		/// <summary>
		/// Font resource of the current language; English needs no special font.
		/// </summary>
		public string GetCurrentFontResourceName()
		{
			// An empty name means no special font is needed.
			return string.Empty;
		}
	}
}
