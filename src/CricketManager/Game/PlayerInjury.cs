/*
 * Describes an injury type: its id, name and cost, and its time to heal as an integer.
 */
namespace CricketManager.Game
{
    public class PlayerInjury
    {
        public int InjuryId { get; set; }
        public string Injury { get; set; }
        public int Cost { get; set; }
        public int TimeToHeal { get; set; }
    }
}
