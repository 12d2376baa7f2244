/*
 * Splits the field into thirty regions: ten directions in each of three distance bands, low,
 * middle and high. The value is band times ten plus the direction's place in the band, so
 * PullMiddleDistance is 1*10+3 = 13. The directions run in a different order from
 * EBatsmanDirectionType, where ByeArea is ninth rather than first, so one enum's value does not
 * give the other's.
 */
namespace CricketManager.Game
{
    public enum EFieldRegion
    {
        ByeAreaLowDistance,
        LegGlanceLowDistance,
        HookLowDistance,
        PullLowDistance,
        OnDriveLowDistance,
        StraightDriveLowDistance,
        OffDriveLowDistance,
        CoverDriveLowDistance,
        SquareCutLowDistance,
        LateCutLowDistance,
        ByeAreaMiddleDistance,
        LegGlanceMiddleDistance,
        HookMiddleDistance,
        PullMiddleDistance,
        OnDriveMiddleDistance,
        StraightDriveMiddleDistance,
        OffDriveMiddleDistance,
        CoverDriveMiddleDistance,
        SquareCutMiddleDistance,
        LateCutMiddleDistance,
        ByeAreaHighDistance,
        LegGlanceHighDistance,
        HookHighDistance,
        PullHighDistance,
        OnDriveHighDistance,
        StraightDriveHighDistance,
        OffDriveHighDistance,
        CoverDriveHighDistance,
        SquareCutHighDistance,
        LateCutHighDistance
    }
}
