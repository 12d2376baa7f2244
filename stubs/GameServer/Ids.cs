// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Security.Cryptography;

namespace GameServer
{
    /// <summary>Random ids and tokens.</summary>
    internal static class Ids
    {
        /// <summary>An id written like the client's own: a base64 GUID without '=', '+' and '/'.</summary>
        public static string NewId()
        {
            return Convert.ToBase64String(Guid.NewGuid().ToByteArray())
                .Replace("=", string.Empty).Replace("+", string.Empty).Replace("/", string.Empty);
        }

        /// <summary>A random session token (hex, 48 characters).</summary>
        public static string NewToken()
        {
            byte[] bytes = new byte[24];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }

            return Convert.ToHexString(bytes).ToLowerInvariant();
        }
    }
}
