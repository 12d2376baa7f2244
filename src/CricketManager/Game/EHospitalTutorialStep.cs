/*
 * Hospital tutorial steps valued 0 to 7, from the team introduction through selecting, starting,
 * boosting and accepting healing.
 */
namespace CricketManager.Game
{
    public enum EHospitalTutorialStep
    {
        HospitalTeamIntroduction,
        PlayerHealthIntroduction,
        InjuredPlayer,
        AddHealing,
        SelectPlayer,
        StartHealing,
        BoostHealing,
        AcceptHealing
    }
}
