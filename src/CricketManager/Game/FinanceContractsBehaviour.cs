/*
 * Shows sponsor contracts as cards in a horizontal scroll list and lets the player sign them
 * through a server confirmation. Once OnStart has set _sceneStarted, each OnEnable runs
 * SceneStarter. SceneStarter waits for the parent state handed in by InitializeParentState, shows
 * the splash and requests every logo sprite. The completion callback, OnSpritesDownloaded, then
 * calls StartScene, which builds the cards. A purchase button runs ProcessPurchaseContract, whose
 * server confirmation leads to ChangeContractState; that marks the contract purchased, animates
 * the card and, once the limit is reached, switches the remaining buttons to their locked style.
 * EndScene hides the money panel and scales all cards out before running the caller's callback.
 */
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    /// <summary>
    /// Through ISceneFinisher the caller gets the exit animation first, and its callback runs only
    /// after the cards have scaled out.
    /// </summary>
    public class FinanceContractsBehaviour : UnitySceneBehaviour, ISceneFinisher
    {
        /// <summary>
        /// Name of the card child whose Image receives the sponsor logo; if no child has this name,
        /// the card's first child Image is used.
        /// </summary>
        private const string cLogoTransformName = "SponsorLogo";

        private const float cAnimationTime = 0.1f;
        private const float cOffsetBetweenContracts = 10f;
        private const float cOffsetFromLeftBorder = 100f;
        /// <summary>
        /// ScrollRect velocity, in either direction, that must be exceeded before the scrolling
        /// sound plays, so slow drags stay silent.
        /// </summary>
        private const float cMinPlaySoundScrollVelocity = 300f;

        /// <summary>
        /// Purchase count at which the rest are locked: with two or more AvailableContracts
        /// purchased, IsContractsLocked returns true.
        /// </summary>
        private const int cContractLimit = 2;

        /// <summary>
        /// Layout size that AdaptScaleCanvas measures the screen against.
        /// </summary>
        private readonly Vector2 _referenceResolution = new Vector2(2048, 1536);
        [SerializeField] private CanvasScaler _canvasScaler = null;

        [SerializeField] private GameObject _fadingPanel;

        [SerializeField] private ScrollRect _contractsScrollRect;
        [SerializeField] private GameObject _referenceContract;
        [SerializeField] private RectTransform _contentPanel;

        [SerializeField] private SoftMask _softMask;

        /// <summary>
        /// Indexed by AssignContractApplyButtonEvent: element 0 is used for locked purchase buttons
        /// and element 1 for active ones, so at least two sprites are needed.
        /// </summary>
        [SerializeField] private Sprite[] _buttonSprites;

        /// <summary>
        /// Stays null until FinanceContractsState calls InitializeParentState; SceneStarter waits
        /// for it before touching any controller.
        /// </summary>
        private FinanceContractsState _parentSubState;
        /// <summary>
        /// Filled in step with _contractItems by GenerateContracts, so index i in both lists and in
        /// AvailableContracts refers to the same card.
        /// </summary>
        private List<GameObject> _contractGameObjects = new List<GameObject>();
        private List<FinanceContractUiItem> _contractItems = new List<FinanceContractUiItem>();

        private bool _sceneStarted;
        /// <summary>
        /// Set in StartScene from the finance tutorial state; ChangeContractState reads it to skip
        /// the sharing popup during the tutorial.
        /// </summary>
        private bool _isOnTutorial;

        /// <summary>
        /// Callback for the tutorial popup: signs the first contract through the same confirm path
        /// that a button press uses.
        /// </summary>
        private void SignTutorialContract()
        {
            ProcessPurchaseContract(0, _parentSubState.UserGameDataController.FinanceContracts[0].Id);
            _parentSubState.UserGameDataController.FinanceContracts[0].IsSigned = true;
        }
        #region Implementation of ISceneFinisher

        public void FinishScene(System.Action callback)
        {
            EndScene(callback);
        }

        #endregion

        public void InitializeParentState(FinanceContractsState parentState)
        {
            _parentSubState = parentState;
        }

        /// <summary>
        /// Any SceneStarter that runs before the flag is set ends at once; deactivating the object
        /// here means the next enable runs the full start.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            _sceneStarted = true;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Every enable starts a fresh SceneStarter, so showing the object again rebuilds all
        /// cards.
        /// </summary>
        public void OnEnable()
        {
            StartCoroutine(SceneStarter());
        }

        public void OnContractsScrollValueChanged()
        {
            // Abs lets both directions count: a velocity.x of -350 plays the sound, while 250 does
            // not.
            if (Mathf.Abs(_contractsScrollRect.velocity.x) > cMinPlaySoundScrollVelocity)
            {
                _parentSubState.SoundController.PlayScrolling();
            }
        }

        private IEnumerator SceneStarter()
        {
            // The canvas scale is applied even when the coroutine exits early below.
            AdaptScaleCanvas();

            if (!_sceneStarted)
            {
                yield break;
            }

            // Polls once per frame, because the parent state and its controllers are assigned from
            // another coroutine and may not exist yet.
            while (_parentSubState == null || _parentSubState.UiAnimationController == null)
            {
                yield return null;
            }

            _parentSubState.SoundController.PlayWindowAppearSound();

            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            // One logo URL per finance contract, so that a single GetSprites call fetches them
            // all; the splash stays up until OnSpritesDownloaded.
            string[] logoUrls = new string[_parentSubState.UserGameDataController.FinanceContracts.Length];
            for (int i = 0; i < logoUrls.Length; i++)
            {
                logoUrls[i] = _parentSubState.UserGameDataController.FinanceContracts[i].Logo;
            }
            yield return new WaitForEndOfFrame();
            _parentSubState.UserGameDataController.GetSprites(logoUrls, OnSpritesDownloaded);
        }

        private void AdaptScaleCanvas()
        {
            // Taking the smaller ratio keeps the reference layout inside the screen on both axes:
            // at 1024x1536 the ratios are 1.0 and 0.5, so the scale is 0.5.
            float screenHeightRatio = Screen.height / _referenceResolution.y;
            float screenWidthRatio = Screen.width / _referenceResolution.x;
            float screenFactor = Mathf.Min(screenHeightRatio, screenWidthRatio);

            _canvasScaler.scaleFactor = screenFactor;
        }

        private void StartScene()
        {
            EnableInputLock(false);

            // Horizontal scrolling is disabled while the cards are rebuilt and the content is
            // moved, then enabled again.
            _contractsScrollRect.horizontal = false;
            _contractsScrollRect.horizontalNormalizedPosition = -1;

            GenerateContracts();
            Vector2 contentSpace = _contractsScrollRect.content.GetComponent<RectTransform>().sizeDelta;
            // The content is shifted right by its full width, which GenerateContracts has just
            // set.
            _contractsScrollRect.content.localPosition = new Vector3(contentSpace.x, 0);

            _contractsScrollRect.horizontal = true;

            _parentSubState.MoneyPanel.ShowMoneyPanel(true, null);
            _parentSubState.MoneyPanel.AssignCurrencyClickProcessor(OnAddCurrencyClicked);

            // While the tutorial is pending, the popup targets the first card and its purchase
            // button, so at least one contract must exist.
            _isOnTutorial = !_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Finance].IsTutorialPlayed;
            
            if (_isOnTutorial)
            {
                _parentSubState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, ETutorialState.Finance, 5, _contractItems[0].gameObject, _contractItems[0].PurchaseButton, (System.Action)SignTutorialContract);
            }

            _softMask.SetMaskComponents();

            AppRoot.LogScreen("Finance_contracts_screen");
        }

        private void EndScene(System.Action callback = null)
        {
            _parentSubState.MoneyPanel.ShowMoneyPanel(false, null);

            // Scales every card to zero over cAnimationTime; the callback, which may be null, runs
            // when the animation completes.
            _parentSubState.UiAnimationController.ScaleObjectGroup(cAnimationTime, 0, false, true, callback, _contractGameObjects.ToArray());
        }

        /// <summary>
        /// Active and drawn last, the fading panel covers the cards and blocks input; when
        /// released, it is also moved behind them.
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

        private void GenerateContracts()
        {
            // Fresh lists drop references to cards from an earlier build.
            _contractGameObjects = new List<GameObject>();
            _contractItems = new List<FinanceContractUiItem>();

            int transformChildCount = _contentPanel.transform.childCount;
            // The count is captured first and child 0 is removed each pass, because
            // DestroyImmediate removes the child at once and shifts the others down.
            for (int i = 0; i < transformChildCount; i++)
            {
                DestroyImmediate(_contentPanel.transform.GetChild(0).gameObject);
            }

            ContractInfo[] contracts = _parentSubState.UserGameDataController.AvailableContracts;

            RectTransform playerCardTransform = _referenceContract.GetComponent<RectTransform>();
            Vector2 newPosition = new Vector2();
            float itemWidth = playerCardTransform.sizeDelta.x;

            Vector2 contentSize = _contentPanel.sizeDelta;
            // Width is the cards plus the gaps plus 200: three cards 400 wide give 10*2 + 3*400 =
            // 1220, and 1420 after the padding.
            contentSize.x = cOffsetBetweenContracts * (contracts.Length - 1) + (contracts.Length * itemWidth);
            contentSize.x += 200;
            _contentPanel.sizeDelta = contentSize;

            // Continuing that example, the start is -200 - 710 + 100 = -810. The loop adds 410
            // before each placement, so the cards land at x -400, 10 and 420.
            newPosition.x = -itemWidth / 2 - contentSize.x / 2 + cOffsetFromLeftBorder;

            for (int i = 0; i < contracts.Length; i++)
            {
                GameObject itemGo = Instantiate(_referenceContract);
                FinanceContractUiItem item = CreateContractItem(contracts[i], itemGo);

                // Purchased contracts get no button wiring; CreateContractItem already hides their
                // button.
                if (!contracts[i].Purchased)
                {
                    AssignContractApplyButtonEvent(i, item.PurchaseButton, IsContractsLocked());
                }

                RectTransform itemRectTrans = itemGo.GetComponent<RectTransform>();
                newPosition.x += itemWidth + cOffsetBetweenContracts;
                newPosition.y = 0;
                itemRectTrans.anchoredPosition = newPosition;
                
                _contractGameObjects.Add(itemGo);
                _contractItems.Add(item);
            }

            // Must run after the loop, because it reads the cards from _contractGameObjects.
            SetDownloadedSprites();
        }

        /// <summary>
        /// Recounts purchase flags on every call, so it reflects purchases that ChangeContractState
        /// has just recorded.
        /// </summary>
        private bool IsContractsLocked()
        {
            ContractInfo[] contracts = _parentSubState.UserGameDataController.AvailableContracts;
            int contractsPurchased = 0;
            foreach (ContractInfo contract in contracts)
            {
                contractsPurchased += contract.Purchased ? 1 : 0;
            }
            return contractsPurchased >= cContractLimit;
        }

        private FinanceContractUiItem CreateContractItem(ContractInfo contractInfo, GameObject go)
        {
            FinanceContractUiItem uiItem = go.GetComponent<FinanceContractUiItem>();
            uiItem.Contract = contractInfo;

            // A locked contract shows only the lock image and the lock description; an unlocked
            // one shows either the purchase button or the purchased image.
            uiItem.PurchaseButton.SetActive(!contractInfo.Purchased && !contractInfo.IsLocked);
            uiItem.PurchasedImage.SetActive(contractInfo.Purchased && !contractInfo.IsLocked);
            uiItem.DescriptionText.text = string.Format("{0:#,###,##0}", contractInfo.Description);
            uiItem.SponsorNameText.text = contractInfo.SponsorName;
            uiItem.LockImage.gameObject.SetActive(contractInfo.IsLocked);
            uiItem.DescriptionText.gameObject.SetActive(!contractInfo.IsLocked);
            uiItem.LockDescriptionText.text = string.Format("{0:#,###,##0}", contractInfo.Description);

            // Scale is reset after parenting, because SetParent keeps the world transform by
            // default and can leave a scale other than one.
            uiItem.gameObject.transform.SetParent(_contentPanel.transform);
            uiItem.gameObject.transform.localScale = Vector3.one;
            return uiItem;
        }

        /// <summary>
        /// When locked, the button shows a tooltip and sprite 0, and its listeners are removed so
        /// clicks do nothing; index is then unused.
        /// </summary>
        private void AssignContractApplyButtonEvent(int index, GameObject item, bool isContractsLocked)
        {
            TooltipButton applyButton = item.GetComponent<TooltipButton>();
            applyButton.EnableTooltip = isContractsLocked;
            int buttonIndex = isContractsLocked ? 0 : 1;
            applyButton.image.sprite = _buttonSprites[buttonIndex];

            if (!isContractsLocked)
            {
                Button.ButtonClickedEvent applyButtonEvent = new Button.ButtonClickedEvent();
                // Each call captures its own index, so each button confirms its own contract. The
                // Id is read when the button is clicked, not when the listener is wired.
                applyButtonEvent.AddListener(() => {
                    ProcessPurchaseContract(index, _parentSubState.UserGameDataController.FinanceContracts[index].Id);
                });
                // Replacing the whole event drops any listener added by an earlier call.
                applyButton.onClick = applyButtonEvent;
            }
            else
            {
                applyButton.onClick.RemoveAllListeners();
            }
        }

        private void ProcessPurchaseContract(int contractIndex, int contractId)
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            // Input stays blocked under the splash until the confirm callback calls
            // ChangeContractState, or until the request fails.
            EnableInputLock(true);
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);

            _parentSubState.UserGameDataController.UserFinance.ConfirmContract(contractId,
                (contract) => {
                    ChangeContractState(contractIndex, contract.SharePopupInfo);
                },
                errorData => {
                    EnableInputLock(false);
                    _parentSubState.SplashScreen.HideSceneSplashScreen();
                    _parentSubState.PopupController.ShowMessageBox(ENotificationType.NotificationPopup, type =>{},
                        errorData.ErrorDescription, string.Empty, NotificationPopupBehaviour.EPopupColor.Red);
                });
        }

        private void ChangeContractState(int contractIndex, SharePopupInfo sharePopupInfo)
        {
            EnableInputLock(false);
            _parentSubState.SplashScreen.HideSceneSplashScreen();

            // The purchase is recorded locally first, so the IsContractsLocked check below counts
            // it.
            _parentSubState.UserGameDataController.AvailableContracts[contractIndex].Purchased = true;
            string sponsorName = _parentSubState.UserGameDataController.AvailableContracts[contractIndex].SponsorName;
            // The sponsor name is parsed into EContractTypes to choose the sharing popup.
            EContractTypes contractType = JsonDeserializationHelper.StringToEnum<EContractTypes>(sponsorName);
            // The cost image and purchase button scale out first; the callback then swaps in the
            // purchased image and scales it in. Outside the tutorial, the sharing popup opens
            // after that.
            _parentSubState.UiAnimationController.ScaleObjectGroup(cAnimationTime, cAnimationTime, false, false,
                () => {
                    _contractItems[contractIndex].PurchaseButton.SetActive(false);
                    _contractItems[contractIndex].PurchasedImage.SetActive(true);
                    if (_isOnTutorial)
                    {
                        _parentSubState.UiAnimationController.ScaleObject(_contractItems[contractIndex].PurchasedImage, cAnimationTime, true, false);
                    }
                    else
                    {
                        _parentSubState.UiAnimationController.ScaleObject(_contractItems[contractIndex].PurchasedImage, cAnimationTime, true, false,
                        () =>
                        {
                            _parentSubState.ShowSharingPopup(contractType, sharePopupInfo);
                        });
                    }
                },
                    _contractItems[contractIndex].BoosterCostImage,
                    _contractItems[contractIndex].PurchaseButton);

            // Runs as soon as the animation has started, not when it ends. Index 0 is passed
            // because the locked path ignores it.
            if (IsContractsLocked())
            {
                foreach (var item in _contractItems)
                {
                    if (!item.Contract.Purchased)
                    {
                        AssignContractApplyButtonEvent(0, item.PurchaseButton, true);
                    }
                }
            }
        }

        private void SetDownloadedSprites()
        {
            for (int i = 0; i < _parentSubState.UserGameDataController.FinanceContracts.Length; i++)
            {
                // The first child's Image is the fallback when no child is named SponsorLogo.
                Image playerImage = _contractGameObjects[i].transform.GetChild(0).GetComponent<Image>();
                foreach (Transform child in _contractGameObjects[i].transform)
                {
                    if (child.name == cLogoTransformName)
                    {
                        playerImage = child.GetComponent<Image>();
                        break;
                    }
                }
                // The variable is declared inside the loop, so each callback sets the logo of its
                // own card. The image is enabled right away, not when the sprite arrives.
                _parentSubState.UserGameDataController.GetSprite(_parentSubState.UserGameDataController.FinanceContracts[i].Logo, (downloadedUrl, sprite) =>
                {
                    playerImage.sprite = sprite;
                });
                playerImage.enabled = true;
            }
        }

        private void OnSpritesDownloaded()
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            StartScene();
        }

        private void OnAddCurrencyClicked(ECurrencyType type)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            EndScene(() => {
                // After the exit animation, the parent state switches to ShopState with
                // FinanceRootState's type and the clicked currency.
                _parentSubState.SubSceneSwitcher.ParentStateSwitcher.SetState<ShopState>(typeof(FinanceRootState), type);
            });
        }
    }
}
