using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    /// <summary>
    /// Level behaviour for the mail screen: scales the canvases, switches between the team, news
    /// and contacts tabs, and holds the empty-mailbox window, the clear-all button, the letter
    /// images and the tab marks the tabs share.
    /// </summary>
    public class MailRootBehaviour : UnityLevelBehaviour<MailRootState, AppRoot>
    {
        #region Fields

        private const float cAnimationTime = 0.4f;
        private const float cCenterPosition = 0.5f;

        /// <summary>
        /// These indices must match the order of StateUIScenes in MailRootState, since
        /// SwitchToScene(int) looks the scene name up by position.
        /// </summary>
        private const int cTeamSceneIndex = 0;
        private const int cNewsSceneIndex = 1;
        private const int cContactsSceneIndex = 2;

        [SerializeField]
        private CanvasScaler _canvasScaler;
        [SerializeField]
        private CanvasScaler _backgroundCanvasScaler;
        [SerializeField]
        private GameObject _backButton;
        [SerializeField]
        private GameObject _panel;
        [SerializeField]
        private ToggleTab _toggleTab;
        [SerializeField]
        private GameObject _noMessageWindow;
        [SerializeField]
        private Button _clearAllMailButton;

        /// <summary>
        /// Local images for letter content types; a type without an entry is drawn from the
        /// letter's IconUrl.
        /// </summary>
        [SerializeField]
        private MailSectionImage[] _mailSectionImages;

        [Header("Marks Counters")]
        [SerializeField]
        private Image _teamCounterImage;
        [SerializeField]
        private Image _newsCounterImage;
        [SerializeField]
        private Image _contactsCounterImage;

        private Camera _camera;
        private int _currentSceneIndex = cTeamSceneIndex;

        #endregion

        #region Properties

        public override string[] Scenes
        {
            get { return ParentState.StateUIScenes; }
        }

        #endregion

        #region Main Methods

        public override void OnStart()
        {
            base.OnStart();
            // The foreground takes the smaller axis so it fits, the background the larger so it
            // covers.
            float verticalScale = Screen.height / ParentState.ReferenceScreenSize.y;
            float horizontalScale = Screen.width / ParentState.ReferenceScreenSize.x;
            _canvasScaler.scaleFactor = Mathf.Min(verticalScale, horizontalScale);
            _backgroundCanvasScaler.scaleFactor = Mathf.Max(verticalScale, horizontalScale);
            _camera = GetComponentInChildren<Camera>();

            _toggleTab.SubscribeOnToggleClick(OnToggleClicked);
            _toggleTab.ResetTab(cTeamSceneIndex);
            // The tabs stay locked until the first tab has started and calls EnableToggleTab.
            _toggleTab.LockToggleTab(true);

            _noMessageWindow.SetActive(false);
            _clearAllMailButton.gameObject.SetActive(false);

            ParentState.OnMailMessagesClearEvent += OnMailMessagesClear;
            // Substates must be registered before OnSceneStarted runs its callback, because the
            // start tab is opened through them.
            ParentState.AddSubstates(ShowNoMessageWindow, GetMailSectionImage, ShowClearAllMailButton);
            ParentState.OnSceneStarted(StartScene);
            ParentState.LevelOverlayCamera = _camera;

            ParentState.UserGameDataController.User.UpdateMarkCounters(UpdateMarkCounters);
        }

        public void StartScene()
        {
            ParentState.UiAnimationController.MoveObject(_panel, cAnimationTime, 0f, cCenterPosition, null);
            ParentState.UiAnimationController.ScaleObject(_backButton, cAnimationTime, true, false, null);
        }

        /// <summary>
        /// Called by each tab once its start animation has ended, so no second switch starts while
        /// a tab is still opening.
        /// </summary>
        public void EnableToggleTab()
        {
            _toggleTab.LockToggleTab(false);
        }

        public void ShowNoMessageWindow(bool show)
        {
            _noMessageWindow.SetActive(show);
        }

        /// <summary>
        /// The tabs call this for every redrawn letter, so it only sets the state and does not
        /// animate. A shown but not interactable button marks a tab that cannot be cleared, such as
        /// the friends filter of the contacts tab.
        /// </summary>
        public void ShowClearAllMailButton(bool show, bool interactable)
        {
            _clearAllMailButton.gameObject.SetActive(show);
            _clearAllMailButton.interactable = interactable;
        }

        /// <summary>
        /// Returns the first serialized image for the content type, or null when there is none.
        /// </summary>
        public MailSectionImage GetMailSectionImage(ELetterContentType letterContentType)
        {
            if (_mailSectionImages == null)
            {
                return null;
            }

            foreach (MailSectionImage mailSectionImage in _mailSectionImages)
            {
                if (mailSectionImage != null && mailSectionImage.LetterContentType == letterContentType)
                {
                    return mailSectionImage;
                }
            }

            return null;
        }

        /// <summary>
        /// The team tab is marked for its three categories together; its filters carry their own
        /// marks.
        /// </summary>
        public void UpdateMarkCounters(ServerApiData.UpdateMarkCounters countersInfo)
        {
            MailboxMarkCounterData mailbox = countersInfo.MarkCountersInfo.Mailbox;
            if (mailbox == null)
            {
                return;
            }

            int teamCount = mailbox.TeamCounter + mailbox.FinanceCounter + mailbox.StadiumCounter;
            _teamCounterImage.gameObject.SetActive(teamCount > 0);
            _newsCounterImage.gameObject.SetActive(mailbox.NewsCounter > 0);
            _contactsCounterImage.gameObject.SetActive(mailbox.OffersCounter > 0);
        }

        #endregion

        #region On Events

        public void OnToggleClicked(bool isChanged, int index)
        {
            // Re-selecting the open tab does nothing.
            if (!isChanged || index == _currentSceneIndex)
            {
                return;
            }
            _currentSceneIndex = index;

            ParentState.SoundController.PlayButtonClickSound();
            // Locked until the new tab calls EnableToggleTab. The shared window and button are
            // hidden; the new tab shows them again for its own letters.
            _toggleTab.LockToggleTab(true);
            ShowNoMessageWindow(false);
            ShowClearAllMailButton(false, false);
            ParentState.SwitchToScene(_currentSceneIndex);
        }

        public void OnClearAllMailClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
            // Disabled while the request runs; the open tab hides the button on success and
            // OnMailMessagesClear enables it again on failure.
            _clearAllMailButton.interactable = false;
            ParentState.ClearMailMessages();
        }

        public void OnBackButtonClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
            EndScene();
        }

        #endregion

        #region Other

        private void EndScene()
        {
            _toggleTab.LockToggleTab(true);
            ShowNoMessageWindow(false);
            ShowClearAllMailButton(false, false);
            ParentState.OnMailMessagesClearEvent -= OnMailMessagesClear;

            ParentState.SwitchToMainMenu();
            ParentState.UiAnimationController.MoveObjectOutOfScreen(_panel, cAnimationTime, UiAnimationController.EMoveDirection.Down);
            ParentState.UiAnimationController.ScaleObject(_backButton, cAnimationTime, false, false, null);
        }

        private void OnMailMessagesClear(ELetterCategory letterCategory, RequestErrorData requestErrorData)
        {
            if (requestErrorData != null)
            {
                _clearAllMailButton.interactable = true;
            }
        }

        #endregion
    }
}
