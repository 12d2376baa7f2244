/*
 * Runs a team screen that shows the team's details and lets the user edit and buy a team logo and
 * a team form (clothes). When the scene is reset, a chain of callbacks runs in order: logo
 * constructor info, then the tournament response, then form constructor info, and finally
 * ContentDownloadHandler. That handler initialises the two scroll controllers, applies the saved
 * colors, fetches the logo if there is one and then shows the panels. EditTeamLogo switches into
 * and out of edit mode, while filter toggles swap between the color panel and a scroll panel that
 * the controllers fill and ScrollingHelper scrolls. _fadingPanel is shared state: it dims the
 * screen behind the logo being edited and also blocks input.
 */
using System;
using System.Collections;
using System.Linq;
using PrineFen.Foundation;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class TeamInfoBehaviour : CricketSceneBehaviour 
	{
		/// <summary>
		/// EnableInputLock places the fading panel at childCount minus this value. With 10 children
		/// it goes to index 7, so the two siblings after it still draw above it.
		/// </summary>
		private const int cSiblingIndexModifier = 3;
		private const float cAnimationTime = 0.1f;
		private const float cAnimationDelay = 0.05f;
		/// <summary>
		/// Target alpha of the fading panel while editing; leaving edit mode fades it back to 0.
		/// </summary>
		private const float cFadeAmount = 0.7f;
		/// <summary>
		/// Minimum element count before scrolling or arrow navigation is allowed; also passed to
		/// the scroll controllers and to ScrollingHelper as the visible item count.
		/// </summary>
		private const int cScrollItemsCount = 3;

		/// <summary>
		/// Acts as both the dim background and the input blocker; during editing the edited logo or
		/// clothes image is reparented onto it.
		/// </summary>
		[SerializeField] private GameObject _fadingPanel;
		[SerializeField] private MoneyPanel _moneyPanel;

		[SerializeField] private GameObject _teamInfoPanel;
		[SerializeField] private GameObject _teamClothesPanel;
		[SerializeField] private GameObject _teamInfoEditPanel;
		[SerializeField] private GameObject _teamClothesEditPanel;

		[SerializeField] private Text _teamName;
		[SerializeField] private Text _founded;
		[SerializeField] private Text _league;
		[SerializeField] private Text _country;
		[SerializeField] private Text _stadiumName;
		[SerializeField] private Text _bestBatsman;
		[SerializeField] private Text _bestBowler;
		[SerializeField] private Image _teamLogo;
		[SerializeField] private Image _teamLogoState;
		[SerializeField] private RawImage _teamClothes;
		[SerializeField] private Image _teamClothesState;

		[SerializeField] private Toggle _infoColorToggle;
		[SerializeField] private Toggle _infoPatternToggle;
		[SerializeField] private Toggle _infoShapeToggle;
		[SerializeField] private Toggle _infoSymbolToggle;
		[SerializeField] private CanvasGroup _colorPanel;
		[SerializeField] private CanvasGroup _scrollPanel;

		[SerializeField] private ScrollRect _scrollRect;
		[SerializeField] private ScrollRect _clothesScrollRect;

		[SerializeField] private Toggle _clothesColorToggle;
		[SerializeField] private Toggle _clothesSymbolToggle;
		[SerializeField] private CanvasGroup _clothesColorPanel;
		[SerializeField] private CanvasGroup _clothesSymbolPanel;

		/// <summary>
		/// Index 0 is shown when not editing and index 1 while editing, so the array needs at least
		/// two sprites.
		/// </summary>
		[SerializeField] private Sprite[] _editStateSprites;
		[SerializeField] private GridLayoutGroup _contentParent;
		[SerializeField] private Material _formMaterial;

		[SerializeField] private RectTransform _primaryLogoColorHighlighter;
		[SerializeField] private RectTransform _patternLogoColorHighlighter;
		[SerializeField] private RectTransform _primaryLogoColorsParent;
		[SerializeField] private RectTransform _patternLogoColorsParent;
		[SerializeField] private CanvasGroup _logosCanvasGroup;

		[Header("Form panel")]
		[SerializeField] private RawImage _userFormPreviewImage;
		[SerializeField] private RawImage _userFormImage;
		[SerializeField] private RectTransform _primaryFormColorsParent;
		[SerializeField] private RectTransform _patternFormColorsParent;
		[SerializeField] private RectTransform _primaryFormColorHighlighter;
		[SerializeField] private RectTransform _patternFormColorHighlighter;
		[SerializeField] private GridLayoutGroup _formsContainer;
		[SerializeField] private CanvasGroup _formsCanvasGroup;

		[SerializeField] private TeamLogoScrollController _teamLogoScrollController;
		[SerializeField] private TeamFormScrollController _teamFormScrollController;

		/// <summary>
		/// Resolved in OnSceneEnabled; nearly every other method dereferences it, so that call must
		/// come first.
		/// </summary>
		private TeamInfoState _parentSubState;

		/// <summary>
		/// Original parent of the logo or clothes image, saved on entering edit mode and restored
		/// when leaving it.
		/// </summary>
		private Transform _previousParent;
		/// <summary>
		/// Flipped on every EditTeamLogo call, so enter and leave calls must alternate.
		/// </summary>
		private bool _isEditing;
		/// <summary>
		/// Picks the logo controls (true) or the form controls (false) in SwitchFilter,
		/// SetScrollingController and the arrow handler.
		/// </summary>
		private bool _logoEditing;

		/// <summary>
		/// Guards ContentDownloadHandler so the scroll controllers are initialised only once, even
		/// when the scene is reset again.
		/// </summary>
		private bool _isScrollsInitialized;

		// 0 - Color
		// 1 - Pattern
		// 2 - Shape
		// 3 - Symbol
		private int _currentFilterIndex;

		/// <summary>
		/// Created only when SetScrollingController's fade finishes, so it is null until the first
		/// scroll panel has been shown.
		/// </summary>
		private ScrollingHelper _scrollingHelper;
		/// <summary>
		/// Non-null while a tutorial popup is open; the popup's close callback clears it, which
		/// prevents a second popup from stacking.
		/// </summary>
		private IPopupWindow _tutorialPopup;

		/// <summary>
		/// Element-loading coroutine currently running; ShowScrollingPanel stops it before starting
		/// another, so two loaders never fill the same content.
		/// </summary>
		private IEnumerator _setElementsEnumerator;

		/// <summary>
		/// Hides the money panel and scales the panels out, with input locked; the callback runs
		/// once the hide animation finishes.
		/// </summary>
		public override void FinishScene(Action callback)
		{
			EndScene(callback);
		}

		public override void OnSceneEnabled()
		{
			base.OnSceneEnabled();

			_parentSubState = GetParentState<TeamInfoState>();
			// All later UiAnimationControllerV2 animations on this scene default to these
			// durations.
			_parentSubState.UiAnimationControllerV2.SetDefaultTimers(cAnimationTime, cAnimationDelay);
			_moneyPanel.InitializeMoneyPanel(_parentSubState.SubSceneSwitcher, _parentSubState.UiAnimationControllerV2);
			// A currency click leaves the scene first and only then hands the click to the parent
			// state.
			_moneyPanel.AssignCurrencyClickProcessor(OnAddCurrencyClicked);
		}

		protected override void ResetSceneState()
		{
			base.ResetSceneState();

			// The splash stays up until ContentDownloadHandler or OnDownloadingDataError hides it.
			_parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty, null);
			// First step of the loading chain; on success OnLogoConstructorInfoUpdated continues
			// it.
			_parentSubState.UserGameDataController.Team.LoadLogoConstructorInfo(OnLogoConstructorInfoUpdated,
				OnDownloadingDataError);
		}

		private void OnLogoConstructorInfoUpdated(ServerApiData.LoadLogoConstructorInfo loadLogoConstructorInfo)
		{
			var dependencyController = ResolveDependency<IRequestDependencyController>();
			// Registers OnTournamentUpdated as the response callback for the tournament info
			// request of CareerSceneState, which moves the chain on to loading form info.
			dependencyController.SetResponseCallback<CareerSceneState,
				ServerApiData.GetCurrentTournamentInfo>(OnTournamentUpdated);
		}

		private void OnTournamentUpdated(ServerApiData.GetCurrentTournamentInfo getCurrentTournamentInfo)
		{
			_parentSubState.UserGameDataController.Team.LoadFormConstructorInfo(ContentDownloadHandler,
				OnDownloadingDataError);
		}

		/// <summary>
		/// Pass true for the logo and false for the clothes. When leaving edit mode, pass the same
		/// value used to enter, because it decides which panels and which image get restored.
		/// </summary>
		public void EditTeamLogo(bool teamLogo)
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			EnableInputLock(true);

			_isEditing = !_isEditing;
			_logoEditing = teamLogo;

			// Entering logo edit scales out the clothes panel and scales in the info edit panel;
			// leaving does the reverse. For clothes, the info panel and the clothes edit panel
			// swap the same way.
			var fadingObject = teamLogo ? _teamClothesPanel : _teamInfoPanel;
			var scalingObject = teamLogo ? _teamInfoEditPanel : _teamClothesEditPanel;
			var logo = teamLogo ? _teamLogo.gameObject : _teamClothes.gameObject;
			var state = teamLogo ? _teamLogoState : _teamClothesState;

			var scaleIn = _isEditing ? scalingObject : fadingObject;
			var scaleOut = _isEditing ? fadingObject : scalingObject;

			state.sprite = _isEditing ? _editStateSprites[1] : _editStateSprites[0];

			// The second scale starts only after the first finishes. Input is then unlocked only
			// when leaving, because while editing the fading panel must stay active as the dim
			// backdrop.
			_parentSubState.UiAnimationControllerV2.ScaleObject(scaleOut, cAnimationTime, false, true,
				() => _parentSubState.UiAnimationControllerV2.ScaleObject(scaleIn, cAnimationTime, true, true,
					() => EnableInputLock(_isEditing)));

			if (_isEditing)
			{
				// Every edit session starts on the color filter.
				_currentFilterIndex = 0;
				_colorPanel.gameObject.SetActive(true);

				if (teamLogo)
				{
					// Discards any unsaved logo selection, redraws the logo and recomputes its
					// price before the panel appears.
					_teamLogoScrollController.ResetLogoInfoToDefault();
					_teamLogoScrollController.SetLogoView();
					_teamLogoScrollController.CalculateLogoPrice();
				}

				ResetEditingPanelsState();
				ResetFormViewer();

				// Reparenting lifts the edited image onto the fading panel, so it stays visible
				// above the dim layer.
				_previousParent = logo.transform.parent;
				logo.transform.SetParent(_fadingPanel.transform);

				_parentSubState.UiAnimationControllerBase.FadeObject(_fadingPanel, cAnimationTime, cFadeAmount);

				// The scroll panels start hidden; SwitchFilter shows them when a non-color filter
				// is picked.
				_scrollPanel.gameObject.SetActive(false);
				_clothesSymbolPanel.gameObject.SetActive(false);
				_clothesColorPanel.gameObject.SetActive(true);
			}
			else
			{
				// Cleanup waits until the dim fade has finished, so the image is not reparented
				// while it is still visible on the faded layer.
				_parentSubState.UiAnimationControllerV2.FadeObject(_fadingPanel, cAnimationTime, 0f, () =>
				{
					ResetEditingPanelsState();
					logo.transform.SetParent(_previousParent);
					_parentSubState.UserGameDataController.ClearCachedImages();
					UnloadImageResources(true);

					// Sends the unfinished tutorial on to step 2 after logo editing or step 4
					// after clothes editing. The popup's actions can call EditTeamLogo again to
					// open either editor.
					if (!_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Team].IsTutorialPlayed
						&& _tutorialPopup == null)
					{
						var stepNumber = teamLogo ? 2 : 4;
						object[] arguments =
						{
							ETutorialState.Team,
							stepNumber,
							_teamLogo.gameObject,
							_userFormImage.gameObject,
							_parentSubState.TeamPlayersButton,
							_parentSubState.TeamStrategyButton,
							new Action(() => EditTeamLogo(true)),
							new Action(() => EditTeamLogo(false))
						};

						_tutorialPopup = _parentSubState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup,
							type => _tutorialPopup = null, string.Empty, string.Empty, arguments);
					}
				});
			}
		}

		public void OnScrollDragEnded()
		{
			// Snapping is skipped when there are fewer elements than the visible item count.
			if (_scrollingHelper.Elements.Length < cScrollItemsCount) return;

			StartCoroutine(_scrollingHelper.ScrollElementsHorizontal());
		}

		public void OnArrowClicked(bool left)
		{
			// Arrow clicks are ignored while a scroll is still running, so quick clicks cannot
			// queue up several scrolls.
			if (_scrollingHelper.IsScrolling || _scrollingHelper.Elements.Length < cScrollItemsCount) return;

			_parentSubState.SoundController.PlayButtonClickSound();

			StartCoroutine(_scrollingHelper.ScrollElementsHorizontal(!left));

			if (_scrollingHelper != null)
			{
				// Adds the arrow's direction to the index read just after the scroll starts. For
				// example, index 4 with the left arrow gives 3 for the active controller.
				var currentScrollIndex = _scrollingHelper.GetScrollElementIndex();
				currentScrollIndex += left ? -1 : 1;

				if (_logoEditing)
				{
					_teamLogoScrollController.OnLogoPanelDrag(currentScrollIndex);
				}
				else
				{
					_teamFormScrollController.OnLogoPanelDrag(currentScrollIndex);
				}
			}
		}

		public void OnFilterToggleClicked(int index)
		{
			// Clicking the toggle that is already selected does nothing, so the panel is not
			// rebuilt.
			if (index == _currentFilterIndex)
			{
				return;
			}

			_parentSubState.SoundController.PlayButtonClickSound();

			_currentFilterIndex = index;
			SwitchFilter();
		}

		/// <summary>
		/// The color index is cast directly to EElementColor, so the color buttons must be ordered
		/// like the enum. The price is recomputed after every change.
		/// </summary>
		public void OnSelectLogoPrimaryColor(int colorIndex)
		
		{
			_parentSubState.SoundController.PlayButtonClickSound();

			_teamLogoScrollController.SetElementPrimaryColor(colorIndex,
				_primaryLogoColorsParent, _patternLogoColorsParent, (EElementColor) colorIndex, _primaryLogoColorHighlighter);

			_teamLogoScrollController.CalculateLogoPrice();
		}

		/// <summary>
		/// Same as the primary handler, but with the parent arguments swapped so the pattern
		/// palette is the one being changed.
		/// </summary>
		public void OnSelectLogoPatternColor(int colorIndex)
		{
			_parentSubState.SoundController.PlayButtonClickSound();

			_teamLogoScrollController.SetElementPatternColor(colorIndex,
				_patternLogoColorsParent, _primaryLogoColorsParent, (EElementColor) colorIndex, _patternLogoColorHighlighter);

			_teamLogoScrollController.CalculateLogoPrice();
		}

		public void OnSelectFormPrimaryColor(int colorIndex)
		{
			_parentSubState.SoundController.PlayButtonClickSound();

			_teamFormScrollController.SetElementPrimaryColor(colorIndex, _primaryFormColorsParent, _patternFormColorsParent,
				_userFormPreviewImage, (EElementColor) colorIndex,
				_primaryFormColorHighlighter);

			// Re-applies the current form so its preview picks up the new color.
			_teamFormScrollController.OnFormClicked(_teamFormScrollController.CurrentFormInfo.PlayerFormInfo);
		}

		public void OnSelectFormPatternColor(int colorIndex)
		{
			_parentSubState.SoundController.PlayButtonClickSound();

			_teamFormScrollController.SetElementPatternColor(colorIndex, _patternFormColorsParent, _primaryFormColorsParent,
				_userFormPreviewImage, (EElementColor) colorIndex,
				_patternFormColorHighlighter);

			_teamFormScrollController.OnFormClicked(_teamFormScrollController.CurrentFormInfo.PlayerFormInfo);
		}

		public void OnBuyButtonClicked()
		{
			_parentSubState.SoundController.PlayButtonClickSound();

			var anyElementsSelected = _teamLogoScrollController.IsAnyLogoElementSelected();
			var logoCost = _teamLogoScrollController.GetProductCost();

			// Either condition blocks the purchase. With nothing selected, the logo message wins;
			// otherwise, for example, 50 boosters against a cost of 80 shows the money message.
			if (_parentSubState.UserGameDataController.UserBalance.Boosters < logoCost || !anyElementsSelected)
			{
				OnBuyElementFail(null, !anyElementsSelected);
				return;
			}

			_parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty, null);

			// On success OnElementPurchased saves the selection, renders the logo and uploads it.
			_parentSubState.UserGameDataController.Team
				.BuyLogoElements(_teamLogoScrollController.GetLogoInfoForPurchase(), OnElementPurchased,
					OnBuyElementFail);
		}

		public void OnFormBuyClicked()
		{
			_parentSubState.SoundController.PlayButtonClickSound();

			var currentForm = _teamFormScrollController.CurrentFormInfo;
			// With no form chosen, the click does nothing.
			if (currentForm == null || currentForm.PlayerFormInfo == null)
			{
				return;
			}

			var formCost = currentForm?.PlayerFormInfo.Cost ?? 0;

			if (_parentSubState.UserGameDataController.UserBalance.Boosters < formCost)
			{
				OnBuyElementFail(null);
				return;
			}

			_parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty, null);

			// A form that is already bought skips the server purchase and goes straight to saving
			// the chosen colors.
			if (currentForm.PlayerFormInfo.IsBought)
			{
				OnFormBuy();
			}
			else
			{
				_parentSubState.UserGameDataController.Team.BuyForm(currentForm.PlayerFormInfo.Id, currentForm.PrimaryColor,
					currentForm.PatternColor,
					data => OnFormBuy(),
					OnBuyElementFail);
			}
		}

		public void OnAddCurrencyClicked(ECurrencyType type)
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			EndScene(() => _parentSubState.ProcessAddCurrencyClick(type));
		}

		public void OnLogoPanelDrag()
		{
			if (_scrollingHelper != null)
			{
				var scrollElementIndex = _scrollingHelper.GetScrollElementIndex();
				_teamLogoScrollController.OnLogoPanelDrag(scrollElementIndex);
			}
		}

		public void OnFormPanelDrag()
		{
			if (_scrollingHelper != null)
			{
				var scrollElementIndex = _scrollingHelper.GetScrollElementIndex();
				_teamFormScrollController.OnLogoPanelDrag(scrollElementIndex);
			}
		}

		private void OnFormBuy()
		{
			// Saves the form choice, reloads form info from the server, and only then hides the
			// splash, leaves clothes editing and rebuilds the viewer from the reloaded data.
			_parentSubState.UserGameDataController.Team.SaveFormConstructorInfo(_teamFormScrollController.CurrentFormInfo,
				() =>
					_parentSubState.UserGameDataController.Team.LoadFormConstructorInfo(
						data =>
					{
						_parentSubState.SplashScreen.HideSceneSplashScreen();
						EditTeamLogo(false);
						ResetFormViewer();
					},
					_parentSubState.OnRequestFailed), _parentSubState.OnRequestFailed);
		}

		/// <summary>
		/// Overload with the single-argument shape used for request failure callbacks.
		/// </summary>
		private void OnBuyElementFail(RequestErrorData errorData)
		{
			OnBuyElementFail(errorData, false);
		}

		private void OnBuyElementFail(RequestErrorData errorData, bool isLogoError)
		{
			var logoErrorMessage = "You have not selected any of logo elements.";
			var message = "You have not enough money to purchase this item.";

			// A server error description takes priority, then the nothing-selected logo message,
			// then the money message.
			var description = errorData != null ? errorData.ErrorDescription : isLogoError ? logoErrorMessage : message;

			_parentSubState.AppTools.MessageBox(description);
			_parentSubState.SplashScreen.HideSceneSplashScreen();
		}

		private void OnElementPurchased()
		{
			// After the save succeeds, the logo texture is rendered locally and shown at once, and
			// then uploaded; OnLogoUpdated handles the server reply.
			_parentSubState.UserGameDataController.Team.SaveLogoConstructorInfo(_teamLogoScrollController.GetLogoInfoForPurchase(),
				() =>
				{
					var texture = _teamLogoScrollController.CreateLogoTexture();

					var sprite = _parentSubState.UserGameDataController.CreateSpriteFromTexture(texture);

					_teamLogoScrollController.SetTeamLogoSprite(sprite);

					_parentSubState.UserGameDataController.Team.UploadTeamLogo(texture, OnLogoUpdated,
						_parentSubState.OnRequestFailed);
				}, _parentSubState.OnRequestFailed);
		}

		private void OnLogoUpdated(TeamInfo teamInfo)
		{
			_parentSubState.SplashScreen.HideSceneSplashScreen();

			// Requests the sprite for the new logo URL; the handler is empty, so the result is not
			// used here.
			_parentSubState.UserGameDataController.GetSprite(teamInfo.LogoUrl,
				(downloadedUrl, sprite) => { }, null, true);

			// Still in logo edit mode at this point, so this call leaves it.
			EditTeamLogo(true);
		}

		private void SetInitialPatternColors()
		{
			var primaryColorName = _parentSubState.UserGameDataController.LogoConstructorInfo.UserConstructorInfo.PrimaryColor;
			// Uppercases the first letter, for example "red" to "Red", because GetColorType
			// matches enum names exactly.
			primaryColorName = Char.ToUpper(primaryColorName[0]) + primaryColorName.Substring(1);
			EElementColor primaryColorType = GetColorType(primaryColorName);

			var patternColorName = _parentSubState.UserGameDataController.LogoConstructorInfo.UserConstructorInfo.PatternColor;
			patternColorName = Char.ToUpper(patternColorName[0]) + patternColorName.Substring(1);
			EElementColor patternColorType = GetColorType(patternColorName);

			// Goes through the click handlers, so each call also plays the click sound and
			// recomputes the logo price.
			OnSelectLogoPrimaryColor((int) primaryColorType);
			OnSelectLogoPatternColor((int) patternColorType);
		}

		/// <summary>
		/// Each toggle is detached from its ToggleGroup before its isOn is set, so the group cannot
		/// override the values while they are changed; then the toggles are attached again. The
		/// method also returns alphas and scroll positions to their start values.
		/// </summary>
		private void ResetEditingPanelsState()
		{
			var infoGroup = _infoColorToggle.group;
			var clothesGroup = _clothesColorToggle.group;

			_clothesColorToggle.group = null;
			_clothesSymbolToggle.group = null;
			_clothesColorToggle.isOn = true;
			_clothesSymbolToggle.isOn = false;
			_clothesColorToggle.group = clothesGroup;
			_clothesSymbolToggle.group = clothesGroup;

			_infoColorToggle.group = null;
			_infoPatternToggle.group = null;
			_infoShapeToggle.group = null;
			_infoSymbolToggle.group = null;
			_infoColorToggle.isOn = true;
			_infoPatternToggle.isOn = false;
			_infoShapeToggle.isOn = false;
			_infoSymbolToggle.isOn = false;
			_infoColorToggle.group = infoGroup;
			_infoPatternToggle.group = infoGroup;
			_infoShapeToggle.group = infoGroup;
			_infoSymbolToggle.group = infoGroup;

			_currentFilterIndex = 0;
			_colorPanel.alpha = 1;
			_scrollPanel.alpha = 0;
			_clothesColorPanel.alpha = 1;
			_clothesSymbolPanel.alpha = 0;
			_scrollRect.horizontalNormalizedPosition = 0;
			_clothesScrollRect.horizontalNormalizedPosition = 0;
		}

		private void SwitchFilter()
		{
			var scrollPanel = _logoEditing ? _scrollPanel : _clothesSymbolPanel;
			var colorPanel = _logoEditing ? _colorPanel : _clothesColorPanel;

			// The scroll panel's active state is set at once; the alpha fades below only run the
			// visible transition.
			scrollPanel.gameObject.SetActive(_currentFilterIndex != 0);

			if (_currentFilterIndex == 0)
			{
				// Going back to colors releases the element images the scroll panel loaded.
				_parentSubState.UserGameDataController.ClearCachedImages();
				UnloadImageResources(false);
				colorPanel.gameObject.SetActive(true);

				_parentSubState.UiAnimationControllerV2.FadeUiElement(scrollPanel,
					cAnimationTime, 0,
					() => _parentSubState.UiAnimationControllerV2.FadeUiElement(colorPanel, cAnimationTime, 1));
			}
			else
			{
				_parentSubState.UiAnimationControllerV2.FadeUiElement(colorPanel,
					cAnimationTime, 0,
					() => colorPanel.gameObject.SetActive(false));

				// The scroll panel is faded in; ShowScrollingPanel then
				// rebuilds its contents, and SetScrollingController later fades the element canvas
				// group in.
				_parentSubState.UiAnimationControllerV2.FadeUiElement(scrollPanel,
					cAnimationTime, 1f,
					ShowScrollingPanel);
			}
		}

		private void ShowScrollingPanel()
		{
			// The fade callback can fire after edit mode has been left, so nothing is built in
			// that case.
			if (_isEditing)
			{
				if (_setElementsEnumerator != null)
				{
					StopCoroutine(_setElementsEnumerator);	
				}
				
				_parentSubState.UserGameDataController.ClearCachedImages();
				UnloadImageResources(false);

				if (_logoEditing)
				{
					_teamLogoScrollController.StopLoadImage();
					// Builds the elements for the current filter and then starts a coroutine that
					// fills their sprites; SetScrollingController runs in between so scrolling
					// matches the new content.
					var instantiatedElements = _teamLogoScrollController.InstantiateLogoElements((EElementType)_currentFilterIndex);
					SetScrollingController(_teamLogoScrollController.ElementWidth);

					_setElementsEnumerator = _teamLogoScrollController.SetElementsSprite((EElementType) _currentFilterIndex,
						instantiatedElements);
				}
				else
				{
					_teamFormScrollController.StopLoadImage();
					var instantiatedForms = _teamFormScrollController.InstantiateFormsElements();
					SetScrollingController(_teamFormScrollController.ElementWidth);
					_setElementsEnumerator = _teamFormScrollController.InstantiateForms(instantiatedForms);
				}

				StartCoroutine(_setElementsEnumerator);
			}
		}

		/// <summary>
		/// Pass true only when leaving edit mode; inside edit mode the logo preview is kept.
		/// </summary>
		private void UnloadImageResources(bool unloadLogoPreview)
		{
			_teamLogoScrollController.UnloadResources(unloadLogoPreview);
			_teamFormScrollController.UnloadResources();
			_parentSubState.UserGameDataController.ClearCachedImages();
			Resources.UnloadUnusedAssets();
		}

		private void OnDownloadingDataError(RequestErrorData data)
		{
			// Unlocks input and removes the splash so the user is not stuck after a failed load.
			EnableInputLock(false);
			_parentSubState.SplashScreen.HideSceneSplashScreen();
			_parentSubState.AppTools.MessageBox(data.ErrorDescription);
		}

		private void SetScrollingController(float elementWidth)
		{
			var scrollView = _logoEditing ? _scrollRect : _clothesScrollRect;
			var contentParent = _logoEditing ? _contentParent : _formsContainer;
			var canvasGroup = _logoEditing ? _logosCanvasGroup : _formsCanvasGroup;

			// Scrolling restarts from the first element. A new helper replaces the old one only
			// after the element group has faded in.
			scrollView.horizontalNormalizedPosition = 0;

			_parentSubState.UiAnimationControllerV2.FadeUiElement(canvasGroup, cAnimationTime,
				1f,
				() =>
					_scrollingHelper = new ScrollingHelper(scrollView, contentParent, cScrollItemsCount,
						elementWidth, 5, -1));
		}

		/// <summary>
		/// Last step of the loading chain. Initialisation runs once, while colors, price and viewer
		/// are refreshed on every reset.
		/// </summary>
		private void ContentDownloadHandler(ServerApiData.GetPlayerForms playerForms)
		{
			if (!_isScrollsInitialized)
			{
				_teamLogoScrollController.InitializeScroll(_parentSubState.UserGameDataController, cScrollItemsCount);

				_teamFormScrollController.InitializeScroll(_parentSubState.UserGameDataController,
					cScrollItemsCount, _userFormPreviewImage);

				_isScrollsInitialized = true;
			}

			SetInitialPatternColors();
			_teamLogoScrollController.CalculateLogoPrice();

			// Gives the form image its own material copy, so changes to it do not touch the shared
			// _formMaterial asset.
			_userFormImage.material = new Material(_formMaterial);
			ResetFormViewer();

			_parentSubState.SplashScreen.HideSceneSplashScreen();

			// With a logo URL, the scene starts only after DownloadedTeamLogoHandler gets the
			// sprite; without one it starts immediately.
			if (!string.IsNullOrEmpty(_parentSubState.UserGameDataController.UserInfo.TeamInfo.LogoUrl))
			{
				_parentSubState.UserGameDataController.GetSprite(_parentSubState.UserGameDataController.UserInfo.TeamInfo.LogoUrl,
					DownloadedTeamLogoHandler, null, false);
			}
			else
			{
				_parentSubState.SplashScreen.HideSceneSplashScreen();
				ResetScene();
				StartScene();
			}
		}

		/// <summary>
		/// Looks for the template texture in memory first. If it is missing, the coroutine
		/// downloads it and checks memory again, then puts the same texture on both form images and
		/// fades the main one in.
		/// </summary>
		private IEnumerator LoadTemplateTexure()
		{
			var templateUrl = _parentSubState.UserGameDataController.PlayerForms.UserFormConstructorInfo.TemplateUrl;
			var templateTexture = _parentSubState.UserGameDataController.LoadTextureFromMemory(templateUrl);

			if (templateTexture == null)
			{
				yield return StartCoroutine(_parentSubState.UserGameDataController.DownloadSpriteFromServer(templateUrl));

				templateTexture = _parentSubState.UserGameDataController.LoadTextureFromMemory(templateUrl);
			}

			_userFormImage.texture = templateTexture;
			_userFormPreviewImage.texture = templateTexture;

			_parentSubState.UiAnimationControllerV2.FadeObject(_userFormImage.gameObject,
				cAnimationTime,
				1);
		}

		private void ResetFormViewer()
		{
			StartCoroutine(LoadTemplateTexure());

			// Loads the saved form into the controller, so any unsaved color or form choice is
			// thrown away.
			_teamFormScrollController.CurrentFormInfo = _parentSubState.UserGameDataController.PlayerForms.UserFormConstructorInfo;
			var primaryColorName = StringHelper.UppercaseFirstLetter(_teamFormScrollController.CurrentFormInfo.PrimaryColor);
			var patternColorName = StringHelper.UppercaseFirstLetter(_teamFormScrollController.CurrentFormInfo.PatternColor);

			EElementColor primaryColorType = GetColorType(primaryColorName);
			EElementColor patternColorType = GetColorType(patternColorName);

			// Selected through the click handlers, pattern first and then primary; each call plays
			// the click sound and re-applies the form.
			OnSelectFormPatternColor((int) patternColorType);
			OnSelectFormPrimaryColor((int) primaryColorType);

			// Both the preview and the main form image are refreshed from the same form info.
			StartCoroutine(_teamFormScrollController.SetFormViewer(_userFormPreviewImage,
				_teamFormScrollController.CurrentFormInfo.PlayerFormInfo));
			StartCoroutine(_teamFormScrollController.SetFormViewer(_userFormImage,
				_teamFormScrollController.CurrentFormInfo.PlayerFormInfo));
			_teamFormScrollController.CalculateFormPrice();
		}

		/// <summary>
		/// Caches the downloaded logo in the controller before the panels are filled and shown.
		/// </summary>
		private void DownloadedTeamLogoHandler(string downloadedUrl, Sprite teamLogoSprite)
		{
			_parentSubState.SplashScreen.HideSceneSplashScreen();
			_teamLogoScrollController.SetTeamLogoSprite(teamLogoSprite);
			ResetScene();
			StartScene();
		}

		private void ResetScene()
		{
			var loweredCountryName =
				StringHelper.UppercaseFirstLetter(_parentSubState.UserGameDataController.UserInfo.TeamInfo.CountryName.ToString());

			_teamName.text = _parentSubState.UserGameDataController.UserInfo.TeamInfo.TeamName;
			_founded.text = _parentSubState.UserGameDataController.ProfileUser.CreatedAt.ToShortDateString();
			_league.text = _parentSubState.UserGameDataController.CurrentTournamentInfo.TournamentInfo.TournamentName;
			_country.text = loweredCountryName;
			_stadiumName.text = _parentSubState.UserGameDataController.FinanceStadiumData.Name;
			// Uses the first two entries of UserPlayers, so at least two players are needed.
			_bestBatsman.text = _parentSubState.UserGameDataController.UserPlayers[0].FullName;
			_bestBowler.text = _parentSubState.UserGameDataController.UserPlayers[1].FullName;

			// Panels always open on the color filter with scrolls at the start.
			ResetEditingPanelsState();
		}

		private void StartScene()
		{
			_moneyPanel.ShowMoneyPanel(true);

			// Input stays locked until the show animation finishes.
			EnableInputLock(true);

			ShowSceneObjects(true, () => EnableInputLock(false));

			// An unfinished tutorial starts at step 0, unless a tutorial popup is already open.
			if (!_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Team].IsTutorialPlayed
				&& _tutorialPopup == null)
			{
				object[] arguments =
				{
					ETutorialState.Team,
					0,
					_teamLogo.gameObject,
					_userFormImage.gameObject,
					_parentSubState.TeamPlayersButton,
					_parentSubState.TeamStrategyButton,
					new Action(() => EditTeamLogo(true)),
					new Action(() => EditTeamLogo(false))
				};

				_tutorialPopup = _parentSubState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup,
					type => _tutorialPopup = null, string.Empty, string.Empty, arguments);
			}

			AppRoot.LogScreen("Team_info");
		}

		/// <summary>
		/// The info and clothes panels are scaled together with a stagger; when hiding, the info
		/// edit panel is also scaled out in case it is open.
		/// </summary>
		private void ShowSceneObjects(bool show, Action callback = null)
		{
			_parentSubState.UiAnimationControllerV2.ScaleObjectGroup(cAnimationTime, cAnimationDelay, show, show,
				callback,
				_teamInfoPanel, _teamClothesPanel);

			if (!show)
			{
				_parentSubState.UiAnimationControllerV2.ScaleObject(_teamInfoEditPanel, cAnimationTime, false, true);
			}
		}

		private void EndScene(Action callback = null)
		{
			_moneyPanel.ShowMoneyPanel(false);
			EnableInputLock(true);
			ShowSceneObjects(false, callback);
		}

		private void EnableInputLock(bool enable)
		{
			// When locked, the panel sits near the top of its siblings (see
			// cSiblingIndexModifier); when unlocked, it moves to the back.
			_fadingPanel.SetActive(enable);

			if (enable)
			{
				var siblingIndex = _fadingPanel.transform.parent.childCount - cSiblingIndexModifier;
				_fadingPanel.transform.SetSiblingIndex(siblingIndex);
			}
			else
			{
				_fadingPanel.transform.SetAsFirstSibling();
			}
		}

		/// <summary>
		/// Falls back to White when the name is not an exact enum member name; the match is
		/// case-sensitive, which is why callers uppercase the first letter.
		/// </summary>
		private EElementColor GetColorType(string colorName)
		{
			EElementColor result = EElementColor.White;

			if (Enum.GetNames(typeof(EElementColor)).Contains(colorName))
			{
				result = (EElementColor) Enum.Parse(typeof(EElementColor), colorName);
			}

			return result;
		}

		/// <summary>
		/// Drives both controllers' downloaders every frame.
		/// </summary>
		private void Update()
		{
			if (_teamLogoScrollController != null)
			{
				_teamLogoScrollController.UpdateDownloaders();
			}

			if (_teamFormScrollController != null)
			{
				_teamFormScrollController.UpdateDownloaders();
			}
		}
	}
}
