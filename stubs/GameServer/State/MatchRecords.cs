// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// A match the stand-in plays (MatchRunner drives it): the two sides, the toss, the innings
    /// and over reached, and the balls played (each kept as the LastOverItem the client reads,
    /// for the log, key-moment and statistics urls).
    /// </summary>
    internal sealed class MatchRecord
    {
        public int MatchId;
        public MatchSide Host;
        public MatchSide Guest;
        public string Phase = MatchPhases.Inited;
        public DateTime StartedAt;
        public DateTime FinishedAt;
        public int OversPerInnings;

        /// <summary>The team that calls the coin side (the host), the side called ("heads"/"tails", null until called) and the side it landed on.</summary>
        public int ChooserTeamId;
        public string CoinSide;
        public string LandedSide;
        public int TossWinnerTeamId;
        /// <summary>What the toss winner chose ("bat"/"field"); null until chosen.</summary>
        public string WinnerRole;

        /// <summary>The end of the timer running now (coin side, team role or settings).</summary>
        public DateTime Deadline;

        /// <summary>The innings being played (1, 2) and the overs played in it.</summary>
        public int Inning;
        public int Over;

        /// <summary>Set when the match is over (played out or quit); the runner stops.</summary>
        public bool Ended;
        public int WinnerTeamId;
        /// <summary>The side that quit, if the match ended so.</summary>
        public MatchSide QuitBy;

        public List<JsonObject> Balls = new List<JsonObject>();

        /// <summary>The league of a play-off match (State/PlayOff.cs); null for a friendly.</summary>
        public string League;

        public IEnumerable<MatchSide> Sides
        {
            get
            {
                yield return Host;
                yield return Guest;
            }
        }

        public MatchSide SideOfUser(int userId)
        {
            if (userId <= 0)
                return null;
            return Host.UserId == userId ? Host : (Guest.UserId == userId ? Guest : null);
        }

        public MatchSide SideOfTeam(int teamId)
        {
            return Host.Team.TeamId == teamId ? Host : (Guest.Team.TeamId == teamId ? Guest : null);
        }

        public MatchSide Other(MatchSide side)
        {
            return side == Host ? Guest : Host;
        }

        /// <summary>The side batting in the innings (1 or 2).</summary>
        public MatchSide BattingSide(int inning)
        {
            bool hostFirst = Host.BatsFirst;
            return (inning == 1) == hostFirst ? Host : Guest;
        }

        /// <summary>True when every side played by a user has said it is ready (a bot, or a user who left, always is).</summary>
        public bool AllReady
        {
            get { return Host.IsReady && Guest.IsReady; }
        }
    }

    /// <summary>One side of a match: its team, its user (0 for a bot), its tactics and its score.</summary>
    internal sealed class MatchSide
    {
        public TeamRecord Team;
        public int UserId;
        public bool BatsFirst;
        /// <summary>Ready to start (before over 1) or for the next over; reset when a settings timer starts.</summary>
        public bool Ready;
        /// <summary>The user left the match: the side plays on as a bot does, and is sent only its end.</summary>
        public bool Left;

        /// <summary>The tactics for this match; null / -1 means the team's defaults.</summary>
        public int StrategyId = -1;
        public List<TacticsRecord> BatsmenOrder;
        public List<TacticsRecord> Bowlers;
        /// <summary>Bowlers chosen for coming overs (change-bowler), by over number.</summary>
        public Dictionary<int, int> BowlerForOver = new Dictionary<int, int>();

        /// <summary>The score while batting: runs, wickets, legal balls faced.</summary>
        public int Runs;
        public int Wickets;
        public int LegalBalls;
        /// <summary>Positions in the batting order of the two batsmen in and of the next one.</summary>
        public int StrikerIndex;
        public int NonStrikerIndex = 1;
        public int NextBatsmanIndex = 2;

        /// <summary>The side's batsmen who batted and its bowlers who bowled, in order.</summary>
        public List<BatsmanFigures> Batting = new List<BatsmanFigures>();
        public List<BowlerFigures> Bowling = new List<BowlerFigures>();

        public bool IsReady { get { return IsBot || Ready || Left; } }
        public bool IsBot { get { return UserId <= 0; } }
    }

    /// <summary>A TacticsItem (002): a player's place in a batting or bowling order and his aggression (EAggressionLevel name).</summary>
    internal sealed class TacticsRecord
    {
        public int PlayerId;
        public int Position;
        public string Aggression = "Normal";
    }

    /// <summary>A player's figures in a match.</summary>
    internal class PlayerFigures
    {
        public int PlayerId;
    }

    internal sealed class BatsmanFigures : PlayerFigures
    {
        public int Runs;
    }

    internal sealed class BowlerFigures : PlayerFigures
    {
        public int Balls;
        public int Maidens;
        public int Runs;
        public int Wickets;
        public int Wides;
    }

    /// <summary>A friendly-match invite to a team that a user plays (a bot's is accepted at once).</summary>
    internal sealed class InviteRecord
    {
        public int FromTeamId;
        public int ToTeamId;
        public DateTime SentAt;
    }

    /// <summary>Where a match is; the coin, role and strategy phases wait for a side's choice or their timer.</summary>
    internal static class MatchPhases
    {
        public const string Inited = "inited";
        public const string CoinSide = "coinSide";
        public const string TeamRole = "teamRole";
        public const string Strategy = "strategy";
        public const string Playing = "playing";
        public const string Finished = "finished";
    }
}
