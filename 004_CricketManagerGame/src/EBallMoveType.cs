namespace CricketManager.Game
{
    /// <summary>
    /// How a ball's movement is driven.
    /// </summary>
    public enum EBallMoveType
    {
        Simple,

        CheckCollision,

        AddForce,

        MoveWithPhysics
    }
}
