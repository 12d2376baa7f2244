namespace CricketManager.Game
{
    /// <summary>
    /// Counts of new items shown as marks on the menu buttons.
    /// </summary>
    public class MarkCountersInfo
    {
        #region Properties

        public int FinanceCounter { get; set; }
        public int TrainingCounter { get; set; }
        public MailboxMarkCounterData Mailbox { get; set; }
        public HospitalMarkCounterData Hospital { get; set; }
        public StadiumMarkCounterData Stadium { get; set; }

        #endregion Properties
    }
}
