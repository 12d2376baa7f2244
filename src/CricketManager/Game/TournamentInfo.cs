/*
 * Identifies a tournament by id and name, with its league level and league info.
 */
namespace CricketManager.Game
{
	public class TournamentInfo
	{
		public int TournamentId { get; set; }
		public string TournamentName { get; set; }
		public int LeagueLevel { get; set; }
		public LeagueInfo LeagueInfo { get; set; }
	}
}
