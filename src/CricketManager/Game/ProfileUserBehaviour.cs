/*
 * Drives the player profile screen: stats, editable name, flag, login/logout buttons, and an
 * editor panel for buying or applying avatars and frames. Enabling the object runs SceneStarter,
 * which waits for InitializeParentState, fetches frames, then goes through OnFramesLoaded,
 * ResetScene and StartScene to fill and animate the view. The editor panel opens only after
 * OnChangeButtonClicked has chained the avatar and frame server responses. Avatar thumbnails load
 * lazily around the scroll position and are unloaded again as the user scrolls. The pending
 * selection (_avatarInfo, _frameInfo) is kept apart from the applied one (_currentAvatarInfo,
 * _currentFrameInfo); comparing the two drives price, checkmark and buy-button state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using GooglePlayGames;
using JetBrains.Annotations;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class ProfileUserBehaviour : UnitySceneBehaviour, ISceneFinisher
	{
		#region Constants

		/// <summary>
		/// Seconds per scale, fade or colour step. Chained animations add this up per step.
		/// </summary>
		private const float cAnimationTime = 0.1f;
		/// <summary>
		/// Stagger in seconds between objects animated as a group.
		/// </summary>
		private const float cAnimationDelay = 0.05f;
		/// <summary>
		/// Target alpha of the dimming object while name editing or the avatar editor is open.
		/// </summary>
		private const float cFadeAmount = 0.5f;

		private const string cWrongUserName = "Wrong user name!";

		/// <summary>
		/// Width of the name text while the OK and Cancel buttons are visible beside it.
		/// </summary>
		private const float cUserNameShortTextLength = 475;
		/// <summary>
		/// Width of the name text when only the Edit button is shown.
		/// </summary>
		private const float cUserNameLongTextLength = 645;

		/// <summary>
		/// Used as the number of avatars loaded on opening, as the distance from the scroll centre
		/// beyond which textures are dropped, and as the item count passed to ScrollingHelper.
		/// </summary>
		private const int cScrollItemsCount = 4;
		/// <summary>
		/// For the frame menu, the element count below which OnScrollDragEnded does no snapping.
		/// </summary>
		private const int cElementsCount = 7;
		
		private const int cAvatarMenuIndex = 0;
		private const int cFrameMenuIndex = 1;

		private const int cCountryCount = 10;
		private const string cCostTransformName = "Cost";
		private const string cAvatarImageTransformName = "AvatarImage";

		/// <summary>
		/// Minimum seconds between Resources.UnloadUnusedAssets calls made while scrolling.
		/// </summary>
		private const float cTimeLimitToUnloadTextures = 1f;

		#endregion

		#region Nested Types

		private enum EElementType
		{
			Avatar,
			Frame
		}

		#endregion
		
		#region Inspector Variables
		
		[SerializeField] private CanvasScaler _canvasScaler;
		[SerializeField] private GameObject _fadingPanel;
		[SerializeField] private GameObject _userPanel;

		[SerializeField] private GameObject _userSection;
		[SerializeField] private GameObject _winRateSection;
		[SerializeField] private GameObject _achievementSection;

		[SerializeField] private Text _levelText;
		[SerializeField] private InputField _userNameInput;
		[SerializeField] private Text _leagueText;

		[SerializeField] private GameObject _nameInputBackground;
		[SerializeField] private GameObject _editButton;
		[SerializeField] private GameObject _okButton;
		[SerializeField] private GameObject _cancelButton;
		[SerializeField] private GameObject _fadingObject;

		[SerializeField] private Text _winCount;
		[SerializeField] private Text _lossCount;
		[SerializeField] private Image _winRateProgress;

		[SerializeField] private Text _currentAchievements;
		[SerializeField] private Text _maxAchievements;
		[SerializeField] private Image _achievementsProgress;

		[SerializeField] private Text _currentTrophies;
		[SerializeField] private Text _maxTrophies;
		[SerializeField] private Image _trophiesProgress;

		[SerializeField] private Image _flagImage;
		[SerializeField] private Sprite[] _flagSprites;

		[SerializeField] private RawImage _avatarImage;
		[SerializeField] private Text _userNameText;
		[SerializeField] private RectTransform _userAvatar;

		[SerializeField] private RectTransform _defaultAvatarCheckmark;
		[SerializeField] private RectTransform _defaultAvatarHighlighter;

		[SerializeField] private MoneyPanel _moneyPanel;

		[SerializeField] private GameObject _accountButton;
		[SerializeField] private GameObject _logoutButton;
		[SerializeField] private GameObject _topPanel;
		[SerializeField] private Image _logoutIconImage;

		[SerializeField] private Sprite[] _logoutButtonSprites;
		[SerializeField] private Sprite[] _logoutIconSprites;

		[Header("Avatar editor panel")]
		[SerializeField] private GameObject _avatarEditPanel;
		[SerializeField] private ExtendedButton _cancelAvatar;
		[SerializeField] private ExtendedButton _buyAvatarButtton;
		[SerializeField] private GameObject _buyButtonComponent;
		[SerializeField] private GameObject _applyButttonComponent;
		[SerializeField] private ScrollRect _scrollRect;
		[SerializeField] private CanvasGroup _scrollPanel;
		[SerializeField] private HorizontalLayoutGroup _contentParent;
		[SerializeField] private Text _priceText;

		[SerializeField] private ExtendedToggle _avatarSectionToggle;
		[SerializeField] private ExtendedToggle _frameSectionToggle;

		[Header("Reference element")]
		[SerializeField] private GameObject _referenceAvatar;
		[SerializeField] private Sprite _downloaderImage;
		[SerializeField] private Image _referenceFrame;

		#endregion

		#region Constant Readonly Variables

		/// <summary>
		/// Design resolution that AdaptScaleCanvas compares the screen against.
		/// </summary>
		private readonly Vector2 _referenceResolution = new Vector2(2048f, 1536f);

		#endregion

		#region Other Variables
		
		private IUiAnimation _uiAnimationController;
		private ProfileUserState _parentSubState;

		/// <summary>
		/// Set by OnStart. SceneStarter does nothing while it is false.
		/// </summary>
		private bool _sceneStarted;
		
		private Shadow _userNameShadow;

		/// <summary>
		/// Index of the active editor tab, cast directly to EElementType, so it must match the enum
		/// order (0 avatar, 1 frame).
		/// </summary>
		private int _currentFilterIndex;

		/// <summary>
		/// Pending avatar picked in the editor. It is null until the user clicks an avatar, and
		/// SetDefaultAvatarInfo resets it to null.
		/// </summary>
		private UserAvatarInfo _avatarInfo;
		private UserFrameInfo _frameInfo;

		private Image _userAvatarImage;
		private ScrollingHelper _scrollingHelper;

		private int _visibleElementsCount;
		/// <summary>
		/// Avatar currently applied to the profile, found by URL in SetDefaultAvatarInfo.
		/// </summary>
		private UserAvatarInfo _currentAvatarInfo;
		private UserFrameInfo _currentFrameInfo;
		
		/// <summary>
		/// Exists only while the avatar editor is open. Update ticks it when it is non-null, and
		/// ClearAvatarElements drops it.
		/// </summary>
		private ImageDownloaderHandler _downloaderHandler;
		private float _lastUnloadTextureTime;

		/// <summary>
		/// Maps each avatar URL to the RawImage of its element, so finished downloads can find
		/// where to draw.
		/// </summary>
		private readonly Dictionary<string, UiDownloadingImage> _avatarsImages = new Dictionary<string, UiDownloadingImage>();
		/// <summary>
		/// Maps the scroll position index to avatar info, bought avatars first and then stock
		/// avatars. It is index-aligned with _avatarElementObjects.
		/// </summary>
		private readonly Dictionary<int, UserAvatarInfo> _marketAvatars = new Dictionary<int, UserAvatarInfo>();

		/// <summary>
		/// URLs with a load already started. This stops a second coroutine from starting for the
		/// same avatar.
		/// </summary>
		private readonly List<string> _logosInDownloadProgress = new List<string>();

		private List<GameObject> _avatarElementObjects = new List<GameObject>();
		/// <summary>
		/// Started loading coroutines, kept so StopLoadImage can stop them.
		/// </summary>
		private List<IEnumerator> _loadingOperations = new List<IEnumerator>();

		/// <summary>
		/// URLs whose image has already had its appear animation, so a reload does not animate
		/// again.
		/// </summary>
		private List<string> _showedElements = new List<string>();

		/// <summary>
		/// Last URL passed to AssignSpriteToImage. OnLogoPanelDrag never unloads this sprite from
		/// memory.
		/// </summary>
		private string _selectedUrl;
		
		#endregion
		
		#region ISceneFinisher implementation

		public void FinishScene(Action callback)
		{
			EndScene(callback);
		}

		#endregion
		
		#region UnitySceneBehaviour Methods
        
		/// <summary>
		/// Must be called before the scene can start. SceneStarter polls every frame until both
		/// references are set.
		/// </summary>
		public void InitializeParentState(ProfileUserState parentState, IUiAnimation uiAnimationController)
		{
			_parentSubState = parentState;
			_uiAnimationController = uiAnimationController;
		}
        
		/// <summary>
		/// Hides the object right after start. Each later activation runs OnEnable, which starts
		/// the scene sequence.
		/// </summary>
		public override void OnStart()
		{
			base.OnStart();

			_sceneStarted = true;
			gameObject.SetActive(false);
   			AdaptScaleCanvas();
		}

		public void OnEnable()
		{
			StartCoroutine(SceneStarter());
		}

		#endregion

		#region Other Methods
		
		/// <summary>
		/// Uses the smaller of the width and height ratios so the whole design fits on screen.
		/// Example: 1920x1080 gives 0.9375 and about 0.703, so the scale factor is about 0.703.
		/// </summary>
		private void AdaptScaleCanvas()
		{
			var matchHeight = Screen.height / _referenceResolution.y;
			var matchWidth = Screen.width / _referenceResolution.x;

			var scaleHeight = Mathf.Min(matchHeight, matchWidth);

			_canvasScaler.scaleFactor = scaleHeight;
		}

		/// <summary>
		/// Restores the name area to its non-editing look (Edit visible, OK/Cancel scaled to zero,
		/// transparent background, white text, black shadow) before StartScene runs.
		/// </summary>
		private void ResetScene(Action callback = null)
		{
			_editButton.transform.localScale = Vector3.one;
			_okButton.transform.localScale = Vector3.zero;
			_cancelButton.transform.localScale = Vector3.zero;

			var inputBackgroundImage = _nameInputBackground.GetComponent<Image>();

			var imageColor = inputBackgroundImage.color;
			imageColor.a = 0f;
			inputBackgroundImage.color = imageColor;

			var inputText = _userNameInput.textComponent;
			inputText.color = Color.white;

			// The shadow is cached here because ProcessTextColorChange reads it later.
			_userNameShadow = _userNameInput.textComponent.gameObject.GetComponent<Shadow>();
			
			var shadowColor = Color.black;
			// Only the colour is reset. The shadow keeps its designed alpha.
			shadowColor.a = _userNameShadow.effectColor.a;
			_userNameShadow.effectColor = shadowColor;

			_userNameInput.interactable = false;

			CalculateLogoPrice();

			// Guest users see the account (registration) button. Logged-in users see the logout
			// button.
			if (_parentSubState.UserGameDataController.UserInfo.BaseInfo.LoginMethod == ELoginMethod.Empty)
			{
				_accountButton.SetActive(true);
				_logoutButton.SetActive(false);
			}
			else
			{
				_accountButton.SetActive(false);
				_logoutButton.SetActive(true);

				// The login method's integer value indexes both sprite arrays, so their order must
				// follow the ELoginMethod values.
				int loginMethod = (int)_parentSubState.UserGameDataController.UserInfo.BaseInfo.LoginMethod;

				_logoutButton.GetComponent<Image>().sprite = _logoutButtonSprites[loginMethod];
				_logoutIconImage.sprite = _logoutIconSprites[loginMethod];
			}

			callback?.Invoke();
		}

		/// <summary>
		/// Fills the stats from the profile, animates the panels in, and unlocks input once the
		/// show animation ends.
		/// </summary>
		private void StartScene()
		{
			AppRoot.LogScreen("Profile_main_screen");

			int lossCount = _parentSubState.UserGameDataController.ProfileUser.LossCount;
			int winCount = _parentSubState.UserGameDataController.ProfileUser.WinCount;
			// The denominator is clamped to at least float.Epsilon, so a player with no games gets
			// 0 instead of a division by zero. Example: 3 wins and 1 loss give 0.75.
			float winRatePercent = winCount / Mathf.Clamp(winCount + lossCount, float.Epsilon, float.MaxValue);

			int totalAchievementCount = _parentSubState.UserGameDataController.ProfileUser.TotalAchievementCount;
			int currentCompletedAchievementCount =
				_parentSubState.UserGameDataController.ProfileUser.CompletedAchievementCount;

			float achievementProgressPercent =
				(float)currentCompletedAchievementCount / totalAchievementCount;

			int totalTrophyCount = _parentSubState.UserGameDataController.ProfileUser.TotalTrophyCount;
			int currentTrophyCount = _parentSubState.UserGameDataController.ProfileUser.CollectedTrophiesCount;

			float trophiesProgressPercent = (float)currentTrophyCount / totalTrophyCount;

			_levelText.text = Convert.ToString(_parentSubState.UserGameDataController.ProfileUser.Level);
			_leagueText.text = _parentSubState.UserGameDataController.ProfileUser.TournamentName;

			_userNameInput.text = _parentSubState.UserGameDataController.ProfileUser.UserName ?? String.Empty;
			
			_winCount.text = Convert.ToString(winCount);
			_lossCount.text = Convert.ToString(lossCount);

			_maxAchievements.text = Convert.ToString(totalAchievementCount);
			_currentAchievements.text = Convert.ToString(currentCompletedAchievementCount);

			_maxTrophies.text = Convert.ToString(totalTrophyCount);
			_currentTrophies.text = Convert.ToString(currentTrophyCount);

			_winRateProgress.fillAmount = winRatePercent;
			_achievementsProgress.fillAmount = achievementProgressPercent;
			_trophiesProgress.fillAmount = trophiesProgressPercent;

			_moneyPanel.AssignCurrencyClickProcessor(OnAddCurrencyClicked);
			SetFlag();

			// Input stays locked until the last section has scaled in.
			ShowSceneObjects(true, () =>
			{
				EnableInputLock(false);
			});
			
			_moneyPanel.InitializeMoneyPanel(_parentSubState.SubSceneSwitcher, _parentSubState.UiAnimationController);
			// Keeps the money panel drawn above the other children.
			_moneyPanel.transform.SetAsLastSibling();

			SetupEditedAvatar();
		}

		private void SetFlag()
		{
			// Country values are shifted down by one to index _flagSprites. The flag is only
			// changed when the result falls in 0..cCountryCount, so a value of 0 leaves the
			// current sprite as it is.
			int countryId = (int)_parentSubState.UserGameDataController.ProfileUser.Country - 1;

			for (int i = 0; i <= cCountryCount; i++)
			{
				if (countryId == i)
				{
					_flagImage.sprite = _flagSprites[i];
					break;
				}
			}
		}

		/// <summary>
		/// Switches the name field in or out of edit mode. The button animations are chained so one
		/// set scales out before the other scales in, while the background fade, dimming fade and
		/// text colour change run at the same time.
		/// </summary>
		private void ShowEditableName(bool show, Action callback)
		{
			_userNameInput.interactable = show;

			float targetShowValue = show ? 1 : 0;
			float targetFadeValue = show ? cFadeAmount : 0f;

			//if show is true, we should hide the 'Edit' button and fade object
			if (show)
			{
				AppRoot.LogScreen("Profile_main_change_name");
				
				_fadingObject.SetActive(true);

				_parentSubState.UiAnimationController.ScaleObject(_editButton, cAnimationTime, false, false, () =>
				{
					_parentSubState.UiAnimationController.ScaleObjectGroup(cAnimationTime, cAnimationDelay, true, false, callback, new[] { _okButton, _cancelButton });
				});
			}
			//if show is false, we should show the 'Edit' button and hide & disable fading object after animation complete
			else
			{
				_parentSubState.UiAnimationController.ScaleObjectGroup(cAnimationTime, cAnimationDelay, false, false, () =>
				{
					_parentSubState.UiAnimationController.ScaleObject(_editButton, cAnimationTime, true, false, callback);
				}, new[] { _cancelButton, _okButton });
			}

			// The background fades fully in when editing and fully out otherwise.
			_parentSubState.UiAnimationController.FadeObject(_nameInputBackground, cAnimationTime,
				targetShowValue, false, null);

			// The dimming object is only deactivated after its fade-out ends, so the fade stays
			// visible.
			_parentSubState.UiAnimationController.FadeObject(_fadingObject, cAnimationTime,
				targetFadeValue, false, () =>
				{
					if (!show)
					{
						_fadingObject.SetActive(false);
					}
				});

			StartCoroutine(ProcessTextColorChange(show));
		}

		/// <summary>
		/// Blends the text from white to black (or back) and swaps the shadow colour over
		/// cAnimationTime. The shadow keeps its alpha. After the loop, the exact targets are set,
		/// because the last frame can stop short of a lerp value of 1.
		/// </summary>
		private IEnumerator ProcessTextColorChange(bool show)
		{
			Color currentTextColor = _userNameInput.textComponent.color;
			Color currentShadowColor = _userNameShadow.effectColor;

			Color targetTextColor = show ? Color.black : Color.white;
			Color targetShadowColor = show ? Color.white : Color.black;
			targetShadowColor.a = currentShadowColor.a;

			float timer = 0f;

			while (timer < cAnimationTime)
			{
				float lerpValue = timer / cAnimationTime;

				_userNameInput.textComponent.color = Color.Lerp(currentTextColor, targetTextColor, lerpValue);
				_userNameShadow.effectColor = Color.Lerp(currentShadowColor, targetShadowColor, lerpValue);

				timer += Time.deltaTime;
				yield return null;
			}

			_userNameInput.textComponent.color = targetTextColor;
			_userNameShadow.effectColor = targetShadowColor;
		}
		
		/// <summary>
		/// Shows: the user panel scales in, then the three sections appear one after another.
		/// Hides: the sections go first, then the panel. The callback runs after the last step in
		/// both cases.
		/// </summary>
		private void ShowSceneObjects(bool show, Action callback = null)
		{
			var topPosition = _parentSubState.UiAnimationController.GetObjectPosition(_topPanel);
			_parentSubState.UiAnimationController.MoveObject(_topPanel, cAnimationTime, topPosition.x, show ? 1 : 2);

			if (show)
			{
				_parentSubState.UiAnimationController.ScaleObject(_userPanel, cAnimationTime, true, true, () =>
				{
					_parentSubState.UiAnimationController.ScaleObjectGroup(cAnimationTime, cAnimationDelay, true, callback, _userSection, _winRateSection, _achievementSection);
				});
			}
			else
			{
				_parentSubState.UiAnimationController.ScaleObjectGroup(cAnimationTime, cAnimationDelay, false, () =>
				{
					_parentSubState.UiAnimationController.ScaleObject(_userPanel, cAnimationTime, false, true, callback);
				}, _userSection, _winRateSection, _achievementSection);
			}
		}

		/// <summary>
		/// Locks input before the hide animation, so nothing can be clicked while the scene leaves.
		/// </summary>
		private void EndScene(Action callback = null)
		{
			EnableInputLock(true);
			
			ShowSceneObjects(false, callback);
		}

		/// <summary>
		/// The fading panel blocks input when it is the last sibling, drawn above everything. When
		/// unlocking, it is also sent to the back besides being deactivated.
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
		/// Opens or closes the avatar editor. The caller's callback gets an extra step that unlocks
		/// input and, on close, resets the panel, so this runs only after the whole animation chain
		/// ends. On opening, a new downloader handler is made and the pending selection is reset
		/// before elements are built.
		/// </summary>
		private void OpenAvatarEditPanel(bool open, Action callback = null)
		{
			EnableInputLock(true);

			callback += () =>
			{
				EnableInputLock(false);
				if (!open)
				{
					ResetAvatarEditorPanel();
				}
			};

			GameObject[] buttonsToShow = new GameObject[] { _buyAvatarButtton.gameObject, _cancelAvatar.gameObject };
			if (open)
			{
				AppRoot.LogScreen("Profile_main_change_avatar");
				
				ImageDownloaderHandlerData handlerData = new ImageDownloaderHandlerData();
				handlerData.DownloaderSprite = _downloaderImage;
				handlerData.UserGameData = _parentSubState.UserGameDataController;

				_downloaderHandler = new ImageDownloaderHandler(handlerData);

				SetDefaultAvatarInfo();

				// Order matters: the dimming object, then the panel, then the avatar preview are
				// raised, so the preview is drawn on top of the panel and the panel on top of the
				// dimming.
				_fadingObject.transform.SetAsLastSibling();
				_avatarEditPanel.transform.SetAsLastSibling();
				_userAvatar.transform.SetAsLastSibling();

				_avatarEditPanel.SetActive(true);
				_fadingObject.SetActive(true);

				_parentSubState.UiAnimationController.FadeObject(_fadingObject, cAnimationTime, cFadeAmount);

				_parentSubState.UiAnimationController.ScaleObject(_avatarEditPanel, cAnimationTime, true, true, () =>
				{
					// Elements are built only after the panel has finished scaling in. The scroll
					// panel then fades in, and the buttons come last.
					SetElementsSprite((EElementType)_currentFilterIndex);
					
					_parentSubState.UiAnimationController.FadeUiElement(_scrollPanel, cAnimationTime, 1f, () =>
					{
						_parentSubState.UiAnimationController.ScaleObjectGroup(cAnimationTime, cAnimationDelay, true, callback, buttonsToShow);
					});
				});
			}
			else
			{
				_parentSubState.UiAnimationController.ScaleObjectGroup(cAnimationTime, cAnimationDelay, false, () =>
				{
					_parentSubState.UiAnimationController.FadeUiElement(_scrollPanel, cAnimationTime, 0f, () =>
					{
						// Thumbnails and coroutines are torn down only after the scroll panel is
						// invisible.
						ClearAvatarElements();
						StopLoadImage();
						_parentSubState.UiAnimationController.ScaleObject(_avatarEditPanel, cAnimationTime, false, true,
							callback);
							
						_parentSubState.UiAnimationController.FadeObject(_fadingObject, cAnimationTime, 0f);
					});
				}, buttonsToShow);
			}
		}

		/// <summary>
		/// Drops every thumbnail reference, destroys the scroll elements and frees cached textures.
		/// </summary>
		private void ClearAvatarElements()
		{
			// The keys are copied first, because assigning through the indexer while enumerating
			// Keys would invalidate the enumerator.
			List<string> avatarIds = new List<string>();

			foreach (string key in _avatarsImages.Keys)
			{
				avatarIds.Add(key);
			}

			foreach (string id in avatarIds)
			{
				_avatarsImages[id] = null;
			}
			
			_avatarsImages.Clear();

			// Indexing by childCount works here because Unity's Destroy is deferred to the end of
			// the frame, so the child list does not shrink during the loop.
			for (int i = 0; i < _contentParent.transform.childCount; i++)
			{
				Transform childTransform = _contentParent.transform.GetChild(i);
				Destroy(childTransform.gameObject);
			}

			_parentSubState.UserGameDataController.ClearCachedImages();
			Resources.UnloadUnusedAssets();

			_downloaderHandler = null;
		}

		/// <summary>
		/// Brings the editor back to the avatar tab, matching _currentFilterIndex 0.
		/// </summary>
		private void ResetAvatarEditorPanel()
		{
			_avatarEditPanel.SetActive(false);
			_fadingObject.SetActive(false);
			
			_avatarSectionToggle.isOn = true;
			_frameSectionToggle.isOn = false;
			_currentFilterIndex = 0;
		}

		/// <summary>
		/// Clears the pending selection and finds the applied avatar by matching the profile's logo
		/// URL in the bought avatars, then the stock avatars. If no match is found, a bare info
		/// holding only that URL is used, so later code always has a non-null _currentAvatarInfo.
		/// </summary>
		private void SetDefaultAvatarInfo()
		{
			_avatarInfo = null;
			_frameInfo = null;

			var userAvatarUrl = _parentSubState.UserGameDataController.UserInfo.ProfileUserInfo.LogoUrl;

			if (_parentSubState.UserGameDataController.BoughtAvatar != null &&
			    _parentSubState.UserGameDataController.StockAvatar != null)
			{
				_currentAvatarInfo = _parentSubState.UserGameDataController.BoughtAvatar
					.FirstOrDefault(avatar => avatar.AvatarUrl == userAvatarUrl);

				if (_currentAvatarInfo == null)
				{
					_currentAvatarInfo = _parentSubState.UserGameDataController.StockAvatar
						.FirstOrDefault(avatar => avatar.AvatarUrl == userAvatarUrl);
				}
			}

			if (_currentAvatarInfo == null)
			{
				_currentAvatarInfo = new UserAvatarInfo();
				_currentAvatarInfo.AvatarUrl = userAvatarUrl;
			}

			AssignFrameInfo();

			// With nothing picked yet, the buy button stays disabled.
			_buyAvatarButtton.interactable = false;
			CalculateLogoPrice();
		}

		/// <summary>
		/// Sets _currentFrameInfo to the available frame whose id equals the profile's frame id. If
		/// several match, the last one wins. If none match, the earlier value stays.
		/// </summary>
		private void AssignFrameInfo()
		{
			var currentFrameId = _parentSubState.UserGameDataController.UserInfo.ProfileUserInfo.FrameInfo.FrameId;

			if (_parentSubState.UserGameDataController.AvailableFrames == null)
			{
				return;
			}

			foreach (var frame in _parentSubState.UserGameDataController.AvailableFrames)
			{
				if (frame.FrameId == currentFrameId)
				{
					_currentFrameInfo = frame;
				}
			}
		}

		private void SwitchFilter()
		{
			// Fades the list out first, then rebuilds it for the new tab and fades it back in.
			_parentSubState.UiAnimationController.FadeUiElement(_scrollPanel, cAnimationTime, 0f, InitializeElements);
		}

		private void InitializeElements()
		{
			SetElementsSprite((EElementType)_currentFilterIndex);
			_scrollRect.horizontalNormalizedPosition = 0f;
			_parentSubState.UiAnimationController.FadeUiElement(_scrollPanel, cAnimationTime, 1f);
		}
		
		/// <summary>
		/// Destroys the old elements and stops pending loads, then builds the list for the given
		/// type.
		/// </summary>
		private void SetElementsSprite(EElementType elementType)
		{
			Transform[] elementsTransform = _contentParent.transform.GetComponentsInChildren<Transform>();

			if (elementsTransform.Length != 0)
			{
				// Starts at 1 because GetComponentsInChildren includes the content parent's own
				// Transform at index 0.
				for (int i = 1; i < elementsTransform.Length; i++)
				{
					Destroy(elementsTransform[i].gameObject);
				}
			}

			StopLoadImage();

			switch (elementType)
			{
				case EElementType.Avatar:
					SetupAvatarMenu();
					break;
				case EElementType.Frame:
					StartCoroutine(SetupFrameMenu());
					break;
			}
		}

		/// <summary>
		/// Builds one element for every bought avatar and then every stock avatar, but loads
		/// textures only for the first cScrollItemsCount. OnLogoPanelDrag loads the rest as the
		/// user scrolls.
		/// </summary>
		private void SetupAvatarMenu()
		{
			_visibleElementsCount = _parentSubState.UserGameDataController.BoughtAvatar.Length + _parentSubState.UserGameDataController.StockAvatar.Length;
			_scrollRect.horizontal = true;

			_marketAvatars.Clear();
			_avatarElementObjects.Clear();
			
			int dictionaryKey = 0;
			for (int i = 0; i < _parentSubState.UserGameDataController.BoughtAvatar.Length; i++)
			{
				var boughtAvatarInfo = _parentSubState.UserGameDataController.BoughtAvatar[i];
				// Bought avatars never show a price.
				var avatar = InstantiateElement(EElementType.Avatar, boughtAvatarInfo.Cost.ToString(), _referenceAvatar, false, boughtAvatarInfo);

				_marketAvatars.Add(dictionaryKey, boughtAvatarInfo);
				_avatarElementObjects.Add(avatar);
				
				dictionaryKey++;
			}

			for (int i = 0; i < _parentSubState.UserGameDataController.StockAvatar.Length; i++)
			{
				var stockAvatarInfo = _parentSubState.UserGameDataController.StockAvatar[i];
				
				// Stock avatars show a price only when it is non-zero.
				bool showCost = stockAvatarInfo.Cost != 0;
				var avatar = InstantiateElement(EElementType.Avatar, stockAvatarInfo.Cost.ToString(), _referenceAvatar,
					showCost, stockAvatarInfo);

				_marketAvatars.Add(dictionaryKey, stockAvatarInfo);
				_avatarElementObjects.Add(avatar);
				
				dictionaryKey++;
			}
			
			// Example: 10 avatars load indices 0..3. With 2 avatars, only 0..1 are loaded.
			int loadAvatarsCount = Mathf.Min(cScrollItemsCount, _marketAvatars.Count);
			for (int i = 0; i < loadAvatarsCount; i++)
			{
				var avatarInfo = _marketAvatars[i];

				if (!_logosInDownloadProgress.Contains(avatarInfo.AvatarUrl))
				{
					_logosInDownloadProgress.Add(avatarInfo.AvatarUrl);
					var loadingOperation = EnableAvatarElement(avatarInfo, _avatarElementObjects[i]);

					if (!_loadingOperations.Contains(loadingOperation))
					{
						_loadingOperations.Add(loadingOperation);
						StartCoroutine(loadingOperation);
					}
				}
			}

			_scrollRect.horizontal = true;
			_scrollingHelper = new ScrollingHelper(_scrollRect, _contentParent, cScrollItemsCount, _referenceFrame.preferredWidth, 5f);
		}

		/// <summary>
		/// Builds frame elements one per frame so the UI keeps updating, with horizontal scrolling
		/// disabled until the ScrollingHelper exists. If the user switches tabs part way, it stops
		/// building.
		/// </summary>
		private IEnumerator SetupFrameMenu()
		{
			_visibleElementsCount = cElementsCount;
			_scrollRect.horizontal = false;

			_marketAvatars.Clear();
			_avatarElementObjects.Clear();

			var enumerable = _parentSubState.UserGameDataController.AvailableFrames;

			foreach (var frameInfo in enumerable)
			{
				if (_currentFilterIndex != cFrameMenuIndex)
				{
					yield break;
				}
				
				SetupReferenceFrame(EElementType.Frame, frameInfo);
				yield return 0;
			}
			
			_scrollingHelper = new ScrollingHelper(_scrollRect, _contentParent, cScrollItemsCount, _referenceFrame.preferredWidth, 5f);
			_scrollRect.horizontal = true;
		}

		private void SetupReferenceFrame(EElementType elementType, UserFrameInfo frameInfo)
		{
			// A frame's price is shown only while it has no BoughtId, meaning a value of -1.
			InstantiateElement(elementType, frameInfo.Cost.ToString(), _referenceFrame.gameObject,
				frameInfo.BoughtId == -1, frameInfo: frameInfo, color: frameInfo.FrameColor);
		}

		/// <summary>
		/// Sets the Cost texts on the reference object before cloning it, so the clone inherits
		/// that text and visibility. The reference keeps the last values it was given. Then it
		/// places the clone under the content parent, attaches the checkmark or highlighter when
		/// the item matches, tints it when a colour is given, and wires the click to this element's
		/// info.
		/// </summary>
		private GameObject InstantiateElement(EElementType elementType, string cost,
			GameObject referenceGameObject, bool showCost = true, UserAvatarInfo avatarInfo = null, UserFrameInfo frameInfo = null, Color? color = null)
		{
			Text[] texts = referenceGameObject.GetComponentsInChildren<Text>(true);
			foreach (var text in texts)
			{
				if (text.name == cCostTransformName)
				{
					text.text = cost;
					text.gameObject.SetActive(showCost);
				}
			}

			var element = Instantiate(referenceGameObject);
			element.transform.SetParent(_contentParent.transform);
			// SetParent without worldPositionStays=false keeps world scale, so local scale is
			// reset to match the layout.
			element.transform.localScale = Vector3.one;

			CheckAvatarElement(avatarInfo, element);
			CheckFrameInfo(frameInfo, element);

			// When a pending choice equals the applied one, the checkmark is raised to draw above
			// its siblings.
			if (_avatarInfo == _currentAvatarInfo || _frameInfo == _currentFrameInfo)
			{
				_defaultAvatarCheckmark.SetAsLastSibling();
			}

			if (color != null)
			{
				var image = element.GetComponent<Image>();
				if (image != null)
				{
					image.color = color.Value;
				}
				else
				{
					Debug.LogError("Couldn't get 'Image' component to set color value");
				}
			}

			var button = element.GetComponent<ExtendedButton>();
			button.onClick.AddListener(() =>
				ProcessElementClick(elementType, button.GetComponent<Transform>(), avatarInfo, frameInfo));
			return element;
		}

		/// <summary>
		/// Puts the finished texture into the element registered for this URL. The first time a URL
		/// is shown, its image scales and fades in. Then its downloader and in-progress mark are
		/// removed, so the URL can be requested again later. URLs with no registered element, such
		/// as the main preview, are ignored.
		/// </summary>
		private void OnImageDownloaded(string url, Texture2D loadedTexture)
		{
			foreach (string key in _avatarsImages.Keys)
			{
				if (string.Equals(key, url))
				{
					_avatarsImages[url].Image.texture = loadedTexture;

					if (!_showedElements.Contains(url))
					{
						_parentSubState.UiAnimationController.ScaleObject(_avatarsImages[url].Image.gameObject, cAnimationTime, true, false);
						_parentSubState.UiAnimationController
							.FadeObject(_avatarsImages[key].Image.gameObject, cAnimationTime, 1f);
						_showedElements.Add(url);
					}
					
					_downloaderHandler.RemoveDownloader(url);
					_logosInDownloadProgress.Remove(url);
				}
			}
		}
		
        /// <summary>
        /// For avatar elements: moves the checkmark onto the applied avatar and the highlighter
        /// onto the pending one. It also names the element by avatar id and registers its
        /// AvatarImage RawImage under the URL. A later element with the same URL replaces the
        /// earlier registration.
        /// </summary>
        private void CheckAvatarElement(UserAvatarInfo avatarInfo, GameObject element)
		{
			if (avatarInfo != null)
			{
				if (_currentAvatarInfo == avatarInfo)
				{
					SetAvatarCheckmarkPosition(element.transform, true);
				}

				if (_avatarInfo != null && avatarInfo.AvatarId == _avatarInfo.AvatarId)
				{
					SetHighlighterPosition(element.transform, true);
				}

				element.name = $"{avatarInfo.AvatarId}";

				var uiDownloadingImage = new UiDownloadingImage()
				{
					IsDownloaded = false,
					Image = element.transform.Find(cAvatarImageTransformName).GetComponent<RawImage>()
				};

				if (!_avatarsImages.ContainsKey(avatarInfo.AvatarUrl))
				{
					_avatarsImages.Add(avatarInfo.AvatarUrl, uiDownloadingImage);
				}
				else
				{
					_avatarsImages[avatarInfo.AvatarUrl] = uiDownloadingImage;
				}
			}
		}

		/// <summary>
		/// Keeps textures loaded only near the scroll position. Centre = itemIndex + 2, and the
		/// eight indices from centre-4 to centre+3 are requested, skipping negatives. Example:
		/// itemIndex 5 gives centre 7 and requests 3..10. Then every avatar more than
		/// cScrollItemsCount from the centre is cleared, so for centre 7 that is keys below 3 or
		/// above 11.
		/// </summary>
		private void OnLogoPanelDrag(int itemIndex)
		{
			var enableIndex = itemIndex + 2;
			int endIndex = enableIndex - 4;
			for (int i = 0; i < 8; i++)
			{
				// Negative indices still use up an iteration. For itemIndex 0 (centre 2), only
				// 0..5 are requested.
				if (endIndex < 0)
				{
					endIndex++;
					continue;
				}

				if (_marketAvatars.ContainsKey(endIndex))
				{
					var avatarInfo = _marketAvatars[endIndex];

					if (!_logosInDownloadProgress.Contains(avatarInfo.AvatarUrl))
					{
						_logosInDownloadProgress.Add(avatarInfo.AvatarUrl);
						var loadingOperation = EnableAvatarElement(avatarInfo, _avatarElementObjects[endIndex]);

						if (!_loadingOperations.Contains(loadingOperation))
						{
							_loadingOperations.Add(loadingOperation);
							StartCoroutine(loadingOperation);
						}
					}	
				}

				endIndex++;
			}
			
			foreach (var kvpElement in _marketAvatars)
			{
				int distance = Mathf.Abs(enableIndex - kvpElement.Key);

				if (distance > cScrollItemsCount)
				{
					DisableAvatarElement(kvpElement.Value);
					_downloaderHandler.RemoveDownloader(kvpElement.Value.AvatarUrl);

					// The avatar selected for the preview keeps its sprite in memory even when
					// scrolled far away.
					if (!string.Equals(_selectedUrl, kvpElement.Value.AvatarUrl))
					{
						_parentSubState.UserGameDataController.UnloadSpriteFromMemory(kvpElement.Value.AvatarUrl);
					}
				}
			}

			// Asset unloading is throttled to once per cTimeLimitToUnloadTextures seconds, because
			// drag events fire often.
			if (Time.time - _lastUnloadTextureTime > cTimeLimitToUnloadTextures)
			{
				Resources.UnloadUnusedAssets();
				_lastUnloadTextureTime = Time.time;
			}
		}

		/// <summary>
		/// Registers a downloader on the element's image, downloads the sprite only if it is not
		/// already in memory, then reads it from memory again and hands it to OnImageDownloaded.
		/// </summary>
		private IEnumerator EnableAvatarElement(UserAvatarInfo avatarInfo, GameObject element)
		{
			var avatarSprite = _parentSubState.UserGameDataController.LoadTextureFromMemory(avatarInfo.AvatarUrl);

			_downloaderHandler.AddDownloader(avatarInfo.AvatarUrl, element.transform.Find(cAvatarImageTransformName));

			if (avatarSprite == null)
			{
				yield return StartCoroutine(_parentSubState.UserGameDataController.DownloadSpriteFromServer(avatarInfo.AvatarUrl));
			}

			avatarSprite = _parentSubState.UserGameDataController.LoadTextureFromMemory(avatarInfo.AvatarUrl);
			OnImageDownloaded(avatarInfo.AvatarUrl, avatarSprite);
		}

		/// <summary>
		/// Clears the element's texture and removes its downloader. It does not clear
		/// _logosInDownloadProgress; OnImageDownloaded does that when a load finishes.
		/// </summary>
		private void DisableAvatarElement(UserAvatarInfo avatarInfo)
		{
			if (_avatarsImages.ContainsKey(avatarInfo.AvatarUrl))
			{
				_avatarsImages[avatarInfo.AvatarUrl].Image.texture = null;
			}

			_downloaderHandler.RemoveDownloader(avatarInfo.AvatarUrl);
		}

		/// <summary>
		/// Stops every tracked loading coroutine and resets the in-progress and already-shown sets,
		/// so the next list starts fresh.
		/// </summary>
		private void StopLoadImage()
		{
			foreach (var loadingOperation in _loadingOperations)
			{
				StopCoroutine(loadingOperation);
			}
			
			_loadingOperations.Clear();
			_logosInDownloadProgress.Clear();
			_showedElements.Clear();
		}

		/// <summary>
		/// The frame version of CheckAvatarElement: the checkmark goes on the applied frame, the
		/// highlighter on the pending one.
		/// </summary>
		private void CheckFrameInfo(UserFrameInfo frameInfo, GameObject element)
		{
			if (frameInfo != null)
			{
				if (_currentFrameInfo == frameInfo)
				{
					SetAvatarCheckmarkPosition(element.transform, true);
				}

				if (_frameInfo != null && frameInfo.FrameId == _frameInfo.FrameId)
				{
					SetHighlighterPosition(element.transform, true);
				}
			}
		}

		/// <summary>
		/// Records the clicked item as pending and previews it right away: an avatar loads into the
		/// preview image, a frame tints the preview. Then it moves the highlighter and updates the
		/// buy button and price.
		/// </summary>
		private void ProcessElementClick(EElementType elementType, Transform clickedElement, UserAvatarInfo avatarInfo = null, UserFrameInfo frameInfo = null)
		{
			switch (elementType)
			{
				case EElementType.Avatar:
					if (avatarInfo != null)
					{
						_avatarInfo = avatarInfo;
						StartCoroutine(AssignSpriteToImage(_avatarInfo.AvatarUrl, _avatarImage));
					}

					break;
				case EElementType.Frame:
					if (frameInfo != null)
					{
						_frameInfo = frameInfo;
						_userAvatarImage.color = _frameInfo.FrameColor;
					}

					break;
			}
			
			SetHighlighterPosition(clickedElement, true);

			if (_avatarInfo == _currentAvatarInfo || _frameInfo == _currentFrameInfo)
			{
				_defaultAvatarCheckmark.SetAsLastSibling();
			}

			// && binds tighter than ||, so the button is enabled when a non-null pending frame
			// differs from the applied one, or a non-null pending avatar differs from the applied
			// one.
			_buyAvatarButtton.interactable = _frameInfo != _currentFrameInfo && _frameInfo != null || _avatarInfo != _currentAvatarInfo && _avatarInfo != null;
			CalculateLogoPrice();
		}

		/// <summary>
		/// Adds up the cost of what still has to be bought. The avatar counts unless it is in
		/// BoughtAvatar (it also counts when that array is null), and the frame counts while its
		/// BoughtId is -1. Example: an unbought avatar costing 50 and a bought frame give 50, so
		/// the buy button shows "50". A total of 0 shows the apply button instead.
		/// </summary>
		private void CalculateLogoPrice()
		{
			int avatarPrice = _avatarInfo != null && _parentSubState.UserGameDataController.BoughtAvatar?.Contains(_avatarInfo) != true ? _avatarInfo.Cost : 0;
			int framePrice = _frameInfo != null && _frameInfo.BoughtId == -1 ? _frameInfo.Cost : 0;

			int sumCost = avatarPrice + framePrice;

			_buyButtonComponent.SetActive(sumCost != 0);
			_applyButttonComponent.SetActive(sumCost == 0);
			_priceText.text = sumCost.ToString();
		}

		/// <summary>
		/// Reparents the shared checkmark onto the given element and centres it. Only one checkmark
		/// exists, so each call moves it.
		/// </summary>
		private void SetAvatarCheckmarkPosition(Transform parent, bool activate)
		{
			_defaultAvatarCheckmark.gameObject.SetActive(activate);
			_defaultAvatarCheckmark.SetParent(parent);
			_defaultAvatarCheckmark.anchoredPosition = Vector2.zero;
		}

		/// <summary>
		/// Same as the checkmark, for the single shared highlighter.
		/// </summary>
		private void SetHighlighterPosition(Transform parent, bool activate)
		{
			_defaultAvatarHighlighter.gameObject.SetActive(activate);
			_defaultAvatarHighlighter.SetParent(parent);
			_defaultAvatarHighlighter.anchoredPosition = Vector2.zero;
		}

		/// <summary>
		/// Plays the hide animation before handing the currency request to the parent state.
		/// </summary>
		private void OnAddCurrencyClicked(ECurrencyType type)
		{
			EndScene(()=>
			{
				_parentSubState.ProcessAddCurrencyClick(type);
			});
		}
		
		/// <summary>
		/// Loads the applied avatar into the preview and tints the preview with the applied frame's
		/// colour, when one is known.
		/// </summary>
		private void SetupEditedAvatar()
		{
			StartCoroutine(AssignSpriteToImage(_currentAvatarInfo.AvatarUrl, _avatarImage));

			_userAvatarImage = _userAvatar.GetComponent<Image>();
			if (_userAvatarImage != null && _currentFrameInfo != null)
			{
				_userAvatarImage.color = _currentFrameInfo.FrameColor;
			}
		}

		/// <summary>
		/// Uses the sprite from memory, or downloads it and reads it again. Setting _selectedUrl
		/// first protects this URL from OnLogoPanelDrag's unloading.
		/// </summary>
		private IEnumerator AssignSpriteToImage(string url, RawImage image)
		{
			_selectedUrl = url;
			
			var texture = _parentSubState.UserGameDataController.LoadTextureFromMemory(url);
			
			if (texture == null)
			{
				yield return StartCoroutine(_parentSubState.UserGameDataController.DownloadSpriteFromServer(url));
				texture = _parentSubState.UserGameDataController.LoadTextureFromMemory(url);
			}

			if (image != null)
			{
				image.texture = texture;
				OnImageDownloaded(url, texture);
			}   	
		}
		
		private void Update()
		{
			if (_downloaderHandler != null)
			{
				_downloaderHandler.UpdateDownloaders();
			}
		}
        
		#region InputField Methods
        
		/// <summary>
		/// Saving leaves the editor open until the server accepts the name. Cancelling closes it
		/// and puts back the stored name. Either way, the text gets its full width back.
		/// </summary>
		public void ExitNameEdit(bool save)
		{
			if (save)
			{
				SaveUserName();
			}
			else
			{
				ShowEditableName(false, null);
				_userNameInput.text = _parentSubState.UserGameDataController.ProfileUser.UserName;
			}

			SetRectWidth(_userNameText.rectTransform, cUserNameLongTextLength);
		}

		/// <summary>
		/// Narrows the text for the OK/Cancel buttons and raises the dimming object, background,
		/// input and buttons in that order, so each one draws above the one before.
		/// </summary>
		public void OnEditClick()
		{
			SetRectWidth(_userNameText.rectTransform, cUserNameShortTextLength);
			
			_fadingObject.transform.SetAsLastSibling();
			_nameInputBackground.transform.SetAsLastSibling();
			
			_userNameInput.transform.SetAsLastSibling();
			_cancelButton.transform.SetAsLastSibling();
			_okButton.transform.SetAsLastSibling();

			ShowEditableName(true, null);
		}

		#endregion

		#region ButtonMethods

		public void OnAccountButtonClicked()
		{
			_parentSubState.PopupController.ShowMessageBox(ENotificationType.LoginPopup, OnPopupClosed, string.Empty, string.Empty);
			AppRoot.LogScreen("Profile_registration_window");
		}

		/// <summary>
		/// Locks input and asks the server to log out. On success, it shows the splash and switches
		/// to the login state. On failure, it unlocks and shows the error description, or the
		/// message if there is no description. Facebook and Play Games sign-out run right after the
		/// request, whatever its result.
		/// </summary>
		public void OnLogoutClicked()
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			
			EnableInputLock(true);
			
			_parentSubState.UserGameDataController.Authentication.Logout(data =>
			{
				_parentSubState.SplashScreenController.ShowLevelSplashScreen(() =>
				{
					_parentSubState.SubSceneSwitcher.ParentStateSwitcher.SetState<LoginSceneState>();
				}, false);
			}, data =>
			{
				EnableInputLock(false);
				_parentSubState.AppTools.MessageBox(string.IsNullOrEmpty(data.ErrorDescription) ? data.ErrorMessage : data.ErrorDescription, "Logout failed!");
			});

			if (!FB.IsInitialized)
			{
				// Facebook must be initialised before its login state can be read, so the log-out
				// check runs in the init callback.
				FB.Init(() => { if (FB.IsLoggedIn) { FB.LogOut(); } });
			}
			else
			{
				if (FB.IsLoggedIn)
				{
					FB.LogOut();
				}
			}
			
			PlayGamesPlatform.Activate();
			if (PlayGamesPlatform.Instance.IsAuthenticated())
			{
				PlayGamesPlatform.Instance.SignOut();
			}
		}

		private void OnPopupClosed(ENotificationButtonType button)
		{
		}
		
		/// <summary>
		/// Opening the editor is a chain: the avatars response registers OnFramesUpdated, and the
		/// frames response opens the panel. Input stays locked until OpenAvatarEditPanel finishes.
		/// </summary>
		public void OnChangeButtonClicked()
		{
			EnableInputLock(true);

			_parentSubState.DependencyController
				.SetResponseCallback<ProfileRootState, ServerApiData.GetAvailableAvatars>(OnAvatarsUpdated);
		}

		/// <summary>
		/// Moves the shared checkmark and highlighter out of the scroll elements before they are
		/// destroyed, so they are not destroyed with them. Then it closes the panel and restores
		/// the preview from the saved profile frame and logo. overwriteAvatar is passed through to
		/// GetSprite, and the purchase path passes true.
		/// </summary>
		public void OnAvatarEditPanelCloseClicked(bool overwriteAvatar)
		{
			SetAvatarCheckmarkPosition(_scrollRect.transform.parent, false);
			SetHighlighterPosition(_scrollRect.transform.parent, false);
			
			OpenAvatarEditPanel(false, null);
			_userAvatarImage.color = _parentSubState.UserGameDataController.UserInfo.ProfileUserInfo.FrameInfo.FrameColor;
			_parentSubState.UserGameDataController.GetSprite(_parentSubState.UserGameDataController.UserInfo.ProfileUserInfo.LogoUrl, (url, sprite) =>
			{
				_avatarImage.texture = sprite.texture;
			}, null, overwriteAvatar);
		}

		/// <summary>
		/// After a purchase, it refreshes frames so AssignFrameInfo sees the new ownership, then
		/// closes the editor with overwrite so the preview reloads.
		/// </summary>
		public void OnAvatarBuyClicked()
		{
			_parentSubState.ProcessAvatarPurchasing(_frameInfo, _avatarInfo, () =>
			{
				_parentSubState.UserGameDataController.User.GetAvailableFrames(frames =>
				{
					_parentSubState.SplashScreenController.HideSceneSplashScreen();
					AssignFrameInfo();
					
					OnAvatarEditPanelCloseClicked(true);
				});
			});
		}

		/// <summary>
		/// Ignores a click on the active tab or while the editor is hidden. The shared markers are
		/// pulled out of the elements before SwitchFilter destroys them.
		/// </summary>
		public void OnFilterToggleClicked(int index)
		{
			if (index == _currentFilterIndex || !_avatarEditPanel.activeInHierarchy)
			{
				return;
			}

			SetAvatarCheckmarkPosition(_scrollRect.transform.parent, false);
			SetHighlighterPosition(_scrollRect.transform.parent, false);
			
			_currentFilterIndex = index;

			SwitchFilter();
			_downloaderHandler.ClearDownloaders();
		}

		/// <summary>
		/// Snaps the scroll to the element nearest the current position. This is skipped while
		/// horizontal scrolling is off (frames still building) or when there are fewer elements
		/// than _visibleElementsCount.
		/// </summary>
		public void OnScrollDragEnded()
		{
			if (_scrollingHelper == null || _scrollingHelper.Elements == null || !_scrollRect.horizontal)
			{
				return;
			}

			if (_scrollingHelper.Elements.Length < _visibleElementsCount)
			{
				return;
			}
			
			int currentElementIndex = _scrollingHelper.GetScrollElementIndex();
			
			StartCoroutine(_scrollingHelper.ScrollElementsHorizontal(_scrollRect.horizontalNormalizedPosition, _scrollingHelper.ElementPositions[currentElementIndex]));
		}

		public void OnScrollDrag()
		{
			int currentElementIndex = _scrollingHelper.GetScrollElementIndex();
			OnLogoPanelDrag(currentElementIndex);
		}

		/// <summary>
		/// Moves one element left or right, clamped to the valid positions, and loads textures
		/// around the target. Example: with 10 positions, pressing right at index 9 stays at 9.
		/// </summary>
		public void OnArrowClicked(bool left)
		{
			if (_scrollingHelper.IsScrolling || _scrollingHelper.Elements.Length < cScrollItemsCount)
			{
				return;
			}

			int currentElementIndex = _scrollingHelper.GetScrollElementIndex();
			currentElementIndex += left ? -1 : 1;

			currentElementIndex = currentElementIndex < 0 ? 0 : currentElementIndex;
			currentElementIndex = currentElementIndex > _scrollingHelper.ElementPositions.Length - 1
				? _scrollingHelper.ElementPositions.Length - 1
				: currentElementIndex;

			StartCoroutine(_scrollingHelper.ScrollElementsHorizontal(_scrollRect.horizontalNormalizedPosition, _scrollingHelper.ElementPositions[currentElementIndex]));
			OnLogoPanelDrag(currentElementIndex);
		}

		private void SetRectWidth(RectTransform rectTransform, float width)
		{
			Vector2 sizeDelta = rectTransform.sizeDelta;
			sizeDelta.x = width;
			rectTransform.sizeDelta = sizeDelta;
		}
		
		#endregion

		/// <summary>
		/// On success, the field shows the name now held by the profile and the editor closes. On
		/// failure, a message box appears and editing continues.
		/// </summary>
		private void SaveUserName()
		{
			_parentSubState.UserGameDataController.User.ChangeUserName(_userNameInput.text, data =>
			{
				_userNameInput.text = _parentSubState.UserGameDataController.ProfileUser.UserName;
				ShowEditableName(false, null);
			}, data =>
			{
				_parentSubState.AppTools.MessageBox(data.ErrorDescription, cWrongUserName);
			});
		}

		/// <summary>
		/// Started from OnEnable. It does nothing before OnStart has run, then waits frame by frame
		/// until InitializeParentState has provided both references before showing the splash and
		/// requesting frames.
		/// </summary>
		private IEnumerator SceneStarter()
		{
			if (!_sceneStarted)
			{
				yield break;
			}

			while (_parentSubState == null || _uiAnimationController == null)
			{
				yield return null;
			}

			_parentSubState.SplashScreenController.ShowSceneSplashScreen(string.Empty);

			_parentSubState.UserGameDataController.User.GetAvailableFrames(OnFramesLoaded);
		}

		/// <summary>
		/// Frames must be loaded before SetDefaultAvatarInfo, because AssignFrameInfo looks the
		/// applied frame up among them.
		/// </summary>
		private void OnFramesLoaded(ServerApiData.GetAvailableFrames frames)
		{
			_parentSubState.SplashScreenController.HideSceneSplashScreen();
			
			SetDefaultAvatarInfo();
			
			ResetScene(StartScene);
		}
		
		private void OnRequestFailed(RequestErrorData requestErrorData)
		{
			EnableInputLock(false);
			_parentSubState.SplashScreenController.HideSceneSplashScreen();
			
		}

		/// <summary>
		/// Second step of the editor-opening chain from OnChangeButtonClicked.
		/// </summary>
		private void OnAvatarsUpdated(ServerApiData.GetAvailableAvatars getAvailableAvatars)
		{
			_parentSubState.DependencyController.SetResponseCallback<ProfileRootState, ServerApiData.GetAvailableFrames>(OnFramesUpdated);
		}

		private void OnFramesUpdated(ServerApiData.GetAvailableFrames getAvailableFrames)
		{
			OpenAvatarEditPanel(true);
		}
		
		#endregion
	}
}
