using System.Globalization;

namespace CricketManager.Game
{
	/// <summary>
	/// Text forms of names and amounts shown to the player.
	/// </summary>
	public static class StringHelper
	{
		/// <summary>
		/// "intro" gives "Intro"; null and empty text are returned as they are.
		/// </summary>
		public static string UppercaseFirstLetter(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text;

			return char.ToUpperInvariant(text[0]) + text.Substring(1);
		}

		/// <summary>
		/// Thousands separated by dots: 1234567 gives "1.234.567".
		/// </summary>
		public static string ConvertToDotFormat(float value)
		{
			return FormatGroups(value, ".");
		}

		/// <summary>
		/// Thousands separated by spaces: 1234567 gives "1 234 567".
		/// </summary>
		public static string ConvertToSpaceFormat(int value)
		{
			return FormatGroups(value, " ");
		}

		private static string FormatGroups(float value, string separator)
		{
			var format = new NumberFormatInfo { NumberGroupSeparator = separator, NumberGroupSizes = new[] { 3 } };
			return ((long)System.Math.Round(value)).ToString("#,0", format);
		}
	}
}
