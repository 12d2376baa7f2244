/*
 * Runs the shop screen, which has soft-currency, hard-currency and booster sections, each shown as
 * a scrolling list of reused button rows. OnStart scales the canvases, wires the toggle tab and
 * money panel, and hands the slot references to the parent state. Switching sections hides the
 * current slots, then CreateShopItems rebuilds the scrolling controller for the new section and
 * shows the slots again. While scrolling, the controller calls OnSetUiElementText to fill a
 * button's slots from a content row. EndScene and StartScene animate the panels out and in, and
 * the settings and back buttons go through them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static CricketManager.Game.Helper;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
	public class ShopBehaviour : UnityLevelBehaviour<ShopState, AppRoot>
	{
		/// <summary>
		/// Timing values passed to the UI animation controller.
		/// </summary>
		private const float cAnimationTime = 0.1f;
		private const float cAnimationDelayTime = 0.01f;
		private const float cLongAnimationTime = 0.4f;
		/// <summary>
		/// Used both as the normalized screen-center coordinate and as the half-cell factor in
		/// SetUiComponents.
		/// </summary>
		private const float cCenterPosition = 0.5f;
		/// <summary>
		/// Each currency button row holds three item slots and each booster row holds two. These
		/// counts drive the row count in GetContentCount and the item and slot indexing in
		/// SetCurrencyElements and SetBoosterElements.
		/// </summary>
		private const int cCurrencySlotsPerButton = 3;
		private const int cBoostersSlotsPerButton = 2;

		private readonly Vector2 _currencyButtonsCellSize = new Vector2(573f, 523f);
		private readonly Vector2 _boostersButtonsCellSize = new Vector2(761f, 581f);
		private readonly Vector2 _currencyButtonsSpacing = new Vector2(3f, 0f);
		private readonly Vector2 _boostersButtonsSpacing = new Vector2(3f, 0f);

		[SerializeField] private CanvasScaler _mainCanvas;
		[SerializeField] private CanvasScaler _backGroundCanvas;
		[SerializeField] private GameObject _backButton;
		[SerializeField] private GameObject _togglePanel;
		[SerializeField] private GameObject[] _currencyButtons;
		[SerializeField] private GameObject[] _boostersButtons;
		[SerializeField] private ShopSlot[] _currencySlots;
		[SerializeField] private ShopBoosterSlot[] _boosterSlots;
		[SerializeField] private MoneyPanel _moneyPanel;
		[SerializeField] private GameObject _settingsButton;
		[SerializeField] private ToggleTab _toggleTab;
		[SerializeField] private GameObject _getFreeButton;
		[SerializeField] private Sprite _softCurrencySprite;
		[SerializeField] private Sprite _hardCurrencySprite;
		[SerializeField] private Sprite _downloaderSprite;
		[SerializeField] private GameObject _currencyPanel;
		[SerializeField] private GameObject _boostersPanel;
		[SerializeField] private Texture2D _appIcon;
		[SerializeField] private GameObject _tutorialRootObj;
		[SerializeField] private GameObject _tutorialPrice;

		private Camera _camera;
		private bool _settingsOpened;
		private bool _tutorialShown;
		private IUiScrolling _uiScrollingController;
		private List<IUIScrollingElement> _uiComponents;
		/// <summary>
		/// Indexed by the EShopSection value cast to int, so the order must match the section
		/// numbering.
		/// </summary>
		private readonly string[] cScreenEventNames = new string[3] { "Shop_SC", "Shop_HC", "Shop_Boosters" };

		public ShopBehaviour()
		{
		}

		public void OnSettingsButtonClicked()
		{
			ParentState.SoundController.PlayButtonClickSound();
			SetToggleButtons(EShopSection.Boosters);
			// ProcessSettingsClick receives the flag before it is flipped below. Its callback
			// restarts this scene in the current section.
			ParentState.ProcessSettingsClick(_settingsOpened, () =>
			{
				StartScene(ParentState.ShopSection);
			});
			_settingsOpened = !_settingsOpened;
			_toggleTab.SetAllTogglesOff();
			EndScene();
		}

		public void OnToggleClicked(bool correct, int index)
		{
			// When correct is false, the click is ignored unless settings are open.
			if (!correct && !_settingsOpened) return;
			if (index > 0 && index < cScreenEventNames.Length)
			{
				AppRoot.LogScreen(cScreenEventNames[index]);
			}
			GameObject[] uiElemets;
			// Only the out array is used here: the current section's buttons are reordered before
			// the section switches.
			GetContentCount(ParentState.ShopSection, out uiElemets);
			ReorderElements(uiElemets);
			ParentState.SoundController.PlayButtonClickSound();
			// Hides the current slots, and only once that animation completes builds the newly
			// selected section.
			ShowCurrencySlots(ParentState.ShopSection, false, () =>
			{
				CreateShopItems((EShopSection)index);
			});
			if (_settingsOpened)
			{
				ParentState.ProcessSettingsClick(_settingsOpened, () =>
				{
					StartScene(ParentState.ShopSection);
				});
			}
			_settingsOpened = false;
			SetToggleButtons((EShopSection)index);
		}

		public void OnGetFreeClicked()
		{
			ParentState.SoundController.PlayButtonClickSound();
			ParentState.OnGetFreeClicked(ParentState.ShopSection);
		}

		public void OnBackButtonClicked()
		{
			ParentState.SoundController.PlayButtonClickSound();
			_settingsOpened = false;
			// The switch to the main menu runs as the EndScene callback, so it waits for the slot
			// hide animation.
			EndScene(ParentState.SwitchToMainMenu);
			ParentState.UnsubscribeFromInAppPurchaseEvents();
		}

		public void OnDragEnded()
		{
			_uiScrollingController.OnDragEnded();
		}

		public void OnElementButtonDown()
		{
			_uiScrollingController.OnUiElementDown();
		}

		public void OnElementButtonUp()
		{
			_uiScrollingController.OnUiElementUp();
		}

		public void OnDrag(BaseEventData data)
		{
			// Drags are forwarded only when the list built by SetUiComponents has at least one
			// element.
			if (_uiComponents.Count > 0)
			{
				_uiScrollingController.OnDrag(data);
			}
		}

		public override void OnStart()
		{
			base.OnStart();
			ParentState.InitializeDownloaderHandler(_downloaderSprite);
			// Ratios of the actual screen to the reference size. For example, with ratios of 0.9
			// and 1.2, the main canvas gets 0.9 so all content fits, and the background gets 1.2
			// so it fills the screen.
			float widthScale = Screen.height / ParentState.ReferenceScreenSize.y;
			float heightScale = Screen.width / ParentState.ReferenceScreenSize.x;
			_mainCanvas.scaleFactor = Mathf.Min(widthScale, heightScale);
			_backGroundCanvas.scaleFactor = Mathf.Max(widthScale, heightScale);
			_camera = GetComponentInChildren<Camera>();
			_toggleTab.SubscribeOnToggleClick(OnToggleClicked);
			_toggleTab.ResetTab(0);
			_moneyPanel.AssignCurrencyClickProcessor(OnAddCurrencyClicked);
			SetToggleButtons(ParentState.ShopSection);
			_toggleTab.SetToggleIndex((int)ParentState.ShopSection);
			UpdateBalanceText();
			ParentState.LevelOverlayCamera = _camera;
			ShopStateData stateData = new ShopStateData
			{
				MoneyPanel = _moneyPanel,
				ShopSlots = _currencySlots,
				HardCurrencySprite = _hardCurrencySprite,
				ShopBoosterSlots = _boosterSlots,
				SoftCurrencySprite = _softCurrencySprite,
				AppIcon = _appIcon
			};
			_moneyPanel.InitializeMoneyPanel(ParentState.SubSceneSwitcher, ParentState.UiAnimationController);
			// Gives the parent state the slot arrays and sprites that SetCurrencySlot and
			// SetBoosterSlot later fill.
			ParentState.InitializeStateData(stateData);
			int index = (int)ParentState.ShopSection;
			if (index > 0 && index < cScreenEventNames.Length)
			{
				AppRoot.LogScreen(cScreenEventNames[index]);
			}
		}

		/// <summary>
		/// Clears the settings flag, records the section, and shows its slots. It then rebuilds the
		/// items and slides the toggle panel and money panel back in, and scales up the back and
		/// settings buttons.
		/// </summary>
		public void StartScene(EShopSection section)
		{
			_settingsOpened = false;
			ParentState.ShopSection = section;
			SetToggleButtons(ParentState.ShopSection);
			_toggleTab.SetToggleIndex((int)ParentState.ShopSection);
			ShowCurrencySlots(ParentState.ShopSection, true);
			CreateShopItems(ParentState.ShopSection);
			((IUiAnimation)ParentState.UiAnimationController).MoveObject(_togglePanel, cAnimationTime, 0f, cCenterPosition, null);
			((IUiAnimation)ParentState.UiAnimationController).MoveObject(_moneyPanel.gameObject, cAnimationTime, cCenterPosition, 1f, null);
			ParentState.UiAnimationController.ScaleObjectGroup(cAnimationTime, cAnimationTime, true, true, null, _backButton, _settingsButton);
		}

		/// <summary>
		/// Called by the scrolling controller through EventProcessors. Index selects the pooled
		/// button and contentIndex selects the data row to show in it, and the current ShopSection
		/// decides which item list is used.
		/// </summary>
		public void OnSetUiElementText(int index, int contentIndex)
		{
			switch (ParentState.ShopSection)
			{
			case EShopSection.SoftCurrency:
				SetCurrencyElements(index, contentIndex, ParentState.UserGameData.SoftCurrencyItems, EShopSection.SoftCurrency);
				break;
			case EShopSection.HardCurrency:
				SetCurrencyElements(index, contentIndex, ParentState.UserGameData.HardCurrencyItems, EShopSection.HardCurrency);
				break;
			case EShopSection.Boosters:
				SetBoosterElements(index, contentIndex);
				break;
			}
		}

		/// <summary>
		/// Rebuilds the scrolling controller for a section. It activates the matching panel, wraps
		/// that section's buttons as scrolling elements, and measures the first button's height. It
		/// then places the buttons in a vertical column. The button arrays must not be empty,
		/// because element 0 is measured.
		/// </summary>
		private void InitializeScrollingElements(EShopSection section)
		{
			_boostersPanel.SetActive(section == EShopSection.Boosters);
			_currencyPanel.SetActive(section != EShopSection.Boosters);
			GameObject[] uiElemets;
			int contentCount = GetContentCount(section, out uiElemets);
			float uiElementHeight = ((IUiAnimation)ParentState.UiAnimationController).GetObjectSize(uiElemets[0]).y;
			Vector2 cellSize = section == EShopSection.Boosters ? _boostersButtonsCellSize : _currencyButtonsCellSize;
			Vector2 spacing = section == EShopSection.Boosters ? _boostersButtonsSpacing : _currencyButtonsSpacing;
			SetUiComponents(uiElemets, cellSize, spacing);
			_uiScrollingController = GameControllerRoot.InitializeUiScrollingController(_mainCanvas.gameObject);
			Color[] shades = { Color.white, Color.black };
			EventProcessors eventProcessors = new EventProcessors { OnSetUiElementText = OnSetUiElementText };
			InitAnimationData animationData = new InitAnimationData(cAnimationTime, cLongAnimationTime, cAnimationTime, cAnimationTime, 1.05f);
			InitColorData colorsData = new InitColorData(shades, shades);
			InitScrollingData scrollingData = new InitScrollingData(_mainCanvas.GetComponent<Canvas>(), _mainCanvas, ParentState.UiAnimationController, ParentState.SoundController, ParentState.ReferenceScreenSize);
			InitUiElementData uiElementData = new InitUiElementData(_uiComponents, _mainCanvas.gameObject, null, 0.895f, uiElementHeight, contentCount);
			_uiScrollingController.InitUiScrollingController(animationData, uiElementData, scrollingData, colorsData, eventProcessors, false, false, true, false, false, false, true);
			_uiScrollingController.SetUiElementText(false, false);
			float[] yPositions = new float[_uiComponents.Count];
			for (int i = 0; i < yPositions.Length; i++)
			{
				// Stacks rows downward from 0.895 with 5% overlap spacing. For example, with a
				// height of 0.3 the rows sit at 0.895, 0.58 and 0.265.
				yPositions[i] = 0.895f - i * uiElementHeight * 1.05f;
			}

			for (int i = 0; i < _uiComponents.Count; i++)
			{
				_uiScrollingController.SetObjectPosition(uiElemets[i].transform, cCenterPosition, yPositions[i]);
			}

			ReorderElements(uiElemets);
		}

		/// <summary>
		/// Visiting children in ascending order and moving each one to the front reverses their
		/// order. Children A, B, C become C, B, A, so a second call on the same elements restores
		/// the original order.
		/// </summary>
		private void ReorderElements(GameObject[] elements)
		{
			foreach (GameObject elem in elements)
			{
				for (int i = 0; i < elem.transform.childCount; i++)
				{
					elem.transform.GetChild(i).SetAsFirstSibling();
				}
			}
		}

		/// <summary>
		/// Returns the number of content rows, rounded up, so a partial last row still counts. For
		/// example, seven soft items over three slots per row gives ceil(2.33) = 3. An unmatched
		/// section yields 0 and an empty array.
		/// </summary>
		private int GetContentCount(EShopSection section, out GameObject[] uiButtons)
		{
			uiButtons = new GameObject[0];
			float buttonsCount = 0;
			switch (section)
			{
				case EShopSection.SoftCurrency:
					buttonsCount = ParentState.UserGameData.SoftCurrencyItems.Length / (float)cCurrencySlotsPerButton;
					uiButtons = _currencyButtons;
					break;
				case EShopSection.HardCurrency:
					buttonsCount = ParentState.UserGameData.HardCurrencyItems.Length / (float)cCurrencySlotsPerButton;
					uiButtons = _currencyButtons;
					break;
				case EShopSection.Boosters:
					buttonsCount = ParentState.UserGameData.BoosterItems.Length / (float)cBoostersSlotsPerButton;
					uiButtons = _boostersButtons;
					break;
			}

			return Mathf.CeilToInt(buttonsCount);
		}

		/// <summary>
		/// Creates a fresh ShopItem wrapper for each button and lays the buttons out left to right.
		/// The first starts half a cell left and down from the origin, and each next one is offset
		/// by the cell width plus spacing. For currency buttons, x goes -286.5, 289.5, and so on.
		/// </summary>
		private void SetUiComponents(GameObject[] buttons, Vector2 cellSize, Vector2 spacing)
		{
			_uiComponents = new List<IUIScrollingElement>();
			Vector2 startPos;
			startPos.x = -cellSize.x * cCenterPosition;
			startPos.y = -cellSize.y * cCenterPosition;
			foreach (GameObject button in buttons)
			{
				var data = new ShopItem.ShopItemData
				{
					UiGameObject = button,
					UiTransform = button.transform,
					UiCanvasGroup = button.GetComponent<CanvasGroup>()
				};
				IUIScrollingElement scrollingElement = new ShopItem(data);
				_uiComponents.Add(scrollingElement);
				button.transform.position = startPos;
				startPos.x += cellSize.x + spacing.x;
			}
		}

		private void SetCurrencyElements(int index, int contentIndex, ShopCurrencyItem[] items, EShopSection section)
		{
			// The last pooled button, when asked for row 0, is given ContentCount as its row
			// instead.
			if (contentIndex == 0 && index == _currencyButtons.Length - 1)
			{
				contentIndex = _uiScrollingController.ContentCount;
			}

			for (int i = 0; i < cCurrencySlotsPerButton; i++)
			{
				// The item comes from the content row, and the slot comes from the row modulo 3.
				// For example, row 4 fills items 12 to 14 into slots 3 to 5. This needs at least
				// nine currency slots.
				int itemIndex = contentIndex * cCurrencySlotsPerButton + i;
				int slotIndex = (contentIndex % cCurrencySlotsPerButton) * cCurrencySlotsPerButton + i;
				// Slots past the end of the item list are hidden rather than filled.
				if (itemIndex < items.Length)
				{
					ParentState.SetCurrencySlot(itemIndex, _currencySlots[slotIndex], items[itemIndex], section);
				}
				else
				{
					_currencySlots[slotIndex].gameObject.SetActive(false);
				}
			}
		}

		private void SetBoosterElements(int index, int contentIndex)
		{
			for (int i = 0; i < cBoostersSlotsPerButton; i++)
			{
				// Here the slot follows the pooled button index and the item follows the content
				// row. For example, button 1 with row 5 puts items 10 and 11 into slots 2 and 3.
				int slotIndex = index * cBoostersSlotsPerButton + i;
				int itemIndex = contentIndex * cBoostersSlotsPerButton + i;
				if (itemIndex < ParentState.UserGameData.BoosterItems.Length)
				{
					ParentState.SetBoosterSlot(_boosterSlots[slotIndex], ParentState.UserGameData.BoosterItems[itemIndex], slotIndex);
				}
				else
				{
					_boosterSlots[slotIndex].gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Scales the section's slots in or out. When the animation finishes, it runs the callback
		/// and, when showing, offers a tutorial. The get-free button is visible only in the
		/// soft-currency section.
		/// </summary>
		private void ShowCurrencySlots(EShopSection section, bool show, Action callback = null)
		{
			ParentState.UiAnimationController.ScaleObjectGroup(cAnimationTime, cAnimationDelayTime, show, true, () =>
			{
				Callback.Invoke(callback);
				if (show)
				{
					SetTutorialData(section);
				}
			}, GetSlotsGameObjects(section));
			((IUiAnimation)ParentState.UiAnimationController).ScaleObject(_getFreeButton, cAnimationTime, section == EShopSection.SoftCurrency, false, null);
		}

		private GameObject[] GetSlotsGameObjects(EShopSection section)
		{
			List<GameObject> slots = new List<GameObject>();
			switch (section)
			{
				case EShopSection.SoftCurrency:
				case EShopSection.HardCurrency:
					foreach (ShopSlot slot in _currencySlots)
					{
						slots.Add(slot.gameObject);
					}
					break;
				case EShopSection.Boosters:
					foreach (ShopBoosterSlot boosterSlot in _boosterSlots)
					{
						slots.Add(boosterSlot.gameObject);
					}
					break;
			}

			return slots.ToArray();
		}

		/// <summary>
		/// Animates everything off screen: the slots shrink, the toggle panel moves up, the money
		/// panel moves down, and the three buttons shrink. Only the slot animation carries the
		/// callback.
		/// </summary>
		private void EndScene(Action callback = null)
		{
			ShowCurrencySlots(ParentState.ShopSection, false, callback);
			((IUiAnimation)ParentState.UiAnimationController).MoveObjectOutOfScreen(_togglePanel, cAnimationTime, UiAnimationController.EMoveDirection.Up, null);
			((IUiAnimation)ParentState.UiAnimationController).MoveObjectOutOfScreen(_moneyPanel.gameObject, cAnimationTime, UiAnimationController.EMoveDirection.Down, null);
			((IUiAnimation)ParentState.UiAnimationController).ScaleObjectGroup(cAnimationTime, cAnimationTime, false, _backButton, _settingsButton, _getFreeButton);
		}

		private void CreateShopItems(EShopSection section)
		{
			// The section is stored before SwitchToSection, so the parent state switches to the
			// new value.
			ParentState.ShopSection = section;
			ParentState.SwitchToSection();
			InitializeScrollingElements(section);
			ShowCurrencySlots(ParentState.ShopSection, true);
		}

		/// <summary>
		/// Shows at most one tutorial popup at a time. The flag is set on opening and cleared in
		/// the popup's close callback.
		/// </summary>
		private void SetTutorialData(EShopSection section)
		{
			if (_tutorialShown) return;
			if (section == EShopSection.SoftCurrency && !ParentState.UserGameData.User.TutorialStates[ETutorialState.ShopSc].IsTutorialPlayed)
			{
				_tutorialShown = true;
				ParentState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, (ENotificationButtonType a) =>
				{
					_tutorialShown = false;
				}, string.Empty, string.Empty, ETutorialState.ShopSc, (int)section);
			}

			if (section == EShopSection.HardCurrency && !ParentState.UserGameData.User.TutorialStates[ETutorialState.ShopHc].IsTutorialPlayed)
			{
				_tutorialShown = true;
				// The hard-currency tutorial points at the first currency slot and its buy button.
				// While it is open, the tutorial root is hidden and the price object is shown, and
				// closing reverses both.
				object[] data = new object[] { ETutorialState.ShopHc, (int)section, _currencySlots[0].gameObject, _currencySlots[0].BuyButton.gameObject };
				_tutorialRootObj.SetActive(false);
				_tutorialPrice.SetActive(true);
				ParentState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, (ENotificationButtonType a) =>
				{
					_tutorialShown = false;
					_tutorialRootObj.SetActive(true);
					_tutorialPrice.SetActive(false);
				}, string.Empty, string.Empty, data);
			}

			if (section == EShopSection.Boosters && !ParentState.UserGameData.User.TutorialStates[ETutorialState.ShopBoosters].IsTutorialPlayed)
			{
				_tutorialShown = true;
				// Refers to booster slots 0 and 2, so at least three booster slots must be
				// assigned.
				object[] data = new object[] { ETutorialState.ShopBoosters, (int)section, _boosterSlots[0].gameObject, _boosterSlots[2].gameObject };
				ParentState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, (ENotificationButtonType a) =>
				{
					_tutorialShown = false;
				}, string.Empty, string.Empty, data);
			}
		}

		private void UpdateBalanceText()
		{
			int coins = ParentState.UserGameData.UserBalance.Coins;
			int boosters = ParentState.UserGameData.UserBalance.Boosters;
			_moneyPanel.SetCurrencyValues(coins, boosters);
		}

		private void SetToggleButtons(EShopSection section)
		{
			// Each add-currency shortcut is hidden while its own section is open. In the boosters
			// section both are shown.
			bool addSoftButtonInteractable = section == EShopSection.HardCurrency || section == EShopSection.Boosters;
			bool addHardButtonInteractable = section == EShopSection.SoftCurrency || section == EShopSection.Boosters;
			_moneyPanel.AddSoftCurrencyButton.gameObject.SetActive(addSoftButtonInteractable);
			_moneyPanel.AddHardCurrencyButton.gameObject.SetActive(addHardButtonInteractable);
		}

		private void OnAddCurrencyClicked(ECurrencyType type)
		{
			// The currency type's numeric value is used directly as the toggle and section index.
			_toggleTab.SetToggleIndex((int)type);
			OnToggleClicked(true, (int)type);

			if (_settingsOpened)
			{
				ParentState.ProcessSettingsClick(_settingsOpened, () =>
				{
					StartScene(ParentState.ShopSection);
				});
			}
		}

		private void Update()
		{
			// Forwards each frame to the parent state.
			ParentState.Update();
		}

		public override string[] Scenes
		{
			get { return ParentState.StateUiScenes; }
		}
	}
}
