// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// The operator's lines for maintenance and for pushing a user's events. Maintenance events go
    /// to every connection on the client's broadcast channel; a user's events to that user's
    /// connections on its notifications channel.
    /// </summary>
    public static partial class OperatorConsole
    {
        private const string cBroadcastChannel = "application.*";
        private const string cUserChannel = "notifications.*";

        /// <summary>The timer of an announced maintenance, by server.</summary>
        private static readonly ConditionalWeakTable<StandInServer, Timer> sMaintenanceTimers = new ConditionalWeakTable<StandInServer, Timer>();

        /// <summary>
        /// maintenance on: every rpc is answered 503 and maintenance_started is pushed; off: back to
        /// normal and maintenance_finished is pushed; in S: maintenance_warning (its time S seconds
        /// from now) is pushed, and maintenance goes on at that time.
        /// </summary>
        [ConsoleLine("maintenance", "on | off | in SECONDS")]
        private static string Maintenance(StandInServer server, string[] words)
        {
            string mode = words.Length > 0 ? words[0] : null;
            if (mode == "on" || mode == "off")
            {
                SetMaintenanceTimer(server, null);
                return SetMaintenance(server, mode == "on");
            }

            int seconds;
            if (mode != "in" || words.Length < 2 || !int.TryParse(words[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
                throw new ArgumentException("on, off or in SECONDS");

            var warning = new JsonObject
            {
                ["clientMaintenanceTime"] = Json.Date(DateTime.UtcNow.AddSeconds(seconds)),
                ["isWaitingForMaintenance"] = true,
            };
            int sent = server.PushEventToAll(cBroadcastChannel, "maintenance_warning", warning);
            SetMaintenanceTimer(server, new Timer(state => server.WriteLog(SetMaintenance(server, true)), null, seconds * 1000, Timeout.Infinite));
            return string.Format(CultureInfo.InvariantCulture, "maintenance in {0} s: maintenance_warning to {1} connection(s)", seconds, sent);
        }

        /// <summary>
        /// push USER EVENT [JSON]: the event to the user's connections (USER a user id or token),
        /// with JSON as its data, else with the data its handler reads, from the user's state:
        /// achievement_completed (the user's progress in the first achievement of the catalogue),
        /// user_level_new (the user goes up a level), playoff_won (the team's league),
        /// tournament_finished (none).
        /// </summary>
        [ConsoleLine("push", "USER EVENT [JSON]   (USER: id or token; EVENT e.g. achievement_completed, user_level_new, playoff_won, tournament_finished)")]
        private static string Push(StandInServer server, string[] words)
        {
            if (words.Length < 2)
                throw new ArgumentException("a user and an event");

            JsonObject data;
            if (words.Length > 2)
            {
                data = JsonNode.Parse(string.Join(" ", words, 2, words.Length - 2)) as JsonObject;
                if (data == null)
                    throw new ArgumentException("the data is not a JSON object");
            }
            else
            {
                lock (server.State.Sync)
                {
                    int userId;
                    int.TryParse(words[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out userId);
                    UserRecord user = server.State.FindUserByToken(words[0]) ?? server.State.FindUser(userId);
                    if (user == null)
                        throw new ArgumentException("no user " + words[0]);
                    data = EventData(server, user, words[1]);
                }
            }

            int sent = server.PushEvent(words[0], cUserChannel, words[1], data);
            return string.Format(CultureInfo.InvariantCulture, "{0} to {1} connection(s): {2}", words[1], sent, Json.Write(data));
        }

        private static string SetMaintenance(StandInServer server, bool on)
        {
            server.Maintenance = on;
            int sent = server.PushEventToAll(cBroadcastChannel, on ? "maintenance_started" : "maintenance_finished", new JsonObject());
            return string.Format(CultureInfo.InvariantCulture, "maintenance {0}: told {1} connection(s)", on ? "on" : "off", sent);
        }

        private static void SetMaintenanceTimer(StandInServer server, Timer timer)
        {
            Timer previous;
            if (sMaintenanceTimers.TryGetValue(server, out previous))
            {
                previous.Dispose();
                sMaintenanceTimers.Remove(server);
            }

            if (timer != null)
                sMaintenanceTimers.Add(server, timer);
        }

        /// <summary>The data of a user's event, from the state (under its lock).</summary>
        private static JsonObject EventData(StandInServer server, UserRecord user, string eventType)
        {
            GameState state = server.State;
            switch (eventType)
            {
                case "achievement_completed":
                    JsonObject achievement = state.Catalog.Achievements.Count > 0 ? state.Catalog.Achievements[0] : null;
                    if (achievement == null)
                        throw new ArgumentException("no achievement in profile.json");
                    int id = Json.Int(achievement["id"], 0);
                    int progress;
                    user.AchievementProgress.TryGetValue(id, out progress);
                    int level = 0;
                    foreach (JsonNode target in (JsonArray)achievement["levels"])
                    {
                        if (progress >= Json.Int(target["target"], 0))
                            level++;
                    }

                    return new JsonObject
                    {
                        ["scoreAchieved"] = progress,
                        ["level"] = Math.Max(1, level),
                        ["name"] = Json.Text(achievement["name"]),
                    };
                case "user_level_new":
                    user.Level++;
                    user.Experience = 0;
                    return new JsonObject
                    {
                        ["data"] = new JsonObject
                        {
                            ["level"] = user.Level,
                            ["sharePopupInfo"] = ShareInfo(server, "Level " + user.Level, user.DisplayName + " reached level " + user.Level, "level-" + user.Level + ".png"),
                        },
                    };
                case "playoff_won":
                    TeamRecord team = state.FindTeamOfUser(user.UserId);
                    if (team == null)
                        throw new ArgumentException("user " + user.UserId + " has no team");
                    JsonObject league = state.Catalog.FindLeague(team.LeagueId);
                    string leagueName = league != null ? Json.Text(league["name"]) : team.TournamentName;
                    return new JsonObject
                    {
                        ["tournamentInfo"] = new JsonObject { ["leagueId"] = team.LeagueId },
                        ["sharePopupInfo"] = ShareInfo(server, leagueName, team.Name + " won the play-off of " + leagueName, "trophy-" + team.LeagueId + ".png"),
                    };
                default:
                    return new JsonObject();
            }
        }

        private static JsonObject ShareInfo(StandInServer server, string title, string description, string image)
        {
            return ReplyShapes.SharePopup(new RpcContext(server, "console", null, null), title, description, image);
        }
    }
}
