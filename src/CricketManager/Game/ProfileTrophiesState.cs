/*
 * Empty substate whose inherited members supply ProfileTrophiesBehaviour's services.
 */
namespace CricketManager.Game
{
    public class ProfileTrophiesState : CricketSubstate<ProfileTrophiesBehaviour>
    {
    }
}
