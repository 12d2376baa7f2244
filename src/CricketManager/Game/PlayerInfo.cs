/*
 * Extends general player data with profile details, skills, tactics, and market, auction, training
 * and hospital state. The constructor fills the strings with empty values, the arrays with empty
 * arrays and the nested objects with new defaults, and it sets aggression to Normal. The four
 * tactics properties are not initialised and stay null until assigned.
 */
namespace CricketManager.Game
{
    public class PlayerInfo : GeneralPlayerInfo
    {
        #region Fields

        /// <summary>
        /// Backing store for Specializations; it may hold null or an empty array, which the getter
        /// hides.
        /// </summary>
        private ESpecializationType[] _specializations;

        #endregion

        #region Constructors

        public PlayerInfo()
        {
            NickName = string.Empty;
            DateOfBirth = string.Empty;
            Handedness = string.Empty;
            GameSkills = new PlayerGameSkills();
            BodySkills = new PlayerBodySkills();
            Cost = new PlayerCost();
            // Because this is stored empty, the getter reports a single None entry until real
            // values are set.
            Specializations = new ESpecializationType[0];
            Skills = new PlayerSkillsContainer(new int[0], new int[0], new PlayerSkill[0]);
            AvailableSkillIndexes = new int[0];
            TrainedSkillIndexes = new int[0];
            DetailedInfo = new DetailedPlayerInfo();
            IsOnTraining = false;
            AuctionPrice = 0;
            TransfersPriceSoft = 0;
            Aggression = EAggressionLevel.Normal;
        }
        #endregion

        #region Properties

        public string NickName { get; set; }
        public string DateOfBirth { get; set; }
        public string Handedness { get; set; }
        public PlayerGameSkills GameSkills { get; set; }
        public PlayerBodySkills BodySkills { get; set; }
        public PlayerCost Cost { get; set; }
        public PlayerSkillsContainer Skills { get; set; }
        public ESpecializationType[] Specializations
        {
            // Never returns null or an empty array: for a null or zero-length store it returns a
            // new one-element array holding None. For example, after setting Specializations to
            // null, reading it gives [None]. This means storing [None] and storing an empty array
            // read back the same.
            get { return _specializations != null && _specializations.Length > 0 ? _specializations : new[] { ESpecializationType.None }; }
            set { _specializations = value; }
        }
        public PlayerTacticsData FieldingTactics { get; set; }
        public PlayerTacticsData BattingTactics { get; set; }
        public PlayerTacticsData BowlingTactics { get; set; }
        public PlayerTacticsData KeepingTactics { get; set; }
        public int[] AvailableSkillIndexes { get; set; }
        public int[] TrainedSkillIndexes { get; set; }
        public int AuctionPrice { get; set; }
        public bool IsOnAuction { get; set; }
        public bool IsInjured { get; set; }
        public int AuctionLotId { get; set; }
        public int TransfersPriceSoft { get; set; }
        public int TransfersPriceHard { get; set; }  
        public bool IsOnTraining { get; set; }
        public bool IsInHospital { get; set; }
        public bool IsFielder { get; set; }

        public DetailedPlayerInfo DetailedInfo { get; set; }
        public EAggressionLevel Aggression { get; set; }

        #endregion

        public bool IsMarketPlayerActive { get; set; }
    }
}
