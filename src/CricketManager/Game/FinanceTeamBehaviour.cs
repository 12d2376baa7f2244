/*
 * Runs a finance screen that lists the user's players in rows of four. Expanding one player shows
 * their stats and a salary slider, and the changed salary is sent to the user finance service when
 * the panel closes. FinanceTeamState hands itself over through InitializeParentState, and every
 * later enable of the object waits for that state before ResetScene builds salary records and row
 * objects and StartScene scales the panel in. Opening a player slides the rows below it down and
 * grows the scroll content, and closing reverses both. A fading panel blocks input during these
 * animations, while _panelShown and _selectedPlayer track the open player.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace CricketManager.Game{
    public class FinanceTeamBehaviour : UIScrollingSceneBehaviour, ISceneFinisher{

        private const string cYes = "Yes";
        private const string cNo = "No";

        /// <summary>
        /// cAnimationTime is the scale and fade duration; cMoveTime is the length in seconds of one
        /// slide or resize coroutine, whose timer grows by deltaTime / cMoveTime until it reaches
        /// 1.
        /// </summary>
        private const float cAnimationTime = 0.1f;
        private const float cMoveTime = 0.3f;
        /// <summary>
        /// A player's row is index / cHolderPlayerCount, so player 9 sits in row 2.
        /// </summary>
        private const int cHolderPlayerCount = 4;
        /// <summary>
        /// Rows after the selected one move down by this much when a player opens and back up on
        /// close, and the content height grows by the same amount while open.
        /// </summary>
        private const float cHolderMoveDistance = 776f;

        [SerializeField] private CanvasScaler _canvasScaler;
        [SerializeField] private GameObject _fadingPanel;
        [SerializeField] private GameObject _panel;
        [SerializeField] private GameObject _playerInfo;
        [SerializeField] private GameObject _referencePlayer;
        [SerializeField] private GameObject _referenceHolder;
        [SerializeField] private Text _referencePlayerName;
        [SerializeField] private SceneSpecializationItem _referencePlayerSpec;
        [SerializeField] private Image _referencePlayerAvatar;
        [SerializeField] private Text _referencePlayerLevel;
        [SerializeField] private Image _referenceFillAmount;
        [SerializeField] private GameObject _playerContent;
        [SerializeField] private Text _health;
        [SerializeField] private Text _strength;
        [SerializeField] private Text _speed;
        [SerializeField] private Text _agility;
        [SerializeField] private GameObject _infoPanel;
        [SerializeField] private GameObject _infoBackground;
        [SerializeField] private ScrollRect _contentScrollRect;
        [SerializeField] private AnimationCurve _movementCurve;
        [SerializeField] private Text _playerIncomeText;
        [SerializeField] private ExtendedSlider _salarySlider;
        [SerializeField] private Text _teamSalary;
        [SerializeField] private Text _roleText;
        [SerializeField] private Text _ratingText;
        [SerializeField] private Text _injuriesText;
        [SerializeField] private SoftMask _softMask;

        /// <summary>
        /// Only the first entry is read: it is the local y given to the info background when a
        /// player opens.
        /// </summary>
        private readonly float[] _backgroundRowPositions = new[]{430f, 135f};
        private readonly Vector2 _referenceResolution = new Vector2(2048, 1536);

        private FinanceTeamState _parentSubState;

        private List<GameObject> _players = new List<GameObject>();
        private List<GameObject> _holders = new List<GameObject>();
        /// <summary>
        /// Index of the last opened player, -1 until one is opened; ProcessPlayerClick compares
        /// against it to decide whether to open a different player after closing.
        /// </summary>
        private int _previousPlayer = -1;
        /// <summary>
        /// Set only in OnStart, so an OnEnable that comes before it makes SceneStarter exit at
        /// once.
        /// </summary>
        private bool _sceneStarted;
        private bool _panelShown;
        private int _totalSalary;
        /// <summary>
        /// One record per user player, rebuilt on every ResetScene in the same order as _players,
        /// so both lists share an index.
        /// </summary>
        private FinanceSalaryItem[] _playersData;
        /// <summary>
        /// Content size captured once the rows are built; Close shrinks back to this height and
        /// SetPlayerInfo grows it by cHolderMoveDistance.
        /// </summary>
        private Vector2 _contentSize;
        private Vector2 _initialInfoBackgroundPos;
        private Vector2 _initialPanelPos;
        private FinanceSalaryItem _selectedPlayer;
        private int _selectedHolderIndex;

        /// <summary>
        /// Plays the closing animation and passes callback on to the final panel scale-out.
        /// </summary>
        public void FinishScene(System.Action callback){
            EndScene(callback);
        }
        
        /// <summary>
        /// SceneStarter waits until this has been called.
        /// </summary>
        public void InitializeParentState(FinanceTeamState parentState){
            _parentSubState = parentState;
        }

        public override void OnStart(){
            base.OnStart();
            _sceneStarted = true;
            // The object is hidden here; the screen is built and shown on its next activation
            // through OnEnable.
            gameObject.SetActive(false);
        }

        public void OnEnable(){
            StartCoroutine(SceneStarter());
        }
        
        /// <summary>
        /// Writes the rounded slider value straight into the player's salary so the team total
        /// includes it; no request is sent until the panel closes. It reads _selectedPlayer, which
        /// OpenPlayerInfoWindow sets.
        /// </summary>
        public void OnSalaryChanged(){
            _selectedPlayer.Player.Salary = Mathf.RoundToInt(_salarySlider.value);
            _playerIncomeText.text = StringHelper.ConvertToDotFormat(_salarySlider.value);
            _teamSalary.text = StringHelper.ConvertToDotFormat(GetTotalSalary());
        }

        /// <summary>
        /// Only acts while a player panel is open: it sends the salary if it differs from the last
        /// confirmed one, then closes without opening anyone else.
        /// </summary>
        public void OnLockPanelClicked(){
            _parentSubState.SoundController.PlayButtonClickSound();

            if (_panelShown){
                if (_selectedPlayer != null && _selectedPlayer.Player.Salary != _selectedPlayer.PreviousSalary){
                    ChangePlayerSalary(_selectedPlayer);
                }

                Close(null);
                _selectedPlayer = null;
            }
        }
        
        public void OnPlayerListScrollValueChanged(){
            _parentSubState.SoundController.PlayScrolling();
        }

        /// <summary>
        /// Runs on every enable once OnStart has happened; it waits frame by frame for the parent
        /// state and its animation controller, because ResetScene and StartScene use both.
        /// </summary>
        private IEnumerator SceneStarter(){
            if (!_sceneStarted){
                yield break;
            }

            while (_parentSubState == null || _parentSubState.UiAnimationController == null){
                yield return null;
            }

            ResetScene(StartScene);
        }

        /// <summary>
        /// The smaller ratio makes the canvas fit both dimensions: a 2048x768 screen gives
        /// min(768/1536, 2048/2048) = 0.5.
        /// </summary>
        private void AdaptScaleCanvas(){
            float heightRatio = Screen.height / _referenceResolution.y;
            float widthRatio = Screen.width / _referenceResolution.x;
            float modifier = Mathf.Min(heightRatio, widthRatio);
            _canvasScaler.scaleFactor = modifier;
        }
        
        /// <summary>
        /// Rebuilds everything from current user data: salary records, team total, rows and scroll
        /// state. The callback runs synchronously at the end.
        /// </summary>
        private void ResetScene(System.Action callback = null){
            AdaptScaleCanvas();
            _panelShown = false;
            _contentScrollRect.verticalScrollbar.size = 0;
            _contentScrollRect.vertical = true;
            _contentScrollRect.verticalScrollbar.interactable = true;

            _playersData = new FinanceSalaryItem[_parentSubState.UserGameDataController.UserPlayers.Length];
            for (int i = 0; i < _playersData.Length; i++){
                _playersData[i] = new FinanceSalaryItem();
                _playersData[i].Player = _parentSubState.UserGameDataController.UserPlayers[i];
                // PreviousSalary holds the starting value and later the last confirmed one; a
                // closing panel compares it with Player.Salary to decide whether to send a
                // request.
                _playersData[i].PreviousSalary = _playersData[i].Player.Salary;
            }

            _totalSalary = GetTotalSalary();
            _teamSalary.text = StringHelper.ConvertToDotFormat(_totalSalary);

            GeneratePlayers();

            _contentScrollRect.verticalNormalizedPosition = 0f;
            Vector2 contentSize = _contentScrollRect.content.sizeDelta;
            _contentScrollRect.content.transform.localPosition = new Vector3(-contentSize.x / 2, -contentSize.y);
            if (callback != null){
                callback();
            }
        }

        /// <summary>
        /// Sums the current Player.Salary values, including slider edits not yet sent; an empty
        /// list gives 0.
        /// </summary>
        private int GetTotalSalary(){
            int totalSalary = 0;
            foreach (var player in _playersData){
                totalSalary += player.Player.Salary;
            }

            return totalSalary;
        }

        /// <summary>
        /// Unlocks input and scales the panel in. If the Finance tutorial has not been played, a
        /// popup gets player 0's row, the info panel, the income text and two actions that open
        /// player 0, and closing it calls SceneSwitcher(2). This indexes _players[0], so at least
        /// one player is needed for the tutorial.
        /// </summary>
        private void StartScene(){
            EnableInputLock(false);
            _parentSubState.UiAnimationController.ScaleObject(_panel, cAnimationTime, true, true, OnPanelScaled);

            if (!_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Finance].IsTutorialPlayed){
                var args = new object[]{
                    ETutorialState.Finance,
                    1,
                    _players[0],
                    _infoPanel,
                    _playerIncomeText.gameObject,
                    (System.Action) (() => ProcessPlayerClick(0)),
                    (System.Action) (() => ProcessPlayerClick(0))
                };

                _parentSubState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, type =>{
                    _parentSubState.SceneSwitcher(2);
                }, string.Empty, string.Empty, args);
            }

            AppRoot.LogScreen("Finance_team_screen");
        }

        private void OnPanelScaled(){
            _softMask.SetMaskComponents();
        }
        
        /// <summary>
        /// With a player open, it hides the info background, re-enables scrolling and fades the
        /// info panel before scaling the main panel out; otherwise it only scales the panel out.
        /// ResetInfoPosition runs immediately, not after the animations.
        /// </summary>
        private void EndScene(System.Action callback = null){
            if (_panelShown){
                _parentSubState.UiAnimationController.ScaleObject(_infoBackground, cAnimationTime, false, true);
                _contentScrollRect.vertical = true;
                _contentScrollRect.verticalScrollbar.interactable = true;
                ShowInfoPanel(false, () =>{
                    _parentSubState.UiAnimationController.ScaleObject(_panel, cAnimationTime, false, false, callback);
                });
            }
            else{
                _parentSubState.UiAnimationController.ScaleObject(_panel, cAnimationTime, false, true, callback);
            }

            ResetInfoPosition();
        }

        /// <summary>
        /// The fading panel acts as the input blocker: as last sibling it is drawn on top and
        /// catches clicks, and when disabled it goes back to first sibling.
        /// </summary>
        private void EnableInputLock(bool enable){
            _fadingPanel.SetActive(enable);

            if (enable){
                _fadingPanel.transform.SetAsLastSibling();
            }
            else{
                _fadingPanel.transform.SetAsFirstSibling();
            }
        }

        /// <summary>
        /// Repeatedly destroys child 0 with DestroyImmediate, so the child count shrinks at once
        /// and the loop clears every old row. It then sizes the content for ceil(n / 4) rows: 10
        /// players give 3 rows, and with row height 200, spacing 20 and 20 vertical padding, height
        /// = 220 * 3 + 20 = 680, while row i sits at y = -220 * i - padding.top.
        /// </summary>
        private void GeneratePlayers(){
            _players = new List<GameObject>();
            _holders = new List<GameObject>();

            int playerCount = _playerContent.transform.childCount;
            for (int i = 0; i < playerCount; i++){
                Object.DestroyImmediate(_playerContent.transform.GetChild(0).gameObject);
            }

            VerticalLayoutGroup layoutGroup = _playerContent.GetComponent<VerticalLayoutGroup>();
            RectTransform contentRectTransform = _playerContent.GetComponent<RectTransform>();
            RectTransform refRectTransform = _referenceHolder.GetComponent<RectTransform>();

            int holderCount = Mathf.CeilToInt(_playersData.Length / (float) cHolderPlayerCount);
            float holderOffset = refRectTransform.sizeDelta.y + layoutGroup.spacing;
            float contentHeight = holderOffset * holderCount + layoutGroup.padding.vertical;

            Vector2 sizeDelta = contentRectTransform.sizeDelta;
            contentRectTransform.sizeDelta = new Vector2(sizeDelta.x, contentHeight);
            // The layout group is turned off so it does not override the hand-set row positions or
            // the coroutine moves later.
            layoutGroup.enabled = false;
            int holderAmount = Mathf.CeilToInt(_playersData.Length / (float) cHolderPlayerCount);
            for (int i = 0; i < holderAmount; i++){
                _holders.Add(Instantiate(_referenceHolder));
                _holders[i].transform.SetParent(_playerContent.transform);
                _holders[i].transform.localScale = Vector3.one;
                _holders[i].transform.localPosition = new Vector3(0, -holderOffset * i - layoutGroup.padding.top);
                for (int j = 0; j < cHolderPlayerCount; j++){
                    int count = i * cHolderPlayerCount + j;
                    if (count < _playersData.Length){
                        _players.Add(GeneratePlayerObject(_playersData[count].Player));
                        // count equals the new element's index in _players because players are
                        // added in order.
                        _players[count].transform.SetParent(_holders[i].transform);
                        _players[count].transform.localScale = Vector3.one;
                        AssignPlayerAvatarClickEvents(_players[count], count);
                    }
                }
            }

            _contentSize = _contentScrollRect.content.sizeDelta;
            // World positions of the info panel and background, restored by ResetInfoPosition and
            // reused by SetPlayerInfo.
            _initialInfoBackgroundPos = _infoBackground.transform.position;
            _initialPanelPos = _infoPanel.transform.position;
        }

        /// <summary>
        /// Takes the info panel and background back out of the scrolling content into the scroll
        /// rect and restores their captured world positions.
        /// </summary>
        private void ResetInfoPosition(){
            _infoPanel.transform.SetParent(_contentScrollRect.transform);
            _infoBackground.transform.SetParent(_contentScrollRect.transform);
            _infoPanel.transform.position = _initialPanelPos;
            _infoBackground.transform.position = _initialInfoBackgroundPos;
        }

        /// <summary>
        /// Fills the shared template row and clones it, so each clone keeps the values set just
        /// before Instantiate. The avatar is set on the clone's own image once it loads.
        /// </summary>
        private GameObject GeneratePlayerObject(PlayerInfo player){
            Helper.Gui.SetTextWithEllipsisByPreferredWith(_referencePlayerName, player.ShortName);
            _referencePlayerLevel.text = System.Convert.ToString(player.Level);
            _referenceFillAmount.fillAmount = player.ExperienceInfo.CurrentExperiencePercent;
            
            _referencePlayerAvatar.enabled = true;
            _referencePlayerSpec.SetSpecialization(player.Specializations[0]);

            GameObject playerGo = Instantiate(_referencePlayer);
            // Finds the clone's avatar by the template avatar's index among all Image components,
            // inactive ones included, since Instantiate keeps hierarchy order; if the template
            // avatar is not found, the template image itself is used.
            int avatarIndex = System.Array.IndexOf(_referencePlayer.GetComponentsInChildren<Image>(true), _referencePlayerAvatar);
            Image avatarImage = avatarIndex < 0 ? _referencePlayerAvatar : playerGo.GetComponentsInChildren<Image>(true)[avatarIndex];
            // The sprite is assigned whenever GetSprite invokes this callback, which can be after
            // the row is shown.
            _parentSubState.UserGameDataController.GetSprite(player.AvatarPath, (url, avatarSprite) =>{
                avatarImage.sprite = avatarSprite;
            });
            playerGo.transform.SetParent(_playerContent.transform);
            playerGo.transform.localScale = Vector3.one;
            return playerGo;
        }

        /// <summary>
        /// Replaces the whole onClick event, so this listener is the only one; each call captures
        /// its own playerIndex.
        /// </summary>
        private void AssignPlayerAvatarClickEvents(GameObject avatarGo, int playerIndex){
            Button avatarButton = avatarGo.GetComponent<Button>();
            Button.ButtonClickedEvent clickEvent = new Button.ButtonClickedEvent();
            clickEvent.AddListener(() => ProcessPlayerClick(playerIndex));
            avatarButton.onClick = clickEvent;
        }

        /// <summary>
        /// Turns raycast blocking off when hiding so a transparent panel takes no clicks. The
        /// callback runs right after the fade starts, not when it ends.
        /// </summary>
        private void ShowInfoPanel(bool show, System.Action callback = null){
            _infoPanel.SetActive(true);

            float targetAlpha = show
                ? 1f
                : 0f;

            var canvasGroup = _infoPanel.GetComponent<CanvasGroup>();
            canvasGroup.blocksRaycasts = show;
            _parentSubState.UiAnimationController.FadeUiElement(canvasGroup, cAnimationTime, targetAlpha, null);
            if (callback != null){
                callback();
            }
        }

        /// <summary>
        /// Locks input, hides the info panel and background and slides later rows back up. With no
        /// callback, the content shrinks to _contentSize.y; with a callback, the height is not
        /// animated, and the callback opens the next player after cMoveTime. ProcessContentScaling
        /// releases the lock at its end.
        /// </summary>
        private void Close(System.Action callback){
            EnableInputLock(true);
            _contentScrollRect.vertical = true;
            _contentScrollRect.verticalScrollbar.interactable = true;
            _panelShown = false;
            ShowInfoPanel(false, () =>{
                _parentSubState.UiAnimationController.ScaleObject(_infoBackground, cAnimationTime, false, true);
            });

            for (int i = _selectedHolderIndex + 1; i < _holders.Count; i++){
                StartCoroutine(ProcessContentMovement(_holders[i].transform, cHolderMoveDistance, null, true));
            }

            StartCoroutine(ProcessContentScaling(callback == null, _contentSize.y, callback));
        }

        /// <summary>
        /// Marks the record pending and stores the value being sent. On success that value becomes
        /// PreviousSalary; on failure the salary is reverted.
        /// </summary>
        private void ChangePlayerSalary(FinanceSalaryItem player, System.Action onSuccess = null){
            player.IsPending = true;
            player.PendingSalary = player.Player.Salary;
            _parentSubState.UserGameDataController.UserFinance.ChangePlayerSalary(player.Player.PlayerId, player.Player.Salary,
                data => OnSalaryChangeSuccess(player, onSuccess),
                data => OnSalaryChangeFailure(player, data));
        }

        private void OnSalaryChangeSuccess(FinanceSalaryItem item, System.Action callback){
            item.IsPending = false;
            item.IsSuccess = true;
            item.PreviousSalary = item.PendingSalary;
            Helper.Callback.Invoke(callback);
        }

        /// <summary>
        /// Restores the last confirmed salary, recomputes the displayed team total and shows the
        /// request's error description in a red notification.
        /// </summary>
        private void OnSalaryChangeFailure(FinanceSalaryItem item, RequestErrorData errorData){
            item.IsPending = false;
            item.IsSuccess = false;
            item.Player.Salary = item.PreviousSalary;
            _teamSalary.text = StringHelper.ConvertToDotFormat(GetTotalSalary());
            _parentSubState.PopupController.ShowMessageBox(ENotificationType.NotificationPopup, type =>{},
                errorData.ErrorDescription, string.Empty, NotificationPopupBehaviour.EPopupColor.Red);
        }

        /// <summary>
        /// While a panel is open, it sends any changed salary and closes; it reopens only for a
        /// different index, so clicking the open player again just closes it. Otherwise it opens
        /// directly.
        /// </summary>
        private void ProcessPlayerClick(int index){
            _parentSubState.SoundController.PlayButtonClickSound();

            if (_panelShown){
                System.Action onComplete = null;
                if (index != _previousPlayer){
                    onComplete = () => OpenPlayerInfoWindow(index);
                }

                if (_selectedPlayer != null && _selectedPlayer.Player.Salary != _selectedPlayer.PreviousSalary){
                    ChangePlayerSalary(_selectedPlayer);
                }
                
                Close(onComplete);
            }
            else{
                OpenPlayerInfoWindow(index);
            }
        }

        /// <summary>
        /// Input stays locked until the info background finishes scaling in inside SetPlayerInfo.
        /// _selectedPlayer is set first, so OnSalaryChanged edits this player if the slider
        /// assignment triggers it.
        /// </summary>
        private void OpenPlayerInfoWindow(int index){
            EnableInputLock(true);
            _selectedPlayer = _playersData[index];
            SetPlayerInfo(index);
        }

        private void SetPlayerInfo(int index){
            // Stops scroll inertia so it does not fight the content movement below.
            _contentScrollRect.velocity = Vector2.zero;
            _previousPlayer = index;
            PlayerInfo player = _playersData[index].Player;
            _health.text = System.Convert.ToString(player.BodySkills.Health);
            _speed.text = System.Convert.ToString(player.BodySkills.Speed);
            _strength.text = System.Convert.ToString(player.BodySkills.Power);
            _agility.text = System.Convert.ToString(player.BodySkills.Agility);
            _playerIncomeText.text = StringHelper.ConvertToDotFormat(player.Salary);
            _salarySlider.value = player.Salary;
            _roleText.text = player.Specializations[0].ToString();
            _injuriesText.text = player.IsInjured
                ? cYes
                : cNo;
            _ratingText.text = System.Convert.ToString(player.DetailedInfo.Matches);
            _infoPanel.transform.SetParent(_contentScrollRect.transform);
            _infoBackground.transform.SetParent(_contentScrollRect.transform);
            _infoPanel.transform.position = _initialPanelPos;
            Vector3 infoPos = _initialInfoBackgroundPos;
            // For index 5 this is row 1, so rows 2 and later are pushed down.
            _selectedHolderIndex = index / cHolderPlayerCount;
            infoPos.y = _backgroundRowPositions[0];
            _infoBackground.transform.localPosition = infoPos;
            // Vertical world distance from the background's row position to the selected player;
            // moving the content by it brings the player's row level with the background.
            float diff = _infoBackground.transform.position.y - _players[index].transform.position.y;
            for (int i = _selectedHolderIndex + 1; i < _holders.Count; i++){
                StartCoroutine(ProcessContentMovement(_holders[i].transform, -cHolderMoveDistance, null, true));
            }

            // Grows the content by the push distance so the displaced rows stay reachable by
            // scrolling.
            _contentScrollRect.content.sizeDelta = new Vector2(_contentSize.x, _contentSize.y + cHolderMoveDistance);
            // Once the content arrives, the background snaps onto the player and the panel shows.
            // Both are then parented into the content so they scroll with it, and the background
            // goes behind the rows, scales in and releases the input lock.
            StartCoroutine(ProcessContentMovement(_contentScrollRect.content, diff, () =>{
                _infoBackground.transform.position = _players[index].transform.position;
                _playerInfo.transform.localPosition = new Vector2(0, infoPos.y);
                _panelShown = true;
                ShowInfoPanel(true, () =>{
                    _infoPanel.transform.SetParent(_contentScrollRect.content.transform);
                    _infoBackground.transform.SetParent(_contentScrollRect.content.transform);
                    _infoBackground.transform.SetAsFirstSibling();
                    _parentSubState.UiAnimationController.ScaleObject(_infoBackground, cAnimationTime, true, true, () =>{
                        EnableInputLock(false);
                    });
                });
            }));
        }

        /// <summary>
        /// Resizes linearly over cMoveTime; when scale is false it only waits the same time. Either
        /// way it unlocks input and then runs the callback.
        /// </summary>
        private IEnumerator ProcessContentScaling(bool scale, float targetHeight, System.Action callback = null){
            var currentSize = _contentScrollRect.content.sizeDelta;
            var targetSize = new Vector2(currentSize.x, targetHeight);
            var timer = 0f;
            while (timer < 1f){
                timer += Time.deltaTime / cMoveTime;
                if (scale){
                    _contentScrollRect.content.sizeDelta = Vector2.Lerp(currentSize, targetSize, timer);
                }

                yield return null;
            }

            EnableInputLock(false);
            if (callback != null){
                callback();
            }
        }

        /// <summary>
        /// Moves obj vertically by movementDistance over cMoveTime, eased by _movementCurve, in
        /// local or world space. It runs the callback and then unlocks input, so each of several
        /// parallel row moves releases the lock as it finishes.
        /// </summary>
        private IEnumerator ProcessContentMovement(Transform obj, float movementDistance, System.Action callback = null, bool local = false){
            var currentPos = local
                ? obj.localPosition
                : obj.position;
            Vector3 targetPos = currentPos + new Vector3(0, movementDistance, 0);
            float timer = 0f;
            while (timer < 1f){
                timer += Time.deltaTime / cMoveTime;
                float value = _movementCurve.Evaluate(timer);

                if (local){
                    obj.localPosition = Vector3.Lerp(currentPos, targetPos, value);
                }
                else{
                    obj.position = Vector3.Lerp(currentPos, targetPos, value);
                }

                yield return null;
            }

            if (callback != null){
                callback();
            }

            EnableInputLock(false);
        }
    }
}
