/*
 * Request layer behind the data calls: SendRequest sends a server call with name/value arguments,
 * optionally adding the session token, and delivers a typed response or RequestErrorData.
 * ProcessCallback and ProcessRequestError hand results and errors to caller callbacks, and
 * Behaviour is a MonoBehaviour for running coroutines. Initialize takes the server API, database,
 * tools and a maintenance hook.
 */
using System;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    public interface IGameDataControllerBase
    {
        UnityMonoBehaviour Behaviour { get; }

        /// <summary>
        /// The generic form needs a class with a parameterless constructor that implements
        /// IServerApiResponse; the overload below takes the response Type at run time and hands
        /// back a plain object.
        /// </summary>
        void SendRequest<T>(bool addToken,
                            Action<T> onDataUpdated = null,
                            Action<RequestErrorData> onRequestFailed = null,
                            params IServerApiArgument[] args) where T : class, IServerApiResponse, new();

        void SendRequest(bool addToken, Type dataType,
                         Action<object> onDataUpdated = null,
                         Action<RequestErrorData> onRequestFailed = null,
                         params IServerApiArgument[] args);

        void ProcessCallback<T>(Action<T> callback, object callbackValue);

        void ProcessCallback(Action callback);

        void ProcessRequestError(IServerRequest request, Action<RequestErrorData> onRequestFailed);

        void Initialize(IServerApi serverApi, IDatabase database, IAppTools appTools, Action enableMaintenance);

        void GetSprite(string url, Action<string, Sprite> onSpriteDownloaded,
                       Action<RequestErrorData> onDownloadFailed = null, bool overwrite = false);

        void GetSprites(string[] url, Action onSpriteDownloaded = null, bool overwrite = false);

        void UpdateFriendsList(Action<ServerApiData.GetFriendsList> onDataUpdated = null,
                               Action<RequestErrorData> onRequestFailed = null);

        void SendFriendIds(string[] ids, Action<ServerApiData.SendFriendIds> onDataUpdated = null,
                           Action<RequestErrorData> onRequestFailed = null);
    }
}
