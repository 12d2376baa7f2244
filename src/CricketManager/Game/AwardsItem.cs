/*
 * Plain data holder for one award: its name, description, count and type string.
 */
namespace CricketManager.Game
{
    public class AwardsItem
    {
        public string AwardName { get; set; }
        public string Description { get; set; }
        public int AwardCount { get; set; }
        public string AwardType { get; set; }
    }
}
