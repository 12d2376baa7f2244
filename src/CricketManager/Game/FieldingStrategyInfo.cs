/*
 * Describes a named fielding strategy with its id, side and default flag. The Positions dictionary
 * is not created here and stays null until assigned.
 */
using System.Collections.Generic;

namespace CricketManager.Game
{
    public class FieldingStrategyInfo : DataControllerItem
    {
        public int StrategyId { get; set; }

        public string Name { get; set; }

        public bool IsDefault { get; set; }

        public string Side { get; set; }

        public Dictionary<int, string> Positions { get; set; }

        #region Constructors
        #endregion
    }
}
