/*
 * Lets any string go through the shared Translator as text.Translate().
 */
namespace Common.Localization
{
	public static class StringExtensions
	{
		public static string Translate(this string text)
		{
			return Translator.Instance.Translate(text);
		}
	}
}
