/*
 * Holds the widgets of one contract entry and exposes them through read-only properties: purchased
 * marker, booster cost image, purchase button, price, daily, description and sponsor name texts,
 * and a lock image with its own text. Other code fills and toggles these widgets. The item has no
 * logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class FinanceContractUiItem : MonoBehaviour
    {
        //-------------Variables--------------//

        #region SerializeField
        [SerializeField]
        private GameObject _purchasedImage;

        [SerializeField]
        private GameObject _boosterCostImage;

        [SerializeField]
        private GameObject _purchaseButton;

        [SerializeField]
        private Text _priceText;

        [SerializeField]
        private Text _dailyText;

        [SerializeField]
        private Text _descriptionText;

        [SerializeField]
        private Text _sponsorNameText;

        [SerializeField]
        private Image _lockImage;

        [SerializeField]
        private Text _lockDescriptionText;
        #endregion SerializeField

        //-------------Properties--------------//
        public GameObject PurchasedImage
        {
            get { return _purchasedImage; }
        }

        public GameObject BoosterCostImage
        {
            get { return _boosterCostImage; }
        }

        public GameObject PurchaseButton
        {
            get { return _purchaseButton; }
        }

        public Text PriceText
        {
            get { return _priceText; }
        }

        public Text DailyText
        {
            get { return _dailyText; }
        }

        public Text DescriptionText
        {
            get { return _descriptionText; }
        }

        public Text SponsorNameText
        {
            get { return _sponsorNameText; }
        }

        public Image LockImage
        {
            get { return _lockImage; }
        }

        public Text LockDescriptionText
        {
            get { return _lockDescriptionText; }
        }

        /// <summary>
        /// Set by outside code. Nothing in this class reads it, and the widgets are not refreshed
        /// when it changes.
        /// </summary>
        public ContractInfo Contract { get; set; }
    }
}
