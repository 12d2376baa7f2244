/*
 * Describes one training: its id, type, name, costs in coins and boosters, time, level, premium
 * flag and icon URL. Each training carries the free skills it grants and the experience points it
 * awards.
 */
using System;

namespace CricketManager.Game
{
    public class TrainingInfo
    {
        #region Properties
        public int TrainingId { get; set; }
        public string TrainingType { get; set; }
        public string Name { get; set; }
        public int CoinCost { get; set; }
        public int BoosterCost { get; set; }
        public int TrainingTime { get; set; }
        public int Level { get; set; }
        public bool IsPremium { get; set; }
        public string IconUrl { get; set; }
        public FreeSkillsInfo[] FreeSkills { get; set; }
        public ExperiencePointsInfo[] ExperiencePoints { get; set; }
        #endregion Properties

        /// <summary>
        /// A free skill as a type and name, both strings.
        /// </summary>
        public class FreeSkillsInfo
        {
            public string Type { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// An experience award as a type string and an integer amount.
        /// </summary>
        public class ExperiencePointsInfo
        {
            public string Type { get; set; }
            public int Amount { get; set; }
        }
    }
}
