/*
 * Shows a friend's profile: level, league, name, wins and losses, achievement and trophy progress,
 * flag and avatar. ResetSceneState shows the splash and requests profile info for the friend's
 * user id. On success ResetScene sets up the name field and StartScene fills the values, then
 * scales the panel and its three sections in, releasing input at the end. Names, win/loss counts
 * and the logo come from FriendUserInfo; level, league, counts and country come from the
 * controller's ProfileRivalUser. FinishScene locks input and scales the sections, then the panel,
 * out.
 */
using System;
using PrineFen.Foundation;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{

    //----------------------------------
    public class InformationUserBehaviour : CricketSceneBehaviour
    {
        //----------------------------------
        private const string cNoName = "No Name";
        /// <summary>
        /// Highest flag index SetFlag checks; its loop includes this value.
        /// </summary>
        private const int cCountryCount = 10;
        private const float cAnimationTime = 0.1f;

        /// <summary>
        /// Seconds between the start of each section's scale animation.
        /// </summary>
        private const float cAnimationDelay = 0.05f;

        //----------------------------------
        #region Variables
        //----------------------------------
        [SerializeField]
        private GameObject _fadingPanel;

        [SerializeField]
        private GameObject _userPanel;
        [SerializeField]
        private GameObject _userSection;
        [SerializeField]
        private GameObject _winRateSection;
        [SerializeField]
        private GameObject _achievementSection;

        [SerializeField]
        private Text _levelText;
        [SerializeField]
        private InputField _userNameInput;
        [SerializeField]
        private Text _leagueText;

        [SerializeField]
        private GameObject _nameInputBackground;
        
        [SerializeField]
        private Text _winCount;
        [SerializeField]
        private Text _lossCount;
        [SerializeField]
        private Image _winRateProgress;
        
        [SerializeField]
        private Text _currentAchievements;
        [SerializeField]
        private Text _maxAchievements;
        [SerializeField]
        private Image _achievementsProgress;
        
        [SerializeField]
        private Text _currentTrophies;
        [SerializeField]
        private Text _maxTrophies;
        [SerializeField]
        private Image _trophiesProgress;
        
        [SerializeField]
        private Image _flagImage;
        [SerializeField]
        private Sprite[] _flagSprites;
        
        [SerializeField]
        private Image _avatarImage;

        //----------------------------------
        private InformationUserState _parentSubState;
        /// <summary>
        /// Shadow of the name text, looked up again on every ResetScene.
        /// </summary>
        private Shadow _userNameShadow;

        #endregion

        #region Methods

        //-----------------------------------
        public override void FinishScene(Action callback)
        {
            // The callback runs once the panel has scaled out.
            EndScene(callback);
        }

        //----------------------------------
        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();

            _parentSubState = GetParentState<InformationUserState>();
        }

        //-----------------------------------
        protected override void ResetSceneState()
        {
            base.ResetSceneState();

            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);

            // The request uses the user id from the friend info passed in when the state was
            // pushed.
            _parentSubState.UserGameDataController.User.UpdateProfileInfo(_parentSubState.FriendUserInfo.BaseInfo.UserId,
            OnProfileInfoUpdated, OnRequestFailed);
        }

        //-----------------------------------
        private void OnRequestFailed(RequestErrorData requestErrorData)
        {
            // On failure the error is shown, the splash hidden and input released; StartScene does
            // not run.
            _parentSubState.AppTools.MessageBox(requestErrorData.ErrorDescription);
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            EnableInputLock(false);
        }

        //-----------------------------------
        private void OnProfileInfoUpdated(ServerApiData.GetProfileInfo getProfileInfo)
        {
            // StartScene reads the profile values from the controller's ProfileRivalUser rather
            // than from this argument.
            _parentSubState.SplashScreen.HideSceneSplashScreen();

            ResetScene(StartScene);
        }

        //----------------------------------
        private void ResetScene(Action callback = null)
        {
            // Shows the name field as a plain label: the input background turns fully transparent,
            // the text white, and the field non-interactable.
            var inputImage = _nameInputBackground.GetComponent<Image>();
            var imageColor = inputImage.color;
            imageColor.a = 0;
            inputImage.color = imageColor;

            _userNameInput.textComponent.color = Color.white;
            _userNameShadow = _userNameInput.textComponent.GetComponent<Shadow>();
            var shadowColor = Color.black;
            // Only the shadow's colour becomes black; its existing alpha is kept.
            shadowColor.a = _userNameShadow.effectColor.a;
            _userNameShadow.effectColor = shadowColor;
            _userNameInput.interactable = false;

            if (callback != null)
            {
                callback();
            }
        }

        //-----------------------------------
        private void StartScene()
        {
            var loss = _parentSubState.FriendUserInfo.TeamInfo.Loss;
            var won = _parentSubState.FriendUserInfo.TeamInfo.Won;
            // The denominator is clamped to at least float.Epsilon, so with no games the ratio is
            // 0 / ε = 0. With 6 won and 2 lost it is 6 / 8 = 0.75.
            var winRatio = (float)won / Mathf.Clamp(won + loss, float.Epsilon, float.MaxValue);

            var maxAchievements = _parentSubState.UserGameDataController.ProfileRivalUser.TotalAchievementCount;
            var currentAchievements = _parentSubState.UserGameDataController.ProfileRivalUser.CompletedAchievementCount;
            // Fraction for the progress fill; 12 of 40 achievements gives 0.3.
            var achievementProgess = (float)currentAchievements/(float)maxAchievements;

            var maxTrophies = _parentSubState.UserGameDataController.ProfileRivalUser.TotalTrophyCount;
            var currentTrophies = _parentSubState.UserGameDataController.ProfileRivalUser.CollectedTrophiesCount;
            var trophiesProgress = (float)currentTrophies / (float)maxTrophies;

            _levelText.text = Convert.ToString(_parentSubState.UserGameDataController.ProfileRivalUser.Level);
            _leagueText.text = _parentSubState.UserGameDataController.ProfileRivalUser.TournamentName;
            // A null or empty display name shows as "No Name".
            _userNameInput.text = string.IsNullOrEmpty(_parentSubState.FriendUserInfo.BaseInfo.DisplayName)
                ? cNoName
                : _parentSubState.FriendUserInfo.BaseInfo.DisplayName;

            _winCount.text = Convert.ToString(won);
            _lossCount.text = Convert.ToString(loss);

            _maxAchievements.text = Convert.ToString(maxAchievements);
            _currentAchievements.text = Convert.ToString(currentAchievements);
            _maxTrophies.text = Convert.ToString(maxTrophies);
            _currentTrophies.text = Convert.ToString(currentTrophies);

            _winRateProgress.fillAmount = winRatio;
            _achievementsProgress.fillAmount = achievementProgess;
            _trophiesProgress.fillAmount = trophiesProgress;

            // The avatar sprite is set whenever the download callback fires, with no fade.
            _parentSubState.UserGameDataController.GetSprite(_parentSubState.FriendUserInfo.ProfileUserInfo.LogoUrl,
                (downloadedUrl, sprite) =>
                {
                    _avatarImage.sprite = sprite;
                });

            SetFlag();

            // Input is released only after the panel and all three sections have scaled in.
            ShowSceneObjects(
                true,
                () =>
                {
                    EnableInputLock(false);
                });
        }

        //-----------------------------------
        private void SetFlag()
        {
            // The country value minus 1 is the flag index, e.g. country 3 uses _flagSprites[2].
            // Only indices 0 to 10 set a sprite; any other value leaves the current flag.
            var countryIndex = (int)_parentSubState.UserGameDataController.ProfileRivalUser.Country - 1;

            for (var i = 0; i <= cCountryCount; i++)
            {
                if (countryIndex == i)
                {
                    _flagImage.sprite = _flagSprites[i];
                    break;
                }
            }
        }

        //-----------------------------------
        private void ShowSceneObjects(bool show, Action callback = null)
        {
            // Showing scales the panel first and then the sections one after another; hiding runs
            // the same steps in reverse order.
            if (show)
            {
                _parentSubState.UiAnimationControllerV2.ScaleObject(
                    _userPanel,
                    cAnimationTime,
                    true,
                    true,
                    () =>
                    {
                        _parentSubState.UiAnimationControllerV2.ScaleObjectGroup(
                            cAnimationTime,
                            cAnimationDelay,
                            true,
                            callback,
                            _userSection,
                            _winRateSection,
                            _achievementSection);
                    });
            }
            else
            {
                _parentSubState.UiAnimationControllerV2.ScaleObjectGroup(
                    cAnimationTime,
                    cAnimationDelay,
                    false,
                    () =>
                    {
                        _parentSubState.UiAnimationControllerV2.ScaleObject(
                            _userPanel,
                            cAnimationTime,
                            false,
                            true,
                            callback);
                    },
                    _userSection,
                    _winRateSection,
                    _achievementSection);
            }
        }

        //-----------------------------------
        private void EndScene(Action callback = null)
        {
            // Input stays locked through the scale-out, and the callback runs when the panel is
            // gone.
            EnableInputLock(true);
            ShowSceneObjects(false, callback);
        }

        //----------------------------------
        private void EnableInputLock(bool enable)
        {
            // When enabled, the fading panel is shown and drawn last, over everything beside it.
            // When disabled, it is hidden and sent to the back.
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
    }
}
