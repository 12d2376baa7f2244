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
        /// <summary>Image file name under images/ (served by this server).</summary>
        public string Logo;
        public int Level;
        public int Experience;
        public int ExperienceToNextLevel;
        /// <summary>The token of the last log-in; null when signed out. Not seeded.</summary>
        public string Token;
        public int ConfirmationEmailsSent;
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

    /// <summary>EAssetBundleTargetPlatform member names (002).</summary>
    internal static class BundlePlatforms
    {
        public static readonly IList<string> Names = new[] { "Android", "Ios" };
    }
}
