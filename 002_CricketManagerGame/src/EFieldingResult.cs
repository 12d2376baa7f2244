namespace CricketManager.Game
{
    public enum EFieldingResult
    {
        None,
        PickUp,
        Caught,
        HitOverBoundary,
        HitReachedBoundary
    }
}
