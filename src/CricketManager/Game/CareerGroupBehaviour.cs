/*
 * Drives the career group screen: a scrolling table of group rows, a strip of trophy cups with a
 * highlighter on the player's league, and a countdown panel shown while no tournament statistics
 * exist. ResetSceneState shows a splash and waits for the group logos. ResetScene then lays out
 * the rows and parks the panels offscreen, and StartScene animates them in. A scrolling controller
 * recycles the rows and calls back into OnSetUiElementText, OnUiElementClicked and ProcessShadow.
 * Update blocks input whenever that controller is neither idle nor interactable, and EndScene
 * reverses the show animations, running the caller's callback once the cups holder has left the
 * screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class CareerGroupBehaviour : CricketSceneBehaviour
    {
        #region Constants

        /// <summary>
        /// ShowClockPanel fills in the whole number of days; the line break splits the message over
        /// two lines.
        /// </summary>
        const string cTournamentWaitTextFormat  = "The tournament will start in\n{0} day(s)"; 

        /// <summary>
        /// Continental index from the trophy data parsed from the JSON
        /// </summary>
        const int cTrophiesContinentalIndex = 23;
        /// <summary>
        /// Gives the texture name of a generic league cup by its 1-based position, for example 1
        /// gives "1_League".
        /// </summary>
        const string cLeagueTrophyFormat = "{0}_League";
        const string cActiveTrophyBundlePath = "texture/trophies/active";

        /// <summary>
        /// Time for cup tooltips to appear
        /// </summary>
        const float cTooltipAppearanceTime = 1.2f;

        #endregion //Constants

        #region Editor members

        [SerializeField] private Canvas _canvas;

        [SerializeField] private CanvasScaler _canvasScaler;

        [SerializeField] private GameObject _fadingPanel;

        [SerializeField] private GameObject _topImage;

        [SerializeField] private GameObject _shadowImage;

        /// <summary>
        /// Pool of row widgets. FillElementData wraps some or all of them as scrolling elements,
        /// while ResetScene positions every one of them.
        /// </summary>
        [SerializeField] private UiElemContainerCareerGroup[] _buttons;

        [SerializeField] private GameObject _panel;

        [SerializeField] private TrophyData _cupsContainer;

        [SerializeField] private RectTransform _cupsParent;

        [SerializeField] private GameObject _cupsHolder;

        [SerializeField] private RectTransform _cupHighlighter;

        [SerializeField] private SoftMask _softMaskParent;

        [SerializeField] private Text _leagueText;

        /// <summary>
        /// Index 0 styles the row of the player's own team, index 1 every other row.
        /// </summary>
        [SerializeField] private Sprite[] _scrollingElementSprites;

        /// <summary>
        /// Paired with _scrollingElementSprites: index 0 for the player's own team, index 1 for the
        /// rest.
        /// </summary>
        [SerializeField] private Material[] _scrollingElementMaterials;

        [SerializeField] private GameObject _clockPanel;

        #endregion // Editor members

        #region Fields

        IUiScrolling _uiScrollingController;
        /// <summary>
        /// Rebuilt by FillElementData on each reset; indexed by visible slot, not by data row.
        /// </summary>
        private List<IUIScrollingElement> _elementUiComponents;

        private CareerGroupState _parentSubState;

        /// <summary>
        /// Every cup image made by CreateCups, kept so UnloadResources can drop their sprite
        /// references.
        /// </summary>
        private List<Image> _cupsImages = new List<Image>();

        /// <summary>
        /// One vertical slot position per button, computed in ResetScene.
        /// </summary>
        private float[] _elementPosition;

        private float _startPosForElements;

        private float _elementButtonHeight;

        /// <summary>
        /// Viewport coordinates used to park objects out of view: x for the top image, y for the
        /// cups holder.
        /// </summary>
        readonly Vector2 _offscreenPosition = new Vector2(1.5f, 1.2f);

        #endregion //Fields

        #region Properties

        #endregion //Properties

        #region Common Methods

        public override void FinishScene(Action callback) 
        {
            // The callback is carried through EndScene into the cups hide animation, so it fires
            // once the cups holder has moved offscreen.
            EndScene(callback);
        }

        #endregion //Common Methods

        #region Inheritance

        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();
            // The reset, animation and input methods all dereference the two fields assigned here,
            // so the scene must be enabled before any of them run.
            _parentSubState = GetParentState<CareerGroupState>();
            _uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
            _parentSubState.UiAnimationControllerBase.SetDefaultTimers(cAnimationTime, cAnimationDelay);
        }

        protected override void ResetSceneState()
        {
            base.ResetSceneState();
            // The splash covers the screen while the logos download. It is hidden only inside the
            // completion callback, right before the layout is rebuilt and StartScene is chained
            // in.
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            _parentSubState.DownloadTeamLogos(() =>
            {
                _parentSubState.SplashScreen.HideSceneSplashScreen();
                ResetScene(StartScene);
            });
        }

        #endregion //Inheritance

        #region UI methods

        #region UIScrolling

        /// <summary>
        /// Called when[end drag].
        /// </summary>
        public void OnDragEnded()
        {
            _uiScrollingController.OnDragEnded();
        }

        /// <summary>
        /// Called when [element button down].
        /// </summary>
        public void OnElementButtonDown()
        {
            _uiScrollingController.OnUiElementDown();
        }

        /// <summary>
        /// Called when [element button up].
        /// </summary>
        public void OnElementButtonUp()
        {
            _uiScrollingController.OnUiElementUp();
        }

        /// <summary>
        /// Called when [drag].
        /// </summary>
        /// <param name="data">The data.</param>
        public void OnDrag(BaseEventData data)
        {
            // With no group rows there is nothing to scroll, so drags are ignored.
            if (_elementsData.Length > 0)
            {
                _uiScrollingController.OnDrag(data);
            }
        }

        /// <summary>
        /// Called when [information button clicked].
        /// </summary>
        /// <param name="data">The data.</param>
        public void OnInfoButtonClicked(BaseEventData data)
        {
            var ped = data as PointerEventData;
            if (ped != null)
            {
                // GetComponentsInParent returns the pressed object and its ancestors, nearest
                // first, so the loop finds the closest row tagged "UIScrollingElement". That row
                // becomes selectedObject so the scrolling controller knows which row was hit. A
                // press outside any tagged row does nothing.
                var parents = ped.rawPointerPress.GetComponentsInParent<Transform>();
                foreach (var item in parents)
                {
                    if (string.Equals(item.tag, "UIScrollingElement"))
                    {
                        data.selectedObject = item.gameObject;
                        _uiScrollingController.OnUiElementClicked(data);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Called when [user interface element clicked].
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="contentIndex">Index of the content.</param>
        public void OnUiElementClicked(int index, int contentIndex)
        {
            // contentIndex addresses _elementsData; index is the visible slot and is not needed
            // here.
            _parentSubState.ProcessShowPlayerInfo(_elementsData[contentIndex].UserId, _elementsData[contentIndex].TeamId);
        }

        /// <summary>
        /// Turns on/off background shadow
        /// </summary>
        /// <param name="show"></param>
        public void ProcessShadow(bool show)
        {
            // Showing scales the shadow in while fading it to alpha 0.4; hiding scales it out and
            // fades it to 0.
            float targetAlphaValue = show ? cShadowCoefficient : 0.0f;        
            _parentSubState.UiAnimationControllerBase.ScaleObject(_shadowImage, cAnimationTime, show);        
            _parentSubState.UiAnimationControllerBase.FadeObject(_shadowImage, cAnimationTime, targetAlphaValue);
        }

        #endregion

        #region AnimationHelperMethods

        /// <summary>
        /// Called when [set user interface element text].
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="contentIndex">Index of the content.</param>
        public void OnSetUiElementText(int index, int contentIndex)
        {
            // The scrolling controller calls this when a slot is filled: index picks the widget
            // and contentIndex the data row.
            if (_elementsData.Length == 0)
            {
                return;
            }

            var uiElementButton = _elementUiComponents[index] as UiElementCareerGroup;

            if (uiElementButton != null)
            {
                var newData = _elementsData[contentIndex];
                var teamId = _parentSubState.UserGameDataController.UserInfo.TeamInfo.TeamId;
                // The player's own team row gets style 0 and no info button, so it cannot open
                // info on itself. Every other row gets style 1 and keeps the button.
                var isCurrentTeam = teamId == newData.TeamId;
                uiElementButton.UiImage.sprite = isCurrentTeam ? _scrollingElementSprites[0] : _scrollingElementSprites[1];
                uiElementButton.UiImage.material = isCurrentTeam ? _scrollingElementMaterials[0] : _scrollingElementMaterials[1];
                uiElementButton.InfoButton.SetActive(!isCurrentTeam);
                uiElementButton.Rank.text = Convert.ToString(newData.Rank);
                uiElementButton.TeamName.text = newData.TeamName;
                uiElementButton.Points1.text = Convert.ToString(newData.Points1);
                uiElementButton.Points2.text = Convert.ToString(newData.Points2);

                // The logo is delivered through a callback; once the sprite arrives it is assigned
                // and faded to full opacity.
                _parentSubState.UserGameDataController.GetSprite(newData.LogoUrl, (downloadedUrl, sprite) => {
                    uiElementButton.TeamImage.sprite = sprite;
		            _parentSubState.UiAnimationControllerV2.FadeObject(uiElementButton.TeamImage.gameObject, cAnimationTime, 1);
                });
            }
        }   

        #endregion

        #region OtherMethods

        /// <summary>
        /// Clears the sprite references and image references for the generated cups.
        /// Sprites are not destroyed but the reference is cleared to prevent memory loss
        /// </summary>
        public void UnloadResources()
        {
            // Each list slot is nulled before the list is cleared, while the sprites themselves
            // are left alone.
            for (int i = 0; i < _cupsImages.Count; i++)
            {
                _cupsImages[i].sprite = null;
                _cupsImages[i] = null;
            }

            _cupsImages.Clear();
        }

        #endregion

        #endregion //UI methods

        #region Private

        #region Setup

        /// <summary>
        /// Initializes the behaviour data
        /// </summary>
        /// <param name="contentCount">Content count.</param>
        private void InitializeBehaviourData(int contentCount)
        {
            // The same two colors serve both color sets passed to the scrolling controller.
            _colors = new Color[2] { Color.white, Color.black };

            // These delegates are how the scrolling controller reaches back into this behaviour
            // for clicks, row text and the shadow.
            var eventProcessors = new EventProcessors()
            {
                OnUiElementClicked = OnUiElementClicked,
                OnSetUiElementText = OnSetUiElementText,
                ProcessShadow = ProcessShadow
            };

            var animData = new InitAnimationData(cMoveTime, cMoveTime, cAnimationDelay, cMoveTime, cUiOverlapModifier);
            var colorData = new InitColorData(_colors, _colors);
            // contentCount tells the controller how many data rows it maps onto the recycled
            // slots.
            var scrollingData = new InitScrollingData(_canvas, _canvasScaler, _parentSubState.UiAnimationControllerV2, _parentSubState.SoundController, ScaledScreenSize);          
            var elementUiData = new InitUiElementData(_elementUiComponents, _panel, null, _startPosForElements, _elementButtonHeight, contentCount);

            _uiScrollingController.InitUiScrollingController(animData, elementUiData, scrollingData, colorData, eventProcessors, false, false, true, false, false, false, true);
        }

        /// <summary>
        /// Fills the element data.
        /// </summary>
        private void FillElementData()
        {
            _elementUiComponents = new List<IUIScrollingElement>();
            // With at least as many rows as buttons, every button is used; otherwise one more than
            // the row count is used. For example, 5 buttons and 3 rows give 4 elements, while 5
            // buttons and 8 rows give 5.
            var buttonCount = _elementsData.Length >= _buttons.Length ? _buttons.Length : _elementsData.Length + 1;

            for (int i = 0; i < buttonCount; i++)
            {
                var uiElementButton = new UiElementCareerGroup(_buttons[i]);
                // Each new element moves to the front of the sibling order, so buttons added later
                // are drawn behind earlier ones.
                uiElementButton.UiGameObject.transform.SetAsFirstSibling();
                _elementUiComponents.Add(uiElementButton);
            }
        }

        #endregion

        #region Scene Methods

        /// <summary>
        /// Reset behaviour.
        /// </summary>
        private void ResetScene(Action callback = null)
        {
            // The data is copied again on every reset, so each reset reflects the current
            // CareerGroups list.
            _elementsData = _parentSubState.UserGameDataController.CareerGroups.ToArray();
            
            // Reset all elements before the initialization of the behaviour
            foreach (var item in _buttons)
            {
                item.ElementGo.transform.localScale = Vector3.one;
            }

            // One plus the top image height; a height of 0.2 gives 1.2, which is used to place the
            // top image.
            var buttonPosition = 1.0f + _parentSubState.UiAnimationControllerBase.GetObjectSize(_topImage).y;

            _elementButtonHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_buttons[0].ElementGo).y;
            float offset = _parentSubState.UiAnimationControllerBase.GetObjectSize(_topImage).y;
            // Rows start under the top image, scaled by the overlap modifier: a top image height
            // of 0.2 gives 1 - 0.2 * 1.05 = 0.79.
            _startPosForElements = 1.0f - offset * cUiOverlapModifier;

            FillElementData();

            _elementPosition = new float[_buttons.Length];

            // Calculate button positions
            for (var i = 0; i < _elementPosition.Length; i++)
            {
                // Slot i sits i drag limits below the start. A button height of 0.1 gives a step
                // of 0.105, so the slots fall at 0.79, 0.685, 0.58 and so on.
                _elementPosition[i] = _startPosForElements - i * DragLimit;
            }

            // Must follow FillElementData and the position math, because it hands
            // _elementUiComponents, _startPosForElements and _elementButtonHeight to the
            // controller.
            InitializeBehaviourData(_elementsData.Length);

            _uiScrollingController.SetObjectPosition(_topImage.transform, _parentSubState.UiAnimationControllerBase.GetObjectPosition(_topImage).x, buttonPosition);

            //Set other positions
            for (int i = 0; i < _buttons.Length; i++)
            {
                // Buttons are placed relative to the start, so slot 0 sits at 0 and slot i at -i *
                // DragLimit, centred horizontally.
                float btnOffset = _elementPosition[i] - _startPosForElements;
                _uiScrollingController.SetObjectPosition(_buttons[i].ElementGo.transform, cHorizontalCenter, btnOffset);
            }

            _uiScrollingController.FadeUiElementGroup(0, 0, 0, null, _uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
            _uiScrollingController.SetUiElementText();

            // Both panels are parked offscreen for StartScene to move in: the top image at x 1.5
            // on the name-column height, and the cups holder at y 1.2.
            _parentSubState.UiAnimationControllerBase.SetObjectViewportPos(_topImage, _offscreenPosition.x, cNameColumnPositionY);
            _parentSubState.UiAnimationControllerBase.SetObjectViewportPos(_cupsHolder, _parentSubState.UiAnimationControllerBase.GetObjectPosition(_cupsHolder).x, _offscreenPosition.y);

            callback?.Invoke();
        }

        /// <summary>
        /// Start behaviour.
        /// </summary>
        private void StartScene()
        {
            // TRANSITION makes Update raise the input lock until StartSceneActions sets IDLE when
            // the rows finish showing.
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.TRANSITION;
            _uiScrollingController.ShowUiElements(true, true, false, true, StartSceneActions);

            //Check and only update if there's nothing in the statistics list yet
            if (_parentSubState.UserGameDataController.TournamentStatistics == null 
                || _parentSubState.UserGameDataController.TournamentStatistics.Statistic == null 
                || _parentSubState.UserGameDataController.TournamentStatistics.Statistic.Length == 0)
            {
                ShowClockPanel(true);
            }
            else
            {
                ShowTablePanel(true);

                // Cups are built only on the first start with statistics; later starts reuse the
                // existing objects and replay their show animation.
                if (_cups == null || _cups.Length == 0)
                {
                    CreateCups();

                    float posX = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_cupsHolder).x;
                    _parentSubState.UiAnimationControllerBase.MoveObject(_cupsHolder, cAnimationTime, posX, 1.0f);
                    _parentSubState.UiAnimationControllerBase.ScaleObject(_cupHighlighter.gameObject, cAnimationTime, true);
                }
                else
                {
                    ShowSceneObjects(true);
                }

                _leagueText.text = _parentSubState.UserGameDataController.TournamentStatistics.Info.LeagueInfo.Name;
                // League ids start at 1, so id 3 puts the highlighter on the third cup, _cups[2].
                // Setting anchoredPosition3D to zero centres it on that cup.
                int index = _parentSubState.UserGameDataController.TournamentStatistics.Info.LeagueInfo.Id - 1;
                _cupHighlighter.SetParent(_cups[index].transform);
                _cupHighlighter.anchoredPosition3D = Vector3.zero;

                // The scroll is set in a coroutine because the cups strip needs its layout width
                // first.
                StartCoroutine(SetCupPosition());

                AppRoot.LogScreen("Career_group");
            }
        }

        private IEnumerator SetCupPosition()
        {
            // Waits frame by frame until the cups strip is at least 90 units wide, so the scroll
            // position is set against a laid-out strip.
            while (_cupsParent.rect.width < cCupsOffset)
            {
                yield return null;
            }

            int index = _parentSubState.UserGameDataController.TournamentStatistics.Info.LeagueInfo.Id - 1;
            // The scroll position is the league's share of the cups: index 2 of 6 cups gives 2 / 6
            // ≈ 0.33.
            float percent = (float)index / _cups.Length;

            ScrollRect rect = _cupsParent.GetComponentInParent<ScrollRect>();
            rect.horizontalNormalizedPosition = percent;

            Debug.LogWarning(_cupsParent.rect.width);
            Debug.LogWarning(index + " " + percent + " " + rect.horizontalNormalizedPosition);
        }

        private void StartSceneActions()
        {
            // Returning to IDLE lets Update drop the input lock.
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.IDLE;
        }

        private void ShowClockPanel(bool show, Action callback = null)
        {
            DateTime now = DateTime.Today;
            // Counts the whole days from today to the next Monday, giving 0 on a Monday. On a
            // Thursday (4) the value is (1 - 4 + 7) % 7 = 4; adding 7 keeps the operand
            // non-negative before the modulo.
            int daysUntilTuesday = ((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7;

            _clockPanel.GetComponentInChildren<Text>().text = string.Format(cTournamentWaitTextFormat, daysUntilTuesday);
            _parentSubState.UiAnimationControllerV2.ScaleObject(_clockPanel, cMoveTime, show, true, callback);
        }

        private void ShowTablePanel(bool show)
        {
            if(show)
            {
                // The table header lines up horizontally with the row container and rises to the
                // name-column height; hiding moves it down out of view.
                float posX = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_buttons[0].ElementGo.transform.parent.gameObject).x;
                _parentSubState.UiAnimationControllerBase.MoveObject(_topImage, cAnimationTime, posX, cNameColumnPositionY);
            }
            else
            {
                _parentSubState.UiAnimationControllerBase.MoveObjectOutOfScreen(_topImage, cAnimationTime, UiAnimationController.EMoveDirection.DOWN);
            }
        }

        private void ShowSceneObjects(bool show, Action callback = null)
        {
            float posX = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_cupsHolder).x;

            if(show)
            {
                // Showing moves the cups holder into view first, then scales in the highlighter
                // and staggers the cups in; callback runs after the cups animation.
                _parentSubState.UiAnimationControllerBase.MoveObject(_cupsHolder, cAnimationTime, posX, 1.0f, () =>
                {
                    _parentSubState.UiAnimationControllerBase.ScaleObject(_cupHighlighter.gameObject, cAnimationTime, true);
                    _parentSubState.UiAnimationControllerBase.ScaleAndFadeObjects(_cups, cAnimationTime, cAnimationDelay, 1.0f, true, callback);
                });
            }
            else
            {
                // Hiding reverses that order: the highlighter and cups shrink first, then the
                // holder moves to y 1.2, and only after that does callback run.
                _parentSubState.UiAnimationControllerBase.ScaleObject(_cupHighlighter.gameObject, cAnimationTime, false);
                _parentSubState.UiAnimationControllerBase.ScaleAndFadeObjects(_cups, false, () =>
                {
                    _parentSubState.UiAnimationControllerBase.MoveObject(_cupsHolder, cAnimationTime, posX, _offscreenPosition.y, callback);
                });

                ShowTablePanel(false);
            }
        }

        private void EndScene(Action callback = null)
        {
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.TRANSITION;
            // The row hide animation runs alongside the panel animations; the caller's callback is
            // tied to the cups holder leaving, not to the rows.
            _uiScrollingController.ShowUiElements(false, true, true, true, () =>
            {

            });

            ShowSceneObjects(false, callback);
            ShowClockPanel(false);
        }

        /// <summary>
        /// Enables the input lock panel.
        /// </summary>
        /// <param name="enable">If set to <c>true</c> enable.</param>
        private void EnableInputLock(bool enable)
        {
            // While locked, the panel is raised to the top of its siblings so it covers the
            // screen; when unlocked it is disabled and sent to the back.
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

        #endregion

        #region Unity

        /// <summary>
        /// Update this instance.
        /// </summary>
        protected void Update()
        {
            // INTERACTABLE counts as idle too. The lock is toggled only when this status changes,
            // not on every frame.
            bool idleAnimation = _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.IDLE || _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.INTERACTABLE;

            if (_isIdleAnimation != idleAnimation)
            {
                _isIdleAnimation = idleAnimation;
                EnableInputLock(!_isIdleAnimation);
            }
        }

        #endregion

        /// <summary>
        /// Creates the data image cups.
        /// </summary>
        private void CreateCups()
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed and this loop
            // removes every earlier cup.
            for (int i = 0; i < _cupsParent.childCount; i++)
            {
                Destroy(_cupsParent.GetChild(i).gameObject);
            }

            int trophyCount = _cupsContainer.TrophyContainer.Length - Enum.GetNames(typeof(ECountryName)).Length + 1;

            // CREATE ALL CUPS THAT AFFECT THE PLAYER
            _cups = new GameObject[trophyCount + 1];

            //GET PLAYER COUNTRY
            ECountryName country = _parentSubState.UserGameDataController.ProfileUser.Country;
            int j = 0;

            // CREATE GENERIC CUP OF LEAGUE INDEX
            foreach (var trophy in _cupsContainer.TrophyContainer)
            {
                // Only generic trophies (Country None) and those of the player's country get a
                // cup. j counts only these, so the cups fill _cups from index 0 without gaps.
                if (trophy.Country == ECountryName.None || trophy.Country == country)
                {
                    _cups[j] = new GameObject(trophy.Type.ToString(), typeof(Image));
                    _cups[j].transform.SetParent(_cupsParent);

                    // SET SIZE TO SCALE_ZERO TO AVOID PEACKS
                    _cups[j].transform.localScale = Vector3.zero;

                    var trophieImg = _cups[j].GetComponent<Image>();

                    // CUPS UI TOP CONTAINER
                    // CUPS TEXTURES NAMING
                    // LOCALS: 1_League
                    
                    string trophieTextureName = string.Format(cLeagueTrophyFormat, j + 1);

                    // CREATE CONTINENTAL CUPS BY COUNTRY NAME
                    if (trophy.Country == country)
                    {
                        trophieTextureName = country.ToString();
                    }

                    // The texture is delivered through a callback; OnTrophieTextureLoaded assigns
                    // it and scales the cup up from zero.
                    _parentSubState.ResourcesManager.GetAsset<Texture2D>(cActiveTrophyBundlePath, trophieTextureName,
                    (texture) =>
                    {
                        OnTrophieTextureLoaded(texture, trophieImg);
                    });

                    _cupsImages.Add(trophieImg);

                    trophieImg.SetNativeSize();
                    trophieImg.preserveAspect = true;

                    var buttonTooltip = _cups[j].AddComponent<TooltipButton>();

                    //FILL TOOLTIP CONTENT
                    string texttooltip = string.Empty;

                    // The tooltip text is the name of the first profile trophy with a matching id,
                    // and stays empty when none matches.
                    foreach (var trophy2 in _parentSubState.UserGameDataController.ProfileTrophies)
                    {
                        if (trophy2.TrophyId == trophy.Id)
                        {
                            texttooltip = trophy2.TrophyName;
                            break;
                        }
                    }

                    buttonTooltip.TooltipText = texttooltip;
                    buttonTooltip.EnableTooltip = true;
                    buttonTooltip.AppearanceTime = cTooltipAppearanceTime;
                    buttonTooltip.AnimationTime = cAnimationTime;
                    j++;
                }
            }

            // Runs after all cups exist, so the soft mask covers the new children and the
            // highlighter.
            _softMaskParent.SetMaskComponents();
            _softMaskParent.SetMaskComponentForObject(_cupHighlighter.gameObject, true);
        }

        private void OnTrophieTextureLoaded(Texture2D texture, Image trophieImage)
        {
            // Scaling to one undoes the zero scale set in CreateCups, so each cup appears only
            // once its texture is ready.
            trophieImage.sprite = _parentSubState.UserGameDataController.CreateSpriteFromTexture(texture);
            _parentSubState.UiAnimationControllerV2.ScaleObject(trophieImage.gameObject, cAnimationTime, Vector3.one);
            _parentSubState.UiAnimationControllerV2.FadeObject(trophieImage.gameObject, cAnimationTime, 1.0f);
        }

        #endregion // Private

        #region Properties

        private float DragLimit
        {
            get
            {
                // Row spacing is the button height times 1.05; a height of 0.1 gives 0.105.
                return _elementButtonHeight * cUiOverlapModifier;
            }
        }

        #endregion // Properties

        #region Methods



        #endregion //Methods

        #region Constants

        private const float cMoveTime = 0.3f;
        private const float cAnimationTime = 0.1f;
        private const float cLongAnimationTime = 0.3f;
        private const float cAnimationDelay = 0.05f;
        private const float cUiOverlapModifier = 1.05f;
        private const float cHorizontalCenter = 0.50f;
        private const float cShadowCoefficient = 0.40f;
        private const float cNameColumnPositionY = 0.72f;
        private const float cCupsOffset = 90.0f;
        #endregion //Constants

        #region Fields

        /// <summary>
        /// The last idle status seen, compared in Update so EnableInputLock runs only on changes.
        /// </summary>
        private bool _isIdleAnimation;

        //Color help array for the color change of the button animation values
        private Color[] _colors;

        /// <summary>
        /// Group rows copied from CareerGroups in ResetScene; OnSetUiElementText and
        /// OnUiElementClicked index it by content index.
        /// </summary>
        private CareerGroupItem[] _elementsData;
        #endregion //Fields

        #region Data Fields

        /// <summary>
        /// Cup objects in display order. They stay null until CreateCups first runs, which is how
        /// StartScene decides whether to build them.
        /// </summary>
        private GameObject[] _cups;

        #endregion //Data Fields
    }
}
