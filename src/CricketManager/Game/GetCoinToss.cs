/*
 * Carries a coin toss value as a string together with its match id.
 */
namespace CricketManager.Game
{
    public class GetCoinToss
    {
        public string CoinToss { get; set; }

        public int MatchId { get; set; }
        
    }
}
