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
        OnContinuePlaying
    }
}
