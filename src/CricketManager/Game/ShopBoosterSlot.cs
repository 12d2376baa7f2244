using Cricket.Messaging;
using PrineFen.Foundation.Unity;
using UnityEngine.UI;
using UnityEngine;
using System;

namespace CricketManager.Game
{
    /// <summary>
    /// <see cref="ShopBoosterSlot"/> that represents buy options for booster.
    /// </summary>
    [Serializable]
    public class ShopBoosterSlot : UnityMonoBehaviour
    {
        #region
        /// <summary>
        /// Up to two decimals, trailing zeros dropped: 4.5 shows "4.5" and 4 shows "4".
        /// </summary>
        private const string cMoneyFormat = "{0:###,###,##0.##}";
        /// <summary>
        /// Empty sign; prices are formatted without a symbol.
        /// </summary>
        private const string cCurrencySign = "";
        #endregion

        #region Fields
        /// <summary>
        /// Booster image, shows the icon of booster if set.
        /// </summary>
        [SerializeField]
        private Image
            _boosterImage;

        /// <summary>
        /// Booster name.
        /// </summary>
        [SerializeField]
        private Text
            _boosterName;

        /// <summary>
        /// Real money value text, used if <see cref="EStoreCurrencyType"/> isequal to Cash.
        /// </summary>
        [SerializeField]
        private Text
            _realMoneyCost;

        /// <summary>
        /// Buy button of whole slot. Add listener to perform buy action.
        /// </summary>
        [SerializeField]
        private Button
            _buyButton;

        /// <summary>
        /// Canvas group of booster sot.
        /// </summary>
        [SerializeField]
        private CanvasGroup
            _uiCanvasGroup;

        /// <summary>
        /// Container for booster. Each index of row should represents alone model.
        /// </summary>
        [SerializeField]
        private int
            _rowIndex;

        /// <summary>
        /// Container for booster content index. Read about content in "Help" for store module. 
        /// </summary>
        [SerializeField]
        private int
            _contentIndex;

        /// <summary>
        /// Best price container for <see cref="EBestPricePromoType"/>.
        /// </summary>
        [SerializeField]
        private Image
            _bestPriceImage;

        /// <summary>
        /// Most popular container for <see cref="EBestPricePromoType"/>.
        /// </summary>
        [SerializeField]
        private Image
            _mostPopularImage;

        /// <summary>
        /// Check mark image, when turn on, all bets will be made against this booster on game.
        /// </summary>
        [SerializeField]
        private Image
            _checkMark;
        #endregion

        #region Properties
        /// <summary>
        /// Returns content index of booster store.
        /// </summary>
        public int ContentIndex
        {
            get
            {
                return _contentIndex;
            }
            // Settable at runtime, unlike RowIndex, which comes only from the inspector.
            set
            {
                _contentIndex = value;
            }
        }

        /// <summary>
        /// Returns column index of booster store.
        /// </summary>
        public int RowIndex
        {
            get
            {
                return _rowIndex;
            }
        }
        /// <summary>
        /// Returns booster image to show.
        /// </summary>
        public Image BoosterImage
        {
            get
            {
                return _boosterImage;
            }
        }

        /// <summary>
        /// Return buy button of whole slot.
        /// </summary>
        public Button BuyButton
        {
            get
            {
                return _buyButton;
            }
        }

        /// <summary>
        /// Returns shop s booster data.
        /// </summary>
        public ShopBoosterItem BoosterData
        {
            get;
            set;
        }

        /// <summary>
        /// Returns canvas group of booster slot.
        /// </summary>
        public CanvasGroup UiCanvasGroup
        {
            get
            {
                return _uiCanvasGroup;
            }
        }

        /// <summary>
        /// Return booster name.
        /// </summary>
        public Text BoosterName
        {
            get
            {
                return _boosterName;
            }
        }

        /// <summary>
        /// Returns most popular container.
        /// </summary>
        public Image MostPopularImage
        {
            get
            {
                return _mostPopularImage;
            }
        }

        /// <summary>
        /// Returns best price container.
        /// </summary>
        public Image BestPriceImage
        {
            get
            {
                return _bestPriceImage;
            }
        }

        /// <summary>
        /// Returns image url, to nest load from web.
        /// </summary>
        public string ImageUrl
        {
            get;
            set;
        }
		
		/// <summary>
		/// Return check mark for booster slot. If not active, will be turned off on start.
		/// </summary>
		public Image CheckMarkImage
		{
			get
			{
				return _checkMark;
			}
		}
        #endregion

        #region Methods
        /// <summary>
        /// Assign click action of buy button.
        /// </summary>
        /// <param name="clickAction"> </param>
        public void AssignButtonClickAction(Action clickAction)
        {
            // Clears earlier listeners so repeated assignment leaves exactly one action.
            _buyButton.onClick.RemoveAllListeners();
            // The action is read now; a null clickAction throws here, not on click.
            _buyButton.onClick.AddListener(clickAction.Invoke);
        }

        /// <summary>
        /// Set currency sprite of booster.
        /// </summary>
        /// <param name="sprite"> Sprite to fill. </param>
        /// <param name="boosterName"> Name to fill. </param >
        public void SetCurrencySprite(Sprite sprite, string boosterName)
        {
            _boosterImage.sprite = sprite;
            // Writes through the property, which returns the same serialized text.
            BoosterName.text = boosterName;
        }

        /// <summary>
        /// Set currency count.
        /// </summary>
        /// <param name="realMoneyCost"> Count to fill for <see cref="EStoreCurrencyType"/> == Cash </param>
        public void SetCurrencyCount(float realMoneyCost)
        {
            _realMoneyCost.text = string.Format(cMoneyFormat, realMoneyCost);
        }

        #endregion
    }
}
