namespace CricketManager.Game
{
    /// <summary>
    /// Emotion animations, including the keeper's bowled wicket celebration.
    /// </summary>
    public enum EPlayerEmotionType
    {
        Happy,

        Sad,

        WicketKeeperHappyBowledWicket
    }
}
