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

        MoveWithPhysics,

        // Scripted flights that stop where they end
        Lineal = Simple,
        Normal = Simple,
        Vertical = Simple,
        FlightToFans = Simple,
        // Flights that land and roll (Roll, then Idle)
        FlightToGround = CheckCollision,
        Parabola = CheckCollision,
        Drag = AddForce
    }
}
