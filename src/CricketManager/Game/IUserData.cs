/*
 * Declares user-account server operations: user and profile info, name and avatar choice, frames,
 * tutorial progress, daily bonuses and quests, Facebook friends and mark counters. It exposes five
 * properties, all settable. Every method returns void and reports through an optional success
 * callback, typed to a ServerApiData result except in SaveAvatarInfo, and through an optional
 * RequestErrorData callback.
 */
using System.Collections.Generic;

namespace CricketManager.Game
{
    public interface IUserData
    {
        MarkCountersInfo MarkCountersInfo { get; set; }

        DailyQuestInfo DailyQuestInfo { get; set; }

        DailyBonusesInfo DailyBonusesInfo { get; set; }

        bool IsBonusWarningShown { get; set; }

        /// <summary>
        /// The dictionary key means each ETutorialState maps to at most one UserTutorialInfo. The
        /// four tutorial methods below also take an ETutorialState.
        /// </summary>
        Dictionary<ETutorialState, UserTutorialInfo> TutorialStates { get; set; }

        void GetDailyBonusesInfo(System.Action<ServerApiData.GetDailyBonusesInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// This method and UpdateProfileInfo default userId to -1, so leaving it out passes -1
        /// rather than zero.
        /// </summary>
        void UpdateUserInfo(int userId = -1, System.Action<ServerApiData.GetUserInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void UpdateProfileInfo(int userId = -1, System.Action<ServerApiData.GetProfileInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void ChangeUserName(string userName, System.Action<ServerApiData.ChangeUserName> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void GetAvailableAvatars(System.Action<ServerApiData.GetAvailableAvatars> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void ChooseAvatar(int avatarId, System.Action<ServerApiData.ChooseAvatar> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// Takes the avatar id with both the UserAvatarInfo and UserFrameInfo objects. Its success
        /// callback carries no data, unlike ChooseAvatar's.
        /// </summary>
        void SaveAvatarInfo(int avatarId, UserAvatarInfo avatarInfo, UserFrameInfo frameInfo, System.Action onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void GetAvatarInfo(int avatarId, System.Action<ServerApiData.GetAvatarInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void GetAvailableFrames(System.Action<ServerApiData.GetAvailableFrames> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// BuyFrame takes a whole UserFrameInfo, while SaveFrame takes only an int named
        /// frameBoughtId.
        /// </summary>
        void BuyFrame(UserFrameInfo frame, System.Action<ServerApiData.BuyFrame> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void SaveFrame(int frameBoughtId, System.Action<ServerApiData.SaveFrame> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// The four tutorial calls share one shape and differ only in their ServerApiData result
        /// type.
        /// </summary>
        void GetTutorialState(ETutorialState state, System.Action<ServerApiData.GetTutorialState> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void SaveTutorialState(ETutorialState state, System.Action<ServerApiData.SaveTutorialState> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void ResetTutorialState(ETutorialState state, System.Action<ServerApiData.ResetTutorialState> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void SkipTutorialState(ETutorialState state, System.Action<ServerApiData.SkipTutorialState> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// Takes the Facebook token as a plain string alongside the usual callbacks.
        /// </summary>
        void GetFacebookFriends(string fbToken, System.Action<ServerApiData.GetFacebookFriends> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void UpdateMarkCounters(System.Action<ServerApiData.UpdateMarkCounters> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void GetDailyQuestInfo(System.Action<ServerApiData.GetDailyQuestInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void CollectDailyBonus(System.Action<ServerApiData.CollectDailyBonus> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// CollectDailyQuest takes a quest id, while CollectDailyBonus takes no argument.
        /// </summary>
        void CollectDailyQuest(int questId, System.Action<ServerApiData.CollectDailyQuest> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);
    }
}
