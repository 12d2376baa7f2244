/*
 * Five separate per-section counters with no total of their own, so any sum across sections has to
 * be computed by the reader.
 */
namespace CricketManager.Game
{
    /// <summary>
    /// Unread mail counts per mailbox section.
    /// </summary>
    public class MailboxMarkCounterData
    {
        #region Properties

        public int FinanceCounter { get; set; }
        public int NewsCounter { get; set; }
        public int OffersCounter { get; set; }
        public int StadiumCounter { get; set; }
        public int TeamCounter { get; set; }

        #endregion Properties
    }
}
