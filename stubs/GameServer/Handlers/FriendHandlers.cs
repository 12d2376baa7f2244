// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Friends: the user's friends (users.json "friendIds"), the Facebook friends of an access
    /// token's account (facebook.json) and the Facebook ids invited, which move the InviteFriend
    /// daily quests on.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>
        /// get-friends-list {token}: {"friends":[{userId, email, displayName, isOnline,
        /// registrationStatus, loginMethod, isConfirmed, teamInfo}]}; the client reads the
        /// friend's ProfileUserInfo from teamInfo as well, so it carries frameInfo and experienceInfo.
        /// </summary>
        private JsonObject GetFriendsList(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            var friends = new JsonArray();
            foreach (int friendId in user.FriendIds)
            {
                UserRecord friend = context.State.FindUser(friendId);
                TeamRecord team = friend == null ? null : context.State.FindTeamOfUser(friendId);
                if (team == null)
                    continue;
                JsonObject item = ReplyShapes.BaseUserInfo(friend);
                JsonObject teamInfo = ReplyShapes.TeamInfo(context, team);
                JsonObject profile = ReplyShapes.ProfileUserInfo(context, friend);
                teamInfo["frameInfo"] = profile["frameInfo"].DeepClone();
                teamInfo["experienceInfo"] = profile["experienceInfo"].DeepClone();
                item["teamInfo"] = teamInfo;
                friends.Add(item);
            }

            return new JsonObject { ["friends"] = friends };
        }

        /// <summary>
        /// get-facebook-friends {facebookAccessToken, token}: {"facebookFriends":[FriendInfo
        /// {facebookInfo, user, profile, team, isFriend}], "facebookFriendInvitationPost":{name,
        /// message}}: each Facebook friend of the token's account; one who plays is a friend with
        /// his user, profile and team, the others are to invite. An unknown token is refused.
        /// </summary>
        private JsonObject GetFacebookFriends(RpcContext context)
        {
            context.RequireUser();
            JsonObject account = context.State.FacebookAccountByToken(context.Param("facebookAccessToken"));
            if (account == null)
                throw new RpcException("Invalid Facebook access token");

            var friends = new JsonArray();
            foreach (JsonNode id in account["friends"] as JsonArray ?? new JsonArray())
            {
                JsonObject friendAccount = Catalog.Find(context.State.FacebookAccounts, "facebookId", Json.Text(id));
                if (friendAccount == null)
                    continue;
                string avatar = Json.Text(friendAccount["avatar"]);
                var item = new JsonObject
                {
                    ["facebookInfo"] = new JsonObject
                    {
                        ["id"] = Json.Text(id),
                        ["name"] = Json.Text(friendAccount["name"]) ?? string.Empty,
                        ["shortName"] = Json.Text(friendAccount["shortName"]) ?? string.Empty,
                        ["avatarUrl"] = ReplyShapes.ImageUrl(context, avatar),
                        ["isSilhouette"] = string.IsNullOrEmpty(avatar),
                    },
                };
                UserRecord player = context.State.FindUserByFacebookId(Json.Text(id));
                TeamRecord team = player == null ? null : context.State.FindTeamOfUser(player.UserId);
                item["isFriend"] = team != null;
                if (team != null)
                {
                    item["user"] = ReplyShapes.BaseUserInfo(player);
                    item["profile"] = ReplyShapes.ProfileUserInfo(context, player);
                    item["team"] = ReplyShapes.TeamInfo(context, team);
                }

                friends.Add(item);
            }

            return new JsonObject
            {
                ["facebookFriends"] = friends,
                ["facebookFriendInvitationPost"] = new JsonObject
                {
                    ["name"] = "Cricket manager",
                    ["message"] = (Json.Text(account["name"]) ?? "A friend") + " invites you to play",
                },
            };
        }

        /// <summary>
        /// send-friend-ids {ids [Facebook id...], token}: the ids are invited; each new one is a
        /// progress point of today's InviteFriend quests (daily_quest_progress pushed).
        /// </summary>
        private JsonObject SendFriendIds(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            int invited = 0;
            foreach (JsonNode id in context.ParamJson("ids") as JsonArray ?? new JsonArray())
            {
                string text = Json.Text(id);
                if (!string.IsNullOrEmpty(text) && !user.InvitedFacebookIds.Contains(text))
                {
                    user.InvitedFacebookIds.Add(text);
                    invited++;
                }
            }

            AddQuestProgress(context, user, "InviteFriend", invited);
            return new JsonObject();
        }

        /// <summary>
        /// Adds progress points to the user's quests of today of that EDailyquestSectionType and
        /// pushes daily_quest_progress (the whole DailyQuestInfo) on notifications.* when any moved.
        /// </summary>
        private void AddQuestProgress(RpcContext context, UserRecord user, string sectionType, int points)
        {
            RollDailyQuests(user);
            bool moved = false;
            foreach (JsonObject quest in context.State.Catalog.DailyQuests)
            {
                if (points <= 0 || Json.Text(quest["sectionType"]) != sectionType)
                    continue;
                int id = Json.Int(quest["questId"], 0);
                int progress;
                user.QuestProgress.TryGetValue(id, out progress);
                user.QuestProgress[id] = progress + points;
                moved = true;
            }

            if (moved)
                context.Server.PushEvent(user.UserId.ToString(CultureInfo.InvariantCulture), NotificationsChannel,
                    "daily_quest_progress", GetDailyQuestInfo(context));
        }
    }
}
