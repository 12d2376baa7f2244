/*
 * Runs the shop screen. On push it reads its arguments, registers the Settings sub-scene, starts
 * the ads service and asks the server for three shop lists; a coroutine then waits until the UI
 * scenes exist and the lists have arrived before it starts the shop behaviour. Currency slots show
 * prices cut by any promo. A store purchase hands its receipt to the server through BuyCurrency
 * and then plays a coin animation. Rewarded videos follow a five-minute cooldown kept in user
 * settings, and a finished video earns its reward by sending an RSA-signed token to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using static CricketManager.Game.ServerApiData;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class ShopState : CricketManagerState, ISubSceneSwitcher
    {
        const string cUnavailableCommercialTitle = "Commercial is not ready";
        const string cAdsUnavailableFormat = "Next commercial will be available in {0}m {1}s";
        const int cAdBlockTimeMinutes = 5;
		const float cAnimationTime = 1f;
		const float cItemsAnimationTime = 0.1f;

		const string cRewardedVideoId = "rewardedVideo";
		const string cAndroidAdsGameId = "<android-ads-game-id>";
        const string cIosAdsGameId = "<ios-ads-game-id>";
        const float cRealMoneyCostNoSalePositionY = -85f;
        const float cRealMoneyCostSalePositionY = -105f;
	    const float cOneHundredPercent = 100f;
	    const int cSectionCount = 3;
	    const string cShopSceneName = "Shop";
	    const int cHalfScreenSize = 2;
	    const string cHashAlgorithmKey = "SHA1";
	    const string cCryptoKey = "<crypto-key>";
	    const string cSignDataFormat = "{0}|{1}";
	    const int cRewardedCoinsAmount = 200;

	    /// <summary>
	    /// Scene that SwitchTopreviousState returns to. It defaults to the game menu and is
	    /// replaced by any Type argument passed on push.
	    /// </summary>
	    Type _backScene = typeof (GameMenuState);

        /// <summary>
        /// Maps a UI scene name to its sub-state type and the fixed arguments that
        /// OnSceneDeactivated puts before the arguments of each call.
        /// </summary>
        Dictionary<string, KeyValuePair<Type, object[]>> _subStates;

	    /// <summary>
	    /// Name of the active sub-scene, or null before the first switch. When it is set,
	    /// SwitchToScene must first finish that scene's behaviour.
	    /// </summary>
	    string _currentUiScene;

        Dictionary<Type, UnitySceneBehaviour> _sceneBehaviors;
	    ISplashScreen _splashScreen;
	    IPopup _popupController;
	    IResourcesManager _resourcesManager;

	    /// <summary>
	    /// Arguments forwarded to _backScene on return. They come from an object[] argument on push
	    /// and stay null otherwise.
	    /// </summary>
	    object[] _sceneArguments;

	    InAppPurchaseController _inAppPurchaseController;

	    ImageDownloaderHandler _imageDownloader;

		Sprite _softCurrencySprite;
		Sprite _hardCurrencySprite;
		MoneyPanel _moneyPanel;

		/// <summary>
		/// Set only when the third list response comes through OnSectionUpdated. SceneLoadingWaiter
		/// loops until then.
		/// </summary>
		bool _infoUpdated;

        /// <summary>
        /// Counts list responses, both successes and failures. Each handler compares it with
        /// cSectionCount (3), so only the third response sets up products or shows the error popup.
        /// </summary>
        int _loadedSectionCount;

        /// <summary>
        /// Id of the booster whose purchase is in flight. OnBoosterPurchased uses it to find the
        /// item and the slot to mark.
        /// </summary>
        int _boughtBoosterId = -1;
	    ShopSlot[] _currencySlots;
	    ShopBoosterSlot[] _boosterSlots;
	    Texture2D _appIcon;

		#region ctor

		public ShopState()
		{

		}

		#endregion

		#region Implementation of AbstractState

		protected override void OnInitDependencies() {
		    base.OnInitDependencies();
		    
		    UiAnimationController = ResolveDependency<IUiAnimationAlternative>();
		    UserGameData = ResolveDependency<IUserGameData>();
		    AppTools = ResolveDependency<IAppTools>();
		    _splashScreen = ResolveDependency<ISplashScreen>();
		    _popupController = ResolveDependency<IPopup>();
		    _resourcesManager = ResolveDependency<IResourcesManager>();
            UserSettings = ResolveDependency<IUserSettings>();
		}

		protected override void OnPush(object[] args) {
			base.OnPush(args);
			// Arguments are matched by runtime type, so their order does not matter. A later
			// argument of the same type overwrites an earlier one.
			foreach (var arg in args) {
                if (arg is Type) {
                    _backScene = arg as Type;
                }
                if (arg is ECurrencyType) {
                    // Soft currency selects section 0 and any other currency type selects section
                    // 1.
                    ShopSection = (EShopSection)(((ECurrencyType)arg == ECurrencyType.SoftCurrency) ? 0 : 1);
                }
			    if (arg is object[]) {
                    _sceneArguments = (object[])arg;
			    }
			}

			ParentStateSwitcher = _stateManager;

			StateUiScenes = new[] {
				"Settings"
			};

			// A new dictionary is built on each push, so the Add in AddSubState does not throw on
			// a duplicate "Settings" key when the state is pushed again.
			_subStates = new Dictionary<string, KeyValuePair<Type, object[]>>();
			AddSubState("Settings", typeof(SettingsState), this, UiAnimationController);

            _sceneBehaviors = new Dictionary<Type, UnitySceneBehaviour>
			{
                { typeof(SettingsState), GetSceneBehaviour<SettingsBehaviour>() },
            };

			// Initialization is skipped if the ads service was already set up earlier in the app
			// run.
			if (!Advertisement.isInitialized) {
				var gameId = cAndroidAdsGameId;
                Advertisement.Initialize (gameId);
            }

	        _infoUpdated = false;

		    // All three requests report to the same counter, so the order in which responses
		    // arrive does not matter.
		    UserGameData.Shop.GetSoftCurrencyList(list => { OnSectionUpdated(); },
		        data => { OnSectionUpdateFailure(data); }, false);
            UserGameData.Shop.GetHardCurrencyList(currencyList => { OnSectionUpdated(); },
                data => { OnSectionUpdateFailure(data); }, false);
            UserGameData.Shop.GetBoostersList(boostersList => { OnSectionUpdated(); },
                data => { OnSectionUpdateFailure(data); });

            // ProcessSceneStart runs only after SceneLoadingWaiter sees both the loaded scenes and
            // _infoUpdated.
            CheckScene(ProcessSceneStart);
		}
        
		#endregion

		#region Implementation of ISubSceneSwitcher

		public void SendParams(params object[] objs) {
			
		}

	    public void SwitchToScene(int sceneIndex)
	    {
		    // The index must be within StateUiScenes, which holds only "Settings".
		    SwitchToScene(StateUiScenes[sceneIndex]);
	    }

		public void SwitchToScene(string sceneName, params object[] args)
		{
			// If a sub-scene is showing, its behaviour finishes first and the switch happens in
			// the finish callback. With no sub-scene showing, the switch happens at once.
			if (!string.IsNullOrEmpty(_currentUiScene)) {
			    var settingsBehaviour = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
                if (settingsBehaviour != null) {
					settingsBehaviour.FinishScene(() => { OnSceneDeactivated(sceneName, args); });
                }
            } else {
                OnSceneDeactivated(sceneName, args);       
            }
		}

		#endregion

		#region Play methods

        public void OnGetFreeClicked(EShopSection section) {
            string nextAdString;
            // OnRewardCompleted stores the next allowed ad time as a UTC string in "dd.MM.yyyy
            // HH:mm:ss" form.
            UserSettings.GetValue("nextAdTime", out nextAdString);
            DateTime nextAdDateTime;
            // A missing or unparseable value leaves DateTime.MinValue, so the check below passes
            // and an ad is allowed.
            DateTime.TryParseExact(nextAdString, "dd.MM.yyyy HH:mm:ss", new System.Globalization.DateTimeFormatInfo(), 
                System.Globalization.DateTimeStyles.None, out nextAdDateTime);

            if (DateTime.UtcNow < nextAdDateTime) {
                // Example: next time 12:05:00 and now 12:01:30 give a timeLeft of 3m 30s, shown
                // through the Minutes and Seconds parts.
                TimeSpan timeLeft = nextAdDateTime - DateTime.UtcNow;
				_appTools.MessageBox(String.Format(cAdsUnavailableFormat, timeLeft.Minutes, timeLeft.Seconds)
                    , cUnavailableCommercialTitle, MessageTypeId.Ok, null);
                return;
            }
            // The splash covers the screen while the server starts the commercial.
            // OnCommercialError, an unfinished video in OnVideoPlayed or OnRewardCompleted hides
            // it.
            SplashScreen.ShowSceneSplashScreen(string.Empty, null);
		    UserGameData.Shop.CommercialStart(OnCommercialStarted, OnCommercialError);
        }

		/// <summary>
		/// Opens Settings when it is closed and closes it otherwise. The callback runs only on the
		/// close path, after the shop scene is active again.
		/// </summary>
		public void ProcessSettingsClick(bool settingsOpened, Action callback) {
			if (!settingsOpened) {
				var data = new SettingsData() {
					SceneName = cShopSceneName,
					ShowBackButton = false,
					ShowLoginButton = true
				};
				SwitchToScene("Settings", data);
			} else {
				SwitchToParentScene(callback);
			}
		}

		public void SwitchToMainMenu()
		{
            // If an open sub-scene has a registered behaviour, that behaviour finishes before the
            // level splash. The return stops a second splash from the fall-through path.
            if (!string.IsNullOrEmpty(_currentUiScene)) {
                if (_sceneBehaviors.ContainsKey(_subStates[_currentUiScene].Key)) {
                    var settingsBehaviour = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
                    if (settingsBehaviour != null) {
                        settingsBehaviour.FinishScene(() => {
                            _splashScreen.ShowLevelSplashScreen(SwitchTopreviousState);
                        });
                    }
                    return;
                }
            } 
            _splashScreen.ShowLevelSplashScreen(SwitchTopreviousState);
		}

		public void SetBoosterSlot(ShopBoosterSlot shopSlot, ShopBoosterItem boosterItem, int index) {
		    // The URL is stored on the slot so that OnBoosterImageDownloaded can match a
		    // downloaded sprite back to its slot.
		    shopSlot.ImageUrl = boosterItem.IconUrl;
		    var img = _imageDownloader.GetSprite(boosterItem.IconUrl);
		    if (img == null) {
		        _imageDownloader.DownloadSprite(boosterItem.IconUrl, shopSlot.BoosterImage.transform);
		        // Removing the handler before adding it keeps one subscription, however many slots
		        // start downloads.
		        _imageDownloader.ImageDownloadedEvent -= OnBoosterImageDownloaded;
		        _imageDownloader.ImageDownloadedEvent += OnBoosterImageDownloaded;
		    } else {
		        // A cached sprite goes through the same handler, so cached and downloaded images
		        // are applied the same way.
		        OnBoosterImageDownloaded(boosterItem.IconUrl, img);
		    }
		    _boosterSlots[index].BoosterData = boosterItem;
		    shopSlot.BuyButton.gameObject.SetActive(!boosterItem.IsBought);

            // The buy button hides for any bought booster, but the check mark shows only while the
            // booster is unexpired.
            var expired = DateTime.UtcNow > boosterItem.ExpireDate;

		    shopSlot.CheckMarkImage.gameObject.SetActive(boosterItem.IsBought && !expired);

		    shopSlot.BoosterName.text = boosterItem.Name;
		    shopSlot.SetCurrencyCount(boosterItem.Price);
		    // The lambda captures this item, so a click buys this booster's id.
		    shopSlot.AssignButtonClickAction(() => OnBuyBoosterClicked(boosterItem.BoosterId));
		}

		public void SetCurrencySlot(int index, ShopSlot shopSlot, ShopCurrencyItem currencyItem, EShopSection section) {
		    shopSlot.ImageUrl = currencyItem.ImageUrl;
		    shopSlot.gameObject.SetActive(true);
		    // The image starts at zero scale with no sprite. OnImageDownloaded sets the sprite and
		    // scales it in.
		    shopSlot.ItemImage.transform.localScale = Vector3.zero;
            shopSlot.ItemImage.sprite = null;
            var img = _imageDownloader.GetSprite(currencyItem.ImageUrl);
            if (img == null) {
                _imageDownloader.DownloadSprite(currencyItem.ImageUrl, shopSlot.ItemImage.transform);
                _imageDownloader.ImageDownloadedEvent -= OnImageDownloaded;
                _imageDownloader.ImageDownloadedEvent += OnImageDownloaded;
            } else {
		        OnImageDownloaded(currencyItem.ImageUrl, img);
            }
		    shopSlot.BestPriceImage.gameObject.SetActive(currencyItem.IsBestPrice);
		    shopSlot.MostPopularImage.gameObject.SetActive(currencyItem.IsMostPopular);
		    shopSlot.CurrencyImage.sprite = (section == EShopSection.SoftCurrency) ? _softCurrencySprite : _hardCurrencySprite;

		    // The captured index and section let OnBuySplashScreenShowed look up the product id in
		    // the matching item array.
		    shopSlot.AssignButtonClickAction(() => OnBuyClicked(index, section));

			var realMoneyCost = currencyItem.Price;

            // The first promo value is taken as a percent off. Example: price 4.99 with value 20
            // gives 4.99 / 100 * 80 ≈ 3.992.
            if (currencyItem.PromoAction != null) {
                shopSlot.SaleImage.gameObject.SetActive(true);
                shopSlot.CrossLineImage.gameObject.SetActive(true);
                shopSlot.OldPriceText.gameObject.SetActive(true);
                shopSlot.OldPriceText.text = Convert.ToString(currencyItem.Price);
                var onePercent = realMoneyCost / cOneHundredPercent;
                realMoneyCost = onePercent * (cOneHundredPercent - currencyItem.PromoAction.Values[0].Value);
            } else {
                shopSlot.SaleImage.gameObject.SetActive(false);
                shopSlot.CrossLineImage.gameObject.SetActive(false);
                shopSlot.OldPriceText.gameObject.SetActive(false);
            }
		    var textPosition = shopSlot.RealMoneyCostText.rectTransform.anchoredPosition;
		    // The price text sits lower when the old price and cross line are shown (-105 against
		    // -85).
		    textPosition.y = (currencyItem.PromoAction == null) ? cRealMoneyCostNoSalePositionY : cRealMoneyCostSalePositionY;
		    shopSlot.RealMoneyCostText.rectTransform.anchoredPosition = textPosition;
		    // Truncates to two decimals without rounding. For example, 3.992 * 100 = 399.2, cast
		    // to 399, then 399 / 100 = 3.99.
		    realMoneyCost = (int) (realMoneyCost * cOneHundredPercent)/cOneHundredPercent;
			shopSlot.SetCurrencyCount(realMoneyCost, currencyItem.Amount, currencyItem.Bonus);
		}
        
		/// <summary>
		/// Must run before slots are filled or purchase animations play, because those paths read
		/// these sprites, slots and the panel without null checks.
		/// </summary>
		public void InitializeStateData(ShopStateData data) {
			_softCurrencySprite = data.SoftCurrencySprite;
			_hardCurrencySprite = data.HardCurrencySprite;
			_moneyPanel = data.MoneyPanel;
			_currencySlots = data.ShopSlots;
            _boosterSlots = data.ShopBoosterSlots;
            _appIcon = data.AppIcon;
        }

        /// <summary>
        /// SetCurrencySlot, SetBoosterSlot and SwitchToSection use this downloader directly, so it
        /// must exist before they are called.
        /// </summary>
        public void InitializeDownloaderHandler(Sprite downloaderSprite) {
            var data = new ImageDownloaderHandlerData() {UserGameData = UserGameData,
                DownloaderSprite = downloaderSprite};
            _imageDownloader = new ImageDownloaderHandler(data);
        }

        public void Update() {
            // The null check lets per-frame updates run before InitializeDownloaderHandler.
            if (_imageDownloader != null) {
                _imageDownloader.UpdateDownloaders();
            }
        }

		public void SwitchToSection() {
            // Drops pending downloads left over from the previous section.
            _imageDownloader.ClearDownloaders();
		}

	    /// <summary>
	    /// Removes the handlers added in SetupProductList. The controller exists only after all
	    /// three lists have loaded.
	    /// </summary>
	    public void UnsubscribeFromInAppPurchaseEvents() {
	        _inAppPurchaseController.OnPurchaseCompleted -= OnItemPurchased;
            _inAppPurchaseController.OnPurchaseError -= OnItemPurchaseFailed;
	    }

		#endregion

        #region Other methods

        void SwitchTopreviousState()
        {
            // The stored push arguments are passed back only when they were supplied.
            if (_sceneArguments != null) {
                _stateManager.SetState(_backScene, _sceneArguments);
            } else {
                _stateManager.SetState(_backScene);
            }
        }

        void AddSubState(string sceneName, Type stateType, params object[] args) {
			_subStates.Add(sceneName, new KeyValuePair<Type, object[]>(stateType, args));
		}

		void CheckScene(Action callback) {
			StartCoroutine(SceneLoadingWaiter(callback, StateUiScenes));
		}

		/// <summary>
		/// Works in two phases. It first polls once per frame until every named scene is found,
		/// yielding at least one frame even when the scenes are already loaded. It then shows the
		/// splash and waits for _infoUpdated before invoking the callback.
		/// </summary>
		IEnumerator SceneLoadingWaiter(Action callback, params string[] scenes) {
			var loaded = false;
			while (!loaded) {
				loaded = true;
				foreach (var scene in scenes) {
					if (SceneManager.GetScene(scene) == null) {
						loaded = false;
					}
				}
				yield return null;
			}

            SplashScreen.ShowSceneSplashScreen(string.Empty);

		    while (!_infoUpdated) {
		        yield return null;
		    }
			if (callback != null) {
				callback.Invoke();
			}
		}

	    void ProcessSceneStart() {
		    this.ShowFadingScreenEffect(true, cAnimationTime);

		    // The behaviour map is rebuilt now that the UI scenes are loaded, replacing the map
		    // built in OnPush.
		    _sceneBehaviors = new Dictionary<Type, UnitySceneBehaviour>
		    {
		        {typeof(SettingsState), GetSceneBehaviour<SettingsBehaviour>()},
		    };

		    SplashScreen.HideSceneSplashScreen();
		    // ShopSection was set from the currency argument on push, or defaults to section 0.
		    GetLevelBehaviour<ShopBehaviour>().StartScene(ShopSection);
	    }

		void OnSceneDeactivated(string sceneName, object[] args) {
			// Switching to the shop scene itself closes Settings and restarts the shop behaviour
			// instead of entering a sub-state.
			if (string.Equals(sceneName, cShopSceneName)) {
			    SwitchToParentScene(null);
                
			    GetLevelBehaviour<ShopBehaviour>().StartScene(ShopSection);
				return;
			}
			if (!string.IsNullOrEmpty(_currentUiScene)) {
			    var uiScene = SceneManager.GetScene(_currentUiScene);
				if (uiScene != null) {
					uiScene.SetActive(false);
				}
			}
			// sceneName must be a registered key. Registered arguments come first, so Settings
			// receives (this, UiAnimationController, SettingsData).
			var arguments = new List<object>(_subStates[sceneName].Value);

			if (args != null) {
				arguments.AddRange(args);
			}

			_substateManager.SetState(_subStates[sceneName].Key, arguments.ToArray());

			var scene = SceneManager.GetScene(sceneName);
			if (scene != null) {
				scene.SetActive(true);
			}

			_currentUiScene = sceneName;
		}

		void SwitchToParentScene(Action callback) {
			// Always finishes the Settings behaviour, whatever _currentUiScene holds.
			// OnSettingsClosed then swaps the active scenes.
			var settingsBehaviour = _sceneBehaviors[_subStates["Settings"].Key] as ISceneFinisher;
		    if (settingsBehaviour != null) {
		        settingsBehaviour.FinishScene(() => OnSettingsClosed(callback));
		    }
		}

		void OnSettingsClosed(Action callback) {
			var scene = SceneManager.GetScene("Settings");
			if (scene != null) {
				scene.SetActive(false);
			}

            var shopScene = SceneManager.GetScene(cShopSceneName);
            if (shopScene != null) {
                shopScene.SetActive(true);
            }

            if (callback != null) {
				callback.Invoke();
			}
		}

		void SetupProductList() {
            // Product ids are collected in item order, matching the itemIndex that purchases carry
            // back into these arrays.
            string[] softCurrencyProductIds = new string[UserGameData.SoftCurrencyItems.Length];
            for (int i = 0; i < softCurrencyProductIds.Length; i++) {
                softCurrencyProductIds[i] = UserGameData.SoftCurrencyItems[i].ProductId;
            }

            string[] hardCurrencyProductIds = new string[UserGameData.HardCurrencyItems.Length];
            for (int i = 0; i < hardCurrencyProductIds.Length; i++) {
                hardCurrencyProductIds[i] = UserGameData.HardCurrencyItems[i].ProductId;
            }

            _inAppPurchaseController = new InAppPurchaseController();

            // Handlers are attached before Initialize, so the controller has its subscribers in
            // place before it is initialized.
            _inAppPurchaseController.OnPurchaseCompleted += OnItemPurchased;
            _inAppPurchaseController.OnPurchaseError += OnItemPurchaseFailed;
            _inAppPurchaseController.Initialize(softCurrencyProductIds, hardCurrencyProductIds);
        }

        void OnImageDownloaded(string url, Sprite downloadedSprite) {
            // All slots are checked because several slots may share a URL. Each match gets the
            // sprite and a scale-in, and the downloader for that URL is removed.
            foreach (var slot in _currencySlots) {
                if (slot.ImageUrl != url) {
                    continue;
                }
                slot.ItemImage.sprite = downloadedSprite;
                UiAnimationController.ScaleObject(slot.ItemImage.gameObject, cItemsAnimationTime, true);
                _imageDownloader.RemoveDownloader(url);
            }
        }

        void OnBoosterImageDownloaded(string url, Sprite downloadedSprite) {
            foreach (var slot in _boosterSlots) {
                if (slot.ImageUrl != url) {
                    continue;
                }
                slot.BoosterImage.sprite = downloadedSprite;
                UiAnimationController.ScaleObject(slot.BoosterImage.gameObject, cItemsAnimationTime, true);
                _imageDownloader.RemoveDownloader(url);
            }
        }

        void PlayAchievementPickupAnimation(bool isSoftCurrency, int cost, Action callback = null) {
            var resourceName = isSoftCurrency ? "SoftCurencyAchievementFX" : "HardCurencyAchievementFX";
		    // The prefab loads asynchronously, and OnPrefabLoaded does the rest with the same cost
		    // and callback.
		    _resourcesManager.GetAsset<GameObject>("meshes/prefabs/main", resourceName, prefab => OnPrefabLoaded (prefab, isSoftCurrency, cost, callback));
		}

	    void OnPrefabLoaded(GameObject prefab, bool isSoftCurrency, int cost, Action callback = null) {
			var achievementObject = (GameObject.Instantiate (prefab) as GameObject).GetComponent<CurrencyAchievement>();
			// Without a CurrencyAchievement component the callback still runs, so the money panel
			// is still unlocked.
			if (achievementObject == null) {
				if (callback != null) {
					callback.Invoke ();
				}
				return;
			}

			// Integer division gives the screen centre, for example 1080 / 2 = 540.
			var x = Screen.width / cHalfScreenSize;
			var y = Screen.height / 	cHalfScreenSize;
			var startPosition = new Vector3(x, y, 0);

			var endPositon = isSoftCurrency ? _moneyPanel.SoftCurrencyImage.transform.position : _moneyPanel.HardCurrencyImage.transform.position;

			// The balance read here is treated as already including the cost. With 1200 coins
			// after a 200 reward, the panel counts from 1000 to 1200. Hard currency reads
			// UserBalance.Boosters.
			var currency = isSoftCurrency ? UserGameData.UserBalance.Coins : UserGameData.UserBalance.Boosters;
			achievementObject.AnimateAchievement(startPosition, endPositon, Convert.ToString(cost),
				isSoftCurrency, cAnimationTime, () => {
				_moneyPanel.AnimateCurrencyText(isSoftCurrency, currency - cost, currency, callback);
				});
		}

		void OnItemPurchaseFailed() {
            SplashScreen.HideSceneSplashScreen();
			AppTools.MessageBox("Purchase not completed");
		}

	    void OnItemPurchaseSuccess(int itemIndex, Product product) {
            SplashScreen.HideSceneSplashScreen();
	        // The animated amount is Amount plus Bonus for the item in the current section. For
	        // example, Amount 500 and Bonus 50 animate 550.
	        var coinsCost = ShopSection == EShopSection.HardCurrency ? 0 : UserGameData.SoftCurrencyItems[itemIndex].Amount + 
                UserGameData.SoftCurrencyItems[itemIndex].Bonus;
            switch (ShopSection) {
                case EShopSection.HardCurrency:
                    coinsCost = UserGameData.HardCurrencyItems[itemIndex].Amount + 
                        UserGameData.HardCurrencyItems[itemIndex].Bonus;
			        break;
            }

		    // FinishPurchase runs only on this success path. The BuyCurrency error path in
		    // OnItemPurchased does not call it.
		    _inAppPurchaseController.FinishPurchase(product);

            PlayAchievementPickupAnimation(ShopSection == EShopSection.SoftCurrency, coinsCost, () => {
                _moneyPanel.IsLockedForCommercialAnimation = false;
            });
		}

	    void OnItemPurchased(Product product, int itemIndex) {
			// The panel is locked before the server call and unlocked by the animation callback in
			// OnItemPurchaseSuccess.
			_moneyPanel.IsLockedForCommercialAnimation = true;

            // The store receipt is sent to the server, and the success callback carries itemIndex
            // on to select the item.
            UserGameData.Shop.BuyCurrency(0, product.receipt, info => { OnItemPurchaseSuccess(itemIndex, product); },
                data => {
                    SplashScreen.HideSceneSplashScreen();
                    AppTools.MessageBox(data.ErrorDescription);
                });
        }

		void OnBuyClicked(int itemIndex, EShopSection section) {
            SoundController.PlayButtonClickSound();
            // ShopSection is updated to the clicked slot's section so that OnItemPurchaseSuccess
            // reads the matching item array later.
            ShopSection = section;
		    SplashScreen.ShowSceneSplashScreen(string.Empty, () => OnBuySplashScreenShowed(itemIndex, section));
		}

	    void OnBuySplashScreenShowed(int itemIndex, EShopSection section) {
            // The soft-currency product id is used by default and replaced below for the
            // hard-currency section.
            var productId = section == EShopSection.HardCurrency ? null : UserGameData.SoftCurrencyItems[itemIndex].ProductId;
            switch (section) {
                case EShopSection.HardCurrency:
                    productId = UserGameData.HardCurrencyItems[itemIndex].ProductId;
                    break;
            }
		    _inAppPurchaseController.PurchaseCurrency(itemIndex, productId);
        }

        void OnBuyBoosterClicked(int boosterId) {
            SoundController.PlayButtonClickSound();
            SplashScreen.ShowSceneSplashScreen(string.Empty);
            // Recorded before the request so that the success callback can identify which booster
            // was bought.
            _boughtBoosterId = boosterId;
            UserGameData.Shop.BuyBooster(boosterId, OnBoosterPurchased, data => {
                SplashScreen.HideSceneSplashScreen();
                AppTools.MessageBox(data.ErrorDescription);
            });
        }

        void OnBoosterPurchased(BuyBooster boosterInfo) {
            SplashScreen.HideSceneSplashScreen();
            foreach (var bItem in UserGameData.BoosterItems) {
                if (bItem.BoosterId != _boughtBoosterId) {
                    continue;
                }
                // Sets the expiry locally as now plus Duration days; for example, Duration 7
                // expires a week from now. Only the first matching item is updated.
                bItem.ExpireDate = DateTime.UtcNow + TimeSpan.FromDays(bItem.Duration);
                bItem.IsBought = true;
                break;
            }

            // The slot's controls are updated directly, not by rebuilding the slot through
            // SetBoosterSlot.
            foreach (var bSlot in _boosterSlots) {
                if (bSlot.BoosterData.BoosterId !=_boughtBoosterId) {
                    continue;
                }
                bSlot.BuyButton.gameObject.SetActive(false);
                bSlot.CheckMarkImage.gameObject.SetActive(true);
                break;
            }
        }

	    void OnSectionUpdated() {
            _loadedSectionCount++;
            // The third response starts product setup and releases SceneLoadingWaiter.
            if (_loadedSectionCount == cSectionCount) {
                SetupProductList();
                _infoUpdated = true;
            }
        }

        void OnSectionUpdateFailure(RequestErrorData errorData) {
            _loadedSectionCount++;
            // A failure shows the popup only when it is the third response. Closing the popup
            // returns to the main menu.
            if (_loadedSectionCount == cSectionCount) {
                SplashScreen.HideSceneSplashScreen();
                PopupController.ShowMessageBox(ENotificationType.NotificationPopup, type => SwitchToMainMenu(),
                    errorData.ErrorDescription, string.Empty, NotificationPopupBehaviour.EPopupColor.Red);
            }
        }

		void OnVideoPlayed(ShowResult showResult) {
            Debug.LogWarning("[SHOP] OnVideoPlayed: " + showResult);
            // A skipped or failed video gets no reward, and no cooldown is recorded.
            if (showResult != ShowResult.Finished) {
                SplashScreen.HideSceneSplashScreen();
                return;
            }
            var playerId = Convert.ToString(UserGameData.UserInfo.BaseInfo.UserId);
            // The signed text is "token|userId", using the commercial token received when the
            // commercial started.
            var textToSign = string.Format(cSignDataFormat, UserGameData.Shop.CommercialToken, playerId);
            var decoder = new OpenSslKeyConverter();
            // OpenSslKeyConverter builds the RSA key from the app icon texture and cCryptoKey. A
            // null key ends the flow without a reward.
            var rsaCrypto = decoder.DecodePemKey(_appIcon, cCryptoKey);
            if (rsaCrypto == null) {
                Debug.LogWarning("[SHOP] OnVideoPlayed: rsaCrypto == null");
                SplashScreen.HideSceneSplashScreen();
                return;
            }
            Debug.LogWarning("[SHOP] OnVideoPlayed: payout");
            var signDataBytes = System.Text.Encoding.ASCII.GetBytes(textToSign);
            // The ASCII bytes are signed with RSA using SHA-1 and sent to the server as base64.
            var signedDataBytes = rsaCrypto.SignData(signDataBytes, cHashAlgorithmKey);
            var sign = Convert.ToBase64String(signedDataBytes);
		    // The panel is locked before the reward request and unlocked in the animation callback
		    // or in OnCommercialError.
		    _moneyPanel.IsLockedForCommercialAnimation = true;
            UserGameData.Shop.CommercialReward(UserGameData.Shop.CommercialToken, playerId, sign,
                commercial => OnRewardCompleted(), OnCommercialError);
		}

        void OnRewardCompleted() {
            SplashScreen.HideSceneSplashScreen();
            // The cooldown starts only after a granted reward and is written in the exact format
            // that OnGetFreeClicked parses.
            var nextAdDateTime = DateTime.UtcNow + TimeSpan.FromMinutes(cAdBlockTimeMinutes);
            UserSettings.SetValue("nextAdTime", nextAdDateTime.ToString("dd.MM.yyyy HH:mm:ss"));
            // Animates the fixed 200-coin reward into the soft-currency counter.
            PlayAchievementPickupAnimation(true, cRewardedCoinsAmount, () => {
                _moneyPanel.IsLockedForCommercialAnimation = false;
            });
        }

	    void OnCommercialStarted(StartCommercial commercial) {
		    var options = new ShowOptions {resultCallback = OnVideoPlayed};

		    // Tries the "rewardedVideo" placement first, then "video", and reports an error if
		    // neither is ready.
		    if (Advertisement.IsReady(cRewardedVideoId)) {
		        Advertisement.Show(cRewardedVideoId, options);
		    } else if (Advertisement.IsReady("video")) {
                Advertisement.Show("video", options);
            } else {
		        var errorData = new RequestErrorData(string.Empty, "Advertisement is not ready", EServerErrorType.ErrorToShow);
                OnCommercialError(errorData);
		    }
		}

		void OnCommercialError(RequestErrorData errorData) {
			// Unlocks the panel and hides the splash, so any failure in the commercial or purchase
			// flow leaves the UI usable. Closing the popup does nothing further.
			_moneyPanel.IsLockedForCommercialAnimation = false;
            SplashScreen.HideSceneSplashScreen();
			PopupController.ShowMessageBox(ENotificationType.NotificationPopup
			    , type => { }
			    , errorData.ErrorDescription
			    , string.Empty
			    , NotificationPopupBehaviour.EPopupColor.Red);
		}
		#endregion

		public override string Name
		{
		    get { return cShopSceneName; }
		}

		public IUiAnimationAlternative UiAnimationController { get; set; }

		public IPdaStateSwitcher ParentStateSwitcher { get; private set; }

		public IUserGameData UserGameData { get; private set; }

		#region ISubSceneSwitcher implementation

		public ISubSceneSwitcher SubSceneSwitcher { get; protected set; }

		public Camera LevelOverlayCamera { get; set; }

		/// <summary>
		/// Set on push. SwitchToScene(int) indexes into it and SceneLoadingWaiter waits for each
		/// scene it names.
		/// </summary>
		public string[] StateUiScenes { get; private set; }

		public IAppTools AppTools { get; private set; }

		/// <summary>
		/// Selected shop tab, set from the currency push argument and by OnBuyClicked, and passed
		/// to ShopBehaviour.StartScene.
		/// </summary>
		public EShopSection ShopSection { get; set; }

	    IUserSettings UserSettings { get; set; }

	    public IPopup PopupController {
		    get { return _popupController; }
	    }
        #endregion
    }
}
