/*
 * Drives the friends screen. When the player is logged in to Facebook, it fetches the friends list
 * from the game server and splits it into friends already playing and friends who can be invited.
 * It sorts the playing friends by level and feeds them to a shared scrolling controller, which
 * reuses a fixed pool of button elements. With no login or no playing friends, an invite image is
 * shown instead. An invite panel builds a toggle grid of invitable friends and sends app requests
 * for the selected ones. Show and hide steps are chained through animation callbacks, and Update
 * raises a fading panel whenever the scroller is not idle.
 */
using Facebook.Unity;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using System; 
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace CricketManager.Game
{
    public class FriendsListBehaviour : CricketSceneBehaviour
    {
        private const string cNoFriendsSelected = "You have not selected any friends.";

        private const float cAnimationDelay = 0.05f;
        private const float cAnimationTime = 0.1f;
        private const float cLongAnimationTime = 0.3f;
        private const float cHorizontalCenter = 0.5f;
        private const float cMoveTime = 0.3f;
        /// <summary>
        /// Spacing factor between list slots: each slot is one button height times this, so 1.05
        /// leaves a 5% gap.
        /// </summary>
        private const float cUiOverlapModifier = 1.05f;
        private const float cShadowCoefficient = 0.4f;
        private const float cUiElementsOffset = 0.01f;

        /// <summary>
        /// The invite grid's scroll rect allows horizontal scrolling only when there are more
        /// invitable friends than this.
        /// </summary>
        private const int cElementsLimit = 8;

        [SerializeField]
        private Canvas _canvas;
        [SerializeField]
        private CanvasScaler _canvasScaler;
        [SerializeField]
        private GameObject _fadingPanel;                      
        [SerializeField]                                      
        private GameObject _shadowImage;
        [SerializeField]
        private UiElemContainerFriends[] _buttons;
        [SerializeField]
        private GameObject _panel;
        [SerializeField]
        private GameObject _invitePanel;
        [SerializeField]
        private GameObject _inviteImage;
        [SerializeField]
        private ExtendedToggle _allToggle;
        [SerializeField]
        private Transform _scrollContent;
        [SerializeField]
        private GameObject _inviteFriendsPanel;
        [SerializeField]
        private Sprite[] _inviteButtonSprites;
        [SerializeField]
        private FriendGridElement _referenceFriend;
        [SerializeField]
        private GameObject _topInviteText;
        [SerializeField]
        private GameObject _topConnectText;
        [SerializeField]
        private GameObject _topFacebookIcon;
        [SerializeField]
        private Image _topInviteButton;

        /// <summary>
        /// Set in OnSceneEnabled. Update reads its animation state every frame, and every drag,
        /// click and show call goes through it.
        /// </summary>
        private IUiScrolling _uiScrollingController;

        /// <summary>
        /// Pool of wrapped button elements, rebuilt by FillElementData. The scroller addresses it
        /// by slot, and OnSetUiElementText maps a slot index to a friend index.
        /// </summary>
        private List<IUIScrollingElement> _elementUiComponents;

        private FriendsListState _parentSubState;

        /// <summary>
        /// Friends already playing, sorted by descending level. The empty initial array lets the
        /// length checks work before any list arrives.
        /// </summary>
        private FriendInfo[] _friendsInfo = new FriendInfo[0];
        /// <summary>
        /// Friends who can still be invited, kept in the order the server sent them.
        /// </summary>
        private FriendInfo[] _invitableFriendsInfo = new FriendInfo[0];
        /// <summary>
        /// Rebuilt from _invitableFriendsInfo each time the invite panel opens; element i shows
        /// _invitableFriendsInfo[i].
        /// </summary>
        private FriendGridElement[] _invitableFriends; 

        private float[] _elementPosition;

        private float _startPosForElements;
        private float _elementButtonHeight;

        private Color[] _colors;

        /// <summary>
        /// Last idle state seen by Update, so the input lock changes only on a transition.
        /// </summary>
        private bool _isIdleAnimation;
        /// <summary>
        /// True while the friends list, rather than the invite image, is on screen; this decides
        /// what OnBottomInviteClicked and EndScene hide.
        /// </summary>
        private bool _listShown;

        /// <summary>
        /// Post data from the last friends response, sent along with each app request.
        /// </summary>
        private FriendInvitationPostInfo _postInfo;

        public override void FinishScene(Action callback)
        {
            EndScene(callback);
        }      

        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();

            // The parent state must be fetched first, because the next two lines and most handlers
            // read controllers from it.
            _parentSubState = GetParentState<FriendsListState>();
            _uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);      
            _parentSubState.UiAnimationControllerBase.SetDefaultTimers(cAnimationTime, cAnimationDelay);    
        }
        
        public void OnGreenInviteClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            // If logged in, this opens the invite panel directly. Otherwise it starts a Facebook
            // login, whose second callback passes null to OnLoginResult, which then returns
            // without changes.
            if (FB.IsLoggedIn)
            {
                OnBottomInviteClicked();
            }
            else
            {
                FacebookPlugin.Login(OnLoginResult, () => OnLoginResult(null));
            }
        }

        public void OnSendButtonClicked()
        {
            List<string> selectedIds = new List<string>();
            FriendGridElement[] selectedFriends = GetSelectedFriends();

            foreach (FriendGridElement friend in selectedFriends)
            {
                selectedIds.Add(friend.Info.FacebookInfo.Id);          
            }

            // The Facebook app request and the server call are both made only when at least one
            // toggle is on; with none selected, a message box is shown instead.
            if (selectedIds.Count > 0)
            {
                FacebookPlugin.SendAppRequest(selectedIds, _postInfo, OnAppRequestResult);
                _parentSubState.UserGameDataController.SendFriendIds(selectedIds.ToArray(), null, null);
            }
            else
            {
                _parentSubState.AppTools.MessageBox(cNoFriendsSelected, null, MessageTypeId.Ok);
            }                     
        }

        public void OnCloseButtonClicked()
        {
            // Closes the invite panel, then shows the list if there are playing friends, otherwise
            // the invite image.
            ShowFriendInvitePanel(false, ShowListOrImage);
        }

        public void OnAllToggleClicked(bool value)
        {
            for (int i = 0; i < _invitableFriends.Length; ++i)
            {
                _invitableFriends[i].InviteToggle.SetValue(value);
            }         
        }

        public void OnPlayerToggleClicked()
        {
            // The All toggle stays on only while every invitable friend is selected; for example,
            // 5 of 6 selected turns it off and 6 of 6 turns it on.
            _allToggle.SetValue(GetSelectedFriends().Length >= _invitableFriendsInfo.Length);
        }

        public void OnBottomInviteClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            // Hides whichever view is showing, the list or the invite image, and opens the invite
            // panel only after that animation ends.
            if (_listShown)
            {
                ShowList(false, () => ShowFriendInvitePanel(true, null));
            }
            else
            {
                ShowInviteImage(false, () => ShowFriendInvitePanel(true, null)); 
            }           
        }

        private void OnAppRequestResult(IAppRequestResult result)
        {
            // The request result is not inspected; the panel closes the same way whatever the
            // outcome.
            ShowFriendInvitePanel(false, ShowListOrImage); 
        }

        private void ShowFriendInvitePanel(bool show, Action callback)
        {
            if (show)
            {      
                AppRoot.LogScreen("Friend_invite_window");
                // Opening resets the All toggle and rebuilds the grid, so selections from an
                // earlier opening are not kept.
                _allToggle.SetValue(true);
                GenerateInvitableFriends();
            }

            // The post-animation step runs after both showing and hiding.
            _parentSubState.UiAnimationControllerV2.ScaleObject(_inviteFriendsPanel, cAnimationTime, show, true, () => OnInvitationPanelShown(callback));         
        }

        private void OnInvitationPanelShown(Action callback)
        {
            // Stops any leftover fling and returns the content to its origin. Horizontal scrolling
            // is enabled only above eight invitable friends, so nine enables it and eight does
            // not.
            ScrollRect scrollContent = _scrollContent.GetComponentInParent<ScrollRect>();
            scrollContent.velocity = Vector2.zero;
            _scrollContent.localPosition = Vector3.zero;
            scrollContent.StopMovement();
            scrollContent.horizontal = _invitableFriends.Length > cElementsLimit;

            if (callback != null)
            {
                callback();
            }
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

        public void OnDrag(BaseEventData data)
        {
            // Drags are ignored while there are no playing friends, so an empty list cannot be
            // scrolled.
            if (_friendsInfo.Length > 0)
            {
                _uiScrollingController.OnDrag(data);
            }
        }

        public void OnInfoButtonClicked(BaseEventData data)      
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            // Only pointer events carry the pressed object; other event data is ignored. The
            // search walks from the pressed object up through its parents and hands the first one
            // tagged UIScrollingElement to the scroller as the clicked element.
            PointerEventData pointerEventData = data as PointerEventData;
            if (pointerEventData != null)
            {
                Transform[] raws = pointerEventData.rawPointerPress.GetComponentsInParent<Transform>(); 

                foreach (Transform button in raws)
                {
                    if (String.Equals(button.tag, "UIScrollingElement"))
                    {
                        data.selectedObject = button.gameObject;
                        _uiScrollingController.OnUiElementClicked(data);
                        break;               
                    }                
                }
            }
        }

        /// <summary>
        /// Scroller callback: contentIndex is the friend's position in _friendsInfo, and the slot
        /// index is not used here.
        /// </summary>
        public void OnUiElementClicked(int index, int contentIndex)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            _parentSubState.ProcessShowPlayerInfo(_friendsInfo[contentIndex].User.UserId, _friendsInfo[contentIndex].Team.TeamId);
        }      

        public void ProcessShadow(bool show)
        {
            // When shown, the shadow fades to 0.4 alpha while it scales in; when hidden, it fades
            // to 0.
            float alpha = show ? cShadowCoefficient : 0.0f;
            _parentSubState.UiAnimationControllerBase.ScaleObject(_shadowImage, cAnimationTime, show);
            _parentSubState.UiAnimationControllerBase.FadeObject(_shadowImage, cAnimationTime, alpha);
        }

        /// <summary>
        /// Scroller callback that fills slot index with the name, level and avatar of friend
        /// contentIndex. It returns at once when there are no playing friends.
        /// </summary>
        public void OnSetUiElementText(int index, int contentIndex)
        {
            if (_friendsInfo.Length == 0)
            {
                return;
            }

            _parentSubState.SoundController.PlayButtonClickSound();

            // Elements that are not UiElementFriends are skipped.
            UiElementFriends element = _elementUiComponents[index] as UiElementFriends;

            if (element != null)
            {
                element.PlayerName.text = _friendsInfo[contentIndex].FacebookInfo.Name;
                element.Level.text = Convert.ToString(_friendsInfo[contentIndex].Profile.Level);
                // The avatar image is hidden when the Facebook picture is a silhouette, and only
                // real pictures are assigned.
                element.Avatar.gameObject.SetActive(!_friendsInfo[contentIndex].FacebookInfo.IsSilhouette);
                if (!_friendsInfo[contentIndex].FacebookInfo.IsSilhouette)
                {
                    element.Avatar.sprite = _friendsInfo[contentIndex].FacebookInfo.Avatar;
                }
            }
        }

        protected override void ResetSceneState()
        {
            base.ResetSceneState();
            // The splash covers the reset and StartScene hides it. When logged in, the friends
            // list is fetched before the reset, so the element pool and scroller are sized to
            // fresh data.
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            if (FB.IsLoggedIn)
            {
                UpdateFriendsList(() => ResetScene(StartScene));   
            }
            else
            {
                ResetScene(StartScene);
            }
        }

        private void UpdateFriendsList(Action callback)
        {
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            // Reads the current Facebook access token, so this is only called while logged in. The
            // response and the callback go on to OnFriendsListReceived.
            _parentSubState.UserGameDataController.User.GetFacebookFriends(AccessToken.CurrentAccessToken.TokenString, 
            friends => OnFriendsListReceived(friends, callback));
        }

        private void OnFriendsListReceived(ServerApiData.GetFacebookFriends friends, Action callback)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            List<FriendInfo> friendsInfoList = new List<FriendInfo>();
            List<FriendInfo> invitableFriendsInfoList = new List<FriendInfo>();
            // Splits the response by IsFriend: friends already in the game go to the scrolling
            // list, and the rest go to the invite grid.
            foreach (FriendInfo friend in friends.Friends)
            {
                if (friend.IsFriend)
                {
                    friendsInfoList.Add(friend);
                }
                else
                {
                    invitableFriendsInfoList.Add(friend);
                }
            }
            _invitableFriendsInfo = invitableFriendsInfoList.ToArray();             
            // Sorted highest level first, because comparing friend2 to friend1 reverses the order;
            // for example, levels 3, 7, 5 become 7, 5, 3.
            friendsInfoList.Sort((friend1, friend2) => friend2.Profile.Level.CompareTo(friend1.Profile.Level));
            _friendsInfo = friendsInfoList.ToArray();   
            _postInfo = friends.PostInfo;
            // Rebuilds the element pool and re-initialises the scroller with the new count before
            // the callback uses them.
            FillElementData();    
            InitializeBehaviourData(_friendsInfo.Length);        

            if (callback != null)
            {
                callback();
            }
        }

        private void OnLoginResult(ILoginResult result)
        {
            // Null comes from the login's second callback and leaves the screen as it was.
            if (result == null)
            {
                return;
            }

            // The top button switches to its invite look before the list arrives.
            SetInviteButtonState(true);       
            UpdateFriendsList(() => 
            {
                // The elements are faded out at once and their text is reset. Then, if there are
                // playing friends, the invite image gives way to the list; otherwise the invite
                // image stays shown.
                _uiScrollingController.FadeUiElementGroup(0.0f, 0.0f, 0.0f, null, _uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
                _uiScrollingController.SetUiElementText(false, false);

                if (_friendsInfo.Length > 0)
                {
                    ShowInviteImage(false, () => ShowList(true, null));
                }
                else
                {
                    ShowInviteImage(true, null);                               
                }       
            });        
        }

        protected void Update()
        {
            // Both Idle and EndAnimation count as idle, and any other scroller state raises the
            // input lock. The lock changes only when this flag flips, not every frame.
            bool isAnimationStateIdle = _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.Idle || 
                _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.EndAnimation;
            if (_isIdleAnimation != isAnimationStateIdle)
            {
                _isIdleAnimation = isAnimationStateIdle;
                EnableInputLock(!_isIdleAnimation);
            }
        }

        private void GenerateInvitableFriends()
        {       
            _invitableFriends = new FriendGridElement[_invitableFriendsInfo.Length];
            // DestroyImmediate removes a child at once and shifts the rest down, so child 0 is
            // destroyed childCount times; for example, 3 children means three removals of index 0.
            int childCount = _scrollContent.childCount;

            for (int i = 0; i < childCount; ++i)
            {
                DestroyImmediate(_scrollContent.GetChild(0).gameObject);
            }
            _scrollContent.localPosition = Vector3.zero;

            for (int i = 0; i < _invitableFriendsInfo.Length; ++i)
            {
                GameObject element = Instantiate(_referenceFriend.gameObject) as GameObject;     
                FriendGridElement friendElement = element.GetComponent<FriendGridElement>();
                SetFriendData(friendElement, _invitableFriendsInfo[i]);    
                _invitableFriends[i] = friendElement;
                element.transform.SetParent(_scrollContent);
                // Scale is reset after parenting because SetParent keeps world scale by default,
                // which can change the local scale.
                element.transform.localScale = Vector3.one;
            }

            // Horizontal scrolling stays off here; OnInvitationPanelShown decides it after the
            // panel animation.
            ScrollRect scrollContent = _scrollContent.GetComponentInParent<ScrollRect>();
            scrollContent.velocity = Vector2.zero;
            scrollContent.StopMovement();
            scrollContent.horizontal = false;
            _scrollContent.localPosition = Vector3.zero;
        }

        private void SetFriendData(FriendGridElement element, FriendInfo info)
        {
            element.Name.text = info.FacebookInfo.ShortName;
            // Each friend starts selected, matching the All toggle being switched on when the
            // panel opens.
            element.InviteToggle.SetValue(true);        
            element.Info = info;
            
            element.AvatarImage.gameObject.SetActive(!info.FacebookInfo.IsSilhouette);
            if (!info.FacebookInfo.IsSilhouette)
            {
                element.AvatarImage.sprite = info.FacebookInfo.Avatar;
            }
        }
        
        /// <summary>
        /// Returns the grid elements whose IsInvited is true, in grid order. It reads
        /// _invitableFriends, which GenerateInvitableFriends fills.
        /// </summary>
        private FriendGridElement[] GetSelectedFriends()
        {
            List<FriendGridElement> selectedFriends = new List<FriendGridElement>();

            foreach (FriendGridElement screenFriend in _invitableFriends)
            {
                if (screenFriend.IsInvited)
                {
                    selectedFriends.Add(screenFriend);
                }
            }

            return selectedFriends.ToArray();
        }

        private void ShowListOrImage()
        {
            // Any playing friend means the list is shown; with none, the invite image is shown.
            if (_friendsInfo.Length > 0)
            {
                ShowList(true, null);
            }
            else
            {
                ShowInviteImage(true, null);
            }
        }

        private void InitializeBehaviourData(int contentCount)
        {           
            // The same two-colour array is passed for both colour sets below.
            _colors = new Color[2];
            _colors[0] = Color.white;
            _colors[1] = Color.black;

            EventProcessors eventProcessors = new EventProcessors
            {
                OnUiElementClicked = OnUiElementClicked,
                OnSetUiElementText = OnSetUiElementText,
                ProcessShadow = ProcessShadow,
            };

            InitAnimationData animData = new InitAnimationData(cLongAnimationTime, cLongAnimationTime, cAnimationDelay,
                cMoveTime, cUiOverlapModifier);

            InitColorData colorData = new InitColorData(_colors, _colors);

            InitScrollingData scrollData = new InitScrollingData(
                _canvas,
                _canvasScaler,
                _parentSubState.UiAnimationControllerV2,
                _parentSubState.SoundController,
                ScaledScreenSize);

            InitUiElementData uiData = new InitUiElementData(_elementUiComponents, _panel, null,
                    _startPosForElements, _elementButtonHeight, contentCount);

            _uiScrollingController.InitUiScrollingController(animData, uiData, scrollData, colorData, eventProcessors, false, false, true, false, false, false, true);         
        }

        private void FillElementData()
        {
            _elementUiComponents = new List<IUIScrollingElement>();
            // Pool size is every button when there are at least as many friends as buttons,
            // otherwise one more than the friend count. For example, 8 buttons with 3 friends
            // gives 4 elements, 12 friends gives 8, and none gives 1.
            int count = _friendsInfo.Length >= _buttons.Length ? _buttons.Length : _friendsInfo.Length + 1;

            for (int i = 0; i < count; ++i)
            {
                UiElementFriends element = new UiElementFriends(_buttons[i]);
                // Each used button moves to the first sibling position, so it is drawn beneath its
                // later siblings.
                element.UiGameObject.transform.SetAsFirstSibling();
                _elementUiComponents.Add(element);
            }
        }
        
        private void ResetScene(Action callback = null)
        {
            // Scales are reset first because the slot height read next is the measured size of
            // _buttons[0].
            foreach (UiElemContainerFriends button in _buttons)
            {
                button.ElementGo.transform.localScale = Vector3.one;
            }

            _elementButtonHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_buttons[0].ElementGo).y;

            _startPosForElements = 0.99f;
            FillElementData();

            _elementPosition = new float[_buttons.Length];
            for (int i = 0; i < _elementPosition.Length; ++i)
            {
                // Slot i sits one DragLimit below the previous slot, starting at 0.99. For
                // example, a button height of 0.1 gives a DragLimit of 0.105 and positions 0.99,
                // 0.885, 0.78.
                _elementPosition[i] = _startPosForElements - (i * DragLimit);
            }
            InitializeBehaviourData(_friendsInfo.Length); 
           
            for (int i = 0; i < _buttons.Length; ++i)
            {
                // yOffset equals -i times DragLimit, so the first button sits at offset 0 and each
                // button is centred horizontally.
                float yOffset = _elementPosition[i] - _startPosForElements;
                _uiScrollingController.SetObjectPosition(_buttons[i].ElementGo.transform, cHorizontalCenter, yOffset);
            }

            // Every element starts faded out with its text reset; ShowList brings them in later.
            _uiScrollingController.FadeUiElementGroup(0.0f, 0.0f, 0.0f, null, _uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
            _uiScrollingController.SetUiElementText(false, false);

            if (callback != null)
            {
                callback();
            }
        }

        private void ShowInviteImage(bool show, Action callback)
        {
            // The players fade follows the invite image, so they are shown and hidden together.
            _parentSubState.ShowPlayers(show);        
            _parentSubState.UiAnimationControllerBase.ScaleObject(_inviteImage, cAnimationTime, show, true, callback);
        }

        private void SetInviteButtonState(bool isLoggedIn)
        {
            _topFacebookIcon.SetActive(!isLoggedIn);
            _topConnectText.SetActive(!isLoggedIn);
            _topInviteText.SetActive(isLoggedIn);
            // Sprite 0 is the connect look and sprite 1 the invite look.
            _topInviteButton.sprite = _inviteButtonSprites[isLoggedIn ? 1 : 0];
        }

        private void StartScene()
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();

            SetInviteButtonState(FB.IsLoggedIn);
            // When not logged in, the scroller state is StartAnimation while the invite image
            // scales in, so Update locks input until the callback sets it back to Idle.
            if (!FB.IsLoggedIn)
            {
                _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.StartAnimation;
                ShowInviteImage(true, () => _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle);
            }
            else
            {
                ShowListOrImage();
            }                           
           AppRoot.LogScreen("Friend_list_screen");
        }

        private void ShowList(bool show, Action callback)
        {
            // The flag changes before any animation runs. Showing brings the elements in first and
            // then moves the invite panel to 0; hiding moves the panel to -1 first and then hides
            // the elements. The callback runs after the last step.
            _listShown = show;
            if (show)
            {
                _uiScrollingController.ShowUiElements(true, true, false, () =>
                {
                    _parentSubState.UiAnimationControllerBase.MoveObject(_invitePanel, cAnimationTime, cHorizontalCenter, 0.0f, callback);
                });
            }
            else
            {
                _parentSubState.UiAnimationControllerBase.MoveObject(_invitePanel, cAnimationTime, cHorizontalCenter, -1.0f, () => 
                {
                    _uiScrollingController.ShowUiElements(false, true, true, callback);
                });
            }
        }

        private void EndScene(Action callback = null)
        {
            // StartAnimation makes Update lock input for the rest of the exit; nothing here sets
            // it back.
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.StartAnimation;

            if (_listShown)
            {
                ShowList(false, callback);
            }
            else
            {
                ShowInviteImage(false, callback);
            }
        }

        private void EnableInputLock(bool enable)
        {
            // While locked, the fading panel becomes the last sibling, so it is drawn and
            // hit-tested above the others. When unlocked, it is hidden and moved first.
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

        private float DragLimit
        {
            get
            {
                // Slot spacing: one button height times 1.05.
                return _elementButtonHeight * cUiOverlapModifier;
            }
        }
    }
}
