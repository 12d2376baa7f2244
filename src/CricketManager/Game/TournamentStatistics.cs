/*
 * Pairs a tournament's info with its array of statistic entries.
 */
namespace CricketManager.Game
{
    public class TournamentStatistics
    {
        public TournamentInfo Info { get; set; }

        public TournamentStatistic[] Statistic { get; set; }
    }
}
