/*
 * Shows the rival team's roster as a scrolling grid of player cards, four to a row holder, and
 * opens a detail panel under a clicked card. ResetSceneState takes the cached RivalTeamUserPlayers
 * or requests them from the server. OnPlayersUpdated stores them, ResetScene rebuilds the holders,
 * and StartScene scales the panel in. Opening a player pushes the rows below down by
 * cHolderMoveDistance, grows the scroll content, scrolls the card into place and fades the info
 * panel in; closing runs these steps back. _panelShown, _selectedHolderIndex and _previousPlayer
 * hold the open state, and EnableInputLock covers the screen while these steps run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    //----------------------------------
    public class InformationTeamBehaviour : CricketSceneBehaviour
    {
        //----------------------------------
        private const float cHolderMoveDistance = 530f;
        /// <summary>
        /// Seconds for each scale and fade animation. The constant above is how far, in local
        /// units, each holder below the selected row shifts to make room for the info panel; the
        /// scroll content grows by the same amount.
        /// </summary>
        private const float cAnimationTime = 0.1f;
        /// <summary>
        /// Seconds a move or resize coroutine takes: each frame adds Time.deltaTime / 0.3 to its
        /// timer, so at 60 fps it ends after about 18 frames.
        /// </summary>
        private const float cMoveTime = 0.3f;

        //----------------------------------
        private const int cHolderPlayerCount = 4;

        //----------------------------------
        private const string cHttpPath = "http://";

        //----------------------------------
        private const string cAvatarImageTransformname = "Avatar image";
        /// <summary>
        /// Texts SetPlayerInfo writes into the injuries field; the constant above names the avatar
        /// child that GeneratePlayerObject looks up on each card.
        /// </summary>
        private const string cYes = "Yes";
        private const string cNo = "No";

        #region Variables
        //----------------------------------
        [SerializeField]
        private GameObject _fadingPanel;
        [SerializeField]
        private GameObject _panel;
        [SerializeField]
        private GameObject _playerInfo;
        [SerializeField]
        private GameObject _referencePlayer;
        [SerializeField]
        private GameObject _referenceHolder;
        [SerializeField]
        private Text _referencePlayerName;
        [SerializeField]
        private Image _referenceSpecImage;
        [SerializeField]
        private Image _referenceLevelFiller;
        [SerializeField]
        private Text _referenceLevel;
        [SerializeField]
        private GameObject _playerContent;
        [SerializeField]
        private Text _stamina;
        [SerializeField]
        private Text _strength;
        [SerializeField]
        private Text _speed;
        [SerializeField]
        private Text _agility;
        [SerializeField]
        private Text _roleText;
        [SerializeField]
        private Text _matchesText;
        [SerializeField]
        private Text _injuriesText;

        //----------------------------------
        [SerializeField]
        private GameObject _infoPanel;
        [SerializeField]
        private GameObject _infoBackground;
        [SerializeField]
        private ScrollRect _contentScrollRect;
        [SerializeField]
        private AnimationCurve _movementCurve;
        [SerializeField]
        private Sprite[] _specs;

        //----------------------------------
        private InformationTeamState _parentSubState;

        //----------------------------------
        private List<GameObject> _players = new List<GameObject>();
        private List<GameObject> _holders = new List<GameObject>();
        /// <summary>
        /// True once SetPlayerInfo has finished its scroll move and started the info panel fade;
        /// every closing path checks it first.
        /// </summary>
        private bool _panelShown;
        /// <summary>
        /// Row of the open player, player index / 4; only holders after this row are moved.
        /// </summary>
        private int _selectedHolderIndex;
        /// <summary>
        /// -1 until a player is opened; ProcessPlayerClick compares a click against it to choose
        /// between closing and switching.
        /// </summary>
        private int _previousPlayer = -1;
        /// <summary>
        /// Scroll content size recorded after GeneratePlayers sizes the content; closing shrinks
        /// the content back to this height.
        /// </summary>
        private Vector2 _contentSize;
        /// <summary>
        /// World positions of the info background and panel recorded right after generation;
        /// ResetInfoPosition and SetPlayerInfo put the objects back here.
        /// </summary>
        private Vector2 _initialInfoBackgroundPos;
        private Vector2 _initialPanelPos;

        //----------------------------------
        private readonly float[] _backgroundRowPositions = { 490f, 135f };

        //----------------------------------
        private PlayerInfo[] _playerInfos;
        #endregion

        #region Methods
        //-----------------------------------
        public override void FinishScene(Action callback)
        {
            // Content is destroyed only when EndScene's last scale-out reports completion, so the
            // cards stay visible while the panel shrinks; the caller's callback runs after that.
            EndScene(
                () =>
                {
                    ClearContent();

                    if (callback != null)
                    {
                        callback();
                    }
                });
        }

        //-----------------------------------
        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();

            // The other methods here read sound, animation, splash and data controllers through
            // this reference, so they rely on this assignment having run.
            _parentSubState = GetParentState<InformationTeamState>();
        }

        //-----------------------------------
        public void OnLockPanelClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            // Apart from the click sound, nothing happens unless a player's panel is open.
            if (_panelShown)
            {
                EnableInputLock(true);

                _panelShown = false;

                // The background shrinks to zero while it stays parented inside the content.
                _parentSubState.UiAnimationControllerV2.ScaleObject(_infoBackground,cAnimationTime, false, true);

                EnableInputLock(false);
                ShowInfoPanel(false);

                // Shrinks the content back to the height recorded in GeneratePlayers, removing the
                // cHolderMoveDistance added by SetPlayerInfo.
                StartCoroutine(ProcessContentScaling(true, this._contentSize.y));

                // Moves every holder below the selected row up by the distance SetPlayerInfo moved
                // it down.
                for (var i = _selectedHolderIndex + 1; i < _holders.Count; i++)
                {
                    StartCoroutine(ProcessContentMovement(_holders[i].transform, cHolderMoveDistance, null, true));
                }
            }
        }

        //-----------------------------------
        public void OnPlayerListScrollValueChanged()
        {
            this._parentSubState.SoundController.PlayScrolling();
        }

        //-----------------------------------
        protected override void ResetSceneState()
        {
            base.ResetSceneState();
            // The splash stays up until OnPlayersUpdated or OnRequestFailed hides it.
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);

            // With no cached rival roster, the players of RivalTeamId are requested, and the
            // result reaches OnPlayersUpdated. Otherwise the cached array goes straight there.
            if (this._parentSubState.UserGameDataController.RivalTeamUserPlayers == null)
            {

                this._parentSubState.UserGameDataController.Team.UpdateUserPlayers(this._parentSubState.RivalTeamId, false, OnPlayersUpdated, OnRequestFailed);
            }
            else
            {

                this.OnPlayersUpdated(_parentSubState.UserGameDataController.RivalTeamUserPlayers);
            }
        }

        //-----------------------------------
        private void OnPlayersUpdated(PlayerInfo[] playerInfos)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            // Stored before ResetScene because GeneratePlayers reads _playerInfos for every card.
            _playerInfos = playerInfos;
            ResetScene(StartScene);
        }

        //-----------------------------------
        private void OnRequestFailed(RequestErrorData requestErrorData)
        {
            // On failure the error is shown, the splash hidden and the input lock released; no
            // players are generated.
            _parentSubState.AppTools.MessageBox(requestErrorData.ErrorDescription);
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            EnableInputLock(false);
        }

        //----------------------------------
        private void ResetScene(Action callback = null)
        {
            // Reset without animation, because GeneratePlayers builds the content again from
            // scratch.
            _panelShown = false;

            _contentScrollRect.verticalScrollbar.size = 0;
            _contentScrollRect.vertical = true;
            _contentScrollRect.verticalScrollbar.interactable = true;

            GeneratePlayers();

            // Scrolls to the bottom end (normalized 0) and places the content at local y equal to
            // minus its height; a content 900 high goes to y = -900.
            _contentScrollRect.verticalNormalizedPosition = 0;
            var contentSize = _contentScrollRect.content.sizeDelta;
            _contentScrollRect.content.transform.localPosition = new Vector3(0, -contentSize.y);

            if (callback != null)
            {
                callback();
            }
        }

        //-----------------------------------
        private void StartScene()
        {
            // Input is released before _panel scales in.
            EnableInputLock(false);

            _parentSubState.UiAnimationControllerV2.ScaleObject(_panel, cAnimationTime, true, true);
        }

        //-----------------------------------
        private void ClearContent()
        {
            var holderCount = _playerContent.transform.childCount;

            // Child 0 is destroyed as many times as there were children; DestroyImmediate detaches
            // each one at once, so index 0 always names the next remaining child.
            for (var i = 0; i < holderCount; i++)
            {
                DestroyImmediate(_playerContent.transform.GetChild(0).gameObject);
            }

            _playerContent.transform.localPosition = Vector3.zero;
        }

        //-----------------------------------
        private void ResetInfoPosition()
        {
            // Undoes the reparenting SetPlayerInfo does: the panel and background leave the scroll
            // content, go back under the ScrollRect and return to the positions recorded in
            // GeneratePlayers.
            _infoPanel.transform.SetParent(_contentScrollRect.transform);
            _infoBackground.transform.SetParent(_contentScrollRect.transform);

            _infoPanel.transform.position = (_initialPanelPos);
            _infoBackground.transform.position = (_initialInfoBackgroundPos);
        }

        //-----------------------------------
        private void EndScene(Action callback = null)
        {
            // With a panel open, the background shrinks and ResetInfoPosition runs when it is
            // done. Scrolling is re-enabled, the info fades out, and then _panel scales out.
            if (_panelShown)
            {
                _parentSubState.UiAnimationControllerV2.ScaleObject(
                    _infoBackground,
                    cAnimationTime,
                    false,
                    false,
                    ResetInfoPosition);

                _contentScrollRect.vertical = true;
                _contentScrollRect.verticalScrollbar.interactable = true;

                // ShowInfoPanel runs its callback right after starting the fade, so the scale-out
                // of _panel starts in the same frame as the fade.
                ShowInfoPanel(
                    false,
                    () =>
                    {
                        _parentSubState.UiAnimationControllerV2.ScaleObject(
                            _panel,
                            cAnimationTime,
                            false,
                            true,
                            callback);
                    });
            }
            else
            {
                // Nothing is open, so the info objects go back into place at once and only _panel
                // animates.
                ResetInfoPosition();
                _parentSubState.UiAnimationControllerV2.ScaleObject(
                        _panel,
                        cAnimationTime,
                        false,
                        true,
                        callback);
            }
        }

        //----------------------------------
        private void EnableInputLock(bool enable)
        {
            // When enabled, the fading panel is shown and made the last sibling, so it draws over
            // everything beside it. When disabled, it is hidden and sent to the back.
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

        //-----------------------------------
        private void GeneratePlayers()
        {
            // Fresh lists, so indices in _players start at 0 and match indices in _playerInfos.
            _players = new List<GameObject>();
            _holders = new List<GameObject>();

            var holderCount = _playerContent.transform.childCount;

            for (var i = 0; i < holderCount; i++)
            {
                DestroyImmediate(_playerContent.transform.GetChild(0).gameObject);
            }

            var layout = _playerContent.GetComponent<VerticalLayoutGroup>();
            var playerRect = _playerContent.GetComponent<RectTransform>();
            var refRect = _referenceHolder.GetComponent<RectTransform>();

            // Row count rounds up: 11 players give ceil(11 / 4) = 3 holders.
            var holderAmount =
                Mathf.CeilToInt((float)_parentSubState.UserGameDataController.RivalTeamUserPlayers.Length/cHolderPlayerCount);
            // Row pitch is the reference holder's height plus layout spacing. Example: height 200,
            // spacing 10, vertical padding 20 and 3 rows give 210 * 3 + 20 = 650 for the content
            // height.
            var holderSpacing = refRect.sizeDelta.y + layout.spacing;
            var contentHeight = holderSpacing * holderAmount + layout.padding.vertical;

            var currentsize = playerRect.sizeDelta;
            playerRect.sizeDelta = new Vector2(currentsize.x, contentHeight);

            // The layout group is switched off so the holders keep the positions set by hand below
            // and the offsets the move coroutines give them.
            layout.enabled = false;

            for (var i = 0; i < holderAmount; i++)
            {
                _holders.Add(Instantiate(_referenceHolder));
                _holders[i].transform.SetParent(_playerContent.transform);
                _holders[i].transform.localScale = Vector3.one;
                // Holder i sits at y = -(holderSpacing * i) - padding.top, so row 2 in the example
                // above is at -420 - top padding.
                _holders[i].transform.localPosition = new Vector3(
                    0,
                    -holderSpacing * i - layout.padding.top);

                for (var j = 0; j < cHolderPlayerCount; j++)
                {
                    // Index is row * 4 + column; the last row may be partly filled, so 11 players
                    // leave 3 cards in the third holder.
                    var index = i*cHolderPlayerCount + j;

                    if (index < _playerInfos.Length)
                    {
                        // Cards are appended in index order, so _players[index] is the card of
                        // _playerInfos[index].
                        _players.Add(GeneratePlayerObject(_playerInfos[index], index));
                        _players[index].transform.SetParent(_holders[i].transform);
                        _players[index].transform.localScale = Vector3.one;
                        AssignPlayerAvatarClickEvents(_players[index], index);
                    }
                }
            }

            // Recorded after all holders exist; these sizes and positions are the base state that
            // closing and ResetInfoPosition restore.
            _contentSize = _contentScrollRect.content.sizeDelta;
            _initialInfoBackgroundPos = this._infoBackground.transform.position;
            _initialPanelPos = this._infoPanel.transform.position;
        }

        //-----------------------------------
        private GameObject GeneratePlayerObject(PlayerInfo player, int playerIndex)
        {
            // The reference card is filled first and then cloned, so each clone carries this
            // player's name, spec icon, level fill and level number.
            Helper.Gui.SetTextWithEllipsisByPreferredWith(_referencePlayerName, player.ShortName);
            // The first specialization, as an int, indexes _specs, which must hold a sprite for
            // every value that can occur.
            _referenceSpecImage.sprite = _specs[(int)player.Specializations[0]];
            _referenceLevelFiller.fillAmount = player.ExperienceInfo.CurrentExperiencePercent;
            _referenceLevel.text = Convert.ToString(player.ExperienceInfo.CurrentLevel);

            var playerObject = Instantiate(_referencePlayer);

            var avatarTransform = playerObject.transform.Find(cAvatarImageTransformname);
            var avatarImage = avatarTransform.GetComponent<Image>();

            if (avatarImage != null)
            {
                var avatarUrl = this._playerInfos[playerIndex].AvatarPath;

                // The sprite callback captures this card's avatarImage, so the sprite lands on the
                // right card whenever the download returns, and then it fades in.
                this._parentSubState.UserGameDataController.GetSprite(
                    avatarUrl,
                    (downloadedUrl, sprite) =>
                    {
                        avatarImage.sprite = sprite;
                        this._parentSubState.UiAnimationControllerV2.FadeObject(avatarImage.gameObject,
                            cAnimationTime, 1, false);
                    },
                    null);

                avatarImage.enabled = true;
            }

            // Parented to the content here; GeneratePlayers then moves the card under its holder.
            playerObject.transform.SetParent(_playerContent.transform);
            playerObject.transform.localScale = Vector3.one;

            return playerObject;
        }

        //-----------------------------------
        private void AssignPlayerAvatarClickEvents(GameObject avatarGo, int playerIndex)
        {
            var button = avatarGo.GetComponent<Button>();

            // Assigning a new event drops any listeners the card carried, so a click runs
            // ProcessPlayerClick for this card's own index only.
            var clickEvent = new Button.ButtonClickedEvent();
            
            clickEvent.AddListener(() =>
            {
                ProcessPlayerClick(playerIndex);
            });

            button.onClick = clickEvent;
        }

        //-----------------------------------
        private void ShowInfoPanel(bool show, Action callback = null)
        {
            // Fades the panel's CanvasGroup to 1 or 0. The callback does not wait for the fade; it
            // runs at once.
            var alpha = show ? 1 : 0;
            var canvasGroup = _infoPanel.GetComponent<CanvasGroup>();

            _parentSubState.UiAnimationControllerV2.FadeUiElement(canvasGroup, cAnimationTime, alpha);

            if (callback != null)
            {
                callback();
            }
        }

        //-----------------------------------
        private void ProcessPlayerClick(int index)
        {
            // Input stays locked through the animations; the closing or opening path releases it.
            EnableInputLock(true);
            _parentSubState.SoundController.PlayButtonClickSound();

            // A panel is already open: close it first. Scrolling comes back, the info fades out,
            // the background shrinks, and the lower rows move back up.
            if (_panelShown)
            {
                _contentScrollRect.vertical = true;
                _contentScrollRect.verticalScrollbar.interactable = true;

                _panelShown = false;
                ShowInfoPanel(
                    false,
                    () =>
                    {
                        _parentSubState.UiAnimationControllerV2.ScaleObject(_infoBackground, cAnimationTime, false, false);
                    });

                for (var i = _selectedHolderIndex + 1; i < _holders.Count; i++)
                {
                    StartCoroutine(ProcessContentMovement(_holders[i].transform, cHolderMoveDistance, null, true));
                }

                Action callback = null;

                // A click on another player opens that player after the close; a click on the open
                // player only closes it, and input is released right away.
                if (index != _previousPlayer)
                {
                    callback = () => SetPlayerInfo(index);
                }
                else
                {
                    EnableInputLock(false);
                }

                // When switching, scale is false, so the content keeps its enlarged height while
                // the 0.3 s timer runs, and SetPlayerInfo then sets the height again. When only
                // closing, the content shrinks to the base height.
                StartCoroutine(ProcessContentScaling(callback == null, _contentSize.y, callback));
            }
            else
            {
                // Nothing is open, so the clicked player opens directly.
                SetPlayerInfo(index);
            }
        }

        //-----------------------------------
        private void SetPlayerInfo(int index)
        {
            EnableInputLock(true);

            // Stops scroll inertia so the content does not drift while it moves to the card.
            _contentScrollRect.velocity = Vector2.zero;
            _previousPlayer = index;

            var player = _playerInfos[index];

            _stamina.text = Convert.ToString(player.BodySkills.Stamina);
            _speed.text = Convert.ToString(player.BodySkills.Speed);
            _strength.text = Convert.ToString(player.BodySkills.Power);
            _agility.text = Convert.ToString(player.BodySkills.Agility);
            _roleText.text = player.Specializations[0].ToString();
            _injuriesText.text = player.IsInjured ? cYes : cNo;
            _matchesText.text = Convert.ToString(player.DetailedInfo.Matches);

            // The info objects go back under the ScrollRect at their recorded positions before
            // being placed again.
            _infoPanel.transform.SetParent(_contentScrollRect.transform);
            _infoBackground.transform.SetParent(_contentScrollRect.transform);

            _infoPanel.transform.position = (_initialPanelPos);

            var infoPos = (Vector3)_initialInfoBackgroundPos;
            // Row of the card, e.g. index 9 gives row 2.
            _selectedHolderIndex = index / cHolderPlayerCount;

            // The background's local y is 135 on the last row and 490 on every other row.
            infoPos.y = _selectedHolderIndex == _holders.Count - 1
                ? _backgroundRowPositions[1]
                : _backgroundRowPositions[0];

            _infoBackground.transform.localPosition = infoPos;
            // World-space vertical gap from the card to the background; moving the content by it
            // brings the card up to the background's height.
            var playerHeight = _infoBackground.transform.position.y -_players[index].transform.position.y;

            // Holders below the row move down, opening a gap for the info panel.
            for (var i = _selectedHolderIndex + 1; i < _holders.Count; i++)
            {
                StartCoroutine(ProcessContentMovement(_holders[i].transform, -cHolderMoveDistance, null, true));
            }

            // The content grows by the same distance so that the shifted rows can still be
            // scrolled to.
            _contentScrollRect.content.sizeDelta = new Vector2(
                _contentSize.x,
                _contentSize.y + cHolderMoveDistance);

            // The content moves in world space (local false); the rest of the opening runs once
            // the move is done.
            StartCoroutine(ProcessContentMovement(
                    _contentScrollRect.content,
                    playerHeight,
                    () =>
                    {
                        // The background snaps onto the card, and the player info takes the
                        // row-dependent y chosen above.
                        _infoBackground.transform.position = _players[index].transform.position;
                        _playerInfo.transform.localPosition = new Vector2(0, infoPos.y);

                        _panelShown = true;

                        ShowInfoPanel(
                            true,
                            () =>
                            {
                                // Reparented into the content so the panel scrolls with the cards.
                                // As first sibling the background draws behind the holders.
                                _infoPanel.transform.SetParent(_contentScrollRect.content.transform);
                                _infoBackground.transform.SetParent(_contentScrollRect.content.transform);
                                _infoBackground.transform.SetAsFirstSibling();
                                EnableInputLock(true);

                                // The background scales in, and input is released only when that
                                // finishes.
                                _parentSubState.UiAnimationControllerV2.ScaleObject(_infoBackground, cAnimationTime, true,
                                    false,
                                    () => { EnableInputLock(false);});
                            });
                    },
                    false));
        }

        /// <summary>
        /// Resizes the content linearly from its current size to targetHeight over cMoveTime.
        /// Vector2.Lerp clamps t, so a last timer step past 1 still ends at the target. With scale
        /// false it only waits out the same time before the callback.
        /// </summary>
        private IEnumerator ProcessContentScaling(bool scale, float targetHeight, Action callback = null)
        {
            var currentSize = _contentScrollRect.content.sizeDelta;
            var targetSize = new Vector2(currentSize.x, targetHeight);

            var timer = 0f;

            while (timer < 1)
            {
                timer += Time.deltaTime / cMoveTime;

                if (scale)
                {
                    _contentScrollRect.content.sizeDelta = Vector2.Lerp(currentSize, targetSize, timer);
                }

                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Moves an object vertically by movementDistance over cMoveTime, eased by _movementCurve.
        /// It ends on the target when the curve evaluates to 1 at the last timer value. The
        /// callback runs after the last frame.
        /// </summary>
        private IEnumerator ProcessContentMovement(
            Transform obj,
            float movementDistance,
            Action callback = null,
            bool local = false)
        {
            // The start point is read in the same space (local or world) that the loop writes in.
            var currentPos = local
                ? obj.localPosition
                : obj.position;
            var targetPos = currentPos + new Vector3(0, movementDistance);
            var timer = 0f;

            while (timer < 1)
            {
                timer += Time.deltaTime / cMoveTime;
                var value = _movementCurve.Evaluate(timer);

                if (local)
                {
                    obj.localPosition = Vector3.Lerp(currentPos, targetPos, value);
                }
                else
                {
                    obj.position = Vector3.Lerp(currentPos, targetPos, value);
                }

                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        #endregion
    }
}
