/*
 * Collects the options for building a team logo: the available patterns, shapes, symbols and
 * colours, plus the user's current selection.
 */
namespace CricketManager.Game
{
    public class LogoConstructorInfo
    {
        public LogoConstructorItemInfo[] Patterns { get; set; }
     
        public LogoConstructorItemInfo[] Shapes { get; set; }

        public LogoConstructorItemInfo[] Symbols { get; set; }

		public ColorInfo[] Colors { get; set; }

		public UserLogoConstructorInfo UserConstructorInfo { get; set; }
    }
}
