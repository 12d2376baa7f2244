namespace CricketManager.Game
{
    /// <summary>
    /// Colour styles for buttons.
    /// </summary>
    public enum EButtonType
    {
        Grey,
        Green,
        Red,
        Blue,
        Purple
    }
}
