/*
 * Three distinct dismissal kinds; HitWicket is zero and so is the default value.
 */
namespace CricketManager.Game
{
    public enum EBatsmanDismissalHitType
    {
        HitWicket,

        Stumped,

        Bowled
    }
}
