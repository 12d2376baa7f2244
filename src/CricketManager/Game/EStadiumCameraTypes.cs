/*
 * Lists the fixed stadium camera placements as an enum with no explicit values, so its 24 members
 * number 0 through 23 in declaration order.
 */
namespace CricketManager.Game
{
    /// <summary>
    /// Fixed stadium camera placements, paired with transforms in StadiumCameraInfo.
    /// </summary>
    public enum EStadiumCameraTypes
    {
        FrontDownCamera,

        LeftDownCamera,

        RightDownCamera,

        LeftFrontDownCamera,

        RightFrontDownCamera,

        BackRightDownCamera,

        BackLeftDownCamera,

        FrontHitUpCamera,

        FrontBowlerUpCamera,

        LeftUpCamera,

        RightUpCamera,

        BackUpCamera,

        /// <summary>
        /// InGameCameraBegin is 12, so adding or moving a member above it shifts its value and
        /// every later one.
        /// </summary>
        InGameCameraBegin,

        BatsmanCamera,

        Batsman,

        Bowler,

        WicketKeeper,

        Umpire,

        WicketCameraBack,

        WicketCameraDirectional,

        HitDynamicBack,

        HitDynamicLeft,

        Behind2,

        Top3
    }
}
