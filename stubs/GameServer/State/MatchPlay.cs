// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// What a match does to the state, with no game rules beyond what the client's replay needs:
    /// the sides' tactics (the match's, else the team's defaults, else made from the squad), the
    /// toss, and the overs, taken in turn from overs.json and added up into the scores. Called
    /// under the state lock.
    /// </summary>
    internal static class MatchPlay
    {
        private const int cBatsmen = 11;
        private const int cBowlers = 5;
        private const int cBallsPerOver = 6;
        private const int cMaxWickets = 10;

        #region Tactics

        /// <summary>The team's default batting order: saved, else its active players by batting.</summary>
        public static List<TacticsRecord> DefaultBatsmenOrder(GameState state, TeamRecord team)
        {
            if (team.DefaultBatsmenOrder.Count > 0)
                return team.DefaultBatsmenOrder;

            List<PlayerRecord> players = ActivePlayers(state, team);
            players.Sort((a, b) => b.Batting.CompareTo(a.Batting));
            return Order(players, cBatsmen);
        }

        /// <summary>The team's default bowlers: saved, else its bowling specialists (else its best bowlers).</summary>
        public static List<TacticsRecord> DefaultBowlers(GameState state, TeamRecord team)
        {
            if (team.DefaultBowlers.Count > 0)
                return team.DefaultBowlers;

            List<PlayerRecord> players = ActivePlayers(state, team);
            List<PlayerRecord> bowlers = players.FindAll(p => p.Specializations.Contains("Bowling"));
            if (bowlers.Count == 0)
                bowlers = players;
            bowlers.Sort((a, b) => b.Bowling.CompareTo(a.Bowling));
            return Order(bowlers, cBowlers);
        }

        public static int DefaultStrategyId(GameState state, TeamRecord team)
        {
            return team.DefaultStrategyId >= 0 ? team.DefaultStrategyId : state.Catalog.DefaultStrategyId;
        }

        public static List<TacticsRecord> BatsmenOrder(GameState state, MatchSide side)
        {
            return side.BatsmenOrder ?? DefaultBatsmenOrder(state, side.Team);
        }

        public static List<TacticsRecord> Bowlers(GameState state, MatchSide side)
        {
            return side.Bowlers ?? DefaultBowlers(state, side.Team);
        }

        public static int StrategyId(GameState state, MatchSide side)
        {
            return side.StrategyId >= 0 ? side.StrategyId : DefaultStrategyId(state, side.Team);
        }

        /// <summary>
        /// TacticsItems as the client sends them (a JSON array of {playerId, playerPosition,
        /// playerAggression}, values as strings), keeping only the team's own players; null when
        /// the value is no array.
        /// </summary>
        public static List<TacticsRecord> ReadTactics(GameState state, TeamRecord team, JsonNode node)
        {
            var array = node as JsonArray;
            if (array == null)
                return null;

            var items = new List<TacticsRecord>();
            foreach (JsonNode item in array)
            {
                var obj = item as JsonObject;
                PlayerRecord player = obj == null ? null : state.FindPlayer(Json.Int(obj["playerId"], 0));
                if (player == null || player.TeamId != team.TeamId)
                    continue;

                items.Add(new TacticsRecord
                {
                    PlayerId = player.PlayerId,
                    Position = Json.Int(obj["playerPosition"], items.Count + 1),
                    Aggression = Json.Text(obj["playerAggression"]) ?? "Normal",
                });
            }

            items.Sort((a, b) => a.Position.CompareTo(b.Position));
            return items;
        }

        private static List<PlayerRecord> ActivePlayers(GameState state, TeamRecord team)
        {
            List<PlayerRecord> players = state.PlayersOfTeam(team.TeamId);
            List<PlayerRecord> active = players.FindAll(p => p.IsActive && !p.IsInjured);
            return active.Count > 0 ? active : players;
        }

        private static List<TacticsRecord> Order(List<PlayerRecord> players, int count)
        {
            var order = new List<TacticsRecord>();
            for (int i = 0; i < players.Count && i < count; i++)
                order.Add(new TacticsRecord { PlayerId = players[i].PlayerId, Position = i + 1, Aggression = players[i].Aggression ?? "Normal" });
            return order;
        }

        #endregion Tactics

        #region Toss

        /// <summary>The chooser calls "heads" or "tails"; the coin lands at random.</summary>
        public static void CallCoin(GameState state, MatchRecord match, string coinSide)
        {
            match.CoinSide = coinSide == "tails" ? "tails" : "heads";
            match.LandedSide = state.Random.Next(2) == 0 ? "heads" : "tails";
            MatchSide chooser = match.SideOfTeam(match.ChooserTeamId);
            match.TossWinnerTeamId = match.LandedSide == match.CoinSide
                ? chooser.Team.TeamId
                : match.Other(chooser).Team.TeamId;
        }

        /// <summary>The toss winner bats ("bat") or fields ("field") first.</summary>
        public static void ChooseRole(MatchRecord match, string role)
        {
            match.WinnerRole = role == "field" ? "field" : "bat";
            MatchSide winner = match.SideOfTeam(match.TossWinnerTeamId);
            winner.BatsFirst = match.WinnerRole == "bat";
            match.Other(winner).BatsFirst = !winner.BatsFirst;
        }

        /// <summary>"bat" when the side bats first, else "field".</summary>
        public static string RoleOf(MatchSide side)
        {
            return side.BatsFirst ? "bat" : "field";
        }

        #endregion Toss

        #region Overs

        /// <summary>The innings and over that come after the last one played.</summary>
        public static void NextOver(MatchRecord match, out int inning, out int over)
        {
            if (match.Inning == 0)
            {
                inning = 1;
                over = 1;
            }
            else if (match.Over < match.OversPerInnings)
            {
                inning = match.Inning;
                over = match.Over + 1;
            }
            else
            {
                inning = match.Inning + 1;
                over = 1;
            }
        }

        /// <summary>True once the last over of the second innings is played.</summary>
        public static bool IsPlayedOut(MatchRecord match)
        {
            return match.Inning >= 2 && match.Over >= match.OversPerInnings;
        }

        /// <summary>
        /// Plays the next over from overs.json onto the batting side's score and both sides'
        /// figures, and returns the over_played data: OverData (002) without inningType, which
        /// differs for each side.
        /// </summary>
        public static JsonObject PlayOver(RpcContext context, MatchRecord match)
        {
            GameState state = context.State;
            int inning, over;
            NextOver(match, out inning, out over);
            match.Inning = inning;
            match.Over = over;

            MatchSide bat = match.BattingSide(inning);
            MatchSide bowl = match.Other(bat);
            List<TacticsRecord> order = BatsmenOrder(state, bat);
            int bowlerId = BowlerOf(state, bowl, over);
            int strikerId = PlayerAt(order, bat.StrikerIndex);
            int nonStrikerId = PlayerAt(order, bat.NonStrikerIndex);
            BatsmanOf(bat, strikerId);
            BatsmanOf(bat, nonStrikerId);
            BowlerFigures bowler = BowlerOf(bowl, bowlerId);

            var runs = new JsonArray();
            var directions = new JsonArray();
            var results = new JsonArray();
            int overRuns = 0;
            int legalBalls = 0;
            foreach (JsonObject ball in BallsOfOver(state, match, inning, over))
            {
                string kind = (Json.Text(ball["kind"]) ?? "runs").Trim().ToLowerInvariant();
                int ballRuns = Json.Int(ball["runs"], DefaultRuns(kind));
                bool legal = kind != "wide" && kind != "noball";
                bool wicket = DismissalOf(kind) != "None";
                int striker = PlayerAt(order, bat.StrikerIndex);

                overRuns += ballRuns;
                bat.Runs += ballRuns;
                bowler.Runs += ballRuns;
                if (legal)
                {
                    legalBalls++;
                    bat.LegalBalls++;
                    bowler.Balls++;
                    BatsmanOf(bat, striker).Runs += ballRuns;
                }

                if (kind == "wide")
                    bowler.Wides++;
                if (wicket && kind != "runout")
                    bowler.Wickets++;

                string direction = Json.Text(ball["direction"]) ?? "None";
                int ballId = state.NewBallId();
                results.Add(Ball(context, match, bat, bowl, ball, kind, ballRuns, direction, ballId, over, legalBalls, striker, bowlerId));
                runs.Add(ballRuns);
                directions.Add(direction);

                if (wicket && bat.Wickets < cMaxWickets)
                {
                    bat.Wickets++;
                    if (bat.NextBatsmanIndex < order.Count)
                        bat.StrikerIndex = bat.NextBatsmanIndex++;
                    BatsmanOf(bat, PlayerAt(order, bat.StrikerIndex));
                }
                else if (legal && ballRuns % 2 == 1)
                {
                    SwapStrike(bat);
                }
            }

            if (overRuns == 0 && legalBalls >= cBallsPerOver)
                bowler.Maidens++;
            SwapStrike(bat);

            bool inningFinished = over >= match.OversPerInnings;
            bool matchFinished = inningFinished && inning >= 2;
            return new JsonObject
            {
                ["commonInfo"] = ReplyShapes.MatchCommonInfo(match, over, inning, inningFinished, matchFinished),
                ["strikerId"] = strikerId,
                ["nonStrikerId"] = nonStrikerId,
                ["bowlerId"] = bowlerId,
                ["nextBowlerId"] = inningFinished ? 0 : BowlerOf(state, bowl, over + 1),
                ["strategyId"] = StrategyId(state, bowl),
                ["strikerAggression"] = AggressionOf(order, strikerId),
                ["nonStrikerAggression"] = AggressionOf(order, nonStrikerId),
                ["runs"] = runs,
                ["hitDirections"] = directions,
                ["overResults"] = results,
                ["batsmenData"] = ReplyShapes.BattingStats(state, bat),
                ["bowlersData"] = ReplyShapes.BowlingStats(state, bowl),
                ["hostTeam"] = ReplyShapes.MatchTeamInfo(context, match.Host),
                ["guestTeam"] = ReplyShapes.MatchTeamInfo(context, match.Guest),
                ["opponentLeft"] = false,
            };
        }

        /// <summary>
        /// The match ends: played out (the side with more runs wins; a tie has no winner) or quit
        /// by a side (the other wins). The teams' wins and losses count it.
        /// </summary>
        public static void Finish(MatchRecord match, MatchSide quitBy)
        {
            if (match.Ended)
                return;

            match.Ended = true;
            match.Phase = MatchPhases.Finished;
            match.FinishedAt = DateTime.UtcNow;
            match.QuitBy = quitBy;

            MatchSide winner = null;
            if (quitBy != null)
                winner = match.Other(quitBy);
            else if (match.Host.Runs != match.Guest.Runs)
                winner = match.Host.Runs > match.Guest.Runs ? match.Host : match.Guest;

            if (winner == null)
                return;

            match.WinnerTeamId = winner.Team.TeamId;
            winner.Team.Won++;
            match.Other(winner).Team.Loss++;
        }

        /// <summary>The balls of the over: overs.json's overs in turn (wrapping), or six dot balls when it has none.</summary>
        private static IEnumerable<JsonObject> BallsOfOver(GameState state, MatchRecord match, int inning, int over)
        {
            List<JsonObject> overs = state.Catalog.Overs;
            if (overs.Count > 0)
            {
                int index = ((inning - 1) * match.OversPerInnings + over - 1) % overs.Count;
                var balls = overs[index]["balls"] as JsonArray;
                if (balls != null && balls.Count > 0)
                {
                    foreach (JsonNode ball in balls)
                    {
                        var item = ball as JsonObject;
                        if (item != null)
                            yield return item;
                    }

                    yield break;
                }
            }

            for (int i = 0; i < cBallsPerOver; i++)
                yield return new JsonObject { ["kind"] = "runs", ["runs"] = 0 };
        }

        /// <summary>LastOverItem (002): the ball's log entry, its ThrowBallResult and its key moment (every ball has one).</summary>
        private static JsonObject Ball(RpcContext context, MatchRecord match, MatchSide bat, MatchSide bowl, JsonObject ball,
            string kind, int runs, string direction, int ballId, int over, int legalBall, int strikerId, int bowlerId)
        {
            List<TacticsRecord> order = BatsmenOrder(context.State, bat);
            string moment = MomentOf(kind);
            string dismissal = DismissalOf(kind);
            string strikerName = ShortName(context.State, strikerId);
            string description = Json.Text(ball["description"]) ?? (strikerName + ": " + Describe(kind, runs));

            var item = new JsonObject
            {
                ["log"] = new JsonObject
                {
                    ["matchLogId"] = ballId,
                    ["matchId"] = match.MatchId,
                    ["innings"] = match.Inning,
                    ["over"] = over,
                    ["ball"] = legalBall,
                },
                ["result"] = new JsonObject
                {
                    ["matchKeyMomentType"] = moment,
                    ["bowlingThrowResult"] = new JsonObject
                    {
                        ["playerId"] = bowlerId,
                        ["teamId"] = bowl.Team.TeamId,
                        ["deliveryType"] = Json.Text(ball["delivery"]) ?? "BasicGoodLength",
                        ["result"] = kind == "wide" || kind == "noball" ? "Extra" : "Legal",
                        ["extraBall"] = kind == "wide" ? "WideBall" : (kind == "noball" ? "NoBall" : "None"),
                        ["penalty"] = "None",
                    },
                    ["battingResult"] = new JsonObject
                    {
                        ["strikerPlayerId"] = strikerId,
                        ["strikerPlayerName"] = strikerName,
                        ["nonStrikerPlayerId"] = PlayerAt(order, bat.NonStrikerIndex),
                        ["direction"] = direction,
                        ["dismissalPlayerId"] = dismissal == "None" ? 0 : strikerId,
                        ["dismissalReason"] = dismissal,
                        ["result"] = "HitBall",
                        ["runs"] = runs,
                    },
                    ["fieldingResult"] = new JsonObject
                    {
                        ["result"] = FieldingOf(kind, runs),
                        ["fieldDistance"] = kind == "four" || kind == "six" ? "Boundary" : "Infield",
                    },
                    ["commonResult"] = new JsonObject
                    {
                        ["runs"] = bat.Runs,
                        ["over"] = over,
                        ["ball"] = legalBall,
                        ["battingTeamId"] = bat.Team.TeamId,
                        ["innings"] = match.Inning,
                        ["countOfHitWickets"] = bat.Wickets + (dismissal == "None" ? 0 : 1),
                        ["injuries"] = 0,
                    },
                },
                ["keyMoment"] = new JsonObject
                {
                    ["matchKeyMomentId"] = ballId,
                    ["momentType"] = moment,
                    ["description"] = description,
                },
            };
            match.Balls.Add(item);
            return item;
        }

        /// <summary>The bowler of an over: the one chosen for it (change-bowler), else the bowlers in turn.</summary>
        private static int BowlerOf(GameState state, MatchSide side, int over)
        {
            int chosen;
            if (side.BowlerForOver.TryGetValue(over, out chosen))
                return chosen;

            List<TacticsRecord> bowlers = Bowlers(state, side);
            return bowlers.Count == 0 ? 0 : bowlers[(over - 1) % bowlers.Count].PlayerId;
        }

        private static int PlayerAt(List<TacticsRecord> order, int index)
        {
            return order.Count == 0 ? 0 : order[Math.Min(index, order.Count - 1)].PlayerId;
        }

        private static string AggressionOf(List<TacticsRecord> order, int playerId)
        {
            TacticsRecord item = order.Find(t => t.PlayerId == playerId);
            return item == null ? "Normal" : item.Aggression;
        }

        private static void SwapStrike(MatchSide side)
        {
            int striker = side.StrikerIndex;
            side.StrikerIndex = side.NonStrikerIndex;
            side.NonStrikerIndex = striker;
        }

        private static BatsmanFigures BatsmanOf(MatchSide side, int playerId)
        {
            return FiguresOf(side.Batting, playerId);
        }

        private static BowlerFigures BowlerOf(MatchSide side, int playerId)
        {
            return FiguresOf(side.Bowling, playerId);
        }

        /// <summary>A player's figures in the list, added when not there yet.</summary>
        private static T FiguresOf<T>(List<T> list, int playerId) where T : PlayerFigures, new()
        {
            T figures = list.Find(f => f.PlayerId == playerId);
            if (figures == null)
            {
                figures = new T { PlayerId = playerId };
                list.Add(figures);
            }

            return figures;
        }

        /// <summary>"A. Name" of a player, or "" when unknown.</summary>
        public static string ShortName(GameState state, int playerId)
        {
            PlayerRecord player = state.FindPlayer(playerId);
            if (player == null)
                return string.Empty;
            string first = player.FirstName ?? string.Empty;
            return first.Length > 0 ? first.Substring(0, 1) + ". " + player.LastName : (player.LastName ?? string.Empty);
        }

        #endregion Overs

        #region Kinds of ball

        // The kinds overs.json names: runs (also "dot"), four, six, wide, noball, bowled, caught,
        // lbw, runout, stumped, hitwicket.

        /// <summary>The key moment (ESpecialMoments name) the client plays for the kind of ball.</summary>
        private static string MomentOf(string kind)
        {
            switch (kind)
            {
                case "four": return "Boundary4";
                case "six": return "Boundary6";
                case "wide": return "WideBall";
                case "noball": return "NoBall";
                case "bowled": return "Bowled";
                case "caught": return "Caught";
                case "lbw": return "LegBeforeWicket";
                case "runout": return "RunOut";
                case "stumped": return "Stumped";
                case "hitwicket": return "HitWicket";
                default: return "Runs";
            }
        }

        /// <summary>EBatsmanDismissals name; "None" for a ball that takes no wicket.</summary>
        private static string DismissalOf(string kind)
        {
            switch (kind)
            {
                case "bowled": return "Bowled";
                case "caught": return "Caught";
                case "lbw": return "LegBeforeWicket";
                case "runout": return "RunOut";
                case "stumped": return "Stumped";
                case "hitwicket": return "HitWicket";
                default: return "None";
            }
        }

        /// <summary>EFieldingResult name.</summary>
        private static string FieldingOf(string kind, int runs)
        {
            switch (kind)
            {
                case "four": return "HitReachedBoundary";
                case "six": return "HitOverBoundary";
                case "caught": return "Caught";
                case "runout": return "RunOut";
                case "stumped": return "Stumped";
                case "runs": return runs > 0 ? "PickUp" : "None";
                default: return "None";
            }
        }

        private static int DefaultRuns(string kind)
        {
            switch (kind)
            {
                case "four": return 4;
                case "six": return 6;
                case "wide":
                case "noball":
                    return 1;
                default: return 0;
            }
        }

        private static string Describe(string kind, int runs)
        {
            switch (kind)
            {
                case "four": return "four";
                case "six": return "six";
                case "wide": return "wide";
                case "noball": return "no ball";
                case "bowled": return "bowled";
                case "caught": return "caught";
                case "lbw": return "lbw";
                case "runout": return "run out";
                case "stumped": return "stumped";
                case "hitwicket": return "hit wicket";
                default: return runs == 0 ? "no run" : (runs == 1 ? "1 run" : runs + " runs");
            }
        }

        #endregion Kinds of ball
    }
}
