namespace CricketManager.Game
{
    /// <summary>
    /// Current motion state of the ball.
    /// </summary>
    public enum EBallState
    {
        Move,

        Idle,

        Roll
    }
}
