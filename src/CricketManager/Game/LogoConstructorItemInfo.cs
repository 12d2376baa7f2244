/*
 * Describes one selectable logo element: its id, title, type and cost, its image and mask URLs,
 * and whether the user has bought it.
 */
namespace CricketManager.Game
{
	public class LogoConstructorItemInfo
	{
		public int Id { get; set; }

		public string Title { get; set; }

		public ELogoElementTypes Type { get; set; }

		public int Cost { get; set; }

		public string ItemUrl { get; set; }

		public string MaskUrl { get; set; }

        public bool IsBought { get; set; }
	}
}
