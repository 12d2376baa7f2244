/*
 * Fetches, caches and updates the current user's and rivals' account data: user and profile info,
 * avatars, frames, tutorial progress, Facebook friends, daily quests and bonuses, and mark
 * counters. Most calls go through the inherited SendRequest with a wrapper lambda that stores the
 * reply on DataControllerRoot or on this object before the caller's callback runs. Several getters
 * first check a cached value and the age reported by DateTimeDifference against a 24-hour
 * _updateRate, answering locally when both pass. Buying or saving a frame clears the cached frame
 * list, and tutorial saves drop the persisted tutorial entry and may refresh hospital or team
 * data.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using SimpleJSON;

namespace CricketManager.Game
{
    public class UserData : DataControllerSection, IUserData
    {
        #region Private Fields
        /// <summary>
        /// Maximum age of cached profile, avatar, frame and mark-counter data; a cache exactly 24
        /// hours old or older fails the strict less-than checks and is fetched again.
        /// </summary>
        private readonly TimeSpan _updateRate = new TimeSpan(24, 0, 0);
        /// <summary>
        /// Id of the rival whose profile was last fetched into ProfileRivalUser.
        /// </summary>
        private int _profileRivalUserId = -1;
        #endregion
        #region Public Methods
        public UserData(UserGameDataController controllerBase, IServerApi serverApi)
            : base(controllerBase, serverApi)
        {
            // Starts empty, so each tutorial state must be fetched from the server once before
            // GetTutorialState can answer it from memory.
            TutorialStates = new Dictionary<ETutorialState, UserTutorialInfo>();
        }

        /// <summary>
        /// Fetches user info for the current user when userId is -1, or for a rival otherwise;
        /// unlike profile info, this call never answers from a cache.
        /// </summary>
        public void UpdateUserInfo(int userId = -1, Action<ServerApiData.GetUserInfo> onDataUpdated = null,
                                   Action<RequestErrorData> onRequestFailed = null)
        {
            // An empty argument list asks for the current user, for whom -1 is the sentinel.
            IServerApiArgument[] args = new IServerApiArgument[]{};

            if (userId != -1)
            {
                args = new IServerApiArgument[]{new ServerApiArgument("userId", Convert.ToString(userId))};
            }   

            // The lambda captures userId, so the reply lands in UserInfo for -1 and in
            // RivalUserInfo for any other id, such as 57.
            Action<ServerApiData.GetUserInfo> onGetUserInfoUpdated = (ServerApiData.GetUserInfo info) =>
                {

                    if (userId == -1)
                    {
                        DataControllerRoot.UserInfo = info.UserInfoData;
                    }
                    else
                    {
                        DataControllerRoot.RivalUserInfo = info.UserInfoData;
                    }

                    DataControllerRoot.ProcessCallback<ServerApiData.GetUserInfo>(onDataUpdated, info);
                };

            SendRequest(onGetUserInfoUpdated, onRequestFailed, args);
        }

        /// <summary>
        /// For the current user (-1), the cached profile is returned while it is younger than
        /// _updateRate. A cached rival profile is returned whatever its age, but only when it was
        /// fetched for the same userId. Asking for a different rival makes a new request.
        /// </summary>
        public void UpdateProfileInfo(int userId = -1, Action<ServerApiData.GetProfileInfo> onDataUpdated = null,
                                  Action<RequestErrorData> onRequestFailed = null)
        {
            IServerApiArgument[] args = new IServerApiArgument[] { };
            var processRequest = true;
            if (userId == -1)
            {
                // Age of the stored profile data, looked up by reply type and the key
                // userProfileInfo; rival profiles skip this age check.
                var difference = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetProfileInfo), "userProfileInfo");
                if (DataControllerRoot.ProfileUser != null && difference < _updateRate)
                {
                    ServerApiData.GetProfileInfo callback = new ServerApiData.GetProfileInfo
                    {
                        ProfileData = DataControllerRoot.ProfileUser
                    };

                    DataControllerRoot.ProcessCallback(onDataUpdated, callback);
                    callback = null;
                    processRequest = false;
                }
            } 
            else
            {
                // The userId argument is built before the cache check so the request below can use
                // it when the cached rival does not match.
                args = new IServerApiArgument[] { new ServerApiArgument("userId", Convert.ToString(userId)) };

                if (DataControllerRoot.ProfileRivalUser != null && _profileRivalUserId == userId)
                {
                    ServerApiData.GetProfileInfo callback = new ServerApiData.GetProfileInfo
                    {
                        ProfileData = DataControllerRoot.ProfileRivalUser
                    };

                    DataControllerRoot.ProcessCallback(onDataUpdated, callback);
                    callback = null;
                    processRequest = false;
                }
            }           
                    
            if (processRequest)
            {
                Action<ServerApiData.GetProfileInfo> OnGetUserInfoUpdated =
                    (ServerApiData.GetProfileInfo info) =>
                {

                    if (userId == -1)
                    {
                        DataControllerRoot.ProfileUser = info.ProfileData;
                    }
                    else
                    {
                        DataControllerRoot.ProfileRivalUser = info.ProfileData;
                        // The id is recorded only when a reply arrives, so the check above matches
                        // only a profile that was fetched for that same rival.
                        _profileRivalUserId = userId;
                    }

                    DataControllerRoot.ProcessCallback(onDataUpdated, info);
                };

                SendRequest(OnGetUserInfoUpdated, onRequestFailed, args);
            }
        }

        public void ChangeUserName(string userName, Action<ServerApiData.ChangeUserName> onDataUpdated = null,
                                    Action<RequestErrorData> onRequestFailed = null)
        {
            Action<ServerApiData.ChangeUserName> OnUserNameChanged = 
                (ServerApiData.ChangeUserName userInfo) =>
                {
                    // Both cached copies of the name change inside the reply handler, after the
                    // server has answered the request.
                    DataControllerRoot.UserInfo.BaseInfo.DisplayName = userName;
                    DataControllerRoot.ProfileUser.UserName = userName;
                    DataControllerRoot.ProcessCallback(onDataUpdated, userInfo);
                };
            var firstNameParam = new ServerApiArgument("displayName", userName);

            SendRequest(OnUserNameChanged, onRequestFailed, firstNameParam);
        }

        public void GetAvailableAvatars(Action<ServerApiData.GetAvailableAvatars> onDataUpdated = null,
                                    Action<RequestErrorData> onRequestFailed = null)
        {
            var difference = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetAvailableAvatars), "stockAvatars");
            // The cache is used only when both avatar arrays are present and younger than
            // _updateRate; otherwise both arrays are fetched again together.
            if (DataControllerRoot.BoughtAvatar != null && DataControllerRoot.StockAvatar != null    && difference < _updateRate)
            {
                ServerApiData.GetAvailableAvatars callback = new ServerApiData.GetAvailableAvatars
                {
                    BoughtAvatar = DataControllerRoot.BoughtAvatar,
                    StockAvatar = DataControllerRoot.StockAvatar
                };

                DataControllerRoot.ProcessCallback(onDataUpdated, callback);
                callback = null;
            }
            else
            {
                Action<ServerApiData.GetAvailableAvatars> OnAvatarsGet =
                    (ServerApiData.GetAvailableAvatars avatars) =>
                {
                    DataControllerRoot.StockAvatar = avatars.StockAvatar;
                    DataControllerRoot.BoughtAvatar = avatars.BoughtAvatar;

                    DataControllerRoot.ProcessCallback(onDataUpdated, avatars);
                };

                SendRequest(OnAvatarsGet, onRequestFailed);
            }
        }

        /// <summary>
        /// Avatar state changes only in the reply handler, after the server has answered the
        /// choice.
        /// </summary>
        public void ChooseAvatar(int avatarId, Action<ServerApiData.ChooseAvatar> onDataUpdated = null,
                                    Action<RequestErrorData> onRequestFailed = null)
        {
            Action<ServerApiData.ChooseAvatar> OnAvatarChosen =
            (ServerApiData.ChooseAvatar avatarInfo) =>
            {
                // The chosen avatar is looked up among the bought avatars first, then among the
                // stock ones.
                UserAvatarInfo avatar = GetAvatarInfoFromId(DataControllerRoot.BoughtAvatar, avatarId);
                if (avatar == null)
                {
                    avatar = GetAvatarInfoFromId(DataControllerRoot.StockAvatar, avatarId);
                }

                // Once chosen, the avatar costs nothing and is marked default, and its URL becomes
                // the user's logo.
                avatar.Cost = 0;
                avatar.IsDefault = true;
                DataControllerRoot.UserInfo.ProfileUserInfo.LogoUrl = avatar.AvatarUrl;
                // An avatar that came from the stock list moves to the bought list by rebuilding
                // both arrays: stock [A, B] and bought [C] with B chosen give stock [A] and bought
                // [C, B]. foreach reads the array once, so replacing StockAvatar inside the loop
                // does not change what it iterates.
                foreach (var ava in DataControllerRoot.StockAvatar)
                {
                    if (ava == avatar)
                    {
                        var stockAvatars = new List<UserAvatarInfo>(DataControllerRoot.StockAvatar);
                        var boughtAvatars = new List<UserAvatarInfo>(DataControllerRoot.BoughtAvatar);
                        stockAvatars.Remove(avatar);
                        boughtAvatars.Add(avatar);
                        DataControllerRoot.StockAvatar = stockAvatars.ToArray();
                        DataControllerRoot.BoughtAvatar = boughtAvatars.ToArray();
                    }
                }

                DataControllerRoot.ProcessCallback(onDataUpdated, avatarInfo);
            };
            var avatarIdParam = new ServerApiArgument("avatarId", avatarId.ToString());

            SendRequest(OnAvatarChosen, onRequestFailed, avatarIdParam);
        }

        public void SaveAvatarInfo(int avatarId, UserAvatarInfo avatarInfo, UserFrameInfo frameInfo,
                                Action onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // The save runs as a coroutine on DataControllerRoot.Behaviour; ProcessSaveAvatarInfo
            // sends the request and reports back through the callbacks.
            DataControllerRoot.Behaviour.StartCoroutine(ProcessSaveAvatarInfo(avatarId, avatarInfo, frameInfo, onDataUpdated, onRequestFailed));
        }

        public void GetAvatarInfo(int avatarId, Action<ServerApiData.GetAvatarInfo> onDataUpdated = null,
                                Action<RequestErrorData> onRequestFailed = null)
        {
            Action<ServerApiData.GetAvatarInfo> OnAvatarInfoReceived =
                (ServerApiData.GetAvatarInfo info) =>
                {
                    // The reply's constructor info replaces the shared AvatarConstructorInfo on
                    // DataControllerRoot.
                    DataControllerRoot.AvatarConstructorInfo = info.AvatarConstructorInfo;
                    DataControllerRoot.ProcessCallback(onDataUpdated, info);
                };
            var avatarIdArg = new ServerApiArgument("avatarId", Convert.ToString(avatarId));

            SendRequest(OnAvatarInfoReceived, onRequestFailed, avatarIdArg);
        }

        public void GetAvailableFrames(Action<ServerApiData.GetAvailableFrames> onDataUpdated = null,
                                    Action<RequestErrorData> onRequestFailed = null)
        {
            var difference = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetAvailableFrames), "avatarFrames");
            // A present frame list younger than _updateRate is returned without a request, by the
            // same rule as the avatar cache.
            if (DataControllerRoot.AvailableFrames != null && difference < _updateRate)
            {
                ServerApiData.GetAvailableFrames callback = new ServerApiData.GetAvailableFrames
                {
                    UserFrameInfos = DataControllerRoot.AvailableFrames
                };

                DataControllerRoot.ProcessCallback(onDataUpdated, callback);
                callback = null;
            }
            else
            {
                Action<ServerApiData.GetAvailableFrames> OnAvatarFramesGet =
                    (ServerApiData.GetAvailableFrames frames) =>
                    {
                        DataControllerRoot.AvailableFrames = frames.UserFrameInfos;

                        DataControllerRoot.ProcessCallback(onDataUpdated, frames);
                    };

                SendRequest(OnAvatarFramesGet, onRequestFailed);
            }
        }

        public void BuyFrame(UserFrameInfo frame, Action<ServerApiData.BuyFrame> onDataUpdated = null,
                                Action<RequestErrorData> onRequestFailed = null)
        {
            // Clearing the list before sending makes the next GetAvailableFrames fetch fresh data,
            // whether or not this purchase succeeds.
            DataControllerRoot.AvailableFrames = null;
            Action<ServerApiData.BuyFrame> OnServerResponse =
                (ServerApiData.BuyFrame frameInfo) =>
                {
                    // Only the frame id and colour are copied into the user's frame info; BoughtId
                    // keeps its previous value.
                    DataControllerRoot.UserInfo.ProfileUserInfo.FrameInfo.FrameId = frame.FrameId;
                    DataControllerRoot.UserInfo.ProfileUserInfo.FrameInfo.FrameColor = frame.FrameColor;

                    DataControllerRoot.ProcessCallback(onDataUpdated, frameInfo);
                };
            var boughtFrameId = new ServerApiArgument("frameId", frame.FrameId.ToString());

            SendRequest(OnServerResponse, onRequestFailed, boughtFrameId);
        }

        public void SaveFrame(int frameBoughtId, Action<ServerApiData.SaveFrame> onDataUpdated = null,
                                Action<RequestErrorData> onRequestFailed = null)
        {
            Action<ServerApiData.SaveFrame> OnFrameSaved =
                (ServerApiData.SaveFrame frameInfo) =>
                {
                    // The saved frame is found by its BoughtId in the cached AvailableFrames, so
                    // the list must be loaded when the reply arrives; with no match the user's
                    // frame info stays unchanged.
                    foreach (var frame in DataControllerRoot.AvailableFrames)
                    {
                        if (frame.BoughtId == frameBoughtId)
                        {
                            DataControllerRoot.UserInfo.ProfileUserInfo.FrameInfo.FrameId = frame.FrameId;
                            DataControllerRoot.UserInfo.ProfileUserInfo.FrameInfo.BoughtId = frameBoughtId;
                            DataControllerRoot.UserInfo.ProfileUserInfo.FrameInfo.FrameColor = frame.FrameColor;
                        }
                    }

                    // The list is dropped so the next GetAvailableFrames call reloads it from the
                    // server.
                    DataControllerRoot.AvailableFrames = null;

                    DataControllerRoot.ProcessCallback(onDataUpdated, frameInfo);
                };
            var boughtFrameId = new ServerApiArgument("userAvatarFrameId", frameBoughtId.ToString());

            SendRequest(OnFrameSaved, onRequestFailed, boughtFrameId);
        }

        public void GetTutorialState(ETutorialState state, Action<ServerApiData.GetTutorialState> onDataUpdated = null,
                                    Action<RequestErrorData> onRequestFailed = null)
        {
            // A cached state answers without a request. The reply is a new object carrying the
            // completion and played flags, with IsReseted always false.
            if (TutorialStates.ContainsKey(state))
            {
                ServerApiData.GetTutorialState callback = new ServerApiData.GetTutorialState
                {
                    TutorialInfo = new UserTutorialInfo
                    {
                        IsCompleted = TutorialStates[state].IsCompleted,
                        IsTutorialPlayed = TutorialStates[state].IsTutorialPlayed,
                        IsReseted = false
                    }
                };

                DataControllerRoot.ProcessCallback(onDataUpdated, callback);
                callback = null;
            }
            else
            {
                Action<ServerApiData.GetTutorialState> OnTutorialStateReceived =
                    (ServerApiData.GetTutorialState tutorialState) =>
                    {
                        // Checked again because another request for the same state may have filled
                        // the entry while this one was pending, and Add would throw on a duplicate
                        // key.
                        if (!TutorialStates.ContainsKey(state))
                        {
                            TutorialStates.Add(state, tutorialState.TutorialInfo);
                        }
                        else
                        {
                            TutorialStates[state] = tutorialState.TutorialInfo;
                        }

                        DataControllerRoot.ProcessCallback(onDataUpdated, tutorialState);
                    };
                // The tutorial name is the enum name in lower case, so FitnessTest is sent as
                // fitnesstest.
                var type = new ServerApiArgument("tutorialName", state.ToString().ToLower());

                SendRequest(OnTutorialStateReceived, onRequestFailed, type);
            }
        }

        /// <summary>
        /// Marks a tutorial on the server, merges the returned state into TutorialStates and
        /// refreshes dependent data.
        /// </summary>
        public void SaveTutorialState(ETutorialState state, Action<ServerApiData.SaveTutorialState> onDataUpdated = null,
                                    Action<RequestErrorData> onRequestFailed = null)
        {
            Action<ServerApiData.SaveTutorialState> OnTutorialStateSaved =
                (ServerApiData.SaveTutorialState tutorialState) =>
                {
                    // Only the RegisterUser tutorial can deliver a new session token, and an empty
                    // one is ignored so the current token stays.
                    if (state == ETutorialState.RegisterUser && !string.IsNullOrEmpty(tutorialState.TutorialInfo.Token))
                    {
                        DataControllerRoot.Token = tutorialState.TutorialInfo.Token;
                    }

                    if (!TutorialStates.ContainsKey(state))
                    {
                        TutorialStates.Add(state, tutorialState.TutorialInfo);
                    }
                    else
                    {
                        // An existing entry is updated in place: only IsCompleted and IsReseted
                        // change, and IsTutorialPlayed keeps its cached value.
                        TutorialStates[state].IsCompleted = tutorialState.TutorialInfo.IsCompleted;
                        TutorialStates[state].IsReseted = tutorialState.TutorialInfo.IsReseted;
                    }

                    // Finishing some tutorials changes server data, so the matching local data is
                    // refreshed before the caller's callback runs.
                    UpdateDataAfterTutorial(state);

                    // The persisted GetTutorialState entry is removed, keyed by the enum name as
                    // written rather than lower-cased.
                    DataControllerRoot.DatabaseController.DeleteData(typeof(ServerApiData.GetTutorialState), state.ToString());
                    DataControllerRoot.ProcessCallback(onDataUpdated, tutorialState);
                };
            var type = new ServerApiArgument("tutorialName", state.ToString().ToLower());

            SendRequest(OnTutorialStateSaved, onRequestFailed, type);
        }

        public void ResetTutorialState(ETutorialState state, Action<ServerApiData.ResetTutorialState> onDataUpdated = null,
                                    Action<RequestErrorData> onRequestFailed = null)
        {
            // The stored entry is deleted before the request is sent; the in-memory TutorialStates
            // entry is not touched here, so GetTutorialState still answers from it.
            DataControllerRoot.DatabaseController.DeleteData(typeof(ServerApiData.GetTutorialState), state.ToString());
            var type = new ServerApiArgument("tutorialName", state.ToString().ToLower());
            SendRequest(onDataUpdated, onRequestFailed, type);
        }

        public void SkipTutorialState(ETutorialState state, Action<ServerApiData.SkipTutorialState> onDataUpdated = null,
                                    Action<RequestErrorData> onRequestFailed = null)
        {
            // Handles the reply the same way as SaveTutorialState, except that
            // UpdateDataAfterTutorial is not called.
            Action<ServerApiData.SkipTutorialState> OnTutorialStateSaved =
                (ServerApiData.SkipTutorialState tutorialState) =>
                {
                    if (state == ETutorialState.RegisterUser && !string.IsNullOrEmpty(tutorialState.TutorialInfo.Token))
                    {
                        DataControllerRoot.Token = tutorialState.TutorialInfo.Token;
                    }

                    if (!TutorialStates.ContainsKey(state))
                    {
                        TutorialStates.Add(state, tutorialState.TutorialInfo);
                    }
                    else
                    {
                        TutorialStates[state].IsCompleted = tutorialState.TutorialInfo.IsCompleted;
                        TutorialStates[state].IsReseted = tutorialState.TutorialInfo.IsReseted;
                    }

                    DataControllerRoot.DatabaseController.DeleteData(typeof(ServerApiData.GetTutorialState), state.ToString());
                    DataControllerRoot.ProcessCallback(onDataUpdated, tutorialState);
                };
            var type = new ServerApiArgument("tutorialName", state.ToString().ToLower());

            SendRequest(OnTutorialStateSaved, onRequestFailed, type);
        }

        public void GetFacebookFriends(string fbToken, Action<ServerApiData.GetFacebookFriends> onDataUpdated = null,
                                    Action<RequestErrorData> onRequestFailed = null)
        {
            Action<ServerApiData.GetFacebookFriends> OnFacebookFriendsReceived =
                (ServerApiData.GetFacebookFriends friends) =>
                {
                    // The caller's callback is deferred to a coroutine that first loads every
                    // friend's avatar sprite.
                    DataControllerRoot.Behaviour.StartCoroutine(UpdateFacebookAvatars(friends, onDataUpdated));
                };
            var tokenArg = new ServerApiArgument("facebookAccessToken", fbToken);

            SendRequest(OnFacebookFriendsReceived, onRequestFailed,tokenArg);
        }

        public void GetDailyQuestInfo(Action<ServerApiData.GetDailyQuestInfo> onDataUpdated = null,
                                       Action<RequestErrorData> onRequestFailed = null)
        {
            Action<ServerApiData.GetDailyQuestInfo> onGetDailyQuestInfo =
                (ServerApiData.GetDailyQuestInfo info) =>
                {
                    // The quest info is stored on this object before the caller's callback runs.
                    DailyQuestInfo = info.QuestsInfo;
                    Helper.Callback.Invoke(onDataUpdated, info);
                };

            SendRequest(onGetDailyQuestInfo, onRequestFailed);
        }

        public void GetDailyBonusesInfo(Action<ServerApiData.GetDailyBonusesInfo> onDataUpdated = null,
                                       Action<RequestErrorData> onRequestFailed = null)
        {
            Action<ServerApiData.GetDailyBonusesInfo> onGetDailyBonusesInfo =
                (ServerApiData.GetDailyBonusesInfo info) =>
                {
                    DailyBonusesInfo = info.DailyBonuses;
                    Helper.Callback.Invoke(onDataUpdated, info);
                };

            SendRequest(onGetDailyBonusesInfo, onRequestFailed);
        }

        public void CollectDailyBonus(Action<ServerApiData.CollectDailyBonus> onDataUpdated = null,
                                       Action<RequestErrorData> onRequestFailed = null)
        {
            // Sends no arguments and changes no local state; DailyBonusesInfo is not refreshed by
            // this call.
            SendRequest(onDataUpdated, onRequestFailed);
        }

        public void CollectDailyQuest(int questId, Action<ServerApiData.CollectDailyQuest> onDataUpdated = null,
                                   Action<RequestErrorData> onRequestFailed = null)
        {
            // The quest id is passed as an int, not converted to a string like the other arguments
            // in this class.
            var questIdParam = new ServerApiArgument("id", questId);

            SendRequest(onDataUpdated, onRequestFailed, questIdParam);
        }

        public void UpdateMarkCounters(Action<ServerApiData.UpdateMarkCounters> onDataUpdated = null,
                                   Action<RequestErrorData> onRequestFailed = null)
        {
            var difference = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.UpdateMarkCounters), "markCounters");
            // Cached counters, stored under the key markCounters, are reused while present and
            // younger than _updateRate.
            if (MarkCountersInfo != null && difference < _updateRate)
            {
                ServerApiData.UpdateMarkCounters callback = new ServerApiData.UpdateMarkCounters
                {
                    MarkCountersInfo = MarkCountersInfo
                };

                DataControllerRoot.ProcessCallback(onDataUpdated, callback);
            }
            else
            {
                Action<ServerApiData.UpdateMarkCounters> onUpdateMarkCountersInfo =
                    (ServerApiData.UpdateMarkCounters countersData) =>
                    {
                        MarkCountersInfo = countersData.MarkCountersInfo;
                        // The caller's callback is invoked directly here and skipped when null.
                        if (onDataUpdated != null)
                        {
                            onDataUpdated(countersData);
                        }
                    };

                SendRequest(onUpdateMarkCountersInfo, onRequestFailed);
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Runs as a coroutine so the caller gets the friends list only after every avatar sprite
        /// is set or has failed to load.
        /// </summary>
        private IEnumerator UpdateFacebookAvatars(ServerApiData.GetFacebookFriends data, Action<ServerApiData.GetFacebookFriends> onDataUpdated)
        {
            // Counts outstanding sprite loads; the success and error handlers both decrement it,
            // so a failed image does not hold back the callback.
            int counter = data.Friends.Length;

            foreach (var friend in data.Friends)
            {
                DataControllerRoot.GetSprite(friend.FacebookInfo.AvatarUrl,
                    (s, sprite) =>
                    {
                        // The sprite is written onto the friend object itself, so the caller
                        // receives it inside the same reply data.
                        friend.FacebookInfo.Avatar = sprite;
                        
                        counter--;
                    },
                    (errorData) =>
                    {
                        counter--;
                    }
                );
            }

            // Waits one frame per pass until every load has reported: with three friends, two
            // loaded and one failed, the counter reaches zero and the reply is passed on. An empty
            // friends list skips the wait entirely.
            while(counter > 0)
            {
                yield return null;
            }
            
            Helper.Callback.Invoke(onDataUpdated, data);
        }

        private IEnumerator ProcessSaveAvatarInfo(int avatarId, UserAvatarInfo avatarInfo, UserFrameInfo frameInfo,
                                                        Action onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // Calls ServerApi directly with the session token rather than through SendRequest, and
            // the reply carries no data, so success only runs the parameterless callback.
            var request = ServerApi.SaveAvatarInfo(DataControllerRoot.Token, avatarId, avatarInfo, frameInfo);     
            yield return request.Execute();

            if (request.IsCompetedSuccessfully)
            {
                DataControllerRoot.ProcessCallback(onDataUpdated);
            }
            else
            {
                // On failure the request itself goes to ProcessRequestError together with the
                // caller's failure callback.
                DataControllerRoot.ProcessRequestError(request, onRequestFailed);
            }
        }

        private UserAvatarInfo GetAvatarInfoFromId(UserAvatarInfo[] avatars, int avatarId)
        {
            // Linear scan that returns the first avatar with a matching id, or null when none
            // matches.
            foreach(var avatar in avatars)
            {
                if (avatar.AvatarId == avatarId)
                {
                    return avatar;
                }
            }

            return null;
        }

        /// <summary>
        /// Refreshes data that depends on a finished tutorial; states other than the two below need
        /// nothing.
        /// </summary>
        private void UpdateDataAfterTutorial(ETutorialState state)
        {
            switch(state)
            {
                case ETutorialState.FitnessTest:
                    // The hospital list is cleared and requested again.
                    DataControllerRoot.Hospital.FitnessPlayerInfos = null;
                    DataControllerRoot.Hospital.GetHospitalPlayers();
                    break;
                case ETutorialState.TeamConstructor:
                    // Forces a reload of the user's players.
                    DataControllerRoot.Team.UpdateUserPlayers(-1, false, forceUpdate: true);
                    break;
                default:
                    break;
            }
        }

        #endregion
        #region Public Properties
        /// <summary>
        /// In-memory tutorial cache shared by the get, save and skip methods and keyed by tutorial
        /// state.
        /// </summary>
        public Dictionary<ETutorialState, UserTutorialInfo> TutorialStates { get; set; }
        /// <summary>
        /// Last fetched counters, reused by UpdateMarkCounters while they are fresh.
        /// </summary>
        public MarkCountersInfo MarkCountersInfo { get; set; }
        public DailyQuestInfo DailyQuestInfo { get; set; }
        public DailyBonusesInfo DailyBonusesInfo { get; set; }
        public bool IsBonusWarningShown { get; set; }
        #endregion
    }
}
