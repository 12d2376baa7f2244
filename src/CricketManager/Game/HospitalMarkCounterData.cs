/*
 * Three settable integer counters with no logic; nothing here keeps TotalCounter equal to the sum
 * of the other two.
 */
namespace CricketManager.Game
{
    public class HospitalMarkCounterData
    {
        #region Properties

        public int TotalCounter { get; set; }
        public int HealthCounter { get; set; }
        public int MoraleCounter { get; set; }

        #endregion Properties
    }
}
