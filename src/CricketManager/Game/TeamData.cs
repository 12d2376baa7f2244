/*
 * Client-side team data section that wraps server requests for teams, squad players, logo and kit
 * constructors, trophies, achievements and the player market. Longer operations run as coroutines
 * on the root controller's Behaviour. Simpler ones go through base SendRequest with a response
 * lambda, which usually stores the result on DataControllerRoot before handing it to the caller
 * through ProcessCallback. Own-team logo, form, trophy and achievement data are reused while held
 * in memory and younger than one day by DateTimeDifference. Rival trophies and achievements are
 * reused only when the cached team id matches the one asked for. No method blocks; results arrive
 * through callbacks.
 */
using System;
using System.Linq;
using UnityEngine;
using JetBrains.Annotations;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using SimpleJSON;

namespace CricketManager.Game
{
    public partial class TeamData : DataControllerSection, ITeamData
    {
        #region Protected data
        /// <summary>
        /// Maximum age of cached data before a fresh request is made. For example, a
        /// DateTimeDifference of 23 hours reuses the cache, while 25 hours sends a request.
        /// </summary>
        private readonly TimeSpan _updateRate = new TimeSpan(days: 1, hours: 0, minutes: 0, seconds: 0);
        /// <summary>
        /// Ids of the rival teams whose trophies and achievements were last fetched into the rival cache.
        /// </summary>
        private int _rivalTrophiesTeamId = -1;
        private int _rivalAchievementsTeamId = -1;
        #endregion

        #region Properties
        public MetaInfo TeamsMetaInfo { get; private set; }
        #endregion

        #region Constructor
        public TeamData(UserGameDataController controllerBase, IServerApi serverApi) : base(controllerBase, serverApi) { }
        #endregion

        public void FindTeams(int page, int limit, ETeamsSearchType searchType, EPlayerStatus onlineStatus, bool getFriends, System.Action onDataUpdated)
        {
            // The search runs as a Unity coroutine, so this returns before any result is known;
            // completion is signalled only through onDataUpdated.
            this.DataControllerRoot.Behaviour.StartCoroutine(this.ProcessFindTeams(page, limit, searchType, onlineStatus, getFriends, onDataUpdated));
        }

        /// <summary>
        /// An id of -1 selects the user's own players; any other id selects the rival team player
        /// array held on the root. forceUpdate defaults to true, so unless a caller passes false, a
        /// request is always sent.
        /// </summary>
        public void UpdateUserPlayers(int id = -1, bool byUser = false, System.Action<PlayerInfo[]> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null, bool forceUpdate = true)
        {
            PlayerInfo[] playerInfos = id == -1 ? this.DataControllerRoot.UserPlayers : this.DataControllerRoot.RivalTeamUserPlayers;

            // The cached array is returned only when all three hold: it is present, a callback
            // exists to receive it, and forceUpdate is false.
            if (playerInfos != null && onDataUpdated != null && forceUpdate == false)
            {
                onDataUpdated(obj: playerInfos);
            }
            else
            {
                this.DataControllerRoot.Behaviour.StartCoroutine(this.ProcessUpdateUserPlayers(onDataUpdated: onDataUpdated, teamId: id, byUser: byUser, onRequestFailed: onRequestFailed));
            }
        }

        public void LoadLogoConstructorInfo(System.Action<ServerApiData.LoadLogoConstructorInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null)
        {
            // Age of the locally recorded logo constructor entry, measured by the root under the
            // name LogoConstructorInfo.
            TimeSpan time = this.DataControllerRoot.DateTimeDifference(type: typeof(ServerApiData.LoadLogoConstructorInfo), tableName: "LogoConstructorInfo");

            // The cache is reused only if it is both held in memory and younger than _updateRate.
            if (this.DataControllerRoot.LogoConstructorInfo != null && time < this._updateRate)
            {
                // Cached data is wrapped in the same response type the server returns, so callers
                // handle both paths the same way.
                ServerApiData.LoadLogoConstructorInfo constructorInfo = new ServerApiData.LoadLogoConstructorInfo()
                {
                    LogoConstructorInfo = this.DataControllerRoot.LogoConstructorInfo
                };

                this.DataControllerRoot.ProcessCallback(onDataUpdated, callbackValue: constructorInfo);
            }
            else
            {
                // The value is stored on the root before the callback runs, so code reached from
                // the callback reads the new data. The entry is recorded under the same name the
                // age check above reads.
                System.Action<ServerApiData.LoadLogoConstructorInfo> localResponseForCaching = info =>
                {
                    this.DataControllerRoot.LogoConstructorInfo = info.LogoConstructorInfo;
                    this.DataControllerRoot.ProcessCallback(onDataUpdated, callbackValue: info);
                    this.DataControllerRoot.InsertDataIntoTable(
                        typeof(ServerApiData.LoadLogoConstructorInfo),
                        string.Empty,
                        id: "LogoConstructorInfo");
                };

                base.SendRequest(localResponseForCaching, onRequestFailed);
            }
        }

        public void SaveLogoConstructorInfo(UserLogoConstructorInfo constructorInfo, Action onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null)
        {
            // The caller's callback is wrapped so that OnTeamInfoUpdated receives the saved
            // constructorInfo along with onDataUpdated.
            this.DataControllerRoot.Behaviour.StartCoroutine(this.ProcessSaveLogoConstructorInfo(constructorInfo, () => this.OnTeamInfoUpdated(constructorInfo, onDataUpdated), onRequestFailed));
        }

        public void BuyLogoElements(UserLogoConstructorInfo userLogoConstructorInfo, Action onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null)
        {
            this.DataControllerRoot.Behaviour.StartCoroutine(this.ProcessBuyLogoElements(userLogoConstructorInfo, onDataUpdated, onRequestFailed));
        }

        public void UploadTeamLogo(Texture2D textureToUpload, System.Action<TeamInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null)
        {
            this.DataControllerRoot.Behaviour.StartCoroutine(this.ProcessUploadTeamLogo(textureToUpload, onDataUpdated, onRequestFailed));
        }

        public void LoadFormConstructorInfo(System.Action<ServerApiData.GetPlayerForms> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null)
        {
            // Same caching scheme as the logo constructor, but for player forms under the name
            // FormConstructorInfo.
            TimeSpan time = this.DataControllerRoot.DateTimeDifference(
                type: typeof(ServerApiData.GetPlayerForms),
                tableName: "FormConstructorInfo");

            if (this.DataControllerRoot.PlayerForms != null && time < this._updateRate)
            {
                ServerApiData.GetPlayerForms formConstructorInfo = new ServerApiData.GetPlayerForms()
                {
                    PlayerForms = this.DataControllerRoot.PlayerForms
                };

                this.DataControllerRoot.ProcessCallback(onDataUpdated, callbackValue: formConstructorInfo);
            }
            else
            {
                // Updates the in-memory forms, then notifies the caller, then records the entry
                // for the next age check.
                System.Action<ServerApiData.GetPlayerForms> localResponseForCaching = playerForms =>
                {
                    this.DataControllerRoot.PlayerForms = playerForms.PlayerForms;
                    this.DataControllerRoot.ProcessCallback(onDataUpdated, callbackValue: playerForms);
                    this.DataControllerRoot.InsertDataIntoTable(
                        typeof(ServerApiData.GetPlayerForms),
                        string.Empty,
                        id: "FormConstructorInfo");
                };

                base.SendRequest(localResponseForCaching, onRequestFailed);
            }
        }

        public void SaveFormConstructorInfo(PlayerFormConstructorInfo formConstructorInfo, System.Action onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null)
        {
            // Requires PlayerForms to be loaded already, for example by LoadFormConstructorInfo,
            // because this lambda reads its FormConstructorInfos list.
            Action localResponse = () =>
            {
                for (int i = 0; i < this.DataControllerRoot.PlayerForms.FormConstructorInfos.Count; i++)
                {
                    // Only the first entry with the saved form's Id is marked bought. If no Id
                    // matches, nothing is marked, but the user's form is still replaced below.
                    if (this.DataControllerRoot.PlayerForms.FormConstructorInfos[i].Id == formConstructorInfo.PlayerFormInfo.Id)
                    {
                        this.DataControllerRoot.PlayerForms.FormConstructorInfos[i].IsBought = true;
                        break;
                    }
                }

                this.DataControllerRoot.PlayerForms.UserFormConstructorInfo = formConstructorInfo;
                this.DataControllerRoot.ProcessCallback(callback: onDataUpdated);
            };

            // localResponse and the failure callback are handed to ProcessSaveUserForm.
            this.DataControllerRoot.Behaviour.StartCoroutine(this.ProcessSaveUserForm(formConstructorInfo, localResponse, onRequestFailed));
        }

        public void BuyForm(int patternId, string primaryColor, string patternColor, [CanBeNull] System.Action<ServerApiData.BuyPlayerForm> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null)
        {
            this.DataControllerRoot.Behaviour.StartCoroutine(this.ProcessBuyForm(
                patternId, primaryColor, patternColor, onDataUpdated, onRequestFailed));
        }

        public void GetProfileTrophies(int teamId = -1, System.Action<ServerApiData.GetProfileTrophies> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null, bool overwrite = false)
        {
            List<IServerApiArgument> rivalTeamArgument = new List<IServerApiArgument>();
            // A status argument with an empty value is sent for both own and rival requests.
            rivalTeamArgument.Add(new ServerApiArgument(nodeName: "status", nodeValue: string.Empty));

            // Cleared when a cached result has already been delivered, so the request below is
            // skipped.
            bool request = true;

            if (teamId == -1)
            {
                TimeSpan time = this.DataControllerRoot.DateTimeDifference(type: typeof(ServerApiData.GetProfileTrophies), tableName: "trophies");

                // overwrite bypasses the cache even when it is fresh.
                if (this.DataControllerRoot.ProfileTrophies != null && !overwrite && time < this._updateRate)
                {
                    ServerApiData.GetProfileTrophies trophiesChangeData = new ServerApiData.GetProfileTrophies()
                    {
                        Trophies = this.DataControllerRoot.ProfileTrophies
                    };

                    this.DataControllerRoot.ProcessCallback(onDataUpdated, callbackValue: trophiesChangeData);

                    request = false;
                }
            }
            else
            {
                // teamId is added before the cache check, but the argument list is used only if a
                // request is sent.
                rivalTeamArgument.Add(new ServerApiArgument(nodeName: "teamId", nodeValue: teamId.ToString()));

                // The rival cache holds one team, so it is used only for the team it was fetched for.
                if (this.DataControllerRoot.RivalUserProfileTrophies != null && !overwrite && this._rivalTrophiesTeamId == teamId)
                {
                    ServerApiData.GetProfileTrophies trophiesChangeData = new ServerApiData.GetProfileTrophies()
                    {
                        Trophies = this.DataControllerRoot.RivalUserProfileTrophies
                    };

                    this.DataControllerRoot.ProcessCallback(onDataUpdated, callbackValue: trophiesChangeData);

                    request = false;
                }
            }

            if (request)
            {
                // Own results replace ProfileTrophies. Rival results replace the single rival
                // cache and remember its team: fetch team 7, then ask for 7 again without
                // overwrite, and the cache is used; ask for 9 and it is refetched and replaced.
                System.Action<ServerApiData.GetProfileTrophies> localResponse = (trophies) =>
                {
                    if (teamId == -1)
                    {
                        this.DataControllerRoot.ProfileTrophies = trophies.Trophies;
                    }
                    else
                    {
                        this.DataControllerRoot.RivalUserProfileTrophies = trophies.Trophies;
                        this._rivalTrophiesTeamId = teamId;
                    }

                    this.DataControllerRoot.ProcessCallback(onDataUpdated, callbackValue: trophies);
                };

                base.SendRequest(localResponse, onRequestFailed, rivalTeamArgument.ToArray());
            }
        }

        /// <summary>
        /// forceUpdate affects only the own-team path. Rival achievements are reused whenever the
        /// cached team id matches, with no age check.
        /// </summary>
        public void GetUserAchievements(int teamId = -1, bool forceUpdate = false, System.Action<ServerApiData.GetUserAchievements> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null)
        {
            // The own-team request carries no arguments.
            IServerApiArgument[] arguments = new IServerApiArgument[0];

            bool request = true;

            if (teamId != -1)
            {
                if (this.DataControllerRoot.RivalUserProfileAchievements != null && this._rivalAchievementsTeamId == teamId)
                {
                    ServerApiData.GetUserAchievements achievementsData = new ServerApiData.GetUserAchievements()
                    {
                        Achievements = this.DataControllerRoot.RivalUserProfileAchievements
                    };

                    this.DataControllerRoot.ProcessCallback(onDataUpdated, callbackValue: achievementsData);
                    request = false;
                }

                // Built even when the cache has already answered; it is sent only if request stays
                // true.
                arguments = new IServerApiArgument[]
                {
                    new ServerApiArgument("teamId", teamId.ToString())
                };
            }
            else
            {
                TimeSpan time = this.DataControllerRoot.DateTimeDifference(type: typeof(ServerApiData.GetUserAchievements), tableName: "achievements");

                if (this.DataControllerRoot.ProfileAchievements != null && time < this._updateRate && !forceUpdate)
                {
                    ServerApiData.GetUserAchievements achievementsData = new ServerApiData.GetUserAchievements()
                    {
                        Achievements = this.DataControllerRoot.ProfileAchievements
                    };

                    this.DataControllerRoot.ProcessCallback(onDataUpdated, callbackValue: achievementsData);

                    request = false;
                }
            }

            if (request)
            {
                // Stores the result in either the own or the rival cache, as in
                // GetProfileTrophies, then notifies the caller.
                System.Action<ServerApiData.GetUserAchievements> localResponse = achievements =>
                {
                    if (teamId == -1)
                    {
                        this.DataControllerRoot.ProfileAchievements = achievements.Achievements;
                    }
                    else
                    {
                        this.DataControllerRoot.RivalUserProfileAchievements = achievements.Achievements;
                        this._rivalAchievementsTeamId = teamId;
                    }

                    this.DataControllerRoot.ProcessCallback(onDataUpdated, callbackValue: achievements);
                };

                base.SendRequest(localResponse, onRequestFailed, arguments);
            }
        }

        public void CollectAchievementReward(int achievementId, System.Action<ServerApiData.CollectAchievementReward> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null)
        {
            // The caller's callback goes straight to SendRequest; nothing is cached here.
            IServerApiArgument teamIdArgument = new ServerApiArgument(nodeName: "achievementId", nodeValue: Convert.ToString(value: achievementId));
            base.SendRequest(onDataUpdated, onRequestFailed, new[] { teamIdArgument });
        }

        public void GetPlayerInfo(int playerId, System.Action<ServerApiData.GetPlayerInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null)
        {
            // Fetches one player by id without touching any cache.
            IServerApiArgument teamIdArgument = new ServerApiArgument(nodeName: "playerId", nodeValue: Convert.ToString(value: playerId));
            base.SendRequest(onDataUpdated, onRequestFailed, new[] { teamIdArgument });
        }

        public void GetMarketPlayers(System.Action<ServerApiData.GetMarketPlayers> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null)
        {
            // No caching; the response is only routed through ProcessCallback to the caller.
            System.Action<ServerApiData.GetMarketPlayers> localResponce = (players) =>
            {
                this.DataControllerRoot.ProcessCallback(onDataUpdated, callbackValue: players);
            };

            base.SendRequest(localResponce, onRequestFailed);
        }

        public void BuyMarketPlayers(int[] ids, System.Action<ServerApiData.BuyMarketPlayers> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null)
        {
            // Builds a payload shaped like {"marketPlayers":[{"playerId":"12"},{"playerId":"40"}]}
            // for ids {12, 40}; ids are written as strings. An empty ids array gives an empty
            // marketPlayers list.
            JSONClass jsonClass = new JSONClass();
            JSONArray jsonArray = new JSONArray();

            for (int i = 0; i < ids.Length; i++)
            {
                JSONClass playerJson = new JSONClass();
                playerJson.Add("playerId", ids[i].ToString());
                // SimpleJSON's index setter appends when the index equals the current count, so
                // entries keep the order of ids.
                jsonArray[i] = playerJson;
            }

            jsonClass.Add("marketPlayers", jsonArray);

            // The whole JSON text is sent as a single jsonData argument.
            IServerApiArgument teamIdArgument = new ServerApiArgument(nodeName: "jsonData", nodeValue:  jsonClass.ToString());
            base.SendRequest(onDataUpdated, onRequestFailed, new[] { teamIdArgument });
        }
    }
}
