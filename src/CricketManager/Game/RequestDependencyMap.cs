/*
 * Holds the requests of one section, grouped by response type in lists where a request's position
 * is its index. SendRequests starts every request that is pending or marked Always. Typed requests
 * go through IUserGameData.SendRequest and record their outcome on the RequestDependency. Raw
 * requests run a caller-supplied function and are marked done when it calls back.
 * SetResponseCallback attaches a one-shot handler to one request and fires it at once if a result
 * is already in.
 */
using System;
using System.Collections.Generic;

namespace CricketManager.Game
{
    public class RequestDependencyMap
    {
        #region Data

        private IServerApi _serverApi;
        private IUserGameData _dataController;
        /// <summary>
        /// Maps each response type to its requests in registration order; a request's list position
        /// is the index callers use.
        /// </summary>
        private Dictionary<Type, List<RequestDependency>> _requestDependencies = new Dictionary<Type, List<RequestDependency>>();

        #endregion

        public RequestDependencyMap(IServerApi serverApi, IUserGameData gameData)
        {
            _serverApi = serverApi;
            _dataController = gameData;
        }

        public void SendRequests()
        {
            foreach (var requests in _requestDependencies)
            {
                foreach (var request in requests.Value)
                {
                    // Completed Once requests are skipped. A failed typed request resets
                    // RequestCompleted, so it is sent again on every call.
                    if (request.RequestCompleted && request.CallType != ERequestDependencyCallType.Always) continue;
                    if (request.IsRaw)
                    {
                        // The completion lambda updates this entry when the raw call finishes,
                        // which may happen later.
                        var dependency = request;
                        request.RawRequest.Invoke(() =>
                        {
                            dependency.RequestCompleted = true;
                            // Raw completion passes null as the response. Unlike the typed path,
                            // it leaves OnResponseCompleted set, so an Always raw request fires
                            // the same handler on every completion.
                            Helper.Callback.Invoke(dependency.OnResponseCompleted, null);
                        });
                    }
                    else
                    {
                        // A typed request that has not been answered is sent again, even if an
                        // earlier send has not returned yet.
                        request.Request();
                    }
                }
            }
        }

        public int AddRawRequestDependency<T>(Action<Action> request,
            ERequestDependencyCallType callType = ERequestDependencyCallType.Once)
        {
            var ttype = typeof(T);
            var dependency = new RequestDependency();
            dependency.CallType = callType;
            dependency.RawRequest = request;
            dependency.IsRaw = true;
            if (!_requestDependencies.ContainsKey(ttype))
            {
                _requestDependencies.Add(ttype, new List<RequestDependency>());
            }

            _requestDependencies[ttype].Add(dependency);

            // Returns the new entry's index, for example 0 for the first request of type T and 1
            // for the second.
            return _requestDependencies[ttype].Count - 1;
        }

        /// <summary>
        /// When callType is omitted, the default here is Always, unlike the raw overload.
        /// </summary>
        public int AddRequestDependency<T>(IServerApiArgument[] args, ERequestDependencyCallType callType = ERequestDependencyCallType.Always, Action<T> callback = null)
        {
            var ttype = typeof(T);

            var dependency = new RequestDependency();
            dependency.CallType = callType;
            // Casts the stored object back to T for the caller's callback; a response of another
            // reference type throws InvalidCastException.
            dependency.Callback = (o) => { Helper.Callback.Invoke(callback, (T) o); };
            dependency.Request = () =>
            {
                _dataController.SendRequest(true, ttype, (o) =>
                {
                    dependency.RequestCompleted = true;
                    dependency.IsSuccessful = true;
                    dependency.Response = o;
                    // The registered callback runs before the subscriber's handler. With the
                    // controller's setup, _gameData is therefore already updated when a screen's
                    // handler sees the response.
                    Helper.Callback.Invoke(dependency.Callback, dependency.Response);
                    Helper.Callback.Invoke(dependency.OnResponseCompleted, (IServerApiResponse) o);
                    // Handlers are one-shot: clearing them means a later resend does not call them
                    // again.
                    dependency.OnResponseCompleted = null;
                    dependency.OnError = null;
                }, (data) =>
                {
                    // Left false so the next SendRequests or SetResponseCallback retries the
                    // request rather than reporting the stored Error.
                    dependency.RequestCompleted = false;
                    dependency.IsSuccessful = false;
                    dependency.Error = data;
                    Helper.Callback.Invoke(dependency.OnError, data);
                    dependency.OnResponseCompleted = null;
                    dependency.OnError = null;
                }, args);
            };

            if (!_requestDependencies.ContainsKey(ttype))
            {
                _requestDependencies.Add(ttype, new List<RequestDependency>());
            }

            _requestDependencies[ttype].Add(dependency);

            return _requestDependencies[ttype].Count - 1;
        }

        /// <summary>
        /// Each request has one subscriber: setting a handler replaces any earlier one. Returns
        /// silently when type T has no list or when index is at or past its end.
        /// </summary>
        public void SetResponseCallback<T>(Action<T> response, Action<RequestErrorData> error = null, int index = 0)
            where T : class, IServerApiResponse, new()
        {
            var ttype = typeof(T);
            if (!_requestDependencies.ContainsKey(ttype) || _requestDependencies[ttype].Count <= index)
            {
                return;
            }

            var dependency = _requestDependencies[ttype][index];
            // The as T cast yields null when the stored response is of another type.
            dependency.OnResponseCompleted = (apiResponse) => { response(apiResponse as T); };
            dependency.OnError = error;
            // Already answered: delivers at once (null for raw, the stored Response for typed),
            // then clears both handlers.
            if (dependency.RequestCompleted)
            {
                if (dependency.IsRaw)
                {
                    dependency.OnResponseCompleted(null);
                }
                else if (dependency.IsSuccessful)
                {
                    dependency.OnResponseCompleted(dependency.Response as IServerApiResponse);
                }
                else
                {
                    Helper.Callback.Invoke(dependency.OnError, dependency.Error);
                }
                dependency.OnResponseCompleted = null;
                dependency.OnError = null;
            }
            else if (dependency.IsRaw)
            {
                // Raw and not yet done: waits for the next SendRequests, and the handler then
                // receives null.
                dependency.OnResponseCompleted = (apiResponse) => { response((T)null); };
            }
            else
            {
                // Typed and unanswered, either never sent or failed: sends now, and the handler
                // fires from the success or error branch of the request.
                dependency.Request();
            }
        }
    }
}
