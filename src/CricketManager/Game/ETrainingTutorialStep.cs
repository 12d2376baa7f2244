/*
 * Training tutorial steps valued 0 to 6, from the introduction to accepting training.
 */
namespace CricketManager.Game
{
    public enum ETrainingTutorialStep
    {
        TrainingIntroduction,
        AddPlayer,
        SelectPlayer,
        SelectSkill,
        StartTraining,
        BoostTraining,
        AcceptTraining
    }
}
