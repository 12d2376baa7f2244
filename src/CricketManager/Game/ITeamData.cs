/*
 * Declares team-related server operations: the transfer market, team search, trophies and
 * achievements, player lists and details, and the logo and form constructors with their purchases.
 * Most methods return void and report through an optional success callback and an optional
 * RequestErrorData callback. TeamsMetaInfo is the only property.
 */
using UnityEngine;

namespace CricketManager.Game
{
    public interface ITeamData
    {
        MetaInfo TeamsMetaInfo { get; }

        void GetMarketPlayers(System.Action<ServerApiData.GetMarketPlayers> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void BuyMarketPlayers(int[] ids, System.Action<ServerApiData.BuyMarketPlayers> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// FindTeams differs from the other methods: its callback is required, takes no arguments,
        /// and has no failure counterpart, so the caller receives no data through the callback
        /// itself.
        /// </summary>
        void FindTeams(int page, int limit, ETeamsSearchType searchType, EPlayerStatus onlineStatus, bool getFriends, System.Action onDataUpdated);

        /// <summary>
        /// teamId defaults to -1, as in GetUserAchievements. The overwrite flag comes after both
        /// callbacks, so setting it means passing it by name or passing both callbacks positionally
        /// first.
        /// </summary>
        void GetProfileTrophies(int teamId = -1, System.Action<ServerApiData.GetProfileTrophies> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null, bool overwrite = false);

        /// <summary>
        /// forceUpdate defaults to true here, the opposite of GetUserAchievements, so omitting it
        /// takes the forced path.
        /// </summary>
        void UpdateUserPlayers(int id = -1, bool byUser = false, System.Action<PlayerInfo[]> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null, bool forceUpdate = true);

        void LoadLogoConstructorInfo(System.Action<ServerApiData.LoadLogoConstructorInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// This method, BuyLogoElements and SaveFormConstructorInfo report success through a
        /// parameterless Action rather than a ServerApiData result.
        /// </summary>
        void SaveLogoConstructorInfo(UserLogoConstructorInfo constructorInfo, System.Action onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void BuyLogoElements(UserLogoConstructorInfo userLogoConstructorInfo, System.Action onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void UploadTeamLogo(Texture2D textureToUpload, System.Action<TeamInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void LoadFormConstructorInfo(System.Action<ServerApiData.GetPlayerForms> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void SaveFormConstructorInfo(PlayerFormConstructorInfo formConstructorInfo, System.Action onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// BuyForm takes a pattern id and two colours as strings, while SaveFormConstructorInfo
        /// takes a whole PlayerFormConstructorInfo.
        /// </summary>
        void BuyForm(int patternId, string primaryColor, string patternColor, System.Action<ServerApiData.BuyPlayerForm> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void GetUserAchievements(int teamId = -1, bool forceUpdate = false, System.Action<ServerApiData.GetUserAchievements> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void CollectAchievementReward(int achievementId, System.Action<ServerApiData.CollectAchievementReward> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void GetPlayerInfo(int playerId, System.Action<ServerApiData.GetPlayerInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);
    }
}
