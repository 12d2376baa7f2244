/*
 * Drives the main game menu: each click handler usually shows a level splash screen and then
 * switches the parent state, and some first register callbacks with RequestDependency so the
 * switch waits for one or more server responses. Reward handlers for daily quests and bonuses show
 * the scene splash and lock the money panel around a server call; OnServerRequestError is their
 * failure path and undoes that locking. Daily quest section clicks set a career scene index and
 * friends flag that the next tournament click uses and then resets. OnPush reads tutorial flags
 * and clears the previous match data, and OnInitDependencies must run before any handler because
 * they dereference the resolved services.
 */
using System;

namespace CricketManager.Game
{
    public class GameMenuUIState : CricketSubstate<GameMenuUIBehaviour>
    {
        public PrineFen.Foundation.IAppStateManager StateManager { get; set; }
        public ISharePopup SharePopup { get; private set; }
        public IRequestDependencyController RequestDependency { get; set; }

        /// <summary>
        /// Counts stadium-related updates since UpdateStadiumInfo last reset it to zero;
        /// CheckStadiumUpdatedInfo fires its callback and hides the scene splash from the third
        /// count onward.
        /// </summary>
        private int _currentUpdatedInfos;

        /// <summary>
        /// Set only for the PartyMatch quest section and consumed by ProcessTournamentClick, which
        /// resets it to false.
        /// </summary>
        private bool _startCareerWithFriends = false;
        /// <summary>
        /// Career scene index handed to CareerSceneState; 0 unless a daily quest section has set
        /// it, and reset to 0 on every tournament click.
        /// </summary>
        private int _careerSceneIndex = 0;

        public bool IsOnTutorial { get; set; }
        public bool IsFinishingTutorial { get; set; }

        
        /// <summary>
        /// Resolves the services used by the click and popup handlers; those handlers would hit
        /// null references if called before this runs.
        /// </summary>
        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();
            this.RequestDependency = ResolveDependency<IRequestDependencyController>();
            this.StateManager = ResolveDependency<PrineFen.Foundation.IAppStateManager>();
            this.SharePopup = ResolveDependency<ISharePopup>();
        }

        public void ProcessProfileClick()
        {
            SplashScreen.ShowLevelSplashScreen();
            // The state switch happens only inside the response callback, so the profile opens
            // only once the profile info response for ProfileRootState arrives.
            RequestDependency.SetResponseCallback<ProfileRootState, ServerApiData.GetProfileInfo>(info =>
            {
                SubSceneSwitcher.ParentStateSwitcher.SetState<ProfileRootState>();
            });
        }

        public void ProcessTeamClick()
        {
            SplashScreen.ShowLevelSplashScreen(()=>
            {
                SubSceneSwitcher.ParentStateSwitcher.SetState<TeamRootState>();
            });
        }

        public void ProcessTrainingClick()
        {
            SplashScreen.ShowLevelSplashScreen(()=>
            {
                RequestDependency.SetResponseCallback<TrainingRootState, ServerApiData.GetTrainingSlots>(r =>
                {
                    SubSceneSwitcher.ParentStateSwitcher.SetState<TrainingRootState>();
                });
            });
        }

        public void ProcessAddCurrencyClick(ECurrencyType type)
        {
            SplashScreen.ShowLevelSplashScreen(()=>
            {
                SubSceneSwitcher.ParentStateSwitcher.SetState<ShopState>(typeof(GameMenuState), type);
            });
        }

        public void ProcessHealthClick()
        {
            SplashScreen.ShowLevelSplashScreen(()=>
            {
                SubSceneSwitcher.ParentStateSwitcher.SetState<HospitalRootState>();
            });
        }

        public void ProcessTournamentClick()
        {
            // The pending values are copied into locals and the fields reset before the splash
            // starts, so the deferred callback still sees them while later clicks start from
            // defaults. Example: after a PartyMatch section click the fields are (3, true); this
            // passes (3, true) to CareerSceneState and leaves (0, false).
            var sceneIndex = _careerSceneIndex;
            var withFriends = _startCareerWithFriends;
            _careerSceneIndex = 0;
            _startCareerWithFriends = false;
            SplashScreen.ShowLevelSplashScreen(()=>
            {
                SubSceneSwitcher.ParentStateSwitcher.SetState<CareerSceneState>(sceneIndex, withFriends);
            });
        }

        public void ProcessSettingsClick()
        {
            SubSceneSwitcher.SwitchToScene(GameMenuState.ESubSceneNames.Settings.ToString());
        }

        public void ProcessTransfersClick()
        {
            SplashScreen.ShowLevelSplashScreen(()=>
            {
                SubSceneSwitcher.ParentStateSwitcher.SetState<TransfersRootState>();
            });
        }

        public void ProcessStadiumClick()
        {
            SplashScreen.ShowLevelSplashScreen(()=>
            {
                // The three callbacks are nested, so each is registered only after the previous
                // response arrives, and StadiumRootState is set only after the stadium, hospital
                // and training info have all come back.
                RequestDependency.SetResponseCallback<StadiumRootState, ServerApiData.GetStadiumInfo>(info1=>
                {
                    RequestDependency.SetResponseCallback<StadiumRootState, ServerApiData.GetHospitalInfo>(info2=>
                    {
                        RequestDependency.SetResponseCallback<StadiumRootState, ServerApiData.GetTrainingInfo>(info3=>
                        {
                            SubSceneSwitcher.ParentStateSwitcher.SetState<StadiumRootState>();
                        });
                    });
                });
            }, false);
        }

        public void ProcessFriendsClick()
        {
            SplashScreen.ShowLevelSplashScreen(()=>
            {
                SubSceneSwitcher.ParentStateSwitcher.SetState<FriendsRootState>();
            });
        }

        public void ProcessFinanceClick()
        {
            SplashScreen.ShowLevelSplashScreen(()=>
            {
                // The finance state is entered only after the stadium info request returns; null
                // is passed for the failure callback.
                UserGameDataController.UserFinance.GetStadiumInfo(-1, info =>
                {
                    SubSceneSwitcher.ParentStateSwitcher.SetState<FinanceRootState>();
                }, null);
            }, false);
        }

        public void ProcessBackClick()
        {
            SplashScreen.ShowLevelSplashScreen(()=>
            {
                SubSceneSwitcher.ParentStateSwitcher.SetState<LoginSceneState>();
            }, false);
        }

        public void UpdateStadiumInfo(Action callback)
        {
            SplashScreen.ShowSceneSplashScreen();
            
            // Restarts the count read by CheckStadiumUpdatedInfo.
            _currentUpdatedInfos = 0;
        }

        public string GetColorData(bool isPrimary)
        {
            // Falls back to "White" when either the player forms or their constructor info is
            // null.
            if (UserGameDataController.PlayerForms != null && UserGameDataController.PlayerForms.UserFormConstructorInfo != null)
            {
                PlayerFormConstructorInfo info = UserGameDataController.PlayerForms.UserFormConstructorInfo;
                
                var dataString = isPrimary ? info.PrimaryColor : info.PatternColor;
                // Upper-cases only the first character, so "red" becomes "Red"; the color string
                // must be at least one character long for Substring to succeed.
                dataString = dataString.Substring(0,1).ToUpper() + dataString.Substring(1);
                    
                return dataString;
            }

            return "White";
        }

        public void ShowSharingPopup(SharePopupInfo sharePopupInfo)
        {
            // The popup is always shown with the coin currency type, whatever reward the share
            // info describes.
            SharePopup.ShowDailyBonusPopup(ECurrencyType.Coin, sharePopupInfo, OnShareClick);
        }

        public void UpdateMarkCounters(ServerApiData.UpdateMarkCounters markCounters)
        {
            GetSceneBehaviour<GameMenuUIBehaviour>().UpdateMarkCounters(markCounters);
        }

        public void OnServerRequestError(RequestErrorData requestErrorData)
        {
            // Used as the failure callback by the reward handlers below, so it reverses what they
            // set up: releases the input lock, unlocks the money panel and refreshes its currency
            // display.
            OnRequestFailed(requestErrorData);
            
            var behaviour = GetSceneBehaviour<GameMenuUIBehaviour>();
            behaviour.EnableInputLock(false);
            SceneView.MoneyPanelObj.IsLockedForCommercialAnimation = false;
            SceneView.MoneyPanelObj.UpdateCurrency();
            
            // Hides the scene splash only if one is showing, since errors can also arrive when no
            // splash was opened.
            if (SplashScreen.IsSceneSplashScreenActive)
            {
                SplashScreen.HideSceneSplashScreen();
            }
        }
        
        protected override void OnPush(object[] args)
        {
            base.OnPush(args);
            
            // When arguments are given, at least two are expected, both bools: index 0 is the
            // tutorial flag and index 1 the finishing-tutorial flag.
            if (StateArguments.Length > 0)
            {
                IsOnTutorial = (bool)StateArguments[0];
                IsFinishingTutorial = (bool)StateArguments[1];
            }

            // Entering the menu clears the host flag, rival team and current match data left from
            // any earlier match.
            UserGameDataController.Match.IsMatchHost = false;
            UserGameDataController.Match.RivalTeamId = 0;
            UserGameDataController.Match.CurrentMatchData = null;
        }

        public void DailyPopupButtonProcessor(object sender, EventArgs args)
        {
            var uriString =
                UserGameDataController.Authentication.DailyBonusSharePopupInfo.ShareImageUrl;

            // The share image URL must be a valid absolute URI, or the Uri constructor throws
            // before anything is shared.
            var uri = new Uri(uriString);

            var description =
                UserGameDataController.Authentication.DailyBonusSharePopupInfo.Description;

            var title =
                UserGameDataController.Authentication.DailyBonusSharePopupInfo.Title;

            // The description is a format string whose placeholder receives the daily bonus
            // amount; for example "You got {0} coins" with an amount of 50 becomes "You got 50
            // coins".
            var finalDescription = string.Format(description, UserGameDataController.DailyBonusInfo.Amount);
            FacebookPlugin.Share(uri, title, finalDescription);
        }
        
        public void OnTakeMainRewardClicked(DailyQuestInfo info)
        {
            SplashScreen.ShowSceneSplashScreen();
            // The money panel is locked so its currency does not refresh until the pickup
            // animation ends; on success the splash is hidden, the animation plays and its
            // completion callback unlocks and refreshes the panel, while the quest is marked
            // collected and the panel redrawn straight away.
            SceneView.MoneyPanelObj.IsLockedForCommercialAnimation = true;
            UserGameDataController.User.CollectDailyQuest(info.MainQuestId, (quest) =>
            {
                SplashScreen.HideSceneSplashScreen();
                SceneView.PlayRewardPickupAnimation(info.MainRewardType, info.MainRewardAmount, () =>
                {
                    SceneView.MoneyPanelObj.IsLockedForCommercialAnimation = false;   
                    SceneView.MoneyPanelObj.UpdateCurrency();
                });
                info.IsCollected = true;
                SceneView.OnDailyQuestPanelUpdated();
            }, OnServerRequestError);
        }

        public void OnTakeQuestRewardClicked(DailyQuestItem item)
        {
            SplashScreen.ShowSceneSplashScreen();
            // Same flow as the main reward, but it collects a single quest's reward by its own
            // quest id.
            SceneView.MoneyPanelObj.IsLockedForCommercialAnimation = true;
            UserGameDataController.User.CollectDailyQuest(item.QuestId, (quest) =>
            {
                SplashScreen.HideSceneSplashScreen();
                SceneView.PlayRewardPickupAnimation(item.RewardType, item.RewardAmount, () =>
                {
                    SceneView.MoneyPanelObj.IsLockedForCommercialAnimation = false;   
                    SceneView.MoneyPanelObj.UpdateCurrency();
                });
                item.IsCollected = true;
                SceneView.OnDailyQuestPanelUpdated();
            }, OnServerRequestError);
        }

        public void OnDailyBonusClicked(DailyBonusItem bonusItem)
        {
            SplashScreen.ShowSceneSplashScreen();
            // Same locking and animation flow as the quest rewards; the bonus request takes no id.
            SceneView.MoneyPanelObj.IsLockedForCommercialAnimation = true;
            UserGameDataController.User.CollectDailyBonus(bonus =>
            {
                SplashScreen.HideSceneSplashScreen();
                SceneView.PlayRewardPickupAnimation(bonusItem.BonusRewardType, bonusItem.BonusAmount, () =>
                {
                    SceneView.MoneyPanelObj.IsLockedForCommercialAnimation = false;   
                    SceneView.MoneyPanelObj.UpdateCurrency();
                });
                bonusItem.IsCollected = true;
                SceneView.OnDailyBonusPanelUpdated();
            }, OnServerRequestError);
        }

        public void OnShowDailyQuestSectionClicked(DailyQuestItem item)
        {
            // Routes a quest section to the same view handlers as the menu buttons; section types
            // not listed here do nothing. CommunityLeague opens the career scene with whatever
            // index is already pending, normally 0.
            switch (item.SectionType)
            {
                case EDailyquestSectionType.Training:
                    SceneView.OnTrainingButtonClicked();
                    break;
                case EDailyquestSectionType.Health:
                    SceneView.OnHealthButtonClicked();
                    break;
                case EDailyquestSectionType.Finance:
                    SceneView.OnFinanceButtonClicked();
                    break;
                case EDailyquestSectionType.Free:
                case EDailyquestSectionType.Facebook:
                    // The Free and Facebook quest sections open the career scene at index 3. The
                    // index is reset once the tournament click has used it.
                    _careerSceneIndex = 3;
                    SceneView.OnCareerButtonClicked();
                    break;
                case EDailyquestSectionType.CommunityLeague:
                    SceneView.OnCareerButtonClicked();
                    break;
                case EDailyquestSectionType.PartyMatch:
                    _careerSceneIndex = 3;
                    // The friends flag is also reset once the tournament click has used it.
                    _startCareerWithFriends = true;
                    SceneView.OnCareerButtonClicked();
                    break;
            }
        }

        //Private Methods
        private void OnUserInfoUpdated(ServerApiData.GetProfileInfo profileInfo)
        {
            // Performs the same transition as the profile response callback in
            // ProcessProfileClick.
            SubSceneSwitcher.ParentStateSwitcher.SetState<ProfileRootState>();
        }

        private void CheckStadiumUpdatedInfo(Action callback)
        {
            _currentUpdatedInfos++;
            
            if (_currentUpdatedInfos >= 3)
            {
                // A null callback is allowed; the splash is hidden either way once the count is
                // reached.
                if (callback != null)
                {
                    callback();
                }
                
                SplashScreen.HideSceneSplashScreen();
            }
        }
    }
}
