// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Friendly matches: the invite (a bot's team accepts at once; a user's team answers with
    /// match/process-invite), the toss and role calls, readiness, quitting, and the match's log,
    /// key moments and statistics. MatchRunner plays the match and pushes its events; a handler
    /// that changes a match pulses the state lock so that the runner sees it.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>
        /// match/send-invite {teamId, token}: a team of a bot (or of no user) accepts at once and
        /// the match starts: {"status":"accepted", "teamId", "matchId"}; a user's team gets an
        /// invite to answer: {"status":"sent", "teamId"}.
        /// </summary>
        private JsonObject SendMatchInvite(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            TeamRecord rival = context.State.FindTeam(context.ParamInt("teamId", 0));
            if (rival == null)
                throw new RpcException("Unknown team");
            if (rival.TeamId == team.TeamId)
                throw new RpcException("A team cannot play itself");

            var reply = new JsonObject { ["teamId"] = rival.TeamId };
            if (!rival.IsBot && rival.UserId > 0)
            {
                context.State.Invites.Remove(FindInvite(context, team.TeamId, rival.TeamId));
                context.State.Invites.Add(new InviteRecord { FromTeamId = team.TeamId, ToTeamId = rival.TeamId, SentAt = DateTime.UtcNow });
                reply["status"] = "sent";
                return reply;
            }

            reply["status"] = "accepted";
            reply["matchId"] = StartMatch(context, team, rival).MatchId;
            TellInviteAccepted(context.Server, team, rival);
            return reply;
        }

        /// <summary>
        /// match/process-invite {teamId, token, status}: "accepted" starts the match the team of
        /// teamId invited the caller's team to (it hosts): {"matchId"}; "refused" / "denied"
        /// drops it and tells the inviter (match_friendly_invite_refused); "canceled" (or
        /// "refused" when only the caller has invited teamId) drops the caller's own invite to
        /// teamId.
        /// </summary>
        private JsonObject ProcessMatchInvite(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            int teamId = context.ParamInt("teamId", 0);
            string status = (context.Param("status") ?? string.Empty).Trim().ToLowerInvariant();

            // The quick match's cancel of the caller's own invite says "refused".
            bool ownInvite = FindInvite(context, teamId, team.TeamId) == null && FindInvite(context, team.TeamId, teamId) != null;
            if (status == "canceled" || status == "cancelled" || (ownInvite && (status == "refused" || status == "denied")))
            {
                context.State.Invites.Remove(FindInvite(context, team.TeamId, teamId));
                return new JsonObject();
            }

            InviteRecord invite = FindInvite(context, teamId, team.TeamId);
            if (invite == null)
                throw new RpcException("No invite from that team");
            context.State.Invites.Remove(invite);

            TeamRecord inviter = context.State.FindTeam(teamId);
            if (status == "accepted")
                return new JsonObject { ["matchId"] = StartMatch(context, inviter, team).MatchId };

            if (status == "refused" || status == "denied")
            {
                TellInviteRefused(context.Server, inviter, team);
                return new JsonObject();
            }

            throw new RpcException("Unknown invite status: " + status);
        }

        /// <summary>
        /// game-setup/check-coinside-chooser {matchId, token}: {"matchId", "coinSideChooserTeam"
        /// (teamId, name, won, lost, userInfo...), "isCoinSideChooser"}.
        /// </summary>
        private JsonObject CheckCoinSideChooser(RpcContext context)
        {
            MatchRecord match;
            MatchSide side = RequireMatchSide(context, out match);
            return new JsonObject
            {
                ["matchId"] = match.MatchId,
                ["coinSideChooserTeam"] = ReplyShapes.RivalTeam(context, match.SideOfTeam(match.ChooserTeamId).Team),
                ["isCoinSideChooser"] = side.Team.TeamId == match.ChooserTeamId,
            };
        }

        /// <summary>
        /// game-setup/coin-toss {matchId, token, coinSide ("heads"/"tails")}: the chooser's call;
        /// the coin lands: {"matchId", "tossResult" ("won"/"lost"), "coinSide", "landedSide",
        /// "coinSideChooserTeam"}. cointoss_result follows.
        /// </summary>
        private JsonObject CoinToss(RpcContext context)
        {
            MatchRecord match;
            MatchSide side = RequireMatchSide(context, out match);
            string coinSide = (context.Param("coinSide") ?? string.Empty).Trim().ToLowerInvariant();
            if (coinSide != "heads" && coinSide != "tails")
                throw new RpcException("coinSide must be heads or tails");
            if (side.Team.TeamId != match.ChooserTeamId)
                throw new RpcException("The other team calls the coin");
            if (match.CoinSide != null || match.Ended)
                throw new RpcException("The coin is already tossed");

            MatchPlay.CallCoin(context.State, match, coinSide);
            Monitor.PulseAll(context.State.Sync);
            return new JsonObject
            {
                ["matchId"] = match.MatchId,
                ["tossResult"] = match.TossWinnerTeamId == side.Team.TeamId ? "won" : "lost",
                ["coinSide"] = match.CoinSide,
                ["landedSide"] = match.LandedSide,
                ["coinSideChooserTeam"] = ReplyShapes.RivalTeam(context, side.Team),
            };
        }

        /// <summary>
        /// game-setup/choose-bat-field {matchId, token, teamRole ("bat"/"field")}: the toss
        /// winner's choice: {"matchId", "teamRoleForChooserTeam", "teamRoleForRivalTeam"}.
        /// cointoss_teamside_choosen follows.
        /// </summary>
        private JsonObject ChooseBatField(RpcContext context)
        {
            MatchRecord match;
            MatchSide side = RequireMatchSide(context, out match);
            string role = (context.Param("teamRole") ?? string.Empty).Trim().ToLowerInvariant();
            if (role != "bat" && role != "field")
                throw new RpcException("teamRole must be bat or field");
            if (match.TossWinnerTeamId == 0)
                throw new RpcException("The coin is not tossed yet");
            if (side.Team.TeamId != match.TossWinnerTeamId)
                throw new RpcException("The toss winner chooses");
            if (match.WinnerRole != null || match.Ended)
                throw new RpcException("The role is already chosen");

            MatchPlay.ChooseRole(match, role);
            Monitor.PulseAll(context.State.Sync);
            return new JsonObject
            {
                ["matchId"] = match.MatchId,
                ["teamRoleForChooserTeam"] = MatchPlay.RoleOf(side),
                ["teamRoleForRivalTeam"] = MatchPlay.RoleOf(match.Other(side)),
            };
        }

        /// <summary>
        /// game-setup/set-ready-to-match {matchId, token?}: the caller's side is ready (to start,
        /// or for the next over); {}. The ready events follow.
        /// </summary>
        private JsonObject SetReadyToMatch(RpcContext context)
        {
            MatchRecord match;
            MatchSide side = RequireMatchSide(context, out match);
            side.Ready = true;
            Monitor.PulseAll(context.State.Sync);
            return new JsonObject();
        }

        /// <summary>
        /// quit-from-match {matchId, token}: the caller leaves, and the match is won by the other
        /// side; {}. Against a user still in, that user is sent opponent_left_match and the match
        /// plays on to its end (finished to both); otherwise it ends now, and finished follows.
        /// </summary>
        private JsonObject QuitFromMatch(RpcContext context)
        {
            MatchRecord match;
            MatchSide side = RequireMatchSide(context, out match);
            side.Left = true;
            MatchSide other = match.Other(side);
            if (other.IsBot || other.Left)
                MatchPlay.Finish(match, side);
            else
                MatchRunner.Push(context.Server, match, other, "opponent_left_match", new JsonObject { ["matchId"] = match.MatchId });
            Monitor.PulseAll(context.State.Sync);
            return new JsonObject();
        }

        /// <summary>
        /// init-match-info {rivalTeamId, token}: {"matchInfo": InitNewMatchInfo {matchId,
        /// startedAt, rivalTeamInfo}} of the caller's latest match against that team (any team
        /// when 0).
        /// </summary>
        private JsonObject InitMatchInfo(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            int rivalTeamId = context.ParamInt("rivalTeamId", 0);
            for (int i = context.State.Matches.Count - 1; i >= 0; i--)
            {
                MatchRecord match = context.State.Matches[i];
                MatchSide side = match.SideOfUser(user.UserId);
                if (side == null)
                    continue;

                MatchSide rival = match.Other(side);
                if (rivalTeamId > 0 && rival.Team.TeamId != rivalTeamId)
                    continue;

                return new JsonObject
                {
                    ["matchInfo"] = new JsonObject
                    {
                        ["matchId"] = match.MatchId,
                        ["startedAt"] = Json.Date(match.StartedAt),
                        ["rivalTeamInfo"] = ReplyShapes.RivalTeam(context, rival.Team),
                    },
                };
            }

            throw new RpcException("No match with that team");
        }

        /// <summary>get-match-log-result {matchLogId, token}: the ball's ThrowBallResult.</summary>
        private JsonObject GetMatchLogResult(RpcContext context)
        {
            context.RequireUser();
            return BallResult(context, context.ParamInt("matchLogId", 0));
        }

        /// <summary>match-key-moment {matchKeyMomentId, token}: the ball's ThrowBallResult (a ball's key-moment id is its log id).</summary>
        private JsonObject MatchKeyMoment(RpcContext context)
        {
            context.RequireUser();
            return BallResult(context, context.ParamInt("matchKeyMomentId", 0));
        }

        /// <summary>
        /// get-match-statistics {matchId, token}: {"matchInfo":{matchId, league, startedAt,
        /// finishedAt}, "hostTeamInfo", "guestTeamInfo" (TeamStatisticsData), "matchKeyMoments"
        /// (LastOverItems of the balls that were not plain runs)} of any match (the play-off's
        /// too).
        /// </summary>
        private JsonObject GetMatchStatistics(RpcContext context)
        {
            context.RequireUser();
            MatchRecord match = context.State.FindMatch(context.ParamInt("matchId", 0));
            if (match == null)
                throw new RpcException("Unknown match");
            var moments = new JsonArray();
            foreach (JsonObject ball in match.Balls)
            {
                if (Json.Text(ball["keyMoment"]?["momentType"]) != "Runs")
                    moments.Add(ball.DeepClone());
            }

            return new JsonObject
            {
                ["matchInfo"] = new JsonObject
                {
                    ["matchId"] = match.MatchId,
                    ["league"] = match.League ?? "Friendly",
                    ["startedAt"] = Json.Date(match.StartedAt),
                    ["finishedAt"] = match.Ended ? Json.Date(match.FinishedAt) : string.Empty,
                },
                ["hostTeamInfo"] = ReplyShapes.TeamStatistics(context, match, match.Host),
                ["guestTeamInfo"] = ReplyShapes.TeamStatistics(context, match, match.Guest),
                ["matchKeyMoments"] = moments,
            };
        }

        /// <summary>A new match of the two teams (the first hosts), played by its runner.</summary>
        private static MatchRecord StartMatch(RpcContext context, TeamRecord host, TeamRecord guest)
        {
            MatchRecord match = context.State.CreateMatch(host, guest);
            Monitor.PulseAll(context.State.Sync);
            MatchRunner.Start(context.Server, match);
            return match;
        }

        private static InviteRecord FindInvite(RpcContext context, int fromTeamId, int toTeamId)
        {
            foreach (InviteRecord invite in context.State.Invites)
            {
                if (invite.FromTeamId == fromTeamId && invite.ToTeamId == toTeamId)
                    return invite;
            }

            return null;
        }

        /// <summary>The caller's side in the match of the matchId parameter; refuses an unknown match or one the caller does not play.</summary>
        private static MatchSide RequireMatchSide(RpcContext context, out MatchRecord match)
        {
            UserRecord user = context.RequireUser();
            match = context.State.FindMatch(context.ParamInt("matchId", 0));
            if (match == null)
                throw new RpcException("Unknown match");

            MatchSide side = match.SideOfUser(user.UserId);
            if (side == null)
                throw new RpcException("Not a match of the user");
            return side;
        }

        private static JsonObject BallResult(RpcContext context, int ballId)
        {
            JsonObject ball = context.State.FindBall(ballId);
            if (ball == null)
                throw new RpcException("Unknown ball");
            return (JsonObject)ball["result"].DeepClone();
        }
    }
}
