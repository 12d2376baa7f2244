/*
 * Presents one shop offer: item and currency images, price texts, sale and badge images, and a buy
 * button. Callers reach the widgets through the read-only properties, fill the texts with
 * SetCurrencyCount and bind the purchase with AssignButtonClickAction.
 */
using System;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    [Serializable]
    public class ShopSlot : UnityMonoBehaviour
    {
        /// <summary>
        /// This custom format groups digits, keeps at least one integer digit and shows up to two
        /// decimals, so 1234.5 gives 1,234.5 and 0.99 stays 0.99. The separators follow the current
        /// culture.
        /// </summary>
        private const string cMoneyFormat = "{0:###,###,##0.##}";
        private const string cCurrencySign = "";
        private const string cBonusFormat = " + {0:###,###,##0.##} bonus";

        [SerializeField]
        private Image _itemImage;
        [SerializeField]
        private Text _rawCurrencyAmount;
        [SerializeField]
        private Text _currencyBonus;
        [SerializeField]
        private Text _realMoneyCost;
        [SerializeField]
        private Button _buyButton;
        [SerializeField]
        private Image _bestPriceImage;
        [SerializeField]
        private Image _mostPopularImage;
        [SerializeField]
        private Image _currencyImage;
        [SerializeField]
        private Text _oldPriceText;
        [SerializeField]
        private Image _saleImage;
        [SerializeField]
        private Image _crossLineImage;

        public Image ItemImage { get { return _itemImage; } }

        public Image CurrencyImage { get { return _currencyImage; } }

        public string ImageUrl { get; set; }

        public Button BuyButton { get { return _buyButton; } }
        public Image MostPopularImage { get { return _mostPopularImage; } }
        public Image BestPriceImage { get { return _bestPriceImage; } }
        public Text OldPriceText { get { return _oldPriceText; } }
        public Image SaleImage { get { return _saleImage; } }
        public Image CrossLineImage { get { return _crossLineImage; } }
        public Text RealMoneyCostText { get { return _realMoneyCost; } }

        public void AssignButtonClickAction(Action clickAction)
        {
            // Runtime listeners from earlier calls are dropped first, so a new action replaces the
            // old one instead of adding to it; a null clickAction throws only when the button is
            // clicked.
            _buyButton.onClick.RemoveAllListeners();
            _buyButton.onClick.AddListener(() => clickAction());
        }

        public void SetCurrencyCount(float realMoneyCost, int currency, int bonus = 0)
        {
            _realMoneyCost.text = string.Format(cMoneyFormat, realMoneyCost);
            _rawCurrencyAmount.text = string.Format(cMoneyFormat, currency);
            // A bonus of 300 shows as " + 300 bonus"; a zero or negative bonus leaves the text
            // empty.
            _currencyBonus.text = bonus > 0 ? string.Format(cBonusFormat, bonus) : string.Empty;
        }
    }
}
