/*
 * Holds a user's coin and booster counts.
 */
namespace CricketManager.Game
{
    public class UserBalance
    {
        #region Properties
        public int Coins { get; set; }
        public int Boosters { get; set; }
        #endregion Properties

        #region Init

        /// <summary>
        /// Stores both counts as given, with no checks.
        /// </summary>
        public UserBalance(int coins, int boosters)
        {
            Coins = coins;
            Boosters = boosters;
        }

        #endregion Init
    }
}
