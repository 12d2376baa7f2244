// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>The match objects of the match events and replies (002 classes), from a MatchRecord.</summary>
    internal static partial class ReplyShapes
    {
        /// <summary>MatchInfo: CommonInfo, HostTeam, GuestTeam, at the over reached.</summary>
        public static JsonObject MatchInfo(RpcContext context, MatchRecord match)
        {
            bool inningFinished = match.Over >= match.OversPerInnings;
            return new JsonObject
            {
                ["commonInfo"] = MatchCommonInfo(match, match.Over, match.Inning, inningFinished,
                    match.Ended || MatchPlay.IsPlayedOut(match)),
                ["hostTeam"] = MatchTeamInfo(context, match.Host),
                ["guestTeam"] = MatchTeamInfo(context, match.Guest),
            };
        }

        /// <summary>MatchCommonInfo: MatchId, Over, InningsPlayed, IsInningFinished, IsMatchFinished.</summary>
        public static JsonObject MatchCommonInfo(MatchRecord match, int over, int inning, bool inningFinished, bool matchFinished)
        {
            return new JsonObject
            {
                ["matchId"] = match.MatchId,
                ["over"] = over,
                ["inningsPlayed"] = inning,
                ["isInningFinished"] = inningFinished,
                ["isMatchFinished"] = matchFinished,
            };
        }

        /// <summary>MatchTeamInfo: TeamId, TeamName, TeamLogoUrl, the score (Runs, Wickets, Overs, Balls), IsInGame, IsBot.</summary>
        public static JsonObject MatchTeamInfo(RpcContext context, MatchSide side)
        {
            return new JsonObject
            {
                ["teamId"] = side.Team.TeamId,
                ["teamName"] = side.Team.Name,
                ["teamLogoUrl"] = ImageUrl(context, side.Team.Logo),
                ["runs"] = side.Runs,
                ["wickets"] = side.Wickets,
                ["overs"] = side.LegalBalls / 6,
                ["balls"] = side.LegalBalls % 6,
                ["isInGame"] = !side.Left,
                ["isBot"] = side.IsBot,
            };
        }

        /// <summary>
        /// RivalTeamInfo (TeamId, TeamName, TeamLogo, TeamLogoUrl, CountryName, TournamentName,
        /// Wins, Losses, UserInfo) with the keys CoinSceneState reads from a coin-side chooser
        /// (name, won, lost, userInfo.userId, userInfo.isOnline).
        /// </summary>
        public static JsonObject RivalTeam(RpcContext context, TeamRecord team)
        {
            UserRecord owner = context.State.FindUser(team.UserId);
            return new JsonObject
            {
                ["teamId"] = team.TeamId,
                ["teamName"] = team.Name,
                ["name"] = team.Name,
                ["teamLogo"] = team.Logo ?? string.Empty,
                ["teamLogoUrl"] = ImageUrl(context, team.Logo),
                ["countryName"] = team.Country,
                ["tournamentName"] = team.TournamentName ?? string.Empty,
                ["wins"] = team.Won,
                ["losses"] = team.Loss,
                ["won"] = team.Won,
                ["lost"] = team.Loss,
                ["userInfo"] = new JsonObject
                {
                    ["userId"] = team.UserId,
                    ["isOnline"] = team.IsBot || (owner != null && owner.Token != null),
                    ["logoUrl"] = owner == null ? string.Empty : ImageUrl(context, owner.Logo),
                },
            };
        }

        /// <summary>A timer event's data: matchId and the ServerTimerInfo (clientEndTime) of the running timer.</summary>
        public static JsonObject MatchTimer(MatchRecord match)
        {
            return new JsonObject
            {
                ["matchId"] = match.MatchId,
                ["clientEndTime"] = Json.Date(match.Deadline),
            };
        }

        /// <summary>TacticsItems: PlayerId, PlayerPosition, PlayerAggression.</summary>
        public static JsonArray Tactics(IEnumerable<TacticsRecord> items)
        {
            var array = new JsonArray();
            foreach (TacticsRecord item in items)
            {
                array.Add(new JsonObject
                {
                    ["playerId"] = item.PlayerId,
                    ["playerPosition"] = item.Position,
                    ["playerAggression"] = item.Aggression ?? "Normal",
                });
            }

            return array;
        }

        /// <summary>FieldingStrategyInfo: StrategyId, Name, IsDefault, Side, Positions {number: position name}.</summary>
        public static JsonObject FieldingStrategy(JsonObject strategy)
        {
            return new JsonObject
            {
                ["strategyId"] = Json.Int(strategy["strategyId"], 0),
                ["name"] = Json.Text(strategy["name"]) ?? string.Empty,
                ["isDefault"] = Json.Bool(strategy["isDefault"], false),
                ["side"] = Json.Text(strategy["side"]) ?? string.Empty,
                ["positions"] = Json.Clone(strategy["positions"]) ?? new JsonObject(),
            };
        }

        /// <summary>
        /// StatisticsBattingItems of the side's batsmen who batted; for the match's scorecard
        /// (wholeOrder) the rest of its batting order follows with no runs.
        /// </summary>
        public static JsonArray BattingStats(GameState state, MatchSide side, bool wholeOrder = false)
        {
            var figures = new List<BatsmanFigures>(side.Batting);
            if (wholeOrder)
            {
                foreach (TacticsRecord item in MatchPlay.BatsmenOrder(state, side))
                {
                    if (!figures.Exists(b => b.PlayerId == item.PlayerId))
                        figures.Add(new BatsmanFigures { PlayerId = item.PlayerId });
                }
            }

            var array = new JsonArray();
            foreach (BatsmanFigures batsman in figures)
            {
                array.Add(new JsonObject
                {
                    ["playerId"] = batsman.PlayerId,
                    ["playerName"] = MatchPlay.ShortName(state, batsman.PlayerId),
                    ["runs"] = batsman.Runs,
                });
            }

            return array;
        }

        /// <summary>StatisticsBowlingItems of the side's bowlers (economy and run rate per over, strike rate balls per wicket).</summary>
        public static JsonArray BowlingStats(GameState state, MatchSide side)
        {
            var array = new JsonArray();
            foreach (BowlerFigures bowler in side.Bowling)
            {
                float overs = bowler.Balls / 6f;
                float economy = overs > 0 ? bowler.Runs / overs : 0f;
                array.Add(new JsonObject
                {
                    ["playerId"] = bowler.PlayerId,
                    ["playerName"] = MatchPlay.ShortName(state, bowler.PlayerId),
                    ["overs"] = bowler.Balls / 6,
                    ["balls"] = bowler.Balls % 6,
                    ["maidens"] = bowler.Maidens,
                    ["runs"] = bowler.Runs,
                    ["wickets"] = bowler.Wickets,
                    ["wides"] = bowler.Wides,
                    ["economyRate"] = economy,
                    ["runRate"] = economy,
                    ["strikeRate"] = bowler.Wickets > 0 ? (float)bowler.Balls / bowler.Wickets : 0f,
                });
            }

            return array;
        }

        /// <summary>
        /// TeamStatisticsData: TeamId, TeamName, LogoUrl, IsWinner, Runs, Wickets,
        /// FirstInningBatting, BattingStats, BowlingStats, Experiences (none). Logo is a sprite
        /// and is not sent.
        /// </summary>
        public static JsonObject TeamStatistics(RpcContext context, MatchRecord match, MatchSide side)
        {
            return new JsonObject
            {
                ["teamId"] = side.Team.TeamId,
                ["teamName"] = side.Team.Name,
                ["logoUrl"] = ImageUrl(context, side.Team.Logo),
                ["isWinner"] = match.WinnerTeamId == side.Team.TeamId,
                ["runs"] = side.Runs,
                ["wickets"] = side.Wickets,
                ["firstInningBatting"] = side.BatsFirst,
                ["battingStats"] = BattingStats(context.State, side, true),
                ["bowlingStats"] = BowlingStats(context.State, side),
                ["experiences"] = new JsonArray(),
            };
        }
    }
}
