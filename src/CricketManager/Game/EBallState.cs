namespace CricketManager.Game
{
    /// <summary>
    /// Current motion state of the ball.
    /// </summary>
    public enum EBallState
    {
        Move,

        Idle,

        Roll,

        // The waits of the play states
        Ground = Idle,
        OnGround = Roll,
        OnStop = Idle
    }
}
