/*
 * Base type for server API errors, extended by the deserialize and request exceptions; it only
 * passes the message and inner exception on to Exception.
 */
using System;

namespace CricketManager.Game
{
    /// <summary>
    /// The base server API exception.
    /// </summary>
    public class ServerApiException : Exception
    {
        public ServerApiException(string message)
            : base(message)
        {
        }

        public ServerApiException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
