/*
 * Runs the team players screen: a scrolling list of the user's players and a detail view with one
 * player's 3D model, name, level, specialization, trained skills and stat lines for a chosen
 * category. On first enable, models are loaded one at a time from an asset bundle and kept by
 * player id; later enables only reapply the team uniform to the existing models. The list rows are
 * a fixed pool handed to a scrolling controller, which calls back to fill a row for a player index
 * and to report a click. A click fetches finance info for that player, fills the detail view, then
 * animates the list out and the detail view in; the arrows and category toggles fetch and fill
 * again, and the arrows also slide models between two holder positions. A fading panel locks input
 * while the scrolling controller animates or the scene ends, and PlayerInfoShown decides which
 * view EndScene hides.
 */
using static CricketManager.Game.ServerApiData;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
    /// <summary>
    /// Scene behaviour whose public handlers take drag, click, toggle, arrow and list-button input.
    /// The parent TeamPlayersState supplies player data, sound, animation, splash-screen and
    /// resource services, so it must be fetched in OnSceneEnabled before any other member is used.
    /// </summary>
    public class TeamPlayersBehaviour: 
        CricketSceneBehaviour
    {
        #region Constants
        /// <summary>
        /// Viewport x passed to CalculatePosition; the result sets the centre model position and
        /// the x of the arrows and the name panel.
        /// </summary>
        private const float cLeftBorderOffset = 0.085f;
        private const float cAnimationDelay = 0.05f;
        private const float cAnimationTime = 0.1f;
        /// <summary>
        /// Used for every timing in the scrolling controller's animation data, while single object
        /// moves use cAnimationTime.
        /// </summary>
        private const float cLongAnimationTime = 0.3f;
        private const float cHorizontalCenter = 0.5f;
        private const float cMoveTime = 0.3f;
        /// <summary>
        /// Row spacing factor for list buttons. A button 0.1 high gets a spacing of 0.1 × 1.05 =
        /// 0.105.
        /// </summary>
        private const float cUiOverlapModifier = 1.05f;
        /// <summary>
        /// Viewport x for parking the title and the stats panel. Viewport x runs from 0 to 1, so 2
        /// lies past the right edge.
        /// </summary>
        private const float cOutOfScreenPosition = 2f;
        /// <summary>
        /// Fixed viewport y for the title whenever it moves in or out.
        /// </summary>
        private const float cTitlePanelPositionY = 0.959f;

        /// <summary>
        /// Skill count that fits without scrolling. At or below it the skill row is centred and not
        /// scrollable, and below it OnScrollDragEnded does not snap.
        /// </summary>
        private const int cPlayerSkillsLimit = 5;

        /// <summary>
        /// World y given to all three model positions after they are computed from the viewport, so
        /// the models share one floor height.
        /// </summary>
        private const float cPlayerVerticalOffset = -1.12f;
        /// <summary>
        /// Viewport x 1.5 is half a screen past the right edge and gives the right-hand off-screen
        /// model position.
        /// </summary>
        private const float cPlayerHorizontalOffset = 1.5f;
        /// <summary>
        /// Negated when used, so new models appear at world y 100, away from the players camera.
        /// </summary>
        private const float cPlayerOriginPositionY = -100f;

        private const string cCharactersBundleName = "meshes/prefabs/characters";
        #endregion Constants


        #region Variables

        private IUiScrolling _uiScrollingController;
        /// <summary>
        /// Maps the ToString name of a skill's specialization type to ESpecializationType so
        /// GenerateSkills can choose an icon table. A type whose name is not a key leaves the skill
        /// with the reference image's sprite.
        /// </summary>
        private readonly Dictionary<string, ESpecializationType> _playerSpecializations =
            new Dictionary<string, ESpecializationType>
            {
                { "Bowling", ESpecializationType.Bowling },
                { "Batting", ESpecializationType.Batting },
                { "Fielding", ESpecializationType.Fielding },
                { "Keeping", ESpecializationType.Keeping }
            };

        /// <summary>
        /// Label sets for filter indices 0 to 3. Their lengths (6, 7, 3, 3) match the number of
        /// values SetPlayerInfo passes with each set.
        /// </summary>
        private readonly string[] _batStatNames = new string[] { "Innings Played:", "Not-out:", "Highest Score:", "Strike Rate:", "Century:", "Half Century:" };
        private readonly string[] _ballStatNames = new string[] { "Overs Bowled:", "Maidens Bowled:", "Runs Conceded:", "Wickets Taken:", "Economy Rate:", "No-balls:", "Wides:" };
        private readonly string[] _fieldStatNames = new string[] { "Matches:", "Catches:", "Run Outs:" };
        private readonly string[] _keeperStatNames = new string[] { "Matches:", "Catches:", "Stumped:" };

        [SerializeField]
        private Canvas _canvas;
        [SerializeField]
        private CanvasScaler _canvasScaler;
        [SerializeField]
        private GameObject _fadingPanel;
        /// <summary>
        /// Fixed pool of list rows. FillElementData wraps at most one per player, and the scrolling
        /// controller reuses them for longer lists.
        /// </summary>
        [SerializeField]
        private UiElemContainerTeamPlayers[]
            _buttons;
        [SerializeField]
        private GameObject _panel;
        [SerializeField]
        private GameObject _titleImage;
        [SerializeField]
        private Toggle[] _playerInfoToggles;
        [SerializeField]
        private Text[] _valueTextFields;
        [SerializeField]
        private Text[] _dataTextFields;
        [SerializeField]
        private GameObject _playerStatsPanel;
        [SerializeField]
        private GameObject _playerNamePanel;
        [SerializeField]
        private GameObject[] _arrows;
        [SerializeField]
        private GameObject _listButton;
        [SerializeField]
        private Text _playerNameText;
        [SerializeField]
        private Text _playerVisibleName;
        [SerializeField]
        private Text _playerLevelText;
        [SerializeField]
        private SceneSpecializationItem _playerSpecImage;
        [SerializeField]
        private Image _skillContent;
        [SerializeField]
        private Image _referenceSkill;
        [SerializeField]
        private SkillsData _textureContainer;
        [SerializeField]
        private Sprite[] _specializationSprites;

        [SerializeField]
        private GameObject _playerHolderOne;
        [SerializeField]
        private GameObject _playerHolderTwo;
        [SerializeField]
        private ScrollRect _skillScrollRect;

        [SerializeField]
        private RectTransform _arrowsParent;
        [SerializeField]
        private GameObject _fieldingToggle;
        [SerializeField]
        private GameObject _keepingToggle;

        [SerializeField]
        private Camera _playersCamera;

        /// <summary>
        /// Wrappers around the pooled buttons, in _buttons order, passed to the scrolling
        /// controller.
        /// </summary>
        private List<IUIScrollingElement> _elementUiComponents;
        private TeamPlayersState _parentSubState;
        /// <summary>
        /// Target y of each row slot, one per pooled button, set in ResetScene.
        /// </summary>
        private float[] _elementPosition;
        private float _startPosForElements;
        private float _elementButtonHeight;
        private Color[] _colors;
        private bool _isIdleAnimation;
        /// <summary>
        /// Index into UserPlayers of the player in the detail view; -1 until a row is clicked or a
        /// player id is given.
        /// </summary>
        private int _selectedPlayerIndex = -1;
        /// <summary>
        /// Stat and skill category: 0 batting, 1 bowling, 2 fielding, 3 keeping, as used in
        /// SetPlayerInfo and GenerateSkills.
        /// </summary>
        private int _currentFilterIndex;
        /// <summary>
        /// Two holders that trade roles in Move, so one model can slide out while another slides
        /// in.
        /// </summary>
        private GameObject _visiblePlayer;
        private GameObject _invisiblePlayer;
        private Vector2 _titlePanelPos = Vector2.zero;
        /// <summary>
        /// Running model moves, kept so Move can stop them before starting new ones.
        /// </summary>
        private Coroutine _visibleMovementCoroutine;
        private Coroutine _invisibleMovementCoroutine;
        /// <summary>
        /// World positions for the centre, left off-screen and right off-screen model spots,
        /// computed in ResetScene from the players camera.
        /// </summary>
        private Vector3 _centerPlayerPosition;
        private Vector3 _leftPlayerPosition;
        private Vector3 _rightPlayerPosition;
        /// <summary>
        /// Built one frame after skills are generated. OnScrollDragEnded reads it to snap the skill
        /// row.
        /// </summary>
        private ScrollingHelper _scrollingHelper;
        /// <summary>
        /// Holds the model instances created in OnPlayerModelLoaded, keyed by player id. Move and
        /// ShowPlayerInfo look up models here, so a player without a loaded model cannot be shown.
        /// </summary>
        private Dictionary<int, GameObject> _playerPrefabs;
        private List<Player> _players;
        #endregion Variables
        #region Properties
        /// <summary>
        /// Vertical distance between row slots: button height times cUiOverlapModifier.
        /// </summary>
        private float DragLimit
        {
            get
            {
                return _elementButtonHeight * cUiOverlapModifier;
            }
        }
        /// <summary>
        /// True while the detail view is up. EndScene reads it to pick which view to hide.
        /// </summary>
        public bool PlayerInfoShown { get; private set; }
        #endregion Properties

        /// <summary>
        /// Hides the current view with animation, then runs the callback.
        /// </summary>
        public override void FinishScene(Action callback)
        {
            EndScene(callback);
        }

        /// <summary>
        /// Gets the parent state and scrolling controller first, because every later step and
        /// handler uses them.
        /// </summary>
        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();

            _parentSubState = GetParentState<TeamPlayersState>();
            _uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);

            _parentSubState.UiAnimationControllerBase.SetDefaultTimers(cAnimationTime, cAnimationDelay);
            _parentSubState.PlayerModelRegionManager.SetupPlayers(
                _parentSubState.UserGameDataController.UserPlayers,
                _parentSubState.UserGameDataController.ProfileUser.Country);

            // Models exist only after the first enable. Later enables reuse them and only reapply
            // the uniform, which may have changed.
            if (_playerPrefabs == null)
            {
                _playerPrefabs = new Dictionary<int, GameObject>();
                _players = new List<Player>();
                StartCoroutine(LoadPlayerModels());
            }
            else
            {
                foreach (var player in _players)
                {
                    InitializePlayerForm(player);
                }
                // On later enables the requested player id is cleared, so a return to the screen
                // opens the list.
                _parentSubState.PlayerId = -1;
            }
        }

        /// <summary>
        /// Layout must be measured and the scrolling controller initialized in ResetScene before
        /// StartScene runs the entry animations.
        /// </summary>
        protected override void ResetSceneState()
        {
            base.ResetSceneState();

            ResetScene();
            StartScene();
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

        /// <summary>
        /// With no players the controller is never given content, so drags are dropped.
        /// </summary>
        public void OnDrag(BaseEventData data)
        {
            if (_parentSubState.UserGameDataController.UserPlayers.Length > 0)
            {
                _uiScrollingController.OnDrag(data);
            }
        }

        /// <summary>
        /// Fills a pooled row: index picks the row and contentIndex picks the player. With no
        /// players it returns before touching the rows.
        /// </summary>
        public void OnSetUiElementText(int index, int contentIndex)
        {
            if (_parentSubState.UserGameDataController.UserPlayers.Length == 0)
            {
                return;
            }
            _parentSubState.SoundController.PlayScrolling();
            var playerItemButton = _elementUiComponents[index] as UiElementTeamPlayers;
            if (playerItemButton != null)
            {
                playerItemButton.Level.text = Convert.ToString(_parentSubState.UserGameDataController.UserPlayers[contentIndex].Level);
                playerItemButton.PlayerName.text =
                    _parentSubState.UserGameDataController.UserPlayers[contentIndex].FullName;

                // The avatar is fetched asynchronously and assigned to the row when the sprite
                // arrives.
                _parentSubState.UserGameDataController.GetSprite(
                    _parentSubState.UserGameDataController.UserPlayers[contentIndex].AvatarPath,
                    (string url, Sprite sprite) =>
                    {
                        playerItemButton.Avatar.sprite = sprite;
                    });

                // The row shows only the first entry of the player's specializations.
                playerItemButton.Specialization.SetSpecialization(
                    _parentSubState.UserGameDataController.UserPlayers[contentIndex].Specializations[0]);
            }
        }

        /// <summary>
        /// Stores the clicked player's index into UserPlayers, then opens the detail view.
        /// </summary>
        public void OnUiElementClicked(int index, int contentIndex)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            _selectedPlayerIndex = contentIndex;
            ShowPlayerStats(true);
            AppRoot.LogScreen("Team_player_info");
        }

        public void OnArrowClicked(bool left)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            // Steps one player and clamps to the list. With 4 players, index 3 stepping right
            // gives 4, clamped to 3; index 0 stepping left gives -1, clamped to 0.
            _selectedPlayerIndex = Mathf.Clamp(_selectedPlayerIndex + (left ? -1 : 1), 0, _parentSubState.UserGameDataController.UserPlayers.Length - 1);
            CheckPlayerInfo(() =>
            {
                OnPlayerInfoUpdated(true, false);
            });
        }

        public void OnListButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            ShowPlayerStats(false);
        }

        /// <summary>
        /// Routes the click to the scrolling controller with the row as the selected object, even
        /// when the press landed on a child of the row.
        /// </summary>
        public void OnClick(BaseEventData data)
        {
            // Redirects only when nothing tagged UIScrollingElement is selected yet. It checks the
            // pressed object, then its direct parent; otherwise the event passes on unchanged.
            if (data.selectedObject == null ||
                (data.selectedObject != null && !string.Equals(data.selectedObject.tag, "UIScrollingElement")))
            {
                var pointerData = data as PointerEventData;
                if (pointerData != null)
                {
                    if (string.Equals(pointerData.rawPointerPress.tag, "UIScrollingElement"))
                    {
                        data.selectedObject = pointerData.rawPointerPress;
                    }
                    else if (string.Equals(pointerData.rawPointerPress.transform.parent.tag, "UIScrollingElement"))
                    {
                        data.selectedObject = pointerData.rawPointerPress.transform.parent.gameObject;
                    }
                }
            }
            _uiScrollingController.OnUiElementClicked(data);
        }

        /// <summary>
        /// Clicking the toggle that is already active does nothing. Any other toggle refetches and
        /// fills the view for the new category without moving the model.
        /// </summary>
        public void OnToggleClicked(int index)
        {
            if (index == _currentFilterIndex)
                return;
            _parentSubState.SoundController.PlayButtonClickSound();
            _currentFilterIndex = index;
            CheckPlayerInfo(() =>
            {
                OnPlayerInfoUpdated(false, false);
            });
        }

        /// <summary>
        /// Locks input while the scrolling controller is in any animation state other than None or
        /// IdleMove.
        /// </summary>
        protected void Update()
        {
            var inputLockCondition =
                _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.None ||
                _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.IdleMove;

            // Acts only when the state changes, so the panel is not toggled every frame. While
            // StartScene holds LeftMove the lock stays on until StartSceneActions sets None.
            if (_isIdleAnimation != inputLockCondition)
            {
                _isIdleAnimation = inputLockCondition;
                EnableInputLock(!_isIdleAnimation);
            }
        }

        /// <summary>
        /// Snaps the skill row to the nearest skill slot after a drag, animating from the current
        /// normalized position. Rows with fewer than cPlayerSkillsLimit skills are left alone.
        /// </summary>
        public void OnScrollDragEnded()
        {
            if ((_scrollingHelper.Elements == null) ||
               (_scrollingHelper.Elements.Length < cPlayerSkillsLimit))
            {
                return;
            }

            var nearestElementIndex = _scrollingHelper.GetScrollElementIndex();

            StartCoroutine(_scrollingHelper.ScrollElementsHorizontal(
                _skillScrollRect.horizontalNormalizedPosition,
                 _scrollingHelper.ElementPositions[nearestElementIndex],
                 null));
        }

        /// <summary>
        /// Packs the animation timings, row layout, canvas and colours into init objects and passes
        /// them, with the player count as content count, to the scrolling controller. It runs after
        /// FillElementData and after the row start and height are measured.
        /// </summary>
        private void InitializeBehaviourData(int contentCount)
        {
            // White and black serve as both colour sets.
            _colors = new Color[] { Color.white, Color.black };

            EventProcessors eventProcessorData = new EventProcessors()
            {
                OnUiElementClicked = OnUiElementClicked,
                OnSetUiElementText = OnSetUiElementText
            };

            InitAnimationData animationData = new InitAnimationData(
                cLongAnimationTime,
                cLongAnimationTime,
                cAnimationDelay,
                cLongAnimationTime,
                cUiOverlapModifier);

            InitColorData colorData = new InitColorData(_colors, _colors);

            InitScrollingData scrollingData = new InitScrollingData(
                _canvas,
                _canvasScaler,
                _parentSubState.UiAnimationControllerV2,
                _parentSubState.SoundController,
                ScaledScreenSize);

            InitUiElementData elementData = new
                InitUiElementData(
                    _elementUiComponents,
                    _panel,
                    null,
                    _startPosForElements,
                    _elementButtonHeight,
                    contentCount);

            _uiScrollingController.InitUiScrollingController(
               animationData,
               elementData,
               scrollingData,
               colorData,
               eventProcessorData,
               false, false, false, false, false, false, true);
        }

        /// <summary>
        /// Wraps the first min(players, buttons) pooled buttons. With 3 players and 8 buttons only
        /// 3 rows are wrapped; with 20 players all 8 are, and the controller cycles them.
        /// </summary>
        private void FillElementData()
        {
            _elementUiComponents = new List<IUIScrollingElement>();
            int buttonsCount = _parentSubState.UserGameDataController.UserPlayers.Length >= _buttons.Length ?
                               _buttons.Length :
                               _parentSubState.UserGameDataController.UserPlayers.Length;
            for (int i = 0; i < buttonsCount; i++)
            {
                UiElementTeamPlayers element = new UiElementTeamPlayers(_buttons[i]);
                // Each row is moved to the front of its siblings as it is added, so button 0 ends
                // up after the others and draws over them.
                element.UiGameObject.transform.SetAsFirstSibling();
                _elementUiComponents.Add(element);
            }
        }

        /// <summary>
        /// Measures the layout and puts models, rows and panels in their start places;
        /// ResetSceneState then calls StartScene.
        /// </summary>
        private void ResetScene()
        {
            // Camera-to-holder z distance, used as the viewport depth so the computed points lie
            // on the holders' plane.
            float depth = Mathf.Abs(_playersCamera.transform.position.z - _playerHolderOne.transform.position.z);
            float horizontalization = CalculatePosition(cLeftBorderOffset, 1);
            _centerPlayerPosition = _playersCamera.ViewportToWorldPoint(new Vector3(horizontalization, 0.0f, depth));
            // Viewport x 1.5 and -0.5 give points half a screen beyond the right and left edges.
            _rightPlayerPosition = _playersCamera.ViewportToWorldPoint(new Vector3(cPlayerHorizontalOffset, 0.0f, depth));
            _leftPlayerPosition = _playersCamera.ViewportToWorldPoint(new Vector3(-cHorizontalCenter, 0.0f, depth));
            _centerPlayerPosition.y = cPlayerVerticalOffset;
            _rightPlayerPosition.y = cPlayerVerticalOffset;
            _leftPlayerPosition.y = cPlayerVerticalOffset;

            _visiblePlayer = _playerHolderOne;
            _invisiblePlayer = _playerHolderTwo;
            // Both holders start off-screen right, so the first shown model slides in from the
            // right.
            _visiblePlayer.transform.localPosition = _rightPlayerPosition;
            _invisiblePlayer.transform.localPosition = _rightPlayerPosition;

            // A player id set on the parent state means the scene opens straight into the detail
            // view.
            PlayerInfoShown = (_parentSubState.PlayerId != -1);
            var valueY = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_arrowsParent.gameObject).y;
            _parentSubState.UiAnimationControllerBase.SetObjectViewportPos(_arrowsParent.gameObject, horizontalization, valueY);

            valueY = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_playerNamePanel).y;
            _parentSubState.UiAnimationControllerBase.SetObjectViewportPos(_playerNamePanel, horizontalization, valueY);

            foreach (var result in _buttons)
            {
                result.ElementGo.transform.localScale = Vector3.one;
            }

            // Row height is measured from the first button, so _buttons must not be empty.
            _elementButtonHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_buttons[0].ElementGo).y;

            Vector2 posModifier = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_buttons[0].ElementGo.transform.parent.gameObject);
            _titlePanelPos = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_titleImage);
            _titlePanelPos.x = posModifier.x;
            float titleHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_titleImage).y;
            // Rows start just below the title: title y minus its height.
            _startPosForElements = _titlePanelPos.y - titleHeight;

            FillElementData();

            _elementPosition = new float[_buttons.Length];
            // Each slot sits DragLimit below the last. With a start of 0.8 and a spacing of 0.105
            // the slots are 0.8, 0.695, 0.59 and so on.
            for (int i = 0; i < _elementPosition.Length; i++)
            {
                _elementPosition[i] = _startPosForElements - i * DragLimit;
            }

            InitializeBehaviourData(_parentSubState.UserGameDataController.UserPlayers.Length);

            // Rows are placed at their slots, relative to the first, only when opening into the
            // list; a detail-view start leaves them where they are.
            if (_parentSubState.PlayerId == -1)
            {
                for (int i = 0; i < _buttons.Length; i++)
                {
                    float offsetToSet = _elementPosition[i] - _startPosForElements;
                    _uiScrollingController.SetObjectPosition(_buttons[i].ElementGo.transform, cHorizontalCenter, offsetToSet);
                }
            }

            _uiScrollingController.FadeUiElementGroup(0, 0, 0, null, _uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
            _uiScrollingController.SetUiElementText(false, false);
        }

        /// <summary>
        /// Swaps the holder roles, then slides the outgoing model from the centre to one side and
        /// the model for playerId from the other side to the centre over cAnimationTime. With left
        /// true the old model exits left and the new one enters from the right.
        /// </summary>
        private void Move(bool left, int playerId)
        {
            GameObject freeObject = _visiblePlayer;
            _visiblePlayer = _invisiblePlayer;
            _invisiblePlayer = freeObject;
            Vector3 invisibleOffset = left ? _leftPlayerPosition : _rightPlayerPosition;
            Vector3 visibleOffset = left ? _rightPlayerPosition : _leftPlayerPosition;

            // Any unfinished moves are stopped and their objects snapped to the left spot, so two
            // coroutines never drive the same model.
            if (_visibleMovementCoroutine != null)
            {
                StopCoroutine(_visibleMovementCoroutine);
                _visiblePlayer.transform.localPosition = _leftPlayerPosition;
            }

            if (_invisibleMovementCoroutine != null)
            {
                StopCoroutine(_invisibleMovementCoroutine);
                _invisiblePlayer.transform.localPosition = _leftPlayerPosition;
            }

            // The incoming model is looked up by player id, so it must be in _playerPrefabs.
            _visiblePlayer = _playerPrefabs[playerId];

            _visibleMovementCoroutine = StartCoroutine(
                _parentSubState.MovePlayerModel(_invisiblePlayer, _centerPlayerPosition, invisibleOffset, null, cAnimationTime));

            _invisibleMovementCoroutine = StartCoroutine(
                _parentSubState.MovePlayerModel(_visiblePlayer, visibleOffset, _centerPlayerPosition, null, cAnimationTime));
        }

        /// <summary>
        /// Opening resets the category to batting, fetches the player's info, fills the view, then
        /// hides the list and shows the detail view, in that order. Closing hides the detail view
        /// first, then brings the list back and resets the toggles.
        /// </summary>
        private void ShowPlayerStats(bool show)
        {
            PlayerInfoShown = show;
            if (show)
            {
                ResetToggles();
                CheckPlayerInfo(() =>
                {
                    SetPlayerInfo(_selectedPlayerIndex);
                    ShowPlayerList(false, () =>
                    {
                        ShowPlayerInfo(true);
                    });
                });
            }
            else
            {
                ShowPlayerInfo(false, () =>
                {
                    ShowPlayerList(true);
                    ResetToggles();
                });
            }
        }

        /// <summary>
        /// Moves the title to its saved x or off-screen at the fixed title y, and shows or hides
        /// the rows. The callback runs when the row animation ends.
        /// </summary>
        private void ShowPlayerList(bool show, System.Action callback = null)
        {
            var ofsetToSet = show ? _titlePanelPos.x : cOutOfScreenPosition;
            _parentSubState.UiAnimationControllerBase.MoveObject(_titleImage, cAnimationTime, ofsetToSet, cTitlePanelPositionY, null);
            _uiScrollingController.ShowUiElements(show, true, !show, true, callback);
        }

        /// <summary>
        /// Showing slides the stats panel to the screen centre and the selected model from the
        /// right to the centre; hiding slides the panel off to the right and the model from the
        /// centre to the left. The callback is tied to the panel move.
        /// </summary>
        private void ShowPlayerInfo(bool show, System.Action callback = null)
        {
            float offsetToSet = show ? cHorizontalCenter : cOutOfScreenPosition;
            Vector3 visibleOffset = show ? _rightPlayerPosition : _centerPlayerPosition;
            Vector3 invisibleOffset = show ? _centerPlayerPosition : _leftPlayerPosition;

            if (show)
            {
                _parentSubState.SoundController.PlayWindowAppearSound();
            }
            else
            {
                _parentSubState.SoundController.PlayWindowDisappearSound();
            }

            _parentSubState.UiAnimationControllerBase.MoveObject(
                _playerStatsPanel, cAnimationTime, offsetToSet, cHorizontalCenter, callback);
            _parentSubState.UiAnimationControllerBase.ScaleObjectGroup(
                cAnimationTime, cAnimationDelay, show, _playerNamePanel, _arrows[0], _arrows[1], _listButton);

            // Needs a valid _selectedPlayerIndex and a loaded model for that player's id.
            _visiblePlayer = _playerPrefabs[_parentSubState.UserGameDataController.UserPlayers[_selectedPlayerIndex].PlayerId];

            StartCoroutine(_parentSubState.MovePlayerModel(
                    _visiblePlayer, visibleOffset, invisibleOffset, null, cAnimationTime));
        }

        /// <summary>
        /// When opening into the detail view, input unlocks at once because LoadPlayerModels shows
        /// that view. Otherwise input stays locked while the rows slide in, and it unlocks when
        /// they finish.
        /// </summary>
        private void StartScene()
        {
            if (_parentSubState.PlayerId != -1)
            {
                StartSceneActions();
                PlayerInfoShown = true;
            }
            else
            {
                EnableInputLock(true);

                // A state other than None or IdleMove also keeps Update from lifting the lock
                // during the entry animation.
                _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.LeftMove;
                _uiScrollingController.ShowUiElements(true, true, false, true, StartSceneActions);
                _parentSubState.UiAnimationControllerBase.MoveObject(_titleImage, cAnimationTime, _titlePanelPos.x, cTitlePanelPositionY, null);
            }
            AppRoot.LogScreen("Team_players");
        }

        /// <summary>
        /// Setting None lets Update treat the controller as idle on the next frame.
        /// </summary>
        private void StartSceneActions()
        {
            EnableInputLock(false);
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.None;
        }

        /// <summary>
        /// Input stays locked for the exit. Only the view now showing is animated out, and the
        /// callback runs when it finishes.
        /// </summary>
        private void EndScene(System.Action callback = null)
        {
            EnableInputLock(true);
            if (PlayerInfoShown)
            {
                ShowPlayerInfo(false, callback);
            }
            else
            {
                ShowPlayerList(false, callback);
            }
        }

        /// <summary>
        /// When locked the panel is active and the last sibling, so it sits over the rest of the
        /// screen; when unlocked it is hidden and sent back.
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
        /// Fills the detail view for one player and the current category, and hides the splash
        /// screen that CheckPlayerInfo showed.
        /// </summary>
        private void SetPlayerInfo(int playerIndex)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            var playerInfo = _parentSubState.UserGameDataController.UserPlayers[playerIndex];
            // Fielders get the fielding toggle and all others get the keeping toggle, so only one
            // of the two shows.
            _fieldingToggle.SetActive(playerInfo.IsFielder);
            _keepingToggle.SetActive(!playerInfo.IsFielder);

            _playerNameText.text = playerInfo.FullName;
            _playerVisibleName.text = playerInfo.FullName;
            _playerLevelText.text = Convert.ToString(playerInfo.Level);
            _playerSpecImage.SetSpecialization(playerInfo.Specializations[0]);
            // The left arrow hides on the first player and the right arrow on the last. With one
            // player both hide.
            _arrows[0].SetActive(_selectedPlayerIndex != 0);
            _arrows[1].SetActive(_selectedPlayerIndex != _parentSubState.UserGameDataController.UserPlayers.Length - 1);

            GenerateSkills(playerInfo);

            var detailedInfo = playerInfo.DetailedInfo;
            // Each category passes its label set and the matching values. A filter index outside 0
            // to 3 leaves the fields as they were.
            switch (_currentFilterIndex)
            {
                case 0:
                    SetStatFields(_batStatNames,
                        detailedInfo.Innings,
                        detailedInfo.NotOuts,
                        detailedInfo.HighestScore,
                        detailedInfo.StrikeRate,
                        detailedInfo.Centuries,
                        detailedInfo.HalfCenturies);
                    break;
                case 1:
                    SetStatFields(_ballStatNames,
                        detailedInfo.Overs,
                        detailedInfo.Maidens,
                        detailedInfo.BowlingRuns,
                        detailedInfo.Wickets,
                        detailedInfo.EconomyRate,
                        detailedInfo.NoBall,
                        detailedInfo.Wides);
                    break;
                case 2:
                    SetStatFields(_fieldStatNames,
                        detailedInfo.Matches,
                        detailedInfo.Catches,
                        detailedInfo.RunOuts);
                    break;
                case 3:
                    SetStatFields(_keeperStatNames,
                        detailedInfo.Matches,
                        detailedInfo.Catches,
                        detailedInfo.Stumpings);
                    break;
            }

            // The helper is rebuilt for the new skill row once layout has run.
            StartCoroutine(SetScrollingHelper());
        }

        /// <summary>
        /// Resets the skill row to its start, waits until the end of the frame so the new icons
        /// have been laid out, then builds the helper with the skill limit and reference icon
        /// width.
        /// </summary>
        private IEnumerator SetScrollingHelper()
        {
            _skillScrollRect.horizontalNormalizedPosition = 0.0f;
            yield return new WaitForEndOfFrame();

            _scrollingHelper = new ScrollingHelper(
                _skillScrollRect,
                _skillContent.GetComponent<HorizontalLayoutGroup>(),
                cPlayerSkillsLimit,
                _referenceSkill.preferredWidth,
                5f);
        }

        /// <summary>
        /// Rebuilds the skill row for the current category from the reference icon, with a tooltip
        /// and an icon for each trained skill, then centres the row or makes it scroll.
        /// </summary>
        private void GenerateSkills(PlayerInfo player)
        {
            int childCount = _skillContent.transform.childCount;
            // Children are destroyed at once, so child 0 is always the next one. Looping
            // childCount times empties the row.
            for (int i = 0; i < childCount; i++)
            {
                DestroyImmediate(_skillContent.transform.GetChild(0).gameObject);
            }
            // The empty default means a filter index outside 0 to 3 yields no icons.
            PlayerSkill[] skills = new PlayerSkill[0];
            switch (_currentFilterIndex)
            {
                case 0:
                    skills = player.Skills.TrainedBattingSkills;
                    break;
                case 1:
                    skills = player.Skills.TrainedBowlingSkills;
                    break;
                case 2:
                    skills = player.Skills.TrainedFieldingSkills;
                    break;
                case 3:
                    skills = player.Skills.TrainedKeepingSkills;
                    break;
            }

            for (int i = 0; i < skills.Length; i++)
            {
                // Null entries are skipped, but they still count towards the skills.Length test
                // below.
                if (skills[i] == null)
                {
                    continue;
                }
                var skillObject = GameObject.Instantiate(_referenceSkill.gameObject);
                var tooltipButton = skillObject.GetComponent<TooltipButton>();
                var imageSkill = skillObject.GetComponent<Image>();
                var skill = skills[i];
                tooltipButton.TooltipText = string.Format("{0}\n\n{1}", skill.Name, skill.Description);

                if (_playerSpecializations.ContainsKey(skills[i].SkillSpecializationType.ToString()))
                {
                    switch (_playerSpecializations[skills[i].SkillSpecializationType.ToString()])
                    {
                        case ESpecializationType.Batting:
                            ShowBattingSkillIcon(skills[i], imageSkill);
                            break;

                        case ESpecializationType.Bowling:
                            ShowBowlingSkillIcon(skills[i], imageSkill);
                            break;

                        case ESpecializationType.Fielding:
                            ShowFieldingSkillIcon(skills[i], imageSkill);
                            break;

                        case ESpecializationType.Keeping:
                            ShowKeepingSkillIcon(skills[i], imageSkill);
                            break;
                    }
                }
                // Each icon goes into the row with scale reset to one.
                skillObject.transform.SetParent(_skillContent.transform);
                skillObject.transform.localScale = Vector3.one;
            }

            // Up to cPlayerSkillsLimit skills are centred with scrolling off; more are pinned left
            // with horizontal scrolling on. The position resets either way.
            if (skills.Length <= cPlayerSkillsLimit)
            {
                _skillContent.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
                _skillContent.GetComponentInParent<ScrollRect>().horizontal = false;
                _skillContent.transform.localPosition = Vector3.zero;
            }
            else
            {
                _skillContent.GetComponent<RectTransform>().pivot = new Vector2(0.0f, 0.5f);
                _skillContent.GetComponentInParent<ScrollRect>().horizontal = true;
                _skillContent.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Uses the first icon whose enum value equals the skill id. With no match the reference
        /// sprite stays.
        /// </summary>
        private void ShowBowlingSkillIcon(PlayerSkill skill, Image imageSkill)
        {
            foreach (var icon in _textureContainer.PlayerBowlingSkills)
            {
                if ((int)icon.SkillName == skill.SkillId)
                {
                    imageSkill.sprite = icon.SkillSprite;
                    break;
                }
            }
        }

        private void ShowBattingSkillIcon(PlayerSkill skill, Image imageSkill)
        {
            foreach (var icon in _textureContainer.PlayerBattingSkills)
            {
                if ((int)icon.SkillName == skill.SkillId)
                {
                    imageSkill.sprite = icon.SkillSprite;
                    break;
                }
            }
        }

        private void ShowFieldingSkillIcon(PlayerSkill skill, Image imageSkill)
        {
            foreach (var icon in _textureContainer.PlayerFieldingSkills)
            {
                if ((int)icon.SkillName == skill.SkillId)
                {
                    imageSkill.sprite = icon.SkillSprite;
                    break;
                }
            }
        }

        private void ShowKeepingSkillIcon(PlayerSkill skill, Image imageSkill)
        {
            foreach (var icon in _textureContainer.PlayerKeepingSkills)
            {
                if ((int)icon.SkillName == skill.SkillId)
                {
                    imageSkill.sprite = icon.SkillSprite;
                    break;
                }
            }
        }

        /// <summary>
        /// Sets category 0 and turns on only the first toggle. Setting the index first means a call
        /// to OnToggleClicked with index 0 during the loop returns at its equality check.
        /// </summary>
        private void ResetToggles()
        {
            _currentFilterIndex = 0;
            var group = _playerInfoToggles[0].group;
            for (int i = 0; i < _playerInfoToggles.Length; i++)
            {
                // Each toggle is detached from its group while isOn is set, so the group does not
                // apply its own rules to the change, and is then reattached.
                _playerInfoToggles[i].group = null;
                _playerInfoToggles[i].isOn = i == 0;
                _playerInfoToggles[i].group = group;
            }
        }

        /// <summary>
        /// Shows a label and value for each name and hides the extra label fields. Names beyond the
        /// number of label fields are dropped, and values must have at least as many entries as
        /// names.
        /// </summary>
        private void SetStatFields(string[] names, params int[] values)
        {
            for (int i = 0; i < _dataTextFields.Length; i++)
            {
                if (i < names.Length)
                {
                    _dataTextFields[i].gameObject.SetActive(true);
                    _dataTextFields[i].text = names[i];
                    _valueTextFields[i].text = System.Convert.ToString(values[i]);
                }
                else
                {
                     _dataTextFields[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Applies the user's team uniform, its title plus primary and pattern colours, to one
        /// player model.
        /// </summary>
        private void InitializePlayerForm(Player player)
        {
            var title = _parentSubState.UserGameDataController.PlayerForms.UserFormConstructorInfo.PlayerFormInfo.Title;
            var primaryColor = _parentSubState.UserGameDataController.PlayerForms.UserFormConstructorInfo.PrimaryColor;
            // Capitalizes the first letter before colour lookup, so "red" becomes "Red". The
            // colour strings must have at least one character.
            primaryColor = primaryColor.Substring(0, 1).ToUpper() + primaryColor.Substring(1);
            var patternColor = _parentSubState.UserGameDataController.PlayerForms.UserFormConstructorInfo.PatternColor;
            patternColor = patternColor.Substring(0, 1).ToUpper() + patternColor.Substring(1);
            var pColor = ColorConverter.StringToColor(primaryColor);
            var pattColor = ColorConverter.StringToColor(patternColor);
            player.InitializeForm(title, pColor, pattColor);
        }

        /// <summary>
        /// Shows the splash screen, requests finance info for the selected player, and runs the
        /// callback when the reply arrives. The reply is not read. Each callback passed in this
        /// class goes on to SetPlayerInfo, which hides the splash.
        /// </summary>
        private void CheckPlayerInfo(System.Action callback)
        {
            var player = _parentSubState.UserGameDataController.UserPlayers[_selectedPlayerIndex];
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            _parentSubState.UserGameDataController.UserFinance.GetFinancePlayerInfo(
                player.PlayerId, 
                (ServerApiData.GetFinancePlayerInfo info) =>
            {
                callback();
            });
        }

        /// <summary>
        /// Linear scan of UserPlayers for the first entry with the given id.
        /// </summary>
        private int GetPlayerIndeByPlayerId(int playerId)
        {
            int index = 0;
            foreach (PlayerInfo pInfo in _parentSubState.UserGameDataController.UserPlayers)
            {
                if(pInfo.PlayerId == playerId)
                {
                    break;
                }
                index++;
            }
            return index;
        }

        /// <summary>
        /// For arrow navigation the category resets and the models slide before the view refills;
        /// category changes only refill.
        /// </summary>
        private void OnPlayerInfoUpdated(bool movePlayer, bool left)
        {
            if (movePlayer)
            {
                ResetToggles();
                Move(left, _parentSubState.UserGameDataController.UserPlayers[_selectedPlayerIndex].PlayerId);
                _currentFilterIndex = 0;
            }
            SetPlayerInfo(_selectedPlayerIndex);
        }

        /// <summary>
        /// Loads one model per player while the splash screen shows, then opens the detail view if
        /// the parent state asked for a player.
        /// </summary>
        private IEnumerator LoadPlayerModels()
        {
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            var infos = _parentSubState.PlayerModelRegionManager.PlayerRegionInfos;
            for (int i = 0; i < _parentSubState.UserGameDataController.UserPlayers.Length; i++)
            {
                var playerId = _parentSubState.UserGameDataController.UserPlayers[i].PlayerId;
                var assetName = string.Empty;

                foreach (var info in infos)
                {
                    if (info.PlayerId == playerId)
                    {
                        assetName = info.PrefabName;
                        break;
                    }
                }

                // Players with no matching region info get no model.
                if (!string.IsNullOrEmpty(assetName))
                {
                    var loadModelOperation = _parentSubState.ResourcesManager.LoadOperation<GameObject>();
                    // Each load finishes before the next starts, so models are added in player
                    // order.
                    yield return StartCoroutine(loadModelOperation.GetAsset(cCharactersBundleName, assetName));
                    OnPlayerModelLoaded(loadModelOperation.LoadedAsset, playerId);
                }
            }

            _parentSubState.SplashScreen.HideSceneSplashScreen();
            // Opens straight into the detail view for the requested player, then clears the
            // request.
            if (_parentSubState.PlayerId != -1)
            {
                _selectedPlayerIndex = GetPlayerIndeByPlayerId(_parentSubState.PlayerId);
                CheckPlayerInfo(() =>
                {
                    ResetToggles();
                    SetPlayerInfo(_selectedPlayerIndex);
                    ShowPlayerInfo(true);
                    _parentSubState.PlayerId = -1;
                });
            }
        }

        /// <summary>
        /// Creates the model, registers it by player id, wraps it in a Player with a shadow and the
        /// uniform, and disables its navigation agent.
        /// </summary>
        private void OnPlayerModelLoaded(GameObject prefab, int playerId)
        {
            var model = GameObject.Instantiate(prefab);

            // For a repeated id the first model stays registered, and the new instance is not
            // added.
            if (!_playerPrefabs.ContainsKey(playerId))
            {
                _playerPrefabs.Add(playerId, model);
            }

            // The negated constant puts the model at y 100, out of the camera's view until a move
            // places it.
            model.transform.position = new Vector3(0f, -cPlayerOriginPositionY, 0f);
            Player player = new Player(model, Vector3.zero, _parentSubState.CommonRoot, EPlayerType.Unknown, _parentSubState.ResourcesManager);
            player.EnableShadowProjector(true);
            if (!_players.Contains(player))
            {
                _players.Add(player);
            }
            InitializePlayerForm(player);

            NavMeshAgent agent = model.GetComponent<NavMeshAgent>();
            //Work around: preventing the "not on the navmesh" exception.
            // See: https://answers.unity.com/questions/994164/navmesh-not-on-navmesh-instantiation.html
            if (agent != null)
            {
                agent.enabled = false;
            }
        }
    }
}
