/*
 * Stadium tutorial steps: the introduction, renaming the stadium, then the saved name.
 */
namespace CricketManager.Game
{
    public enum EStadiumTutorialStep
    {
        StadiumIntroduction,
        ChangeStadiumName,
        StadiumNameSaved,
    }
}
