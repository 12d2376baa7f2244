// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The play-off of one league (Data/playoff.json): its rounds in the leaders' and the losers'
    /// nets. A round that names its matches was played playedDaysAgo days ago: each match is
    /// played out from overs.json when the stand-in starts (the host calls heads, the toss winner
    /// bats) and kept as a finished match with its statistics. A round that names none is
    /// to come inDays days on at 18:00 UTC, between the winners (from "winners") or the losers
    /// (from "losers") of the leaders' round before it.
    /// </summary>
    internal sealed class PlayOff
    {
        public int LeagueId;
        public List<PlayOffRound> Rounds = new List<PlayOffRound>();

        /// <summary>Reads and plays the play-off; null when the data folder has no playoff.json.</summary>
        public static PlayOff Load(StandInServer server, string dataFolder)
        {
            string path = Path.Combine(dataFolder, "playoff.json");
            if (!File.Exists(path))
                return null;

            JsonObject data = (JsonObject)JsonNode.Parse(File.ReadAllText(path));
            var playOff = new PlayOff { LeagueId = Json.Int(data["leagueId"], 0) };
            var context = new RpcContext(server, "play-off", null, null);
            GameState state = server.State;
            var winners = new List<TeamRecord>();
            var losers = new List<TeamRecord>();
            foreach (string net in new[] { "leaders_net", "loosers_net" })
            {
                foreach (JsonNode node in data[net] as JsonArray ?? new JsonArray())
                {
                    var round = new PlayOffRound { Net = net, Name = Json.Text(node["round"]) };
                    JsonArray pairs = node["matches"] as JsonArray;
                    if (pairs == null)
                    {
                        List<TeamRecord> teams = Json.Text(node["from"]) == "losers" ? losers : winners;
                        DateTime time = DateTime.UtcNow.Date.AddDays(Json.Int(node["inDays"], 1)).AddHours(18);
                        for (int i = 0; i + 1 < teams.Count; i += 2)
                            round.Matches.Add(new PlayOffMatch { Host = teams[i], Guest = teams[i + 1], Time = time });
                    }
                    else
                    {
                        var roundWinners = new List<TeamRecord>();
                        var roundLosers = new List<TeamRecord>();
                        DateTime playedAt = DateTime.UtcNow.AddDays(-Json.Int(node["playedDaysAgo"], 1));
                        foreach (JsonNode pair in pairs)
                        {
                            MatchRecord played = PlayOut(context, state.FindTeam(Json.Int(pair[0], 0)), state.FindTeam(Json.Int(pair[1], 0)), playedAt);
                            played.League = Json.Text(data["league"]);
                            round.Matches.Add(new PlayOffMatch { Host = played.Host.Team, Guest = played.Guest.Team, Played = played });
                            bool hostWon = played.WinnerTeamId != played.Guest.Team.TeamId;
                            roundWinners.Add(hostWon ? played.Host.Team : played.Guest.Team);
                            roundLosers.Add(hostWon ? played.Guest.Team : played.Host.Team);
                        }

                        if (net == "leaders_net")
                        {
                            winners = roundWinners;
                            losers = roundLosers;
                        }
                    }

                    playOff.Rounds.Add(round);
                }
            }

            return playOff;
        }

        /// <summary>
        /// A match of the two teams played out at once, over by over as MatchRunner plays one,
        /// finished at the time given. It does not count in the teams' wins and losses (the
        /// league's table is the seed's).
        /// </summary>
        private static MatchRecord PlayOut(RpcContext context, TeamRecord host, TeamRecord guest, DateTime playedAt)
        {
            MatchRecord match = context.State.CreateMatch(host, guest);
            MatchPlay.CallCoin(context.State, match, "heads");
            MatchPlay.ChooseRole(match, "bat");
            while (!MatchPlay.IsPlayedOut(match))
                MatchPlay.PlayOver(context, match);

            match.Ended = true;
            match.Phase = MatchPhases.Finished;
            match.StartedAt = playedAt;
            match.FinishedAt = playedAt.AddMinutes(40);
            if (match.Host.Runs != match.Guest.Runs)
                match.WinnerTeamId = match.Host.Runs > match.Guest.Runs ? host.TeamId : guest.TeamId;
            return match;
        }
    }

    /// <summary>A round of a net ("leaders_net" / "loosers_net"), by its name ("1/2", "Final"...).</summary>
    internal sealed class PlayOffRound
    {
        public string Net;
        public string Name;
        public List<PlayOffMatch> Matches = new List<PlayOffMatch>();
    }

    /// <summary>A play-off match: played (its finished match) or to come at its time.</summary>
    internal sealed class PlayOffMatch
    {
        public TeamRecord Host;
        public TeamRecord Guest;
        public MatchRecord Played;
        public DateTime Time;
    }
}
