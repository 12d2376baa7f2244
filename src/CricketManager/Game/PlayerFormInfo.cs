/*
 * Settable record of one buyable form with its id, title, URL, cost and an owned flag; nothing
 * here links IsBought to Cost.
 */
namespace CricketManager.Game
{
    /// <summary>
    /// A player form (kit) pattern.
    /// </summary>
    public class PlayerFormInfo
    {
        #region Properties

        public int Id { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public int Cost { get; set; }
        public bool IsBought { get; set; }

        #endregion Properties
    }
}
