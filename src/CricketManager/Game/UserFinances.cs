/*
 * Holds a user's financial summary, income and expenses as floats.
 */
namespace CricketManager.Game
{
    public class UserFinances
    {
        #region Properties
        public float Summary { get; set; }
        public float Income { get; set; }
        public float Expenses { get; set; }
        #endregion Properties

        #region Init

        /// <summary>
        /// Stores all three values as given, so Summary is not derived from Income and Expenses
        /// here.
        /// </summary>
        public UserFinances(float summary, float income, float expenses)
        {
            Summary = summary;
            Income = income;
            Expenses = expenses;
        }

        #endregion Init
    }
}
