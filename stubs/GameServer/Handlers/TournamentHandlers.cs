// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The team's league (tournaments.json "leagues"; a team's leagueId): its table from the
    /// teams' wins and losses and its group-stage schedule. The stand-in plays no league matches
    /// (only friendlies, Handlers/MatchHandlers.cs); its play-off is played out when it starts
    /// (State/PlayOff.cs).
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        private const int cPointsForWin = 2;
        private const int cMatchHourUtc = 18;

        /// <summary>
        /// get-current-tournament-info {token}: {"type":"Group", "tournamentInfo":{"league":{id,
        /// name, level}}} of the team's league (no league object when the team has none).
        /// </summary>
        private JsonObject GetCurrentTournamentInfo(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            JsonObject league = context.State.Catalog.FindLeague(team.LeagueId);
            var info = new JsonObject();
            if (league != null)
                info["league"] = ReplyShapes.League(league);
            return new JsonObject { ["type"] = "Group", ["tournamentInfo"] = info };
        }

        /// <summary>
        /// get-tournament-statistics {token}: {"tournamentInfo":{id, name, league}, "stats":[{teamInfo,
        /// playedMatches (won + lost), points (2 a win)}]}, the league's teams by points.
        /// </summary>
        private JsonObject GetTournamentStatistics(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            JsonObject league = context.State.Catalog.FindLeague(team.LeagueId);
            List<TeamRecord> teams = LeagueTeams(context, team);
            teams.Sort((a, b) => b.Won != a.Won ? b.Won.CompareTo(a.Won) : a.Loss.CompareTo(b.Loss));

            var stats = new JsonArray();
            foreach (TeamRecord member in teams)
            {
                stats.Add(new JsonObject
                {
                    ["teamInfo"] = ReplyShapes.TeamInfo(context, member),
                    ["playedMatches"] = member.Won + member.Loss,
                    ["points"] = member.Won * cPointsForWin,
                });
            }

            var info = new JsonObject
            {
                ["id"] = team.LeagueId,
                ["name"] = team.TournamentName ?? string.Empty,
            };
            if (league != null)
                info["league"] = ReplyShapes.League(league);
            return new JsonObject { ["tournamentInfo"] = info, ["stats"] = stats };
        }

        /// <summary>
        /// get-scheduled-matches {token}: {"tournamentType":"Group", "matches":{"DATE":[{"matchInfo":
        /// ScheduledMatchInfo}]}}: the team's coming group matches, one a day at 18:00 UTC from
        /// tomorrow, against each other team of its league in turn (host and guest alternate).
        /// </summary>
        private JsonObject GetScheduledMatches(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            var matches = new JsonObject();
            DateTime day = DateTime.UtcNow.Date.AddDays(1);
            int round = 0;
            foreach (TeamRecord rival in LeagueTeams(context, team))
            {
                if (rival.TeamId == team.TeamId)
                    continue;

                DateTime time = day.AddDays(round).AddHours(cMatchHourUtc);
                TeamRecord host = round % 2 == 0 ? team : rival;
                TeamRecord guest = host == team ? rival : team;
                matches[time.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)] = new JsonArray
                {
                    new JsonObject
                    {
                        ["matchInfo"] = new JsonObject
                        {
                            ["matchTime"] = Json.Date(time),
                            ["hostInfo"] = MatchTeam(context, host),
                            ["hostTeamLogoUrl"] = ReplyShapes.ImageUrl(context, host.Logo),
                            ["guestInfo"] = MatchTeam(context, guest),
                            ["guestTeamLogoUrl"] = ReplyShapes.ImageUrl(context, guest.Logo),
                            ["matchType"] = "Group",
                        },
                    },
                };
                round++;
            }

            return new JsonObject { ["tournamentType"] = "Group", ["matches"] = matches };
        }

        /// <summary>get-play-off-matches {token}: {"leaders_net":{ROUND:[CareerPlayOffItem]}, "loosers_net":{...}}: the play-off of the team's league (Handlers/CareerHandlers.cs).</summary>
        private JsonObject GetPlayOffMatches(RpcContext context)
        {
            return PlayOffNets(context, RequireTeam(context));
        }

        /// <summary>The teams of the team's league (only the team when it has none).</summary>
        private static List<TeamRecord> LeagueTeams(RpcContext context, TeamRecord team)
        {
            if (team.LeagueId <= 0)
                return new List<TeamRecord> { team };
            return context.State.TeamsOfLeague(team.LeagueId);
        }

        /// <summary>MatchTeamInfo (002) of a team before the match.</summary>
        private static JsonObject MatchTeam(RpcContext context, TeamRecord team)
        {
            return new JsonObject
            {
                ["teamId"] = team.TeamId,
                ["teamName"] = team.Name,
                ["teamLogoUrl"] = ReplyShapes.ImageUrl(context, team.Logo),
                ["isBot"] = team.IsBot,
            };
        }
    }
}
