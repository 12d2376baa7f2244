/*
 * Assigns a player, by id, a position number and an aggression level.
 */
namespace CricketManager.Game
{
    public class TacticsItem : DataControllerItem
    {
        public int PlayerId { get; set; }
        public int PlayerPosition { get; set; }
        public EAggressionLevel PlayerAggression { get; set; }
    }
}
