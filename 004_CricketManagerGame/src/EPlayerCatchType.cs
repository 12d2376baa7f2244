namespace CricketManager.Game
{
    /// <summary>
    /// Catch points a player can use; the keeper removes both on-fly points.
    /// </summary>
    public enum EPlayerCatchType
    {
        OneHandLeftCatchPoint,

        OneHandRightCatchPoint,

        TorsoLeftCatchPoint,

        TorsoRightCatchPoint,

        UpCatchPoint,

        DownCatchPoint,

        OnFlyLeftCatchPoint,

        OnFlyRightCatchPoint,

        UpCatchWithJump
    }
}
