using System.Collections;
using Cricket.Messaging;
using PrineFen.Foundation.Unity;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

namespace CricketManager.Game
{
	/// <summary>
	/// Money panel to track all currencies of player. 
	/// </summary>
	public class MoneyPanel : UnityMonoBehaviour
	{
		#region Constants
		/// <summary>
		/// Anchor value handed to the UI animation service as the third argument on both show and
		/// hide; only the last argument differs between the two.
		/// </summary>
		private const float cCenterPosition = 0.5f;
		/// <summary>
		/// Duration passed to the animation service for showing and hiding the panel.
		/// </summary>
		private const float cFastAnimationTime = 0.1f;
		#endregion

		#region Fields
		/// <summary>
		/// Text with value of soft currency.
		/// </summary>
		[SerializeField]
		private Text
			_softCurrencyText;

		/// <summary>
		/// Text with value of hard currency.
		/// </summary>
		[SerializeField]
		private Text
			_hardCurrencyText;

        /// <summary>
        /// Button to add soft currency.
        /// </summary>
        [SerializeField]
		private Button
			_addSoftCurrency;

        /// <summary>
        /// Button to add hard currency.
        /// </summary>
        [SerializeField]
		private Button
			_addHardCurrency;

        /// <summary>
        /// Image of soft currency icon.
        /// </summary>
        [SerializeField]
		private Image
			_softCurrencyImage;

        /// <summary>
        /// Image of hard currency icon.
        /// </summary>
        [SerializeField]
		private Image
			_hardCurrencyImage;

        /// <summary>
        /// Image of soft currency sale.
        /// </summary>
        [SerializeField]
		private Image
			_softCurrencySaleImage;

        /// <summary>
        /// Image of hard currency sale.
        /// </summary>
        [SerializeField]
		private Image
			_hardCurrencySaleImage;
		
        /// <summary>
        /// Stays null until AssignCurrencyClickProcessor is called; clicks before that are ignored.
        /// </summary>
        private Action<ECurrencyType> _onAddCurrencyClicked;

        /// <summary>
        /// Resolved in Awake, so UpdateCurrency, CheckSaleItems and ShowMoneyPanel need Awake to
        /// have run first.
        /// </summary>
        private IUserGameData _controller;
		/// <summary>
		/// Set by InitializeMoneyPanel and then replaced in Start with the alternative animation
		/// service, so whichever runs last wins.
		/// </summary>
		private IUiAnimation _uiAnimationController;
		#endregion

		#region Properties
		/// <summary>
		/// Returns <see cref="GameObject"/> that attached to <see cref="MoneyPanel"/>.
		/// </summary>
		public GameObject
			PanelGameObject
		{
			get;
			private set;
		}

        /// <summary>
        /// Button to trigger purchase of soft currency.
        /// </summary>
        public Button
            AddSoftCurrencyButton
        {
            get
            {
                return _addSoftCurrency;
            }
        }

        /// <summary>
        /// Button to trigger purchase of hard currency.
        /// </summary>
        public Button
            AddHardCurrencyButton
        {
            get
            {
                return _addHardCurrency;
            }
        }

        /// <summary>
        /// Image of soft currency icon.
        /// </summary>
        public Image
            SoftCurrencyImage
        {
            get
            {
                return _softCurrencyImage;
            }
        }

        /// <summary>
        /// Image of hard currency icon.
        /// </summary>
        public Image
            HardCurrencyImage
        {
            get
            {
                return _hardCurrencyImage;
            }
        }

        /// <summary>
        /// Locked currently running commercial animation.
        /// </summary>
        public bool IsLockedForCommercialAnimation
		{
			// While true, SetCurrencyValues ignores every update so an animation running on the
			// texts is not overwritten.
			get;
			set;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Initialize money panel with services needed for proper operating.
		/// </summary>
		/// <param name="switcher"> Scene switcher service. </param>
		/// <param name="uiAnimation"> UI animation service. </param>
		public void InitializeMoneyPanel(ISubSceneSwitcher switcher, IUiAnimation uiAnimation)
		{
			// The switcher argument is not stored.
			_uiAnimationController = uiAnimation;
		}
		
        /// <summary>
        /// Assign currency clicked action.
        /// </summary>
        /// <param name="onAddCurrencyClicked"></param>
        public void AssignCurrencyClickProcessor(Action<ECurrencyType> onAddCurrencyClicked)
		{
			_onAddCurrencyClicked = onAddCurrencyClicked;
		}

		/// <summary>
		/// Set values of currencies.
		/// </summary>
		/// <param name="soft"> Amount of soft currency .</param>
		/// <param name="hard"> Amount of hard currency. </param>
		public void SetCurrencyValues(int soft = 0, int hard = 0)
		{
			// Drops the update entirely instead of queueing it; callers must refresh again after
			// the lock is cleared.
			if (IsLockedForCommercialAnimation)
			{
				return;
			}
			// The format groups thousands with the culture separator and always shows at least one
			// digit, so 1234567 becomes "1,234,567" and 0 becomes "0".
			_softCurrencyText.text = String.Format("{0:###,###,##0}", soft);
			_hardCurrencyText.text = String.Format("{0:###,###,##0}", hard);
		}

		/// <summary>
		/// Update values for currencies from controller and notify server about this updates.
		/// </summary>
		/// <param name="updateImmediately"> Update currency before sending to server. </param>
		/// <param name="callback"> Callback otherwise. </param>
		public void UpdateCurrency(bool updateImmediately = true, Action callback = null)
		{
			// Appending here means the panel always refreshes from the controller after the server
			// reply, even when no callback was given.
			callback += SetCurrencyFromController;

			if (updateImmediately)
			{
				SetCurrencyFromController();
			}

			// The callback runs only when the balance request answers; the balance argument itself
			// is not read.
			_controller.Statistics.UpdateUserBalance(balance =>
			{
				callback.Invoke();
			});

		}

		/// <summary>
		/// Show/hide money panel with animation.
		/// </summary>
		/// <param name="showPanel">true - show panel, false - hide panel. </param>
		/// <param name="callback"> Callback after animation. </param>
		public void ShowMoneyPanel(bool showPanel = true, Action callback = null)
		{
			if (showPanel)
			{
				// Currencies and sale badges are refreshed when the show starts, not when the
				// animation ends.
				_uiAnimationController.MoveObject(gameObject, cFastAnimationTime, cCenterPosition, 1f, callback);

				SetCurrencyFromController();
				CheckSaleItems();
			}
			else
			{
				_uiAnimationController.MoveObject(gameObject, cFastAnimationTime, cCenterPosition, 1.2f, callback);
			}
		}

		/// <summary>
		/// Check sale items for both currencies by promoActionId.
		/// </summary>
		public void CheckSaleItems()
		{
			bool bShowSale = false;
			bool bHardShowSale = false;

			// With either list missing, both badges are hidden rather than showing a partial
			// result.
			if (_controller.SoftCurrencyItems == null || _controller.HardCurrencyItems == null)
			{
				_softCurrencySaleImage.gameObject.SetActive(bShowSale);
				_hardCurrencySaleImage.gameObject.SetActive(bHardShowSale);
				return;
			}
			// A currency shows the sale badge if at least one of its items has a promo action.
			foreach (var shopItem in _controller.SoftCurrencyItems)
			{
				if (shopItem.PromoAction != null)
				{
					bShowSale = true;
					break;
				}
			}

			foreach(var shopHardItem in _controller.HardCurrencyItems)
			{
				if (shopHardItem.PromoAction != null)
				{
					bHardShowSale = true;
					break;
				}
			}

			_softCurrencySaleImage.gameObject.SetActive(bShowSale);
			_hardCurrencySaleImage.gameObject.SetActive(bHardShowSale);
		}
		
        /// <summary>
        /// Animate currency text from one value to another.
        /// </summary>
        /// <param name="isSoftCurrency"> Animate soft currency text. </param>
        /// <param name="fromCurrency"> From value. </param>
        /// <param name="toCurrency"> To value. </param>
        /// <param name="callback"> Callback to perform after animation. </param>
        public void AnimateCurrencyText(bool isSoftCurrency, int fromCurrency, int toCurrency, Action callback)
		{
			// Each call starts its own coroutine; two calls on the same text will fight over it.
			StartCoroutine(ProcessAnimateCurrency(isSoftCurrency ? _softCurrencyText : _hardCurrencyText, fromCurrency, toCurrency, callback));
		}
		#endregion

		#region Implementation of MonoBehaviour
		/// <summary>
		/// Initialize controllers that need to response for currencies amount.
		/// </summary>
		protected void Awake()
		{
			// Resolved in Awake so other objects can call into the panel before its Start runs.
			_controller = ResolveDependency<IUserGameData>();
		}

		/// <summary>
		/// Initialize money panel with services needed for proper operating.
		/// </summary>
		protected void Start()
		{
			// Not set until Start, so PanelGameObject is null before the first frame.
			PanelGameObject = gameObject;
			
			// Overrides any service passed earlier through InitializeMoneyPanel.
			_uiAnimationController = ResolveDependency<IUiAnimationAlternative>();

            _addSoftCurrency.onClick.AddListener(() => { ProcessAddCurrencyClick(ECurrencyType.Soft); });
			_addHardCurrency.onClick.AddListener(() => { ProcessAddCurrencyClick(ECurrencyType.Hard); });
			
			// Shows the stored balance right away; the server is not asked here.
			SetCurrencyFromController();

            //subscribe on event
            SubscribePromoEvent(true);
        }

		private void OnDestroy()
		{
            // Unsubscribes so the socket service no longer calls back into a destroyed panel.
            SubscribePromoEvent(false);
        }
		#endregion
		
		#region Instance methods
		/// <summary>
		/// Set currencies values from controller.
		/// </summary>
		private void SetCurrencyFromController()
		{
			// No balance yet means the texts keep their current values.
			if (_controller.UserBalance != null)
			{
				// Coins are shown as soft currency and Boosters as hard currency.
				SetCurrencyValues(_controller.UserBalance.Coins, _controller.UserBalance.Boosters);
			}
		}
		
		/// <summary>
		/// Process add currency click.
		/// </summary>
		/// <param name="type"> Currency type. </param>
		private void ProcessAddCurrencyClick(ECurrencyType type)
		{
			if (_onAddCurrencyClicked != null)
			{
				_onAddCurrencyClicked.Invoke(type);
			}
		}
		
		/// <summary>
		/// Animate currency text.
		/// </summary>
		/// <param name="textToAnimate">Currency text. </param>
		/// <param name="fromCurrency"> From currency. </param>
		/// <param name="toCurrency"> To currency. </param>
		/// <param name="callback"> Callback to perform after animation. </param>
		private IEnumerator ProcessAnimateCurrency(Text textToAnimate, int fromCurrency, int toCurrency, Action callback = null)
		{
			const float toValue = 1.0f;

			// Duration is fixed at about one second because Time.time elapsed seconds are used
			// directly as the lerp factor.
			float startTime = Time.time;
			var lerpDelta = 0.0f;

			// The last frame can pass 1, but Lerp clamps, so the final text is toCurrency; e.g. 0
			// to 500 reads about 250 at half a second.
			while (lerpDelta <= toValue)
			{
				lerpDelta = Time.time - startTime;

				float currency = Mathf.Lerp(fromCurrency, toCurrency, lerpDelta);

				textToAnimate.text = string.Format("{0:###,###,##0}", Mathf.RoundToInt(currency));

				yield return 0;
			}

			if (callback != null)
			{
				callback();
			}
		}

        /// <summary>
        /// Subscribe for promos actions.
        /// </summary>
        /// <param name="subscribe">True - will subscribe to message, otherwise false.</param>
        private void SubscribePromoEvent(bool subscribe)
        {
            var websocketService = ResolveDependency<IWebSocketRequests>();

            if(subscribe)
            {
                websocketService.SubscribeProcessor(websocketService[EWebSocketEventType.Subscriptions], "promo_action", OnPromoEventReceived);
            }
            else
            {
                websocketService.UnsubscribeProcessor(websocketService[EWebSocketEventType.Subscriptions], "promo_action");
            }
        }

        /// <summary>
        /// Event is called when we received event that promo action is active.
        /// </summary>
        /// <param name="node">Data about promo action.</param>
        private void OnPromoEventReceived(JSONNode node)
        {
            // promoActionData is used without a null check.
            var promoActionData = JsonDeserializationHelper.GetsReferenceType<PromoActionData>(node, "promoActionInfo", false);
            var executeActionType = promoActionData.Type;

            // Only hard-currency shop promos trigger a refresh, yet both lists are reloaded, hard
            // first, before the badges are checked again.
            if(executeActionType == EPromoActionType.Sale)
            {
                _controller.Shop.GetHardCurrencyList(list =>
                {
                    _controller.Shop.GetSoftCurrencyList(currencyList =>
                    {
                        CheckSaleItems();
                    }, onRequestFailed: null, forced: true);
                }, onRequestFailed: null, forced: true);
            }
        }
        #endregion
        }
}
