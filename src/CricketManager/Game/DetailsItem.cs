using System;

namespace CricketManager.Game
{
    /// <summary>
    /// One scorecard line for a player.
    /// </summary>
    public class DetailsItem
    {
        /// <summary>
        /// Gets or sets the player number.
        /// </summary>
        /// <value>The player number.</value>
        public int PlayerNumber { get; set; }

        /// <summary>
        /// Gets or sets the name of the player.
        /// </summary>
        /// <value>The name of the player.</value>
        public String PlayerName { get; set; }

        /// <summary>
        /// Gets or sets the dismiss index.
        /// </summary>
        /// <value>The dismiss index.</value>
        public int DismissIndex { get; set; }

        /// <summary>
        /// Top and bottom runs and balls are kept separately.
        /// </summary>
        public int TopRuns { get; set; }

        public int BotRuns { get; set; }

        public int TopBalls { get; set; }

        public int BotBalls { get; set; }

    }
}
