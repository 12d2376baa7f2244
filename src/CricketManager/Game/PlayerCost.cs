/*
 * Holds a player's price as two integers, one in soft currency and one in hard currency.
 */
namespace CricketManager.Game
{
    public class PlayerCost
    {
        public int SoftCurrency { get; set; }

        public int HardCurrency { get; set; }        
    }
}
