namespace CricketManager.Game
{
    /// <summary>
    /// The player data shared by every player list: names, level, salary and experience.
    /// </summary>
    public class GeneralPlayerInfo
    {
        #region Properties

        public int PlayerId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ShortName { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// The name to show where space is short.
        /// </summary>
        public string DynamicName { get; set; }
        public string AvatarPath { get; set; }
        public int Level { get; set; }
        public int Salary { get; set; }
        public ExperienceInfo ExperienceInfo { get; set; }
        /// <summary>
        /// Marks a player whose data must be fetched again from the server.
        /// </summary>
        public bool IsUpdateRequired { get; set; }

        #endregion Properties
    }
}
