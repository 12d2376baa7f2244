/*
 * Holds a settable state machine reference and a player components object.
 */
namespace CricketManager.Game
{
    public class FsmStateData
    {
        public FsmSystem FsmSystem { get; set; }
        public PlayerModelComponentsInfo PlayerInfo { get; set; }
    }
}
