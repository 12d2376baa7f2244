/*
 * Runs the news mailbox screen. It reads the news messages from the user mail data and wraps a
 * fixed pool of letter buttons into scrolling elements. It then hands list layout, animation and
 * input to a UI scrolling controller, which calls back into the event handlers below. ResetScene
 * measures the buttons, lays out their positions and initialises the controller before StartScene
 * animates everything in, and EndScene reverses that. The handlers keep button texts, unread
 * icons, images and the promo gift panel in step with the letter list, and they mark letters read
 * or delete them through the mail controller. Claiming a gift goes through the parent state, which
 * calls OnGiftReceived to play the currency effects one after another.
 */
using System;
using System.Collections;
using System.Collections.Generic;


using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class MailNewsBehaviour : CricketSceneBehaviour
	{
		private const float cAnimationDelay = 0.05f;
		private const float cAnimationTime = 0.1f;
		private const float cLongAnimationTime = 0.3f;
		private const float cHorizontalCenter = 0.5f;
		private const float cMoveTime = 0.3f;
		/// <summary>
		/// Scales the spacing between letter slots (see DragLimit) and is also passed to the
		/// scrolling controller.
		/// </summary>
		private const float cUiOverlapModifier = 1.025f;
		private const float cShadowCoefficient = 0.4f;
		private const int cFirstUiElementIndex = 0;
		/// <summary>
		/// Places the first letter slot at 1 - 0.075 = 0.925 in ResetScene.
		/// </summary>
		private const float cOffset = 0.075f;		
		[SerializeField] private Canvas _canvas;
		[SerializeField] private CanvasScaler _canvasScaler;
		[SerializeField] private GameObject _fadingPanel;
		[SerializeField] private GameObject _newsImage;
		[SerializeField] private GameObject _messagePanel;
		[SerializeField] private Text _messageText;

		[Header("Promo gift")]
		[SerializeField] private Text _descriptionText;
		[SerializeField] private Button _takeButton;
		[SerializeField] private Image _softCurrencyImage;
		[SerializeField] private Text _softCurrencyText;
		[SerializeField] private Image _hardCurrencyImage;
		[SerializeField] private Text _hardCurrencyText;
		[SerializeField] private RectTransform _promoActionContent;

		[SerializeField] private GameObject _shadowImage;
		[SerializeField] private UiElementContainer[] _letterButtons;
		[SerializeField] private Sprite[] _letterIcons;
		[SerializeField] private Scrollbar _bar;
		[SerializeField] private ScrollRect _rect;
		[SerializeField] private Text _titleText;
		[SerializeField] private MoneyPanel _moneyPanel;

		/// <summary>
		/// Created in OnSceneEnabled; Update and every pointer handler dereference it, so they rely
		/// on the scene having been enabled first.
		/// </summary>
		private IUiScrolling _uiScrollingController;

		private readonly Color _lightColor = Color.white;
		private readonly Color _darkColor = new Color(0.255f, 0.847f, 0.828f);

		private List<IUIScrollingElement> _letterUiComponents;
		private MailNewsState _parentSubState;
		/// <summary>
		/// One y position per letter button, each slot DragLimit below the previous one.
		/// </summary>
		private float[] _letterPosition;
		private float _startPosForLetters;
		private float _letterButtonHeight;
		private Color[] _buttonColors;
		private Color[] _textColors;

		/// <summary>
		/// Last idle state seen, so that Update toggles the input lock only when the state changes.
		/// </summary>
		private bool _isIdleAnimation;

		private List<LetterData> _lettersData;
		/// <summary>
		/// Set by OnInitUiElementContent from the opened promo letter, then used by
		/// OnTakeGiftClicked and AnimateReceivedGift.
		/// </summary>
		private int _promoId;
		/// <summary>
		/// Polled by ShowCurrencyAchievement; the end-of-animation callback sets it to true.
		/// </summary>
		private bool _achievementAnimated;

		/// <summary>
		/// Spacing between adjacent letter slots; for example, a button height of 0.2 gives 0.2 *
		/// 1.025 = 0.205.
		/// </summary>
		private float DragLimit
		{
			get { return _letterButtonHeight * cUiOverlapModifier; }
		}

		/// <summary>
		/// StartScene is passed as the callback, but it only runs if ResetScene gets past its null
		/// check on the news messages.
		/// </summary>
		protected override void ResetSceneState()
		{
			base.ResetSceneState();
			ResetScene(StartScene);
		}

		/// <summary>
		/// Input stays locked through the fading panel whenever the controller is neither Iddle nor
		/// ForceIddle, that is, while it animates.
		/// </summary>
		protected void Update()
		{
			bool isIdle = (_uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.Iddle) ||
						  (_uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.ForceIddle);

			if (_isIdleAnimation != isIdle)
			{
				_isIdleAnimation = isIdle;
				EnableInputLock(!_isIdleAnimation);
			}
		}

		/// <summary>
		/// ResetScene and InitializeBehaviourData use both the parent state and the controller
		/// fetched here.
		/// </summary>
		public override void OnSceneEnabled()
		{
			base.OnSceneEnabled();

			_parentSubState = GetParentState<MailNewsState>();
			_uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
		}

		public override void FinishScene(Action callback)
		{
			EndScene(callback);
		}

		#region onPointers

		public void OnDragEnded()
		{
			_uiScrollingController.OnDragEnded();
		}

		public void OnLetterButtonDown()
		{
			_uiScrollingController.OnUiElementDown();
		}

		public void OnLetterButtonUp()
		{
			_uiScrollingController.OnUiElementUp();
		}

		/// <summary>
		/// Clicks and drags are ignored while the letter list is empty.
		/// </summary>
		public void OnLetterButtonClicked(BaseEventData data)
		{
			if (_lettersData.Count > 0)
			{
				_uiScrollingController.OnUiElementClicked(data);
			}
		}

		public void OnDrag(BaseEventData data)
		{
			if (_lettersData.Count > 0)
			{
				_uiScrollingController.OnDrag(data);
			}
		}

		#endregion

		/// <summary>
		/// Sends the promo id of the last opened promo letter; on success the parent state calls
		/// back into OnGiftReceived.
		/// </summary>
		public void OnTakeGiftClicked()
		{
			_parentSubState.TakeGift(_promoId);
		}

		#region events

		/// <summary>
		/// Scales and fades the shadow together, to alpha 0.4 when shown and to 0 when hidden.
		/// </summary>
		public void ProcessShadow(bool show)
		{
			float alpha = show ? cShadowCoefficient : 0.0f;

			_parentSubState.UiAnimationControllerBase.ScaleObject(_shadowImage, cAnimationTime, show);
			_parentSubState.UiAnimationControllerBase.FadeObject(_shadowImage, cAnimationTime, alpha);
		}

		/// <summary>
		/// The take button is disabled at once to block repeat presses. The effects start only
		/// after the money panel has finished showing.
		/// </summary>
		public void OnGiftReceived()
		{
			_takeButton.interactable = false;
			
			_moneyPanel.ShowMoneyPanel(true, () =>
			{
				StartCoroutine(AnimateReceivedGift());
			});
		}

		/// <summary>
		/// For a promo letter, the Gems and Coins entries decide which currency rows are shown; if
		/// a type appears twice, the last value wins. The content height is set to the message
		/// height plus the description height plus the promo block height.
		/// </summary>
		public void OnInitUiElementContent(int contentIndex)
		{
			var promoAction = _lettersData[contentIndex].ContentParams[ELetterParamType.PromoAction] as PromoActionData;

			if (promoAction != null)
			{
				_promoId = promoAction.Id;
				_takeButton.interactable = !promoAction.IsTaken;

				bool isSoftCurrency = false;
				bool isHardCurrency = false;
				int softCurrency = 0;
				int hardCurrency = 0;

				foreach (var item in promoAction.Values)
				{
					if (item.Type == EPromoActionValueType.Gems)
					{
						isHardCurrency = true;
						hardCurrency = item.Value;
					}
					if (item.Type == EPromoActionValueType.Coins)
					{
						isSoftCurrency = true;
						softCurrency = item.Value;
					}
				}

				EnableCurrencyItems(EPromoActionValueType.Gems, isHardCurrency);
				EnableCurrencyItems(EPromoActionValueType.Coins, isSoftCurrency);

				_hardCurrencyText.text = Convert.ToString(hardCurrency);
				_softCurrencyText.text = Convert.ToString(softCurrency);
				_descriptionText.text = promoAction.Description;
				_titleText.text = promoAction.Title;
				
				// This overrides the earlier assignment and also disables the button for expired
				// promos.
				_takeButton.interactable = !promoAction.IsExpired && !promoAction.IsTaken;

				var height = ((RectTransform) _messageText.transform).sizeDelta.y +
							   ((RectTransform) _descriptionText.transform).sizeDelta.y;
				height += _promoActionContent.sizeDelta.y;

				SetContentHeight(height);
			}

			// The scrollbar is attached only when the message text's preferred height exceeds the
			// viewport height. Otherwise it is detached and its value is reset to 0, so no old
			// offset remains.
			var isScrollable = _rect.GetComponent<RectTransform>().rect.height < _messageText.preferredHeight;

			_rect.verticalScrollbar = isScrollable ? _bar : null;
			_bar.interactable = isScrollable;
			_bar.value = isScrollable ? _bar.value : 0;
		}

		/// <summary>
		/// Only the first and last pooled buttons are refreshed, using the given first and last
		/// letter indices. Alpha 0 hides the unread icon for a read letter and 1 shows it.
		/// </summary>
		public void OnProcessUiElementFade(int firstLetter, int lastLetter)
		{
			var firstButton = _letterUiComponents[0] as LetterUiComponent;
			var lastButton = _letterUiComponents[_letterUiComponents.Count - 1] as LetterUiComponent;

			if (firstButton != null)
			{
				
				firstButton.UnreadIconAlpha.alpha = _lettersData[firstLetter].IsRead ? 0 : 1;
			}

			if (lastButton != null)
			{
				lastButton.UnreadIconAlpha.alpha = _lettersData[lastLetter].IsRead ? 0 : 1;
			}
		}

		/// <summary>
		/// Fills pooled button index with letter contentIndex. An empty list instead shows the
		/// no-message window and hides the clear-all button.
		/// </summary>
		public void OnSetUiElementText(int index, int contentIndex)
		{
			if (_lettersData.Count == 0)
			{
				_parentSubState.ShowNoMessageWindow(true);
				_parentSubState.ShowClearAllMailButton(false, true);

				return;
			}

			_parentSubState.ShowNoMessageWindow(false);
			_parentSubState.ShowClearAllMailButton(true, true);
			_parentSubState.SoundController.PlayScrolling();

			var letterButton = _letterUiComponents[index] as LetterUiComponent;
			{
				if (letterButton != null)
				{
					var dateText = letterButton.Date;
					var themeText = letterButton.Theme;
					var date = _lettersData[contentIndex].CreatedAt;

					// The month is 1-based, so 1 is subtracted to index the month list; hour and
					// minute are zero-padded, so 9:05 prints as 09:05.
					dateText.text = string.Format("{0} {1} {2:00}:{3:00}", date.Day, Constants.cMonthsList[date.Month - 1], date.Hour, date.Minute);
					themeText.text = _lettersData[contentIndex].MessageTitle;

					letterButton.UnreadIconAlpha.alpha = _lettersData[contentIndex].IsRead ? 0 : 1;

					// The default icon is chosen by letter type modulo the icon count, so any type
					// value maps into the array; for example, type 5 with 3 icons gives icon 2. A
					// section image below replaces it.
					letterButton.LetterImage.sprite = _letterIcons[(int)_lettersData[contentIndex].Type % _letterIcons.Length];

					var mailSectionImage = _parentSubState.GetMailSectionImage(_lettersData[contentIndex].ContentType);

					if (mailSectionImage != null)
					{
						if (mailSectionImage.MailImage != null)
						{
							letterButton.LetterImage.sprite = mailSectionImage.MailImage;
						}
						else
						{
							// The section has no preset sprite, so the texture is loaded from the
							// mail bundle and the sprite is set when the load callback runs.
							_parentSubState.ResourcesManager.GetAsset<Texture2D>("texture/mail", mailSectionImage.ImageName,
								tex => { letterButton.LetterImage.sprite = _parentSubState.UserGameDataController.CreateSpriteFromTexture(tex); });
						}
					}

					// Non-promo letters hide both currency rows and size the content to the
					// message text alone, so no promo layout is left on the shared panel.
					if (_lettersData[contentIndex].ContentType != ELetterContentType.PromoAction)
					{
						EnableCurrencyItems(EPromoActionValueType.Gems, false);
						EnableCurrencyItems(EPromoActionValueType.Coins, false);

						SetContentHeight(_messageText.rectTransform.sizeDelta.y);
					}
				}
			}
		}

		/// <summary>
		/// The clear-all button is hidden while a letter is open and shown again when it closes.
		/// </summary>
		public void OnOpenUiElementContent(int uiElementIndex)
		{
			_parentSubState.ShowClearAllMailButton(false, true);
			_parentSubState.SoundController.PlayButtonClickSound();
		}

		public void OnCloseUiElementContent(int contentIndex)
		{
			_parentSubState.ShowClearAllMailButton(true, true);
			_parentSubState.SoundController.PlayButtonClickSound();

			// Rereads the letter list from the mail data after a letter closes.
			_lettersData = _parentSubState.UserGameDataController.Mail.MailSectionInfos[ELetterCategory.News].Messages;
		}

		/// <summary>
		/// Removes the letter from the local list first, so the emptiness check that hides the
		/// shadow sees the new count. It then asks the mail controller to delete the letter by id,
		/// with no callbacks, rereads the list and gives the controller the new count.
		/// </summary>
		public void OnDelete(int contentIndex)
		{
			_parentSubState.SoundController.PlayButtonClickSound();

			var letterData =_lettersData[contentIndex];

			_lettersData.Remove(letterData);
			_parentSubState.UserGameDataController.Mail.DeleteMessage(letterData.MessageId, null, null);

			if (_lettersData.Count == 0)
			{
				ProcessShadow(false);
			}

			_lettersData = _parentSubState.UserGameDataController.Mail.MailSectionInfos[ELetterCategory.News].Messages;

			_uiScrollingController.ContentCount = _lettersData.Count;
		}

		/// <summary>
		/// Fades the unread icon over 0.3 s and reports the letter read. The local copy is also
		/// marked read so that later redraws keep the icon hidden.
		/// </summary>
		public void OnUiElementClicked(int index, int contentIndex)
		{
			var letterButton = _letterUiComponents[index] as LetterUiComponent;

			if (letterButton != null)
			{
				_uiScrollingController.FadeUiElement(letterButton.UnreadIconAlpha, cLongAnimationTime, 0.0f);
			}

			_parentSubState.UserGameDataController.Mail.SetMessageRead(_lettersData[contentIndex].MessageId, null, null);
			_lettersData[contentIndex].IsRead = true;
		}

		#endregion

		#region methods

		/// <summary>
		/// Button colours pair dark with light and text colours pair white with black. The handlers
		/// in this class are registered as the controller's callbacks, and the animation timings
		/// come from the constants.
		/// </summary>
		private void InitializeBehaviourData(int contentCount)
		{
			_textColors = new[] { Color.white, Color.black };
			_buttonColors = new[] { _darkColor, _lightColor };

			var eventProcessors = new EventProcessors
			{
				OnUiElementClicked = OnUiElementClicked,
				OnCloseUiElementContent = OnCloseUiElementContent,
				OnDelete = OnDelete,
				OnInitUiElementContent = OnInitUiElementContent,
				OnOpenUiElementContent = OnOpenUiElementContent,
				OnProcessUiElementFade = OnProcessUiElementFade,
				OnSetUiElementText = OnSetUiElementText,
				ProcessShadow = ProcessShadow
			};

			var animationData = new InitAnimationData(cLongAnimationTime, cMoveTime, cAnimationDelay, cLongAnimationTime, cUiOverlapModifier);
			var colorData = new InitColorData(_buttonColors, _textColors);
			var scrollingData = new InitScrollingData(_canvas, _canvasScaler, _parentSubState.UiAnimationControllerV2, _parentSubState.SoundController, ScaledScreenSize);
			var elementData = new InitUiElementData(_letterUiComponents, _messagePanel, null, _startPosForLetters, _letterButtonHeight, contentCount);

			_uiScrollingController.InitUiScrollingController(animationData, elementData, scrollingData, colorData, eventProcessors,
				true, false, true, true, true, false, true);
		}

		/// <summary>
		/// Uses every button when there are at least as many letters as buttons, otherwise letters
		/// + 1; for example, 2 letters with 5 buttons gives 3 components, and 0 letters gives 1.
		/// </summary>
		private void FillLetterData()
		{
			_letterUiComponents = new List<IUIScrollingElement>();

			int letterMaximumCount = _lettersData.Count >= _letterButtons.Length ? _letterButtons.Length : _lettersData.Count + 1;

			for (int i = 0; i < letterMaximumCount; i++)
			{
				LetterUiComponent letterComponent = new LetterUiComponent(_letterButtons[i]);

				// Each new component becomes the first sibling, so buttons added earlier are drawn
				// on top of later ones.
				letterComponent.UiGameObject.transform.SetAsFirstSibling();
				_letterUiComponents.Add(letterComponent);
			}
		}
		#endregion

		#region scene

		/// <summary>
		/// A null message list shows the empty state and returns without running the callback.
		/// Otherwise the button scales are reset, the sizes are measured, the components and slot
		/// positions are built, the controller is initialised and the objects are placed before the
		/// callback runs.
		/// </summary>
		private void ResetScene(Action callback = null)
		{
			_lettersData = _parentSubState.UserGameDataController.Mail.MailSectionInfos[ELetterCategory.News].Messages;

			if (_lettersData == null)
			{
				_parentSubState.ShowNoMessageWindow(true);
				_parentSubState.ShowClearAllMailButton(false, true);

				return;
			}

			foreach (var letterButton in _letterButtons)
			{
				letterButton.ElementGo.transform.localScale = Vector3.one;
			}

			// The news header is placed at 1 plus its own height; ShowSceneObjects later moves it
			// to 1.
			float newsMessageHeight = 1f + _parentSubState.UiAnimationControllerBase.GetObjectSize(_newsImage).y;

			_letterButtonHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_letterButtons[cFirstUiElementIndex].ElementGo).y;
			_startPosForLetters = 1f - cOffset;

			FillLetterData();

			_letterPosition = new float[_letterButtons.Length];

			// With a DragLimit of 0.205 this gives 0.925, 0.72, 0.515 and so on.
			for (int i = 0; i < _letterPosition.Length; i++)
			{
				_letterPosition[i] = _startPosForLetters - i * DragLimit;
			}

			InitializeBehaviourData(_lettersData.Count);

			float xPos = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_newsImage).x;

			_uiScrollingController.SetObjectPosition(_newsImage.transform, xPos, newsMessageHeight);

			for (int i = 0; i < _letterButtons.Length; i++)
			{
				// Positions are passed relative to the first slot, so the first button sits at 0
				// and the next at -DragLimit.
				float yPos = _letterPosition[i] - _startPosForLetters;

				_uiScrollingController.SetObjectPosition(_letterButtons[i].ElementGo.transform, cHorizontalCenter, yPos);
			}

			_uiScrollingController.FadeUiElementGroup(0, 0, 0, null, _uiScrollingController.GetUiElementsCanvasGroups(true, true, false));

			_uiScrollingController.SetUiElementText(false, false);

			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// The controller stays Busy while the elements appear, and StartSceneActions sets Iddle
		/// and enables the tab toggle once they are shown. Letters are shown only if the list is
		/// non-null and non-empty. The clear-event subscription made here is removed in EndScene.
		/// </summary>
		private void StartScene()
		{
			_uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Busy;

			ShowSceneObjects(true);
			_uiScrollingController.ShowUiElements(true, true, false, _lettersData != null && _lettersData.Count > 0, StartSceneActions);

			_parentSubState.MailRootState.OnMailMessagesClearEvent += OnMailMessagesClear;
			AppRoot.LogScreen("Mailbox_news");
		}

		private void StartSceneActions()
		{
			_uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Iddle;
			_parentSubState.RootState.GetRootLevelBehaviour<MailRootBehaviour>().EnableToggleTab();
		}

		private void ShowSceneObjects(bool show)
		{
			if (show)
			{
				float xPos = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_newsImage).x;
				_parentSubState.UiAnimationControllerBase.MoveObject(_newsImage, cAnimationTime, xPos, 1);
			}
			else
			{
				_parentSubState.UiAnimationControllerBase.MoveObjectOutOfScreen(_newsImage, cAnimationTime, UiAnimationController.EMoveDirection.Up);
			}
		}

		/// <summary>
		/// Marks the controller Busy, which locks input through Update, then hides the message
		/// panel, the elements and the header together.
		/// </summary>
		private void EndScene(Action callback = null)
		{
			_uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Busy;

			ShowObject(false, _messagePanel);
			_uiScrollingController.ShowUiElements(false, true, true, true, callback);
			ShowSceneObjects(false);

			_parentSubState.MailRootState.OnMailMessagesClearEvent -= OnMailMessagesClear;
		}

		private void ShowObject(bool show, GameObject obj)
		{
			float alpha = show ? 1 : 0;
			_parentSubState.UiAnimationControllerBase.ScaleObjectGroup(cAnimationTime, 0.0f, show, obj);
			_parentSubState.UiAnimationControllerBase.FadeObjectGroup(cAnimationTime, 0.0f, alpha, obj);
		}

		/// <summary>
		/// The panel becomes the last sibling so it is drawn above everything and catches input,
		/// and the first sibling when it is turned off.
		/// </summary>
		private void EnableInputLock(bool enable)
		{
			_fadingPanel.SetActive(enable);
			if (enable)
			{
				_fadingPanel.transform.SetAsLastSibling();
			}
			else
			{
				_fadingPanel.transform.SetAsFirstSibling();
			}
		}

		/// <summary>
		/// Any type other than Gems switches the coin row.
		/// </summary>
		private void EnableCurrencyItems(EPromoActionValueType type, bool enable)
		{
			if (type == EPromoActionValueType.Gems)
			{
				_hardCurrencyImage.gameObject.SetActive(enable);
				_hardCurrencyText.gameObject.SetActive(enable);
			}
			else
			{
				_softCurrencyImage.gameObject.SetActive(enable);
				_softCurrencyText.gameObject.SetActive(enable);
			}
		}

		private void SetContentHeight(float height)
		{
			var size = _rect.content.sizeDelta;
			size.y = height;

			_rect.content.sizeDelta = size;
		}

		#endregion

		#region classes

		/// <summary>
		/// Inspector-serialized parts of one letter button, wrapped by LetterUiComponent.
		/// </summary>
		[Serializable]
		private class UiElementContainer
		{
			[SerializeField] private GameObject _elementGo;
			[SerializeField] private Image _image;
			[SerializeField] private Text _theme;
			[SerializeField] private Text _date;
			[SerializeField] private Text _message;
			[SerializeField] private GameObject _unreadIcon;

			public GameObject ElementGo
			{
				get { return _elementGo; }
			}

			public Image Image
			{
				get { return _image; }
			}

			public Text Theme
			{
				get { return _theme; }
			}

			public Text Date
			{
				get { return _date; }
			}

			public Text Message
			{
				get { return _message; }
			}

			public GameObject UnreadIcon
			{
				get { return _unreadIcon; }
			}
		}

		/// <summary>
		/// Exposes a container's parts to the scrolling controller. The unread icon and the button
		/// root are expected to carry CanvasGroup components. Offset is always 0.
		/// </summary>
		private class LetterUiComponent : IUIScrollingElement
		{
			public CanvasGroup UiCanvasGroup { get; private set; }
			public GameObject UiGameObject { get; private set; }
			public Transform UiTransform { get; private set; }
			public CanvasGroup UnreadIconAlpha { get; private set; }
			public Text Date { get; private set; }
			public Text Theme { get; private set; }
			public Text Message { get; private set; }
			public Image LetterImage { get; private set; }
			public float Offset { get; private set; }

			public LetterUiComponent(UiElementContainer buttonObject)
			{
				Offset = 0.0f;

				UiGameObject = buttonObject.ElementGo;
				UiTransform = UiGameObject.transform;
				LetterImage = buttonObject.Image;
				Theme = buttonObject.Theme;
				Date = buttonObject.Date;
				var unreadIcon = buttonObject.UnreadIcon;
				Message = buttonObject.Message;

				UnreadIconAlpha = unreadIcon.GetComponent<CanvasGroup>();

				UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();
			}
		}

		#endregion
		
		#region GiftActions

		/// <summary>
		/// Marks each letter matching _promoId as taken and plays one effect per gift value in
		/// sequence, waiting for each to finish; the money panel is hidden after all of them.
		/// </summary>
		private IEnumerator AnimateReceivedGift()
		{
			foreach (var letterData in _lettersData)
			{
				var promoData = letterData.ContentParams[ELetterParamType.PromoAction] as PromoActionData;

				if (promoData != null &&  promoData.Id == _promoId)
				{
					promoData.IsTaken = true;
					foreach (var val in promoData.Values)
					{
						yield return StartCoroutine(ShowCurrencyAchievement(val.Type == EPromoActionValueType.Coins, val.Value));
					}
				}
			}
			
			_moneyPanel.ShowMoneyPanel(false, null);
		}

		/// <summary>
		/// The flag is reset before the asynchronous prefab load, so a true value left from an
		/// earlier effect cannot end this wait. The loop then yields one frame at a time until
		/// OnAchievementAnimated sets it.
		/// </summary>
		private IEnumerator ShowCurrencyAchievement(bool isSoftCurrency, int cost)
		{
			_achievementAnimated = false;
			var prefabName = isSoftCurrency ? "SoftCurencyAchievementFX" : "HardCurencyAchievementFX";

            _parentSubState.ResourcesManager.GetAsset<GameObject>("meshes/prefabs/main", prefabName, (prefab) => OnAchievementPrefabLoaded(prefab, isSoftCurrency, cost));

			while (!_achievementAnimated)
			{
				yield return 0;
			}
		}

		/// <summary>
		/// The effect flies from the canvas position to the matching money panel icon, then the
		/// balance text counts up; for example, a balance of 100 and a cost of 50 counts 100 to
		/// 150. Soft currency reads Coins and hard currency reads Boosters, taken when the prefab
		/// loads.
		/// </summary>
		private void OnAchievementPrefabLoaded(GameObject prefab, bool isSoftCurrency, int cost)
		{
			var achievement = Instantiate(prefab).GetComponent<CurrencyAchievement>();

			var startPos = _canvas.transform.position;
			var endPos = isSoftCurrency
				? _moneyPanel.SoftCurrencyImage.transform.position
				: _moneyPanel.HardCurrencyImage.transform.position;

			var currency = isSoftCurrency ? _parentSubState.UserGameDataController.UserBalance.Coins 
				: _parentSubState.UserGameDataController.UserBalance.Boosters;

			achievement.AnimateAchievement(
				startPos, endPos, Convert.ToString(cost), isSoftCurrency, 1f, 
				()=>
					_moneyPanel.AnimateCurrencyText(isSoftCurrency, currency, currency + cost, () =>
				{
					OnAchievementAnimated();
				}));
		}

		private void OnAchievementAnimated()
		{
			_achievementAnimated = true;
		}

		/// <summary>
		/// Only a successful clear hides the elements and shows the empty state; the category
		/// argument is not checked.
		/// </summary>
		private void OnMailMessagesClear(ELetterCategory eLetterCategory, RequestErrorData requestErrorData)
		{
			if (requestErrorData == null)
			{
				_uiScrollingController.ShowUiElements(false, true, false, false);
				_parentSubState.ShowNoMessageWindow(true);
				_parentSubState.ShowClearAllMailButton(false, true);
			}
		}
		#endregion
	}
}
