/*
 * Pairs a tournament country's id with its name.
 */
namespace CricketManager.Game
{
	public class TournamentCountryInfo
	{
		public int Id { get; set; }

		public string Name { get; set; }
	}
}
