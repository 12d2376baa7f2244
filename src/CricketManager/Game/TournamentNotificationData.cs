/*
 * Carries the outcome of a tournament game to a notification, optionally with the country and
 * trophy index involved.
 */
namespace CricketManager.Game
{
    public class TournamentNotificationData
    {
        public TournamentNotificationData(ETournamentGameResult gameResult, ECountryName countryName, int trophyIndex)
        {
            GameResult = gameResult;
            TrophyIndex = trophyIndex;
            CountryName = countryName;
        }

        /// <summary>
        /// Leaves TrophyIndex at 0 and CountryName at the enum's default value.
        /// </summary>
        public TournamentNotificationData(ETournamentGameResult gameResult)
        {
            GameResult = gameResult;
        }

        public int TrophyIndex { get; private set; }
        public ETournamentGameResult GameResult { get; private set; }
        public ECountryName CountryName { get; private set; }
    }
}
