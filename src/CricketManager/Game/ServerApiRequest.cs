/*
 * Runs one-shot server requests as Unity coroutines. Execute moves Status from Initialized to
 * Pending and starts the subclass's ExecuteInternal through ServerApi.StartCoroutine. The subclass
 * then sets Status to Success or Failure. Callers must yield the returned Coroutine before reading
 * results, because CheckStatus rejects any other state.
 */
using System.Collections;
using UnityEngine;

namespace CricketManager.Game
{
    internal abstract class ServerApiRequest : IServerRequest
    {
        protected abstract IEnumerator ExecuteInternal();

        public ServerApiRequest(WwwServerApi serverApi, string requestName, string requestUrl)
        {
            ServerApi = serverApi;
            Name = requestName;
            Url = requestUrl;
            // ErrorMessage starts as an empty string rather than null, so readers can use it
            // before any failure.
            ErrorMessage = string.Empty;
            Status = EServerRequestStatus.Initialized;
        }

        /// <summary>
        /// Throws for every status except Success, so a result getter that calls this first only
        /// returns data after a finished, successful run. Failure passes no extra message.
        /// </summary>
        protected void CheckStatus()
        {
            if (Status == EServerRequestStatus.Failure)
            {
                // Status must be failure. This indicates that we should throw an exception.
                throw new ServerApiRequestException(this, null);
            }
            if (Status == EServerRequestStatus.Pending)
            {
                throw new ServerApiRequestException(this, "Request is not complete yet. Use yield statement to " +
                                                          "wait for it to end");
            }
            if (Status == EServerRequestStatus.Initialized)
            {
                throw new ServerApiRequestException(this, "Request is not complete yet. Use Execute method to " +
                                                          "start it");
            }
        }

        protected WwwServerApi ServerApi { get; set; }

        public string Name { get; }

        public string Url { get; }

        public string ErrorMessage { get; protected set; }

        public EServerRequestStatus Status { get; protected set; }

        public bool IsCompetedSuccessfully => Status == EServerRequestStatus.Success;

        public int ErrorCode { get; protected set; }

        /// <summary>
        /// Only the first call starts the coroutine. Any later call throws, even after completion,
        /// because Status never returns to Initialized.
        /// </summary>
        public Coroutine Execute()
        {
            if (Status == EServerRequestStatus.Initialized)
            {
                Status = EServerRequestStatus.Pending;
                return ServerApi.StartCoroutine(ExecuteInternal());
            }
            else
            {
                throw new ServerApiRequestException(this, "The request cannot be executed more than once");
            }
        }
    }
}
