namespace CricketManager.Game
{
    /// <summary>
    /// The team mail's filters, in the order of their toggles; the value is the toggle's index.
    /// </summary>
    public enum EFilterType
    {
        Team,
        Finance,
        Stadium
    }
}
