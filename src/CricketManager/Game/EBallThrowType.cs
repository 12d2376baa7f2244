namespace CricketManager.Game
{
    /// <summary>
    /// Path shape used when the ball is sent.
    /// </summary>
    public enum EBallThrowType
    {
        MoveStraightLine,

        MoveByCurve,

        Throw,

        // The delivery: down to the pitch at 0.6 of the way, then up
        Bounce = Throw,
        Medium = MoveByCurve,
        Middle = MoveByCurve,
        High = MoveByCurve,
        HighFast = MoveStraightLine
    }
}
