namespace CricketManager.Game
{
    /// <summary>
    /// Common base of the data items the game keeps in its data controller.
    /// </summary>
    public class DataControllerItem
    {
    }
}
