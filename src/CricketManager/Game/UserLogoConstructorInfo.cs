/*
 * Holds a user's chosen logo: one pattern, one shape and one symbol element, plus the primary and
 * pattern colours as strings.
 */
namespace CricketManager.Game
{
	public class UserLogoConstructorInfo
	{
		public LogoConstructorItemInfo Pattern { get; set; }

		public LogoConstructorItemInfo Shape { get; set; }

		public LogoConstructorItemInfo Symbol { get; set; }

		public string PrimaryColor { get; set; }

		public string PatternColor { get; set; }
	}
}
