namespace CricketManager.Game
{
    /// <summary>
    /// Scenes whose names are written from these values.
    /// </summary>
    public enum EStableScenes
    {
        HospitalSlots
    }
}
