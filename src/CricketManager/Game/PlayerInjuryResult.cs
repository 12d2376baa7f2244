/*
 * Records that a player received an injury, by injury id and name.
 */
namespace CricketManager.Game
{
    public class PlayerInjuryResult
    {
        public int InjuryId { get; set; }
        public string InjuryName { get; set; }
        public int PlayerId { get; set; }
    }
}
