// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The user's own data: user and profile info, avatars, frames, trophies, achievements,
    /// options, push registration, the menu's mark counters and the loading hints.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>get-user-info {userId?, token}: UserInfo of that user, else of the token's.</summary>
        private JsonObject GetUserInfo(RpcContext context)
        {
            return ReplyShapes.UserInfo(context, UserOfParam(context, "userId"));
        }

        /// <summary>get-profile-info {userId?, token}: ProfileUserData of that user, else of the token's.</summary>
        private JsonObject GetProfileInfo(RpcContext context)
        {
            return ReplyShapes.ProfileData(context, UserOfParam(context, "userId"));
        }

        /// <summary>
        /// get-available-avatars {token}: {"boughtAvatars":[...], "stockAvatars":[...]}: the
        /// catalogue's avatars the user bought, and the others.
        /// </summary>
        private JsonObject GetAvailableAvatars(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            var bought = new JsonArray();
            var stock = new JsonArray();
            foreach (JsonObject avatar in context.State.Catalog.Avatars)
            {
                bool owned = user.BoughtAvatarIds.Contains(Json.Int(avatar["avatarId"], 0));
                (owned ? bought : stock).Add(ReplyShapes.Avatar(context, avatar));
            }

            return new JsonObject { ["boughtAvatars"] = bought, ["stockAvatars"] = stock };
        }

        /// <summary>get-available-frames {token}: {"avatarFrames":[UserFrameInfo...]}, owned ones with their bought id.</summary>
        private JsonObject GetAvailableFrames(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            var frames = new JsonArray();
            foreach (JsonObject frame in context.State.Catalog.Frames)
                frames.Add(ReplyShapes.Frame(user, frame));
            return new JsonObject { ["avatarFrames"] = frames };
        }

        /// <summary>
        /// get-profile-trophies {status, teamId?, token}: {"trophies":[ProfileTrophyData...]}:
        /// every trophy of the catalogue, completed when the team's user (else the token's) won it.
        /// </summary>
        private JsonObject GetProfileTrophies(RpcContext context)
        {
            UserRecord user = UserOfTeamParam(context);
            var trophies = new JsonArray();
            foreach (JsonObject trophy in context.State.Catalog.Trophies)
                trophies.Add(ReplyShapes.Trophy(context, user, trophy));
            return new JsonObject { ["trophies"] = trophies };
        }

        /// <summary>get-user-achievements {teamId?, token}: {"achievements":[ProfileAchievementItem...]} of the team's user, else the token's.</summary>
        private JsonObject GetUserAchievements(RpcContext context)
        {
            UserRecord user = UserOfTeamParam(context);
            var achievements = new JsonArray();
            foreach (JsonObject achievement in context.State.Catalog.Achievements)
                achievements.Add(ReplyShapes.Achievement(user, achievement));
            return new JsonObject { ["achievements"] = achievements };
        }

        /// <summary>get-user-options {token}: the two notification switches.</summary>
        private JsonObject GetUserOptions(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            return new JsonObject
            {
                ["disablePushNotifications"] = user.DisablePushNotifications,
                ["disableMatchResultNotifications"] = user.DisableMatchResultNotifications,
            };
        }

        /// <summary>
        /// set-user-options {options (JSON text {"disablePushNotifications","disableMatchResultNotifications"}), token}:
        /// sets the switches present.
        /// </summary>
        private JsonObject SetUserOptions(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            var options = context.ParamJson("options") as JsonObject;
            if (options == null)
                throw new RpcException("No options");

            user.DisablePushNotifications = Json.Bool(options["disablePushNotifications"], user.DisablePushNotifications);
            user.DisableMatchResultNotifications = Json.Bool(options["disableMatchResultNotifications"], user.DisableMatchResultNotifications);
            return new JsonObject();
        }

        /// <summary>register-push-notification {deviceId, pushRegistrationId, token}: remembers the device's push id.</summary>
        private JsonObject RegisterPushNotification(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            string deviceId = context.Param("deviceId");
            if (string.IsNullOrWhiteSpace(deviceId))
                throw new RpcException("No device id");
            user.PushRegistrations[deviceId] = context.Param("pushRegistrationId") ?? string.Empty;
            return new JsonObject();
        }

        /// <summary>
        /// update-mark-counters {token}: the menu's badges, counted from the state: training =
        /// free training grounds, hospital = injured players, stadium = building upgrades ready
        /// to apply, mailbox = 0 (the stand-in keeps no mail), finance = sponsor contracts offered.
        /// </summary>
        private JsonObject UpdateMarkCounters(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            TeamRecord team = context.State.FindTeamOfUser(user.UserId);
            int freeGrounds = 0;
            int injured = 0;
            int ready = 0;
            var readyByType = new Dictionary<string, int>();
            if (team != null)
            {
                int campLevel = context.State.Building(team, BuildingTypes.TrainingCamp).Level;
                foreach (JsonObject ground in context.State.Catalog.TrainingGrounds)
                {
                    if (Json.Text(ReplyShapes.TrainingSlot(context, team, campLevel, ground)["status"]) == "free")
                        freeGrounds++;
                }

                foreach (PlayerRecord player in context.State.PlayersOfTeam(team.TeamId))
                {
                    if (player.IsInjured)
                        injured++;
                }

                foreach (string type in BuildingTypes.All)
                {
                    bool isReady = Json.Bool(ReplyShapes.Building(context, team, type)["isReadyToApply"], false);
                    readyByType[type] = isReady ? 1 : 0;
                    ready += isReady ? 1 : 0;
                }
            }

            int readyStadium, readyHospital, readyTraining;
            readyByType.TryGetValue(BuildingTypes.Stadium, out readyStadium);
            readyByType.TryGetValue(BuildingTypes.Hospital, out readyHospital);
            readyByType.TryGetValue(BuildingTypes.TrainingCamp, out readyTraining);
            return new JsonObject
            {
                ["finance"] = OfferedContracts(user),
                ["training"] = freeGrounds,
                ["mailbox"] = new JsonObject
                {
                    ["finance"] = UnreadLetters(context.State, user.UserId, "Finance"),
                    ["news"] = UnreadLetters(context.State, user.UserId, "News"),
                    ["offers"] = UnreadLetters(context.State, user.UserId, "Offers"),
                    ["stadium"] = UnreadLetters(context.State, user.UserId, "Stadium"),
                    ["team"] = UnreadLetters(context.State, user.UserId, "Team"),
                },
                ["hospital"] = new JsonObject { ["total"] = injured, ["health"] = injured, ["morale"] = 0 },
                ["stadium"] = new JsonObject
                {
                    ["total"] = ready,
                    ["stadium"] = readyStadium,
                    ["hospital"] = readyHospital,
                    ["training"] = readyTraining,
                },
            };
        }

        /// <summary>get-loading-hints {token}: {"hints":[{"text"}...]} from hints.json.</summary>
        private JsonObject GetLoadingHints(RpcContext context)
        {
            var hints = new JsonArray();
            foreach (string hint in context.State.Catalog.Hints)
                hints.Add(new JsonObject { ["text"] = hint });
            return new JsonObject { ["hints"] = hints };
        }

        /// <summary>The user named by the parameter (a user id), else the token's user.</summary>
        private static UserRecord UserOfParam(RpcContext context, string key)
        {
            int userId = context.ParamInt(key, -1);
            if (userId <= 0)
                return context.RequireUser();

            UserRecord user = context.State.FindUser(userId);
            if (user == null)
                throw new RpcException("Unknown user");
            return user;
        }

        /// <summary>The user of the team named by "teamId", else the token's user.</summary>
        private static UserRecord UserOfTeamParam(RpcContext context)
        {
            UserRecord self = context.RequireUser();
            int teamId = context.ParamInt("teamId", -1);
            if (teamId <= 0)
                return self;

            TeamRecord team = context.State.FindTeam(teamId);
            if (team == null)
                throw new RpcException("Unknown team");
            return context.State.FindUser(team.UserId) ?? new UserRecord { UserId = 0 };
        }
    }
}
