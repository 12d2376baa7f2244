namespace CricketManager.Game
{
    /// <summary>
    /// Buttons a popup can report back to its handler.
    /// </summary>
    public enum ENotificationButtonType
    {
        Ok,
        Cancel,
        Retry,
        ShareViaFacebook,
        ShareViaGoogle,
        ShareViaEmail,
        OnAutoResolveClicked,
        OnContinuePlaying,

        // A yes is the popup's Ok button
        Yes = Ok
    }
}
