namespace CricketManager.Game
{
    /// <summary>
    /// Path shape used when the ball is sent.
    /// </summary>
    public enum EBallThrowType
    {
        MoveStraightLine,

        MoveByCurve,

        Throw
    }
}
