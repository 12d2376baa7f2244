/*
 * Exception for server data that cannot be turned into a given type. The type-and-data
 * constructors build one message from the type name, the source text and, when present, the inner
 * exception's message.
 */
using System;
using PrineFen.Foundation;
using SimpleJSON;

namespace CricketManager.Game
{
    /// <summary>
    /// Server API exception in case of failing to deserialize data from a string.
    /// </summary>
    public class ServerApiDeserializeException : ServerApiException
    {
        #region - Constants -
        /// <summary>
        /// The placeholders are the type name, the raw string, and a suffix that stays empty unless
        /// there is an inner exception.
        /// </summary>
        private const string cErrorMessage = "Failed to deserialize type {0} from string '{1}'{2}";
        #endregion - Constants -

        public ServerApiDeserializeException(string message)
            : base(message)
        {
        }

        public ServerApiDeserializeException(Type errorType, string data)
            : base(ComposeErrorMessage(errorType, data, null))
        {
        }

        public ServerApiDeserializeException(Type errorType, string data, Exception innerException)
            : base(ComposeErrorMessage(errorType, data, innerException), innerException)
        {
        }

        private static string ComposeErrorMessage(Type errorType, string data, Exception e)
        {
            var errorMessage = string.Empty;
            if (e != null)
            {
                // For example, inner message "Bad token" gives the suffix ": Bad token" at the end
                // of the message.
                errorMessage = ": " + e.Message;
            }

            return string.Format(cErrorMessage, errorType.Name, data, errorMessage);
        }
    }
}
