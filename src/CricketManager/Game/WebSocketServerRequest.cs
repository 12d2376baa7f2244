/*
 * Sends a named request with collected parameters over a web socket and waits for the answer
 * inside a coroutine. AddParam builds the parameter list, plus a log copy when ServerApi logging
 * is on. ExecuteInternal sends the parameters with OnResponseReceived as callback, polls every
 * frame until that callback sets the received flag or the timeout passes, then validates the
 * response through ServerApi. After that it either stops, for raw requests, or deserializes the
 * payload into DataTypeInternal. The generic subclass fixes that type to T and exposes the result
 * cast to T.
 */
using Cricket.Messaging;
using PrineFen.Foundation;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CricketManager.Game
{
    /// <summary>
    /// Sends a request to the server through the web socket.
    /// </summary>
    internal class WebSocketServerRequest<T> : WebSocketServerRequest, IServerDataRequest<T>
        where T : class, new()
    {
        /// <summary>
        /// The raw flag is set after the chained constructor has run, so it overrides the default
        /// false.
        /// </summary>
        public WebSocketServerRequest(WwwServerApi serverApi, IWebSocket websocketController, string requestName, string requestUrl, bool isRawRequest) : this(serverApi, websocketController, requestName, requestUrl)
        {
            IsRawRequestInternal = isRawRequest;
        }

        public WebSocketServerRequest(WwwServerApi serverApi, IWebSocket websocketController, string requestName,
            string requestUrl) : base(serverApi, websocketController, typeof(T), requestName, requestUrl)
        {
            WebSocketControllerInternal = websocketController;
        }

        /// <summary>
        /// RawData throws unless the request succeeded, and the 'as' cast yields null instead of
        /// throwing if the stored object is not a T.
        /// </summary>
        public T Data => RawData as T;
    }

    #region - Classes -
    // *** Internal
    /// <summary>
    /// Concrete web socket server request.
    /// </summary>
    internal class WebSocketServerRequest : ServerApiRequest, IServerDataRequest
    {
        #region - Constants -
        protected const string cTimeoutMessage = "Timeout!";
        protected const string cTimeoutDescriptionMessage = "No Internet Connection";
        /// <summary>
        /// Measured in seconds of Time.deltaTime summed once per frame, so it follows game time,
        /// not wall-clock time.
        /// </summary>
        protected const float cTimeoutDuration = 300.0f;
        #endregion - Constants -

        #region - Contructors -
        public WebSocketServerRequest(WwwServerApi serverApi, IWebSocket websocketController, Type dataType, string requestName, string requestUrl, bool isRawRequest)
            : this(serverApi, websocketController, dataType, requestName, requestUrl)
        {
            IsRawRequestInternal = isRawRequest;
        }

        public WebSocketServerRequest(WwwServerApi serverApi, IWebSocket websocketController, Type dataType, string requestName, string requestUrl)
            : base(serverApi, requestName, requestUrl)
        {
            DataTypeInternal = dataType;
            WebSocketControllerInternal = websocketController;
        }
        #endregion - Contructors -

        #region - Properties -
        protected int ErrorCodeInternal { get; set; }
        protected string ErrorDescriptionInternal { get; set; }
        protected object DataInternal { get; set; }
        protected IList<KeyValuePair<string, JSONNode>> ParamsInternal { get; set; }
        protected Dictionary<string, string> LogParamsInternal { get; set; }
        protected bool IsRawRequestInternal { get; set; }
        protected bool IsResponseReceivedInternal { get; set; }
        protected IWebSocket WebSocketControllerInternal { get; set; }
        protected IResponse ResponseInternal { get; set; }
        protected Type DataTypeInternal { get; set; }
        #endregion - Properties -

        #region - Methods -
        public void AddParam(string paramName, string paramValue)
        {
            // SimpleJSON's implicit string conversion wraps the value in a JSONNode.
            JSONNode node = paramValue;
            AddParam(paramName, node);
        }

        public void AddParam(string paramName, JSONNode paramValue)
        {
            // The list and log dictionary are created lazily on the first parameter. The log
            // dictionary exists only if logging was enabled at that moment.
            if (ParamsInternal == null)
            {
                ParamsInternal = new List<KeyValuePair<string, JSONNode>>();

                if (ServerApi.LogEnabled)
                {
                    LogParamsInternal = new Dictionary<string, string>();
                }
            }

            // The list keeps order and duplicate names; only the log copy renames repeats.
            ParamsInternal.Add(new KeyValuePair<string, JSONNode>(paramName, paramValue));

            if (ServerApi.LogEnabled)
            {
                var paramKey = paramName;
                int i = 1;
                // Duplicate names get numeric prefixes so the log dictionary accepts them. Adding
                // "id" three times stores "id", "1_id" and "2_id", because each repeat retries
                // from i = 1.
                while (LogParamsInternal.ContainsKey(paramKey))
                {
                    paramKey = string.Format("{0}_{1}", i, paramName);
                    i++;
                }

                LogParamsInternal.Add(paramKey, (string)paramValue);
            }
        }

        protected override IEnumerator ExecuteInternal()
        {
            // If AddParam was never called, the parameter list and log dictionary are still null
            // and are passed on as null.
            WebSocketControllerInternal.SendRequest(Url, ParamsInternal, OnResponseReceived);
            ServerApi.AddRequestLog(Name, Url, false, LogParamsInternal);

            float requestTime = 0.0f;
            while (!IsResponseReceivedInternal)
            {
                requestTime += Time.deltaTime;
                // On timeout ErrorCode becomes 0 while ErrorCodeInternal is left unchanged, so
                // ErrorType reports whatever code it already held.
                if (requestTime > cTimeoutDuration)
                {
                    Status = EServerRequestStatus.Failure;
                    ErrorMessage = cTimeoutMessage;
                    ErrorDescriptionInternal = cTimeoutDescriptionMessage;
                    ErrorCode = 0;

                    yield break;
                }

                // Yielding null resumes the loop on the next frame, giving the callback time to
                // arrive.
                yield return null;
            }

            int errorCode;
            string errorDescription;
            // Both branches copy the out values into the internal fields, which feed ErrorType and
            // ErrorDescription.
            if (ServerApi.CheckWebSocketResponse(Name, ResponseInternal, out errorCode, out errorDescription))
            {
                ErrorCodeInternal = errorCode;
                ErrorDescriptionInternal = errorDescription;

                // Raw requests skip deserialization, so DataInternal stays null and RawData
                // returns null even on Success.
                if (IsRawRequestInternal)
                {
                    Status = EServerRequestStatus.Success;

                    yield break;
                }

                string errorMessage;
                // A null result is treated as a failed parse, and the deserializer's message
                // becomes the request's ErrorMessage.
                DataInternal = ServerApi.DeserializeResponse(DataTypeInternal, Name, ResponseInternal.RawResponse, out errorMessage);

                if (DataInternal != null)
                {
                    Status = EServerRequestStatus.Success;
                }
                else
                {
                    Status = EServerRequestStatus.Failure;
                    ErrorMessage = errorMessage;
                }
            }
            else
            {
                // A rejected response keeps its own error message and code in the public
                // properties.
                ErrorCodeInternal = errorCode;
                ErrorDescriptionInternal = errorDescription;

                Status = EServerRequestStatus.Failure;
                ErrorMessage = ResponseInternal.ErrorMessage;
                ErrorCode = ResponseInternal.ErrorCode;
            }
        }

        /// <summary>
        /// Takes the response from the second element of the callback array. An element of another
        /// type makes the cast throw InvalidCastException.
        /// </summary>
        private void OnResponseReceived(object[] response)
        {
            IsResponseReceivedInternal = true;
            ResponseInternal = (IResponse)response[1];
        }
        #endregion - Methods -

        #region - IServerDataRequest -
        /// <summary>
        /// Gets the type of the error.
        /// </summary>
        /// <value>The type of the error.</value>
        public EServerErrorType ErrorType
        {
            get
            {
                // The integer is cast without a range check, so an unknown code yields an unnamed
                // enum value.
                return (EServerErrorType)ErrorCodeInternal;
            }
        }

        /// <summary>
        /// Gets the error description.
        /// </summary>
        /// <value>The error description.</value>
        public string ErrorDescription
        {
            get
            {
                return ErrorDescriptionInternal;
            }
        }

        public object RawData
        {
            get
            {
                // Throws for Pending, Initialized or Failure, so callers must wait for the
                // coroutine before reading.
                CheckStatus();

                return DataInternal;
            }
        }
        #endregion - IServerDataRequest -
    }
    #endregion - Classes -
}
