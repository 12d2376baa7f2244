// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System.Collections.Generic;

namespace GameServer
{
    /// <summary>
    /// A user of the stand-in. Status and login method hold the client's enum member names
    /// (ERegistrationStatus, ELoginMethod) as they are written in the replies.
    /// </summary>
    internal sealed class UserRecord
    {
        public UserRecord()
        {
            DeviceIds = new List<string>();
            RegistrationStatus = RegistrationStatuses.NonCompletedTeam;
            LoginMethod = LoginMethods.Empty;
            Level = 1;
        }

        public int UserId;
        public string DisplayName;
        public string Email;
        public string Password;
        public List<string> DeviceIds;
        public string RegistrationStatus;
        public string LoginMethod;
        public bool IsConfirmed;
        public string FacebookId;
        public string GoogleId;
        /// <summary>Image file name under images/ (served by this server).</summary>
        public string Logo;
        public int Level;
        public int Experience;
        public int ExperienceToNextLevel;
        /// <summary>The token of the last log-in; null when signed out. Not seeded.</summary>
        public string Token;
        public int ConfirmationEmailsSent;

        /// <summary>The balance: soft currency (coins) and hard currency (boosters, "banknotes").</summary>
        public int Coins;
        public int Boosters;
        public System.DateTime CreatedAt;

        /// <summary>Tutorial states by lower-case tutorial name; a name not here is not completed.</summary>
        public Dictionary<string, TutorialRecord> Tutorials = new Dictionary<string, TutorialRecord>();

        /// <summary>The avatars (profile.json) the user bought.</summary>
        public List<int> BoughtAvatarIds = new List<int>();
        /// <summary>The chosen frame (0: none) and the frames bought.</summary>
        public int FrameId;
        public List<int> BoughtFrameIds = new List<int>();

        public bool DisablePushNotifications;
        public bool DisableMatchResultNotifications;
        /// <summary>Push registration ids by device id.</summary>
        public Dictionary<string, string> PushRegistrations = new Dictionary<string, string>();

        /// <summary>Trophy ids won.</summary>
        public List<int> TrophyIds = new List<int>();
        /// <summary>Achievement progress by achievement id, and the levels whose reward was collected.</summary>
        public Dictionary<int, int> AchievementProgress = new Dictionary<int, int>();
        public Dictionary<int, int> AchievementRewardsCollected = new Dictionary<int, int>();

        /// <summary>Daily bonus: the index of the next day to collect (0-based, wraps) and the UTC date last collected.</summary>
        public int DailyBonusDay;
        public System.DateTime DailyBonusCollectedOn;
        /// <summary>The UTC date of the last log-in bonus (get-daily-bonus-info) and its amount.</summary>
        public System.DateTime LoginBonusOn;
        public int LoginBonusAmount;
        /// <summary>Daily quests: progress by quest id and the ids collected, for DailyQuestsDate (UTC date).</summary>
        public System.DateTime DailyQuestsDate;
        public Dictionary<int, int> QuestProgress = new Dictionary<int, int>();
        public List<int> QuestsCollected = new List<int>();
        public bool MainQuestCollected;

        /// <summary>Boosters bought, by booster id: when each expires (UTC).</summary>
        public Dictionary<int, System.DateTime> BoosterExpiry = new Dictionary<int, System.DateTime>();

        /// <summary>Friends (user ids, users.json "friendIds"), the Facebook ids invited, the last commercial token and the store transactions credited.</summary>
        public List<int> FriendIds = new List<int>();
        public List<string> InvitedFacebookIds = new List<string>();
        public string CommercialToken;
        public List<string> CreditedTransactions = new List<string>();
    }

    /// <summary>One tutorial of a user.</summary>
    internal sealed class TutorialRecord
    {
        public bool IsCompleted;
        public bool IsTutorialPlayed;
        public bool IsReseted;
    }

    /// <summary>
    /// A player. TeamId 0 is a free agent (on the market); otherwise the team that owns him.
    /// Specializations hold ESpecializationType member names; Aggression an EAggressionLevel name.
    /// </summary>
    internal sealed class PlayerRecord
    {
        public int PlayerId;
        public int TeamId;
        public string FirstName;
        public string LastName;
        public string NickName;
        public string DateOfBirth;
        public string Handedness;
        /// <summary>Image file name under images/.</summary>
        public string Avatar;
        public int Level = 1;
        public int Experience;
        public int Salary;
        public List<string> Specializations = new List<string>();
        public int Batting;
        public int Bowling;
        public int Keeping;
        public int Fielding;
        public int Power;
        public int Agility;
        public int Speed;
        public int Stamina;
        public int Health = 100;
        public int Morale = 100;
        public int CostSoft;
        public int CostHard;
        public List<int> AvailableSkillIds = new List<int>();
        public List<int> TrainedSkillIds = new List<int>();
        public string Aggression = "Normal";
        /// <summary>An active squad member (IsMarketPlayerActive).</summary>
        public bool IsActive = true;
        public bool IsInjured;
        public bool IsOnTraining;
        public bool IsInHospital;
        public int Matches;
        public int Runs;
        public int Wickets;
    }

    /// <summary>A team; Country holds an ECountryName member name.</summary>
    internal sealed class TeamRecord
    {
        public int TeamId;
        public int UserId;
        public string Name;
        public string Country;
        public string TournamentName;
        public int Level;
        public int Won;
        public int Loss;
        /// <summary>Image file name under images/ (served by this server).</summary>
        public string Logo;
        public bool IsBot;
        /// <summary>The league (leagues in tournaments.json) the team plays in; 0 none.</summary>
        public int LeagueId;

        /// <summary>Building levels and custom names by building type (stadium, hospital, training_camp).</summary>
        public Dictionary<string, BuildingRecord> Buildings = new Dictionary<string, BuildingRecord>();
        public int TicketPrice;
        public int Fans;
        /// <summary>Training ground indexes of the premium grounds bought.</summary>
        public List<int> PremiumGroundsBought = new List<int>();
        /// <summary>The player form: pattern id and colour names; the pattern ids bought.</summary>
        public int FormPatternId;
        public string PrimaryColor;
        public string PatternColor;
        public List<int> BoughtPatternIds = new List<int>();

        /// <summary>The default match tactics (save-default-*): a fielding strategy id (-1: the catalogue's default) and orders (empty: made from the squad).</summary>
        public int DefaultStrategyId = -1;
        public List<TacticsRecord> DefaultBatsmenOrder = new List<TacticsRecord>();
        public List<TacticsRecord> DefaultBowlers = new List<TacticsRecord>();
    }

    /// <summary>One building of a team; a null name or description means the catalogue's.</summary>
    internal sealed class BuildingRecord
    {
        public int Level = 1;
        public string Name;
        public string Description;
        /// <summary>Set while an upgrade runs (UTC); MinValue when none.</summary>
        public System.DateTime UpgradeStart;
        public System.DateTime UpgradeEnd;
    }

    /// <summary>A bundle folder under Data/bundles/ that the client downloads as a zip.</summary>
    internal sealed class BundleRecord
    {
        public int Id;
        public int Version;
        public string Name;
    }

    /// <summary>ERegistrationStatus member names (002), as the client declares them.</summary>
    internal static class RegistrationStatuses
    {
        public const string NotRegistered = "NotRegistered";
        public const string Completed = "Completed";
        public const string NonCompletedUser = "NonCompletedUser";
        public const string NonCompletedTeam = "NonCompletedTeam";
        public const string NonConfirmedUser = "NonConfirmedUser";
    }

    /// <summary>ELoginMethod member names (002).</summary>
    internal static class LoginMethods
    {
        public const string Empty = "Empty";
        public const string Email = "Email";
        public const string Facebook = "Facebook";
        public const string Google = "Google";
    }

    /// <summary>ECountryName member names (002) in declaration order: the index is the number the client sends.</summary>
    internal static class Countries
    {
        public static readonly IList<string> Names = new[]
        {
            "None", "NewZealand", "Australia", "England", "SouthAfrica", "SriLanka",
            "Pakistan", "Bangladesh", "Zimbabwe", "India", "Scotland",
        };

        public static string FromId(int id)
        {
            return id > 0 && id < Names.Count ? Names[id] : null;
        }
    }

    /// <summary>The building types of a team, as buildings.json names them.</summary>
    internal static class BuildingTypes
    {
        public const string Stadium = "stadium";
        public const string Hospital = "hospital";
        public const string TrainingCamp = "training_camp";

        public static readonly IList<string> All = new[] { Stadium, Hospital, TrainingCamp };
    }

    /// <summary>EAssetBundleTargetPlatform member names (002).</summary>
    internal static class BundlePlatforms
    {
        public static readonly IList<string> Names = new[] { "Android", "Ios" };
    }
}
