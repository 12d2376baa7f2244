namespace CricketManager.Game
{
    /// <summary>
    /// Screens of the career menu, in the order of its tabs; the value is the tab's index.
    /// </summary>
    public enum MenuScreen
    {
        CareerSinglePlayer
    }
}
