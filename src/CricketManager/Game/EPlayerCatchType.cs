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

        UpCatchWithJump,

        // The relay catch; a key of both the fielders' and the keeper's catch points
        FingerNail = TorsoRightCatchPoint
    }
}
