/*
 * Four settable integer counters with no logic; TotalCounter is stored on its own, not computed
 * from the other three.
 */
namespace CricketManager.Game
{
    public class StadiumMarkCounterData
    {
        #region Properties

        public int TotalCounter { get; set; }
        public int StadiumCounter { get; set; }
        public int HospitalCounter { get; set; }
        public int TrainingCounter { get; set; }

        #endregion Properties
    }
}
