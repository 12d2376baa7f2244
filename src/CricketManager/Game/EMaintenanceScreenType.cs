/*
 * Maintenance screen variants: maintenance mode, an in-game warning, or a permanent warning.
 */
namespace CricketManager.Game
{
    public enum EMaintenanceScreenType
    {
        MaintenanceMode,
        InGameWarning,
        PermanentWarning
    }
}
