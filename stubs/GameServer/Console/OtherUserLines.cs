// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Globalization;

namespace GameServer
{
    /// <summary>
    /// The operator's line that stands for another user (a seeded user with no device, e.g. 41):
    /// signing in and out, inviting a team to a friendly match, and answering the player's invite
    /// (Handlers/CareerHandlers.cs does it).
    /// </summary>
    public static partial class OperatorConsole
    {
        [ConsoleLine("user", "online|offline USER | invite USER TEAM | accept|refuse USER   (another user's doing)")]
        private static string OtherUser(StandInServer server, string[] words)
        {
            int count = words.Length > 0 && words[0] == "invite" ? 3 : 2;
            if (words.Length < count)
                throw new ArgumentException("missing words");

            int userId = int.Parse(words[1], CultureInfo.InvariantCulture);
            int teamId = count > 2 ? int.Parse(words[2], CultureInfo.InvariantCulture) : 0;
            lock (server.State.Sync)
                return RpcHandlers.OtherUser(server, words[0], userId, teamId);
        }
    }
}
