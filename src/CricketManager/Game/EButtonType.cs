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
        Purple,

        // The colours of the primary button, enabled and disabled
        PrimaryButtonEnabled = Green,
        PrimaryButtonDisabled = Grey,
        PrimaryButtonBlueEnabled = Blue
    }
}
