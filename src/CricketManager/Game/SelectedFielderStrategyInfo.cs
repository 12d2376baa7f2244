/*
 * Identifies the chosen fielding strategy by its id and name.
 */
namespace CricketManager.Game
{
    public class SelectedFielderStrategyInfo 
    {
        public int StrategyId { get; set; }

        public string Name { get; set; }

        public SelectedFielderStrategyInfo()
        {
            
        }
    }
}
