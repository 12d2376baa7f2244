// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Globalization;

namespace GameServer
{
    /// <summary>
    /// The operator's lines that stand for another user (a seeded user with no device, e.g. 41):
    /// signing in and out, inviting a team to a friendly match, and answering the player's invite
    /// (Handlers/CareerHandlers.cs does it).
    /// </summary>
    public static partial class OperatorConsole
    {
        [ConsoleLine("online", "USER   (the user signs in: user_online to every connection)")]
        private static string Online(StandInServer server, string[] words)
        {
            return OtherUser(server, "online", words, 1);
        }

        [ConsoleLine("offline", "USER   (the user signs out: user_offline to every connection)")]
        private static string Offline(StandInServer server, string[] words)
        {
            return OtherUser(server, "offline", words, 1);
        }

        [ConsoleLine("invite", "USER TEAM   (the user's team invites TEAM to a friendly match)")]
        private static string Invite(StandInServer server, string[] words)
        {
            return OtherUser(server, "invite", words, 2);
        }

        [ConsoleLine("accept", "USER   (the user accepts the latest invite to the user's team: the match starts)")]
        private static string Accept(StandInServer server, string[] words)
        {
            return OtherUser(server, "accept", words, 1);
        }

        [ConsoleLine("refuse", "USER   (the user refuses the latest invite to the user's team)")]
        private static string Refuse(StandInServer server, string[] words)
        {
            return OtherUser(server, "refuse", words, 1);
        }

        private static string OtherUser(StandInServer server, string action, string[] words, int count)
        {
            if (words.Length < count)
                throw new ArgumentException("missing words");

            int userId = int.Parse(words[0], CultureInfo.InvariantCulture);
            int teamId = count > 1 ? int.Parse(words[1], CultureInfo.InvariantCulture) : 0;
            lock (server.State.Sync)
                return RpcHandlers.OtherUser(server, action, userId, teamId);
        }
    }
}
