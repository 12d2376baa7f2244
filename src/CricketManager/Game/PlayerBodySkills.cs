namespace CricketManager.Game
{
    /// <summary>
    /// A player's physical characteristics. Health and Morale run from 0 to 100.
    /// </summary>
    public class PlayerBodySkills
    {
        #region Properties

        public int Power { get; set; }
        public int Agility { get; set; }
        public int Speed { get; set; }
        public int Stamina { get; set; }
        public int Health { get; set; }
        public int Morale { get; set; }

        #endregion Properties
    }
}
