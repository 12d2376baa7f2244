/*
 * Reference holder for a match's participants: all players, the fielders, each single role, two
 * umpires and the ball. Nothing is initialized, so every member is null until it is assigned.
 */
namespace CricketManager.Game
{
    using System.Collections.Generic;

    public class PlayersList
    {
        public List<Player> Players { get; set; }

        public List<FieldPlayer> FieldPlayers { get; set; }

        public Batsman Batsman { get; set; }

        public StrikerBatsman StrikerBatsman { get; set; }

        public Bowler Bowler { get; set; }

        public WicketKeeper WicketKeeper { get; set; }

        public Umpire FirstUmpire { get; set; }

        public Umpire SecondUmpire { get; set; }

        public Ball Ball { get; set; }
    }
}
