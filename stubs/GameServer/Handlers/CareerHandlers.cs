// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The career's team search (the friendly tab and the game menu's quick match), the play-off
    /// brackets of the league (State/PlayOff.cs) and the friendly invites' notices to the users.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>
        /// find-teams {page, limit, searchType (ETeamsSearchType name), onlineStatus (EPlayerStatus
        /// name), token}: {"teams":[TeamInfo], "_meta":{totalCount, pageCount, currentPage,
        /// perPage}}: the other teams (a bot's team is always online), of the online status asked,
        /// NearMyLevels those within one level of the caller's, JustJoined the newest first,
        /// Rankings by wins; every other type all of them; isFriend flags the caller's friends
        /// (users.json friendIds; the client keeps those for its friends list). isSentMatchInvite marks a team the
        /// caller's invite waits on.
        /// </summary>
        private JsonObject FindTeams(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            string searchType = context.Param("searchType") ?? string.Empty;
            string onlineStatus = context.Param("onlineStatus") ?? string.Empty;
            var found = new List<TeamRecord>();
            foreach (TeamRecord other in context.State.Teams)
            {
                bool online = IsOnline(context, other);
                if (other.TeamId == team.TeamId || (onlineStatus == "Online" && !online) || (onlineStatus == "Offline" && online))
                    continue;
                if (searchType == "NearMyLevels" && Math.Abs(other.Level - team.Level) > 1)
                    continue;
                found.Add(other);
            }

            if (searchType == "JustJoined")
                found.Reverse();
            else if (searchType == "Rankings")
                found.Sort((a, b) => b.Won != a.Won ? b.Won.CompareTo(a.Won) : a.Loss.CompareTo(b.Loss));

            int limit = Math.Max(1, context.ParamInt("limit", 20));
            int page = Math.Max(1, context.ParamInt("page", 1));
            var teams = new JsonArray();
            for (int i = (page - 1) * limit; i < found.Count && i < page * limit; i++)
            {
                JsonObject info = ReplyShapes.TeamInfo(context, found[i]);
                info["userInfo"]["isOnline"] = IsOnline(context, found[i]);
                info["isSentMatchInvite"] = FindInvite(context, team.TeamId, found[i].TeamId) != null;
                info["isFriend"] = context.RequireUser().FriendIds.Contains(found[i].UserId);
                teams.Add(info);
            }

            return new JsonObject
            {
                ["teams"] = teams,
                ["_meta"] = PageMeta(found.Count, page, limit),
            };
        }

        /// <summary>A list reply's paging (MetaInfo): {totalCount, pageCount, currentPage, perPage}.</summary>
        private static JsonObject PageMeta(int totalCount, int page, int limit)
        {
            return new JsonObject
            {
                ["totalCount"] = totalCount,
                ["pageCount"] = (totalCount + limit - 1) / limit,
                ["currentPage"] = page,
                ["perPage"] = limit,
            };
        }

        /// <summary>
        /// The play-off reply {"leaders_net":{ROUND:[CareerPlayOffItem]}, "loosers_net":{...}} of
        /// the team's league: its finished matches with their scores and match ids (for the
        /// statistics), the coming ones with their time.
        /// </summary>
        private static JsonObject PlayOffNets(RpcContext context, TeamRecord team)
        {
            var reply = new JsonObject { ["leaders_net"] = new JsonObject(), ["loosers_net"] = new JsonObject() };
            PlayOff playOff = context.Server.PlayOff;
            if (playOff == null || playOff.LeagueId != team.LeagueId)
                return reply;

            foreach (PlayOffRound round in playOff.Rounds)
            {
                var items = new JsonArray();
                foreach (PlayOffMatch match in round.Matches)
                    items.Add(PlayOffItem(context, match));
                reply[round.Net][round.Name] = items;
            }

            return reply;
        }

        /// <summary>A CareerPlayOffItem (002): the two teams, and the score or the time.</summary>
        private static JsonObject PlayOffItem(RpcContext context, PlayOffMatch match)
        {
            MatchRecord played = match.Played;
            var item = new JsonObject
            {
                ["hostTeamId"] = match.Host.TeamId,
                ["hostTeamName"] = match.Host.Name,
                ["hostTeamLogoUrl"] = ReplyShapes.ImageUrl(context, match.Host.Logo),
                ["guestTeamId"] = match.Guest.TeamId,
                ["guestTeamName"] = match.Guest.Name,
                ["guestTeamLogoUrl"] = ReplyShapes.ImageUrl(context, match.Guest.Logo),
                ["isFinished"] = played != null,
                ["scheduledTime"] = Json.Date(played == null ? match.Time : played.StartedAt),
            };
            if (played == null)
                return item;

            item["matchId"] = played.MatchId;
            item["hostTeamWon"] = played.WinnerTeamId == match.Host.TeamId;
            item["firstBattingTeamId"] = played.BattingSide(1).Team.TeamId;
            item["hostTeamPointsRuns"] = played.Host.Runs;
            item["hostTeamPointsWickets"] = played.Host.Wickets;
            item["guestTeamPointsRuns"] = played.Guest.Runs;
            item["guestTeamPointsWickets"] = played.Guest.Wickets;
            return item;
        }

        /// <summary>A bot's team is always online; a user's while the user is signed in.</summary>
        private static bool IsOnline(RpcContext context, TeamRecord team)
        {
            UserRecord owner = context.State.FindUser(team.UserId);
            return team.IsBot || (owner != null && owner.Token != null);
        }

        /// <summary>
        /// The invite of the team of inviterTeamId was accepted by the team that played it: the
        /// inviter's users are told (match_friendly_invite_accepted {senderInfo{teamId, name}}).
        /// </summary>
        internal static void TellInviteAccepted(StandInServer server, TeamRecord inviter, TeamRecord accepter)
        {
            server.PushEvent(inviter.UserId.ToString(), NotificationsChannel, "match_friendly_invite_accepted", SenderInfo(accepter));
        }

        /// <summary>match_friendly_invite_refused to the inviter, on the match channel (the invite lists) and its notices (a message).</summary>
        internal static void TellInviteRefused(StandInServer server, TeamRecord inviter, TeamRecord refuser)
        {
            server.PushEvent(inviter.UserId.ToString(), MatchRunner.Channel, "match_friendly_invite_refused", SenderInfo(refuser));
            server.PushEvent(inviter.UserId.ToString(), NotificationsChannel, "match_friendly_invite_refused", SenderInfo(refuser));
        }

        /// <summary>
        /// What another user (userId) does, as the operator's console lines say
        /// (Console/OtherUserLines.cs): "online" / "offline" signs the user in / out (user_online /
        /// user_offline {userId} to every connection); "invite" is the user's team's invite to team
        /// teamId (match_friendly_invite_new {senderInfo{teamId, name, logoUrl}} to its user);
        /// "accept" / "refuse" answers the latest invite to the user's team (the match starts, the
        /// inviter hosting, and match_friendly_invite_accepted; or match_friendly_invite_refused).
        /// Returns what was done, or why not. Under the state lock.
        /// </summary>
        internal static string OtherUser(StandInServer server, string action, int userId, int teamId)
        {
            var context = new RpcContext(server, "console", null, null);
            UserRecord user = context.State.FindUser(userId);
            TeamRecord team = context.State.FindTeamOfUser(userId);
            if (user == null || team == null)
                return "No user " + userId + " with a team";

            switch (action)
            {
                case "online":
                case "offline":
                    user.Token = action == "online" ? context.State.IssueToken(user) : null;
                    server.PushEventToAll(NotificationsChannel, "user_" + action, new JsonObject { ["userId"] = userId });
                    return user.DisplayName + " is " + action;
                case "invite":
                    TeamRecord rival = context.State.FindTeam(teamId);
                    if (rival == null || rival == team)
                        return "No other team " + teamId;
                    context.State.Invites.Remove(FindInvite(context, team.TeamId, teamId));
                    context.State.Invites.Add(new InviteRecord { FromTeamId = team.TeamId, ToTeamId = teamId, SentAt = DateTime.UtcNow });
                    server.PushEvent(rival.UserId.ToString(), NotificationsChannel, "match_friendly_invite_new", SenderInfo(team, ReplyShapes.ImageUrl(context, team.Logo)));
                    return team.Name + " invites " + rival.Name;
                case "accept":
                case "refuse":
                    InviteRecord invite = null;
                    foreach (InviteRecord sent in context.State.Invites)
                        invite = sent.ToTeamId == team.TeamId ? sent : invite;
                    if (invite == null)
                        return "No invite to " + team.Name;
                    context.State.Invites.Remove(invite);
                    TeamRecord inviter = context.State.FindTeam(invite.FromTeamId);
                    if (action == "refuse")
                    {
                        TellInviteRefused(server, inviter, team);
                        return team.Name + " refuses the invite of " + inviter.Name;
                    }

                    MatchRecord match = StartMatch(context, inviter, team);
                    TellInviteAccepted(server, inviter, team);
                    return team.Name + " accepts the invite of " + inviter.Name + ": match " + match.MatchId;
            }

            throw new ArgumentException("Unknown action: " + action);
        }

        /// <summary>An invite event's data: {"senderInfo":{teamId, name, logoUrl}} of the team that sends it.</summary>
        internal static JsonObject SenderInfo(TeamRecord team, string logoUrl = "")
        {
            return new JsonObject { ["senderInfo"] = new JsonObject { ["teamId"] = team.TeamId, ["name"] = team.Name, ["logoUrl"] = logoUrl } };
        }
    }
}
