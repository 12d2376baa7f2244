namespace CricketManager.Game
{
    public enum EFieldingResult
    {
        None,
        PickUp,
        Caught,
        HitOverBoundary,
        HitReachedBoundary,
        RunOut,
        Stumped,

        // The two copies of SetThrowResultFromOverData name one result two ways
        CatchMiss = Caught,
        StumpOut = Stumped
    }
}
