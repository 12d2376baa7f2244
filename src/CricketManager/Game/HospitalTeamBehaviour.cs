/*
 * Shows the user's players on the hospital screen as a grid with four players per row. Each tile
 * has a shortened name, a health state icon, an avatar that loads asynchronously, and a tooltip
 * with fitness and morale. The parent HospitalTeamState supplies the player array and the
 * services. ResetSceneState rebuilds the grid and then calls StartScene, which animates the panel
 * in and runs the hospital tutorial on a first visit. Clicking a tile picks a healing type from
 * that player's numbers and switches to the slot sub-scene, while FinishScene scales the panel out
 * and destroys every tile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class HospitalTeamBehaviour : CricketSceneBehaviour
    {
        /// <summary>
        /// Filled with a player's fitness and then morale, so 20 and 30 give "Fitness – 20 %" and
        /// "Morale – 30 %" on two lines.
        /// </summary>
        private const string cTooltipFormat = "Fitness – {0} %\nMorale – {1} %";
        private const float cAnimationTime = 0.1f;
        private const int cHolderPlayerCount = 4;
        /// <summary>
        /// Threshold for the state icon; a value of exactly 80 counts as healthy.
        /// </summary>
        private const int cHealthLimit = 80;
        private const string cAvatarImageTransfromName = "Avatar image";

        [SerializeField] private GameObject _fadingPanel;
        [SerializeField] private GameObject _panel;
        /// <summary>
        /// _referencePlayer and _referenceHolder are templates cloned with Instantiate.
        /// _referencePlayerName and _referencePlayerState are rewritten before each clone, so the
        /// copy carries that player's name and icon.
        /// </summary>
        [SerializeField] private GameObject _referencePlayer;
        [SerializeField] private GameObject _referenceHolder;
        [SerializeField] private Text _referencePlayerName;
        [SerializeField] private Image _referencePlayerState;
        [SerializeField] private GameObject _playerContent;
        [SerializeField] private ScrollRect _contentScrollRect;
        [SerializeField] private Image _playerAvatar;
        [SerializeField] private Sprite[] _playerStateSprites;

        private List<GameObject> _players = new List<GameObject>();
        private List<GameObject> _holders = new List<GameObject>();
        /// <summary>
        /// Avatar images handed to asynchronous sprite loads; ClearContent releases their sprites.
        /// </summary>
        private List<Image> _loadedImages = new List<Image>();
        private HospitalTeamState _parentSubState;
        private bool _isOnTutorial;

        public override void FinishScene(Action callback)
        {
            EndScene(callback);
        }

        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();

            _parentSubState = GetParentState<HospitalTeamState>();

            // Check if tutorial is not played yet
            _isOnTutorial = !_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Hospital].IsTutorialPlayed;

            // Change first player stats
            if (_isOnTutorial)
            {
                // Overwrites the first loaded player's values with two numbers under 80, which
                // give the lowest state icon. Because 30 > 20, clicking this player leads to the
                // morale tab.
                _parentSubState.Players[0].Fitness = 20;
                _parentSubState.Players[0].Moral = 30;
            }
        }

        public void OnPlayerListScrollValueChanged()
        {
            _parentSubState.SoundController.PlayScrolling();
        }

        protected override void ResetSceneState()
        {
            base.ResetSceneState();
            // Rebuilds the grid and passes StartScene as the callback, so the scene starts
            // straight after the rebuild.
            ResetScene(StartScene);
        }

        private void ResetScene(Action callback = null)
        {
            // The scrollbar and scrolling are reset before the content is regenerated.
            _contentScrollRect.verticalScrollbar.size = 0f;
            _contentScrollRect.vertical = true;
            _contentScrollRect.verticalScrollbar.interactable = true;

            GeneratePlayers();

            _contentScrollRect.verticalNormalizedPosition = 0f;

            // Read after GeneratePlayers, so this is the height computed there for the new row
            // count.
            Vector2 contentSize = _contentScrollRect.content.sizeDelta;

            _contentScrollRect.content.transform.localPosition = new Vector3(0f, -contentSize.y);

            if (callback != null)
            {
                callback();
            }
        }

        private void StartScene()
        {
            // Hides the fading panel and moves it back, so taps reach the grid.
            EnableInputLock(false);

            _parentSubState.UiAnimationControllerV2.ScaleObject(_panel, cAnimationTime, true, true, null);

            // For players who have not played the tutorial yet
            if (!_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Hospital].IsTutorialPlayed)
            {
                // Popup arguments: the tutorial id, an index of 0, the first row, the first tile,
                // and the first child of the main tab's second toggle. When the popup reports
                // back, ProcessPlayerClick(0) continues with the first player.
                object[] tutorialPopupArgs =
                {
                    ETutorialState.Hospital,
                    0,
                    _holders[0],
                    _players[0],
                    _parentSubState.MainToggleTab.ToggleGameObjects[1].transform.GetChild(0).gameObject
                };

                _parentSubState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, type =>
                    {
                        ProcessPlayerClick(0);
                    },
                    string.Empty, string.Empty, tutorialPopupArgs);
            }

            AppRoot.LogScreen("Hospital_players");
        }

        private void ClearContent()
        {
            // The count is taken before the loop because each DestroyImmediate removes a child at
            // once, so GetChild(0) is always the next remaining one.
            int playerContentChildCount = _playerContent.transform.childCount;

            // Destroy avatars
            for (int i = 0; i < _loadedImages.Count; i++)
            {
                // Sprite references are released on every image recorded in _loadedImages before
                // the tiles are destroyed.
                _loadedImages[i].sprite = null;
            }

            for (int i = 0; i < playerContentChildCount; i++)
            {
                DestroyImmediate(_playerContent.transform.GetChild(0).gameObject);
            }

            _playerContent.transform.localPosition = Vector3.zero;
            _playerAvatar.sprite = null;
        }


        private void EndScene(Action callback = null)
        {
            // The scale-out animation starts with the caller's callback, and the tiles are
            // destroyed right after without waiting for it.
            _parentSubState.UiAnimationControllerV2.ScaleObject(_panel, cAnimationTime, false, true, callback);
            ClearContent();
        }

        // ================================================================================
        #region UI INPUT LOCK

        private void EnableInputLock(bool enable)
        {
            // While active, the panel is made the last sibling so it draws over the rest of the UI
            // and catches input. When disabled it becomes the first sibling.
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


        // ================================================================================
        #region PLAYER CONTENT GENERATION


        private void GeneratePlayers()
        {
            // New lists, so an index in _players lines up with the same index in Players as tiles
            // are added in order.
            _players = new List<GameObject>();
            _holders = new List<GameObject>();

            int playerContentChildCount = _playerContent.transform.childCount;

            for (int i = 0; i < playerContentChildCount; i++)
            {
                DestroyImmediate(_playerContent.transform.GetChild(0).gameObject);
            }

            VerticalLayoutGroup contentLayout = _playerContent.GetComponent<VerticalLayoutGroup>();
            RectTransform contentRect = _playerContent.GetComponent<RectTransform>();
            RectTransform holderRect = _referenceHolder.GetComponent<RectTransform>();

            // Rows are rounded up, so 10 players give 10 / 4 = 2.5, which becomes 3 rows.
            int rowsCount = Mathf.CeilToInt((float) _parentSubState.UserGameDataController.UserPlayers.Length / cHolderPlayerCount);
            float rowTotalHeight = holderRect.sizeDelta.y + contentLayout.spacing;
            // Example: a 200-high holder with spacing 20 gives 220 per row; 3 rows plus 40 of
            // vertical padding give a content height of 700.
            float contentTotalHeight = rowTotalHeight * rowsCount + contentLayout.padding.vertical;

            contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, contentTotalHeight);
            // The layout group is turned off so it does not override the positions set by hand
            // below.
            contentLayout.enabled = false;

            // Generate holders
            for (int i = 0; i < rowsCount; i++)
            {
                _holders.Add(Instantiate(_referenceHolder));
                _holders[i].transform.SetParent(_playerContent.transform);
                _holders[i].transform.localScale = Vector3.one;
                // Row i sits rowTotalHeight * i below the top padding; with 220 per row, row 2 is
                // at -440 - top.
                _holders[i].transform.localPosition = new Vector3(0.0f, -(rowTotalHeight * i) - contentLayout.padding.top);

                for (int j = 0; j < cHolderPlayerCount; j++)
                {
                    // Row-major index, so row 1, slot 2 is player 6.
                    int playerIndex = (i * cHolderPlayerCount) + j;

                    // The last row may be only partly filled.
                    if (playerIndex < _parentSubState.Players.Length)
                    {
                        _players.Add(GeneratePlayerObject(_parentSubState.Players[playerIndex], j));
                        // _players[playerIndex] exists because exactly one tile has been added for
                        // each earlier index.
                        _players[playerIndex].transform.SetParent(_holders[i].transform);
                        _players[playerIndex].transform.localScale = Vector3.one;
                        AssignPlayerAvatarClickEvents(_players[playerIndex], playerIndex);
                    }
                }
            }
        }

        // ================================================================================

        private GameObject GeneratePlayerObject(HospitalPlayerInfo player, int playerIndex)
        {
            // Name
            Helper.Gui.SetTextWithEllipsisByPreferredWith(_referencePlayerName, player.ShortName);

            // State icon
            if (player.Fitness >= cHealthLimit && player.Moral >= cHealthLimit)
            {
                // Both values at least 80.
                _referencePlayerState.sprite = _playerStateSprites[0];
            }
            else if (player.Fitness < cHealthLimit && player.Moral < cHealthLimit)
            {
                // Both values under 80.
                _referencePlayerState.sprite = _playerStateSprites[2];
            }
            else if (player.Fitness < cHealthLimit || player.Moral < cHealthLimit)
            {
                // Exactly one value under 80, for example fitness 85 and morale 60.
                _referencePlayerState.sprite = _playerStateSprites[1];
            }

            // Avatar
            _playerAvatar.enabled = true;

            // Cloned after the template's name and icon were set above.
            GameObject playerGameObject = Instantiate(_referencePlayer);
            Transform avatarObject = playerGameObject.transform.Find(cAvatarImageTransfromName);

            if (avatarObject != null)
            {
                // The avatar is found by child name; a clone without that child gets no avatar
                // load.
                var image = avatarObject.GetComponent<Image>();
                _loadedImages.Add(image);
                _parentSubState.UserGameDataController.GetSprite(
                    player.AvatarUrl,
                    (s, sprite) =>
                    {
                        // Unity's == null is true for a destroyed component, so a sprite that
                        // arrives after its tile was destroyed is dropped.
                        if (image == null) return;
                        image.sprite = sprite;
                        _parentSubState.UiAnimationControllerBase.FadeObject(image.gameObject, cAnimationTime, 1f);
                    });
            }

            // Parented to the content for now; GeneratePlayers then moves the tile into its row.
            playerGameObject.transform.SetParent(_playerContent.transform);
            playerGameObject.transform.localScale = Vector3.one;

            return playerGameObject;
        }

        // ================================================================================

        private void AssignPlayerAvatarClickEvents(GameObject avatarGo, int playerIndex)
        {
            var player = _parentSubState.Players[playerIndex];
            TooltipButton tooltipButton = avatarGo.GetComponent<TooltipButton>();
            // Uses the values at build time, including the tutorial's overridden ones.
            tooltipButton.TooltipText = string.Format(cTooltipFormat, player.Fitness, player.Moral);

            // A fresh event replaces whatever listeners the clone carried from the template.
            Button.ButtonClickedEvent onClick = new Button.ButtonClickedEvent();
            onClick.AddListener(() =>
            {
                int j = playerIndex;
                ProcessPlayerClick(j);
            });

            tooltipButton.onClick = onClick;
        }

        private void ProcessPlayerClick(int index)
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            var player = _parentSubState.Players[index];
            // Morale is chosen only when morale is strictly greater; ties go to fitness, so 40/40
            // gives Fitness.
            var healingType = player.Moral > player.Fitness ? EHealingType.Morale : EHealingType.Fitness;

            _parentSubState.SetHealingType(healingType);
            // Tab 1 is set for morale and tab 2 for fitness, then HospitalSlots opens with the
            // chosen type.
            _parentSubState.ToggleSetter(healingType == EHealingType.Morale ? 1 : 2);
            _parentSubState.SubSceneSwitcher.SwitchToScene("HospitalSlots", healingType);
        }


        #endregion
    }
}
