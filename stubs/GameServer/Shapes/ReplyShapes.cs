// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The JSON of the client's data classes, written the way its JsonDeserializationHelper reads
    /// an object: each public member under its name with a lower-case first letter; enums as the
    /// member name; nested classes as nested objects. Members that hold engine objects (sprites)
    /// are not sent. Image urls point at this server.
    /// </summary>
    internal static partial class ReplyShapes
    {
        /// <summary>ClientVersionData (reply of get-client-version).</summary>
        public static JsonObject ClientVersion(string supportedClientVersion)
        {
            return new JsonObject
            {
                ["supportedClientVersion"] = supportedClientVersion,
            };
        }

        /// <summary>AssetBundleInfo: Id, Version, Name, Url, AssetBundleTargetPlatform, Check.</summary>
        public static JsonObject AssetBundle(BundleRecord bundle, string platform, string url)
        {
            return new JsonObject
            {
                ["id"] = bundle.Id,
                ["version"] = bundle.Version,
                ["name"] = bundle.Name,
                ["url"] = url,
                ["assetBundleTargetPlatform"] = platform,
                ["check"] = false,
            };
        }

        /// <summary>
        /// The auth reply that DeserializeAuthData reads: token, userInfo (BaseUserInfo),
        /// userProfileInfo (ProfileUserInfo), teamInfo (TeamInfo, only when the user has a team)
        /// and socialProviderInfo.facebook.id (only when the user has one).
        /// </summary>
        public static JsonObject AuthData(RpcContext context, UserRecord user)
        {
            var data = new JsonObject
            {
                ["token"] = user.Token,
                ["userInfo"] = BaseUserInfo(user),
                ["userProfileInfo"] = ProfileUserInfo(context, user),
            };

            TeamRecord team = context.State.FindTeamOfUser(user.UserId);
            if (team != null)
                data["teamInfo"] = TeamInfo(context, team);

            if (!string.IsNullOrEmpty(user.FacebookId))
            {
                data["socialProviderInfo"] = new JsonObject
                {
                    ["facebook"] = new JsonObject { ["id"] = user.FacebookId },
                };
            }

            return data;
        }

        /// <summary>BaseUserInfo (002): UserId, DisplayName, Email, IsOnline, RegistrationStatus, LoginMethod, IsConfirmed.</summary>
        public static JsonObject BaseUserInfo(UserRecord user)
        {
            return new JsonObject
            {
                ["userId"] = user.UserId,
                ["displayName"] = user.DisplayName ?? string.Empty,
                ["email"] = user.Email ?? string.Empty,
                ["isOnline"] = user.Token != null,
                ["registrationStatus"] = user.RegistrationStatus,
                ["loginMethod"] = user.LoginMethod,
                ["isConfirmed"] = user.IsConfirmed,
            };
        }

        /// <summary>
        /// ProfileUserInfo (002): Logo, LogoUrl, Level, FrameInfo (UserFrameInfo of the user's frame:
        /// FrameId, BoughtId, FrameColor as a colour's r/g/b/a, Cost), ExperienceInfo (below).
        /// LogoSprite is an engine object and is not sent.
        /// </summary>
        public static JsonObject ProfileUserInfo(RpcContext context, UserRecord user)
        {
            JsonObject frame = Catalog.FindById(context.State.Catalog.Frames, "frameId", user.FrameId);
            return new JsonObject
            {
                ["logo"] = user.Logo ?? string.Empty,
                ["logoUrl"] = ImageUrl(context, user.Logo),
                ["level"] = user.Level,
                ["frameInfo"] = frame != null ? Frame(user, frame) : new JsonObject
                {
                    ["frameId"] = 0,
                    ["boughtId"] = 0,
                    ["frameColor"] = new JsonObject { ["r"] = 1, ["g"] = 1, ["b"] = 1, ["a"] = 1 },
                    ["cost"] = 0,
                },
                ["experienceInfo"] = ExperienceInfo(user),
            };
        }

        /// <summary>
        /// ExperienceInfo: CurrentLevel, NextLevel, CurrentExperience, ExperienceToNextLevel,
        /// CurrentExperiencePercent (0..1), and the skill points (none for a user).
        /// </summary>
        public static JsonObject ExperienceInfo(UserRecord user)
        {
            float percent = user.ExperienceToNextLevel > 0
                ? System.Math.Min(1f, (float)user.Experience / user.ExperienceToNextLevel)
                : 0f;
            return new JsonObject
            {
                ["currentLevel"] = user.Level,
                ["nextLevel"] = user.Level + 1,
                ["currentExperience"] = user.Experience,
                ["experienceToNextLevel"] = user.ExperienceToNextLevel,
                ["currentExperiencePercent"] = percent,
                ["battingSkillPoints"] = 0,
                ["bowlingSkillPoints"] = 0,
                ["fieldingSkillPoints"] = 0,
                ["keepingSkillPoints"] = 0,
            };
        }

        /// <summary>
        /// TeamInfo (002): TeamId, TeamName, Logo, LogoUrl, CountryName (ECountryName name),
        /// TournamentName, Level, Won, Loss, UserInfo (TeamUserInfo: UserId, IsOnline, LogoUrl),
        /// IsSentMatchInvite, IsFriend, UserLogoUrl, UserName, IsBot. TeamLogoSprite is not sent.
        /// </summary>
        public static JsonObject TeamInfo(RpcContext context, TeamRecord team)
        {
            UserRecord owner = context.State.FindUser(team.UserId);
            string ownerLogoUrl = owner == null ? string.Empty : ImageUrl(context, owner.Logo);
            return new JsonObject
            {
                ["teamId"] = team.TeamId,
                ["teamName"] = team.Name,
                ["logo"] = team.Logo ?? string.Empty,
                ["logoUrl"] = ImageUrl(context, team.Logo),
                ["countryName"] = team.Country,
                ["tournamentName"] = team.TournamentName ?? string.Empty,
                ["level"] = team.Level,
                ["won"] = team.Won,
                ["loss"] = team.Loss,
                ["userInfo"] = new JsonObject
                {
                    ["userId"] = team.UserId,
                    ["isOnline"] = owner != null && owner.Token != null,
                    ["logoUrl"] = ownerLogoUrl,
                },
                ["isSentMatchInvite"] = false,
                ["isFriend"] = false,
                ["userLogoUrl"] = ownerLogoUrl,
                ["userName"] = owner == null ? string.Empty : (owner.DisplayName ?? string.Empty),
                ["isBot"] = team.IsBot,
            };
        }

        /// <summary>http://127.0.0.1:PORT/images/FILE, or "" when there is no file name.</summary>
        public static string ImageUrl(RpcContext context, string fileName)
        {
            return string.IsNullOrEmpty(fileName) ? string.Empty : context.FileUrl("images/" + fileName);
        }
    }
}
