/*
 * Shows a share popup for one achievement at a time. Each Show method picks a bundle folder and
 * texture name and calls StartShareBox. StartShareBox stores them in fields and loads the ShareBox
 * prefab asynchronously. OnPrefabLoaded instantiates the prefab, finds its parts by name, wires
 * the buttons and loads the texture. OnTextureLoaded then shows the image and animates the panel
 * in. Only ShowPopup waits its turn: while a popup is open or CanShowPopup is false, it queues the
 * request, and a coroutine replays queued requests once the popup is closed. Initialize must run
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class SharePopupController : UnityServiceManager, ISharePopup
	{
		#region Structs

		/// <summary>
		/// Holds one delayed ShowPopup call so that QueueProcessor can replay it with the same
		/// arguments.
		/// </summary>
		private struct PopupQueueItem
		{
			public PopupQueueItem(EShareImageType shareType, SharePopupInfo popupInfo, Action<SharePopupInfo> onShareClick)
			{
				ShareType = shareType;
				PopupInfo = popupInfo;
				Callback = onShareClick;
			}

			public EShareImageType ShareType { get; set; }
			public SharePopupInfo  PopupInfo { get; set; }
			public Action<SharePopupInfo> Callback { get; set; }
		}

		#endregion

		#region Variables

		private const string cPrefabBundlePath = "meshes/prefabs/main";
		private const string cPrefabName = "ShareBox";
		private const string cFadingPanelTransformName = "Fading panel";
		private const string cPanelTransformName = "Panel";
		private const string cShareImageTransformName = "Bonus";
		private const string cShareFacebookButtonTransformName = "ShareFacebook";
		private const string cGlowTransformName = "BG_BigGlow";
		private const string cTitleTransformName = "TitleText";
		private const string cCloseButtonTransformName = "Close button";
		private const float cClickSoundDelay = 0.1f;
		private const float cAnimationTime = 0.3f;
		private const float cFadeLevel = 0.5f;
		private const float cSmallImagesScaleMultiplier = 0.63f;
		/// <summary>
		/// Trophy indices up to and including this value use a league image; higher indices use the
		/// country image.
		/// </summary>
		private const int cTrophiesContinentalIndex = 23;
		private const string cLeagueTrophyFormat = "{0}_League";
		private const string cSymbolSlash = "/";
		private const string cNewBuildingLevelFormat = "Level_{0}";
		private const string cMainShareFolderPath = "texture/sharing/main";
		private const string cShareFolderPath = "texture/sharing";
		private const string cShareFolderHospital = "hospital";
		private const string cShareFolderTraining = "training";
		private const string cShareFolderStadium = "stadium";
		private const string cShareFolderContracts = "contracts";
		private const string cShareFolderTrainingFinished = "trainingfinished";
		private const string cShareFolderTrophies = "texture/trophies/active";

		/// <summary>
		/// AdaptCanvas scales the popup against this 2048x1536 layout size.
		/// </summary>
		private readonly Vector2 _referenceScreenResolution = new Vector2(2048, 1536);
		private readonly Vector3 _glowRotationAxis = new Vector3(0.0f, 0.0f, 1.0f);
		/// <summary>
		/// Maps a share type to its texture folder and is filled once by SetupPopupImagesUrls. A
		/// type with no entry, such as a buildingType other than the three facilities, makes the
		/// indexer throw KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<EShareImageType, string> _popupImages = new Dictionary<EShareImageType, string>();

		private IUiAnimationAlternative _uiAnimation;
		private IUserGameData _userGameData;
		private ISoundsController _soundsController;
        private IResourcesManager _resourcesManager;

		private GameObject _fadingPanel;
		private GameObject _panel;
		private Image _shareImage;
		private Button _shareFacebookButton;
		private GameObject _glowEffect;
		private Text _title;
		private Button _closeButton;
		private GameObject _popup;
		/// <summary>
		/// StartShareBox sets these request fields, and the asynchronous load callbacks read them
		/// later. If a second request starts before the first finishes loading, it overwrites them.
		/// </summary>
		private SharePopupInfo _popupInfo;
		private Action<SharePopupInfo> _onShareButtonClicked;
		private string _bundleName;
		private string _textureName;
		private float _scaleMultiplier;

		private Queue<PopupQueueItem> _shareQueue = new Queue<PopupQueueItem>();

		/// <summary>
		/// This is non-null while QueueProcessor is running, so that only one processor runs at a
		/// time.
		/// </summary>
		private Coroutine _shareQueueProcessor;

		/// <summary>
		/// Set to true by StartShareBox and back to false by either button's listener.
		/// </summary>
		private bool _isPopupShown;

		#endregion

		#region Properties

		/// <summary>
		/// Initialize sets this to true. While it is false, every ShowPopup request is queued
		/// instead of shown.
		/// </summary>
		public bool CanShowPopup { get; set; }
		public SharePopupInfo NewLevelShare { get; set; }

		#endregion

		#region Methods

        public void Initialize(IUiAnimationAlternative uiAnimation, IUserGameData gameData, ISoundsController soundsController, IResourcesManager resourcesManager)
		{
			CanShowPopup = true;
			_isPopupShown = false;
			_uiAnimation = uiAnimation;
			_userGameData = gameData;
			_soundsController = soundsController;
            _resourcesManager = resourcesManager;

			SetupPopupImagesUrls();
		}


		public void ShowPopup(EShareImageType shareType, SharePopupInfo popupInfo, Action<SharePopupInfo> onShareClick)
		{
            if (!CanShowPopup || _isPopupShown)
			{
                // Example: a second ShowPopup arriving while the first popup is open lands here
                // and waits until the first one is closed.
                _shareQueue.Enqueue(new PopupQueueItem(shareType, popupInfo, onShareClick));

				if (_shareQueueProcessor == null)
				{
					_shareQueueProcessor = StartCoroutine(QueueProcessor());
				}
			}
			else
			{
				// The texture is named after the share type's enum name in the main sharing folder
				// and is shown at 0.63 scale.
				StartShareBox(popupInfo, onShareClick, cMainShareFolderPath, Convert.ToString(shareType), cSmallImagesScaleMultiplier);
			}
		}

        public void ShowTrainingCharacteristicPopup (EPlayerCharacteristicType characteristicType, SharePopupInfo popupInfo, Action <SharePopupInfo> onShareClick)
        {
			// TrainingFinished and TrainingFinishedSkill share one folder; the texture is named
			// after the characteristic.
			StartShareBox (popupInfo, onShareClick, _popupImages[EShareImageType.TrainingFinished], Convert.ToString(characteristicType), cSmallImagesScaleMultiplier);
        }

        public void ShowTrainingSkillPopup (ESpecializationType skillType, SharePopupInfo popupInfo, Action <SharePopupInfo> onShareClick)
        {
            StartShareBox (popupInfo, onShareClick, _popupImages[EShareImageType.TrainingFinishedSkill], Convert.ToString(skillType), cSmallImagesScaleMultiplier);
        }

        public void ShowContractPopup (EContractTypes contractTypes, SharePopupInfo popupInfo, Action <SharePopupInfo> onShareClick)
        {
			// No scale is passed, so the image keeps the default multiplier of 1.0.
			StartShareBox (popupInfo, onShareClick, _popupImages[EShareImageType.BuyComponentsWithContractExtension], Convert.ToString(contractTypes));
        }

		public void ShowBuildingUpgradedPopup(EShareImageType buildingType, int level, SharePopupInfo popupInfo, Action<SharePopupInfo> onShareClick)
		{
			// Example: level 3 loads the texture "Level_3" from that building's folder.
			StartShareBox (popupInfo, onShareClick, _popupImages[buildingType], String.Format(cNewBuildingLevelFormat, level));
		}

		public void ShowDailyBonusPopup(ECurrencyType currencyType, SharePopupInfo popupInfo, Action<SharePopupInfo> onShareClick)
		{
			StartShareBox (popupInfo, onShareClick, cMainShareFolderPath, Convert.ToString(currencyType), cSmallImagesScaleMultiplier);
		}

        public void ShowTrophiePopup (int trophyIndex, SharePopupInfo popupInfo, Action <SharePopupInfo> onShareClick)
        {
            // The fallback image depends on the country of the user's team.
            StartShareBox (popupInfo, onShareClick, _popupImages[EShareImageType.Trophy], GetTrophieImagePath (_userGameData.UserInfo.TeamInfo.CountryName, trophyIndex));
        }

		#endregion

		#region Queue Methods

		/// <summary>
		/// Checks once per frame and takes one item only when a popup may be shown. That call
		/// reaches StartShareBox, which sets _isPopupShown, so the next item waits for the popup to
		/// close. When the queue is empty, the field is cleared so that a later ShowPopup starts a
		/// new processor.
		/// </summary>
		private IEnumerator QueueProcessor()
		{
			while (_shareQueue.Count > 0)
			{
				if (CanShowPopup && !_isPopupShown)
				{
					PopupQueueItem item = _shareQueue.Dequeue();

					ShowPopup(item.ShareType, item.PopupInfo, item.Callback);
				}
				yield return null;
			}
			_shareQueueProcessor = null;
		}

		#endregion

		#region Private Methods

		private void OnCancelClicked(GameObject root)
		{
			// Only the popup instance is destroyed; the button listener has already cleared
			// _isPopupShown.
			Destroy(_popup);
		}

		private void OnShareClicked(GameObject root)
		{
			// The coroutine belongs to this controller, not to the popup, so it keeps running
			// after the popup is destroyed on the next line.
			StartCoroutine(ProcessClickEvent());
			OnCancelClicked(root);
		}

		private IEnumerator ProcessClickEvent()
		{
			// Taken before the wait: this part runs inside StartCoroutine, at click time.
			Action<SharePopupInfo> callback = _onShareButtonClicked;
			SharePopupInfo popupInfo = _popupInfo;
			// Waits 0.1 seconds before the share callback runs.
			yield return new WaitForSeconds(cClickSoundDelay);
			if (callback != null)
			{
				callback(popupInfo);
			}
		}

		private string GetTrophieImagePath(ECountryName countryName, int trophyIndex)
		{
			// Example: index 23 gives "23_League", while index 24 gives the country enum's name.
			if (trophyIndex <= cTrophiesContinentalIndex)
			{
				return String.Format(cLeagueTrophyFormat, trophyIndex);
			}
			return Convert.ToString(countryName);
		}

		private void StartShareBox(SharePopupInfo popupInfo, Action<SharePopupInfo> onShareClick, string bundleName, string textureName, float scaleMultiplier = 1.0f)
		{
			// The popup is marked as shown before the asynchronous load, so ShowPopup calls made
			// during the load are queued.
			_isPopupShown = true;
			_onShareButtonClicked = onShareClick;
			_popupInfo = popupInfo;
			_bundleName = bundleName;
			_textureName = textureName;
			_scaleMultiplier = scaleMultiplier;

			// When loading finishes, OnPrefabLoaded runs and reads the fields set above.
			_resourcesManager.GetAsset<GameObject>(cPrefabBundlePath, cPrefabName, OnPrefabLoaded);
		}

		private void OnPrefabLoaded(GameObject prefab)
		{
			GameObject popup = Instantiate(prefab);
			// The close button calls this component's OnClose rather than OnCancelClicked.
			ShareBoxFix fix = popup.AddComponent<ShareBoxFix>();
			_popup = popup;
			SetPopupComponents(popup);

			AdaptCanvas(popup);

			_shareFacebookButton.gameObject.SetActive(true);
			// The handler captures the local popup rather than the _popup field, which a later
			// popup could replace.
			_shareFacebookButton.onClick.AddListener(delegate
				{
					_isPopupShown = false;
					OnShareClicked(popup);
				});

			_closeButton.onClick.AddListener(delegate
				{
					_isPopupShown = false;
					fix.OnClose();
				});

			_title.text = _popupInfo.TitleForApp;

			// A second asynchronous load that uses the folder and texture name stored by
			// StartShareBox.
			_resourcesManager.GetAsset<Texture2D>(_bundleName, _textureName, OnTextureLoaded);
		}

	    private void OnTextureLoaded(Texture2D texture)
	    {
			Vector2 spritePivot = new Vector2(0.5f, 0.5f);
			Rect spriteRect = new Rect(0, 0, texture.width, texture.height);
			// The sprite covers the whole texture and has a centered pivot.
			Sprite sprite = Sprite.Create(texture, spriteRect, spritePivot);

			_shareImage.sprite = sprite;

			_uiAnimation.ScaleObject(_shareImage.gameObject, cAnimationTime, true, false);
			ShowPopupPanel(true);
			_uiAnimation.StartRotation(_glowEffect, _glowRotationAxis, 0.0f);

			// The multiplier is either 0.63 for small images or the default 1.0.
			_shareImage.transform.localScale = Vector3.one * _scaleMultiplier;
		}

		private void ShowPopupPanel(bool show, Action callback = null)
		{
			// Showing fades the backdrop to 0.5; hiding fades it to 0.
			float fadeAmount = show ? cFadeLevel : 0.0f;

			_uiAnimation.ScaleObject(_panel, cAnimationTime, show, true, callback);
			_uiAnimation.FadeObject(_fadingPanel, cAnimationTime, fadeAmount);
		}

		private void AdaptCanvas(GameObject popup)
		{
			CanvasScaler canvasScaler = popup.GetComponentInChildren<CanvasScaler>();

			// The scale factor is the smaller of screen height/1536 and width/2048. Example:
			// 1920x1080 gives min(0.703, 0.9375), which is 0.703, so the box fits both dimensions.
			float widthRatio = Screen.height / _referenceScreenResolution.y;
			float heightRatio = Screen.width / _referenceScreenResolution.x;

			float ratio = Mathf.Min(widthRatio, heightRatio);

			canvasScaler.scaleFactor = ratio;

			popup.transform.position = Vector3.zero;
		}

		private void SetupPopupImagesUrls()
		{
            // This gives folder paths such as "texture/sharing/contracts".
            string contractsFolderPath = cShareFolderPath + cSymbolSlash + cShareFolderContracts;
			AddPopupImageUrl(EShareImageType.BuyComponentsWithContractExtension, contractsFolderPath);

			string hospitalFolderPath = cShareFolderPath + cSymbolSlash + cShareFolderHospital;
			AddPopupImageUrl(EShareImageType.HospitalFacility, hospitalFolderPath);

            string currentTerm = cShareFolderPath + cSymbolSlash + cShareFolderStadium;
            AddPopupImageUrl (EShareImageType.StadiumFacility, currentTerm); 

            currentTerm = cShareFolderPath + cSymbolSlash + cShareFolderTraining;
            AddPopupImageUrl (EShareImageType.TrainingFacility, currentTerm); 

            currentTerm = cShareFolderTrophies;
            AddPopupImageUrl (EShareImageType.Trophy, currentTerm); 

            currentTerm = cShareFolderPath + cSymbolSlash + cShareFolderTrainingFinished;
            AddPopupImageUrl (EShareImageType.TrainingFinished, currentTerm); 
            AddPopupImageUrl (EShareImageType.TrainingFinishedSkill, currentTerm); 
		}

		private void AddPopupImageUrl(EShareImageType imageType, string imageUrl)
		{
			// Skipping keys that already exist avoids Dictionary.Add's ArgumentException, so the
			// first path registered for a type is kept.
			if (!_popupImages.ContainsKey(imageType))
			{
				_popupImages.Add(imageType, imageUrl);
			}
		}

		private void SetPopupComponents(GameObject rootGo)
		{
			// Get all objects in prefab.
			Transform[] children = rootGo.GetComponentsInChildren<Transform>(true);
			foreach (Transform t in children)
			{
				// Set necessary components.
				switch (t.name)
				{
					case cTitleTransformName:
						_title = t.GetComponent<Text>();
						break;
					case cFadingPanelTransformName:
						_fadingPanel = t.gameObject;
						break;
					case cPanelTransformName:
						_panel = t.gameObject;
						break;
					case cShareImageTransformName:
						_shareImage = t.GetComponent<Image>();
						break;
					case cShareFacebookButtonTransformName:
						_shareFacebookButton = t.GetComponent<Button>();
						break;
					case cGlowTransformName:
						_glowEffect = t.gameObject;
						break;
					case cCloseButtonTransformName:
						_closeButton = t.GetComponent<Button>();
						break;
				}
			}
		}

		#endregion
	}
}
