/*
 * Named options for the in-game camera. They cover which object it follows, its current mode, the
 * kinds of stadium fly-by, its move targets and look targets, and whether a throw follow uses the
 * standard animation or none.
 */
namespace CricketManager.Game
{
    public enum ECameraFollowType
    {
        FollowBowler,
        FollowBallHigh,
        FollowBallThrow,
        FollowPlayer
    }

    public enum ECameraState
    {
        MoveToPosition,
        FollowObject,
        LookAtObject,
        FlyByStadium,
    }

    public enum ECameraFlyType
    {
        FlyByStadium,
        MoveFromStadiumCenter,
    }

    public enum ECameraMoveType
    {
        MoveToPoint,
        MoveToPlayer,
    }

    public enum ECameraLookType
    {
        LookAtTransform,
        LookAtPlayer,
        LookAtBall,
        LookAtPosition,
    }

    public enum ECameraFollowThrowAnimationType
    {
        Standard,
        None,
    }
}
