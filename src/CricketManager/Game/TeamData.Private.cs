/*
 * Runs the server-side work behind the team section's public calls as coroutines. Each one builds
 * a request with the root's token and yields on Execute. On success it writes any results into the
 * shared state on DataControllerRoot and then runs the caller's callback. On failure it hands the
 * request to ProcessRequestError. OnTeamInfoUpdated and SetLogoItemStatus patch the cached logo
 * constructor in place after a save succeeds, so the data does not have to be reloaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CricketManager.Game
{
    public partial class TeamData : DataControllerSection, ITeamData
    {
        #region IEnumerators
        /// <summary>
        /// The pattern id and both colour strings go to the server exactly as given. On success the
        /// BuyPlayerForm data is passed straight to the callback, and no cached form data on the
        /// root is changed.
        /// </summary>
        private IEnumerator ProcessBuyForm(int patternId, string primaryColor, string patternColor, System.Action<ServerApiData.BuyPlayerForm> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null)
        {
            IServerDataRequest<ServerApiData.BuyPlayerForm> request = this.ServerApi.BuyPlayerForm(token: this.DataControllerRoot.Token, patternId: patternId, primaryColor: primaryColor, patternColor: patternColor);
            // Yielding on Execute holds this coroutine until the request finishes.
            yield return request.Execute();

            if (request.IsCompetedSuccessfully)
            {
                this.DataControllerRoot.ProcessCallback(onDataUpdated, callbackValue: request.Data);
            }
            else
            {
                this.DataControllerRoot.ProcessRequestError(request: request, onRequestFailed: onRequestFailed);
            }
        }

        /// <summary>
        /// A failed search passes null as the failure handler, so the caller gets no error callback
        /// and onDataUpdated is not called. The root lists and TeamsMetaInfo keep their earlier
        /// values.
        /// </summary>
        private IEnumerator ProcessFindTeams(int page, int limit, ETeamsSearchType searchType, EPlayerStatus onlineStatus, bool getFriends, System.Action onDataUpdated)
        {
            IServerDataRequest<ServerApiData.FindTeams> request =
                this.ServerApi.FindTeams(page: page, limit: limit, teamsSearchType: searchType, onlineStatus: onlineStatus, token: this.DataControllerRoot.Token);
            yield return request.Execute();

            if (!request.IsCompetedSuccessfully)
            {
                this.DataControllerRoot.ProcessRequestError(request: request, onRequestFailed: null);
                yield break;
            }

            // Only the list for the chosen mode is rebuilt; the other list and GetTeams keep their
            // earlier contents.
            if (getFriends)
            {
                this.DataControllerRoot.CareerFriendlyFriends = new List<CareerFriendlyItem>();
            }
            else
            {
                // Reached only after a successful search.
                this.DataControllerRoot.GetTeams = new Teams() { TeamInfo = request.Data.Teams };
                this.DataControllerRoot.CareerFriendlyPlayers = new List<CareerFriendlyItem>();
            }

            this.TeamsMetaInfo = request.Data.MetaInfo;

            foreach (TeamInfo team in request.Data.Teams)
            {
                // Each team becomes one item that also carries the full TeamInfo as data.
                // team.UserInfo is read for the online flag and the user id, so every team in the
                // response must carry user info.
                CareerFriendlyItem item = new CareerFriendlyItem(
                    teamName: team.TeamName, 
                    userName: team.UserName,
                    isOnline: team.UserInfo.IsOnline,
                    teamId: team.TeamId, 
                    userId: team.UserInfo.UserId,
                    teamLogoUrl: team.LogoUrl, 
                    userLogoUrl: team.UserLogoUrl,
                    isMatchInviteSent: team.IsSentMatchInvite, data: team);

                // In friends mode teams that are not friends are dropped, so fewer items than the
                // page limit can come back.
                if (getFriends)
                {
                    if (team.IsFriend)
                    {
                        this.DataControllerRoot.CareerFriendlyFriends.Add(item: item);
                    }
                }
                else
                {
                    this.DataControllerRoot.CareerFriendlyPlayers.Add(item: item);
                }
            }

            // Runs only after the lists and TeamsMetaInfo have been filled, so the callback takes
            // no arguments and reads the results from the root.
            this.DataControllerRoot.ProcessCallback(callback: onDataUpdated);
        }

        /// <summary>
        /// teamId and byUser go to the server as given. The same teamId later decides which root
        /// slot gets the roster, with -1 meaning the user's own team.
        /// </summary>
        private IEnumerator ProcessUpdateUserPlayers(System.Action<PlayerInfo[]> onDataUpdated = null, int teamId = -1, bool byUser = false, System.Action<RequestErrorData> onRequestFailed = null)
        {
            IServerDataRequest<ServerApiData.UserPlayers> userPlayersRequest = 
                this.ServerApi.GetUserPlayers(token: this.DataControllerRoot.Token, teamId: teamId, byUser: byUser);
            yield return userPlayersRequest.Execute();

            if (!userPlayersRequest.IsCompetedSuccessfully)
            {
                this.DataControllerRoot.ProcessRequestError(request: userPlayersRequest, onRequestFailed: onRequestFailed);
                yield break;
            }

            // Skills are built from AvailableSkills, so the coroutine waits one frame at a time
            // until they are loaded, with no limit.
            while (this.DataControllerRoot.AvailableSkills == null)
            {
                yield return null;
            }

            PlayerInfo[] playersInfo = userPlayersRequest.Data.Players;

            foreach (PlayerInfo playerInfo in playersInfo)
            {
                // Replaces any earlier skills container on each player.
                playerInfo.Skills = new PlayerSkillsContainer(
                    trainedSkillIndexes: playerInfo.TrainedSkillIndexes, 
                    availableIndexes: playerInfo.AvailableSkillIndexes, 
                    computedInfos: this.DataControllerRoot.AvailableSkills);
            }

            // The slot matches the request. For example, teamId 12 fills RivalTeamUserPlayers and
            // replaces any roster that was loaded earlier for another rival, while UserPlayers
            // stays untouched.
            if (teamId == -1)
            {
                this.DataControllerRoot.UserPlayers = playersInfo;
            }
            else
            {
                this.DataControllerRoot.RivalTeamUserPlayers = playersInfo;
            }

            // This coroutine calls the callback directly, not through ProcessCallback as the
            // others do, and a null callback is simply skipped. On failure the flow still goes
            // through ProcessRequestError.
            if (onDataUpdated != null)
            {
                onDataUpdated(obj: playersInfo);
            }
        }

        /// <summary>
        /// Only sends the save to the server. Any update to the cache comes from the onDataUpdated
        /// that is passed in, which SaveLogoConstructorInfo points at OnTeamInfoUpdated.
        /// </summary>
        private IEnumerator ProcessSaveLogoConstructorInfo(UserLogoConstructorInfo constructorInfo, System.Action onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null)
        {
            IServerDataRequest<ServerApiData.SaveLogoConstructorInfo> request = this.ServerApi.SaveLogoConstructorInfo(token: this.DataControllerRoot.Token, logoConstructorInfo: constructorInfo);
            yield return request.Execute();

            if (request.IsCompetedSuccessfully)
            {
                this.DataControllerRoot.ProcessCallback(callback: onDataUpdated);
            }
            else
            {
                this.DataControllerRoot.ProcessRequestError(request: request, onRequestFailed: onRequestFailed);
            }
        }

        /// <summary>
        /// A successful purchase only fires the callback. The bought flags and costs in
        /// LogoConstructorInfo stay as they were until the data is saved or reloaded.
        /// </summary>
        private IEnumerator ProcessBuyLogoElements(UserLogoConstructorInfo userLogoConstructorInfo, System.Action onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null)
        {
            IServerDataRequest<ServerApiData.BuyLogoElements> request = this.ServerApi.BuyLogoElements(token: this.DataControllerRoot.Token, userLogoConstructorInfo: userLogoConstructorInfo);
            yield return request.Execute();

            if (request.IsCompetedSuccessfully)
            {                
                this.DataControllerRoot.ProcessCallback(callback: onDataUpdated);
            }
            else
            {
                this.DataControllerRoot.ProcessRequestError(request: request, onRequestFailed: onRequestFailed);
            }
        }

        private IEnumerator ProcessUploadTeamLogo(Texture2D textureToUpload, System.Action<TeamInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null)
        {
            // Encoding runs before the request; the texture must be readable or EncodeToPNG fails.
            byte[] textureBytes = textureToUpload.EncodeToPNG();
            // The PNG bytes are the whole upload payload. No size or format check happens before
            // the request.
            IServerDataRequest<ServerApiData.UploadTeamLogo> request = this.ServerApi.UploadTeamLogo(token: this.DataControllerRoot.Token, textureData: textureBytes);
            yield return request.Execute();

            if (request.IsCompetedSuccessfully)
            {
                // The user's cached team info takes the new logo URL before the callback, so
                // listeners see the uploaded logo.
                this.DataControllerRoot.UserInfo.TeamInfo.LogoUrl = request.Data.TeamInfo.LogoUrl;

                // The callback gets the TeamInfo the server sent back, not the cached user team
                // info that was just patched. The two share only the logo URL.
                this.DataControllerRoot.ProcessCallback(onDataUpdated, callbackValue: request.Data.TeamInfo);
            }
            else
            {
                this.DataControllerRoot.ProcessRequestError(request: request, onRequestFailed: onRequestFailed);
            }
        }

        /// <summary>
        /// Has the same shape as the logo save. SaveFormConstructorInfo passes in the callback that
        /// marks the form as bought and replaces the user's form, so that only happens once the
        /// server has accepted the save.
        /// </summary>
        private IEnumerator ProcessSaveUserForm(PlayerFormConstructorInfo formConstructorInfo, System.Action onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null)
        {
            IServerDataRequest<ServerApiData.SavePlayerForm> request = this.ServerApi.SavePlayerForm(token: this.DataControllerRoot.Token, formConstructorInfo: formConstructorInfo);
            yield return request.Execute();

            if (request.IsCompetedSuccessfully)
            {                
                this.DataControllerRoot.ProcessCallback(callback: onDataUpdated);
            }
            else
            {
                this.DataControllerRoot.ProcessRequestError(request: request, onRequestFailed: onRequestFailed);
            }
        }

        /// <summary>
        /// Runs only after a successful save, patching the cached constructor instead of reloading
        /// it; LogoConstructorInfo must already be loaded.
        /// </summary>
        private void OnTeamInfoUpdated(UserLogoConstructorInfo constructorInfo, Action onDataUpdated)
        {
            // Each part is checked against its own array. Given Pattern id 7 and a null Shape,
            // pattern 7 becomes bought with cost 0. The shapes are left alone, because
            // SetLogoItemStatus returns early when given a null item.
            this.SetLogoItemStatus(items: this.DataControllerRoot.LogoConstructorInfo.Patterns, purchasedItem: constructorInfo.Pattern);
            this.SetLogoItemStatus(items: this.DataControllerRoot.LogoConstructorInfo.Shapes, purchasedItem: constructorInfo.Shape);
            this.SetLogoItemStatus(items: this.DataControllerRoot.LogoConstructorInfo.Symbols, purchasedItem: constructorInfo.Symbol);

            // Bought items now cost 0, so sorting by cost puts them first; OrderBy keeps equal
            // costs in their earlier order.
            this.DataControllerRoot.LogoConstructorInfo.Patterns = this.DataControllerRoot.LogoConstructorInfo.Patterns.OrderBy(pattern => pattern.Cost).ToArray();
            // Each sort builds a new array and assigns it back to the cache. For example, pattern
            // costs 50, 0, 20 become 0, 20, 50, so the item bought a moment ago, now free, comes
            // first.
            this.DataControllerRoot.LogoConstructorInfo.Shapes = this.DataControllerRoot.LogoConstructorInfo.Shapes.OrderBy(shape => shape.Cost).ToArray();
            this.DataControllerRoot.LogoConstructorInfo.Symbols = this.DataControllerRoot.LogoConstructorInfo.Symbols.OrderBy(symbol => symbol.Cost).ToArray();

            // A null part means unchanged, so the saved part stays, while both colors are always
            // overwritten.
            if (constructorInfo.Pattern != null)
            {
                this.DataControllerRoot.LogoConstructorInfo.UserConstructorInfo.Pattern = constructorInfo.Pattern;
            }

            if (constructorInfo.Shape != null)
            {
                this.DataControllerRoot.LogoConstructorInfo.UserConstructorInfo.Shape = constructorInfo.Shape;
            }

            if (constructorInfo.Symbol != null)
            {
                this.DataControllerRoot.LogoConstructorInfo.UserConstructorInfo.Symbol = constructorInfo.Symbol;
            }

            this.DataControllerRoot.LogoConstructorInfo.UserConstructorInfo.PatternColor = constructorInfo.PatternColor;
            this.DataControllerRoot.LogoConstructorInfo.UserConstructorInfo.PrimaryColor = constructorInfo.PrimaryColor;

            // The callback runs last, after the flags, the order, the parts and the colours have
            // all been updated. A listener therefore sees the cache fully patched.
            this.DataControllerRoot.ProcessCallback(callback: onDataUpdated);
        }
        #endregion

        /// <summary>
        /// Marks the first item whose id matches as bought and free; null or empty input changes
        /// nothing.
        /// </summary>
        private void SetLogoItemStatus(LogoConstructorItemInfo[] items, LogoConstructorItemInfo purchasedItem)
        {
            if (items == null || items.Length == 0 || purchasedItem == null)
            {
                return;
            }

            for (int i = 0; i < items.Length; i++)
            {
                // Items are matched only by Id. For ids 3, 7, 7 and a bought id of 7, only the
                // item at index 1 is marked, and the loop stops there. Every element in the array
                // must be non-null for the comparison to work.
                if (items[i].Id == purchasedItem.Id)
                {
                    items[i].IsBought = true;
                    // Setting the cost to 0 is what later moves the item to the front when
                    // OnTeamInfoUpdated sorts by cost.
                    items[i].Cost = 0;
                    break;
                }
            }
        }
    }
}
