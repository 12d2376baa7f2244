/*
 * Holds a sponsor contract's description and sponsor name, with flags for whether it is purchased
 * or locked; every field starts unset.
 */
namespace CricketManager.Game
{
    public class ContractInfo
    {
        public string Description { get; set; }
        public bool Purchased { get; set; }
        public string SponsorName { get; set; }
        public bool IsLocked { get; set; }

        #region Constructors

        public ContractInfo()
        {
        }

        #endregion
    }
}
