/*
 * Holds a player's game ratings and statistics as integers: rating, average runs, centuries, and
 * batting, bowling, keeping, fielding and morale values.
 */
namespace CricketManager.Game
{
    public class PlayerGameSkills
    {
        public int Rating { get; set; }

        public int AvgRuns { get; set; }

        public int Centuries { get; set; }

        public int Batting { get; set; }

        public int Bowling { get; set; }

        public int Keeping { get; set; }

        public int Fielding { get; set; }

        public int Morale { get; set; }
    }
}
