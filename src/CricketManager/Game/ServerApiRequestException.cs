/*
 * Exception for a failed server request that keeps the request and takes its message from an
 * explicit text, the request's own error message, or a fixed fallback.
 */
using PrineFen.Foundation;
using SimpleJSON;
using UnityEngine;

namespace CricketManager.Game
{
    /// <summary>
    /// The thrown Server API in case of a wrong request handling.
    /// </summary>
    public class ServerApiRequestException : ServerApiException
    {
        #region - Constants -
        private const string cProcessingError = "Request processing error";
        #endregion - Constants -

        #region - Properties -
        public IServerRequest Request { get; private set; }
        #endregion - Properties -

        public ServerApiRequestException(IServerRequest request, string message = null)
            : base(ComposeErrorMessage(request, message))
        {
            Request = request;
        }

        /// <summary>
        /// With a request, a non-empty message wins over request.ErrorMessage. Without a request, a
        /// non-empty message is used, and only when both are missing does cProcessingError apply.
        /// </summary>
        private static string ComposeErrorMessage(IServerRequest request, string message)
        {
            if (request != null)
            {
                var requestMessage = string.IsNullOrEmpty(message) ? request.ErrorMessage : message;
                return requestMessage;
            }
            else if (!string.IsNullOrEmpty(message))
            {
                return message;
            }

            return cProcessingError;
        }
    }
}
