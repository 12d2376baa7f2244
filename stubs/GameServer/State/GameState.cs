// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The stand-in's in-memory state, seeded from the JSON files of the data folder
    /// (settings.json, users.json, teams.json, bundles.json; a missing file is an empty list).
    /// Every read and write takes <see cref="Sync"/>; rpc handlers already run under it.
    /// </summary>
    internal sealed class GameState
    {
        private const string cDefaultClientVersion = "1.0.0";

        private readonly object _sync = new object();
        private readonly List<UserRecord> _users = new List<UserRecord>();
        private readonly List<TeamRecord> _teams = new List<TeamRecord>();
        private readonly List<BundleRecord> _bundles = new List<BundleRecord>();
        private int _nextUserId = 1;
        private int _nextTeamId = 1;

        private GameState(string dataFolder)
        {
            DataFolder = dataFolder;
            SupportedClientVersion = cDefaultClientVersion;
        }

        public object Sync { get { return _sync; } }

        public string DataFolder { get; private set; }

        public string SupportedClientVersion { get; set; }

        public IList<UserRecord> Users { get { return _users; } }

        public IList<TeamRecord> Teams { get { return _teams; } }

        public IList<BundleRecord> Bundles { get { return _bundles; } }

        public static GameState Load(string dataFolder)
        {
            var state = new GameState(dataFolder);

            JsonObject settings = ReadFile(dataFolder, "settings.json");
            string version = Json.Text(settings["supportedClientVersion"]);
            if (!string.IsNullOrEmpty(version))
                state.SupportedClientVersion = version;

            foreach (JsonObject item in Items(ReadFile(dataFolder, "users.json"), "users"))
                state.AddUser(ReadUser(item));
            foreach (JsonObject item in Items(ReadFile(dataFolder, "teams.json"), "teams"))
                state.AddTeam(ReadTeam(item));
            foreach (JsonObject item in Items(ReadFile(dataFolder, "bundles.json"), "bundles"))
            {
                state._bundles.Add(new BundleRecord
                {
                    Id = Json.Int(item["id"], state._bundles.Count + 1),
                    Version = Json.Int(item["version"], 1),
                    Name = Json.Text(item["name"]) ?? string.Empty,
                });
            }

            return state;
        }

        #region Users

        public UserRecord FindUser(int userId)
        {
            return _users.Find(u => u.UserId == userId);
        }

        public UserRecord FindUserByToken(string token)
        {
            if (string.IsNullOrEmpty(token))
                return null;
            return _users.Find(u => u.Token != null && string.Equals(u.Token, token, StringComparison.Ordinal));
        }

        public UserRecord FindUserByDevice(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
                return null;
            return _users.Find(u => u.DeviceIds.Contains(deviceId));
        }

        public UserRecord FindUserByEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return null;
            string wanted = email.Trim();
            return _users.Find(u => !string.IsNullOrEmpty(u.Email)
                && string.Equals(u.Email, wanted, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A new unregistered user on that device (no team, no e-mail).</summary>
        public UserRecord CreateUser(string deviceId)
        {
            var user = new UserRecord();
            user.UserId = _nextUserId;
            user.DisplayName = "Player " + _nextUserId;
            user.Logo = "user-" + _nextUserId + ".png";
            if (!string.IsNullOrEmpty(deviceId))
                user.DeviceIds.Add(deviceId);
            AddUser(user);
            return user;
        }

        /// <summary>The device now signs in to this user only.</summary>
        public void BindDevice(UserRecord user, string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
                return;

            foreach (UserRecord other in _users)
            {
                if (other != user)
                    other.DeviceIds.Remove(deviceId);
            }

            if (!user.DeviceIds.Contains(deviceId))
                user.DeviceIds.Add(deviceId);
        }

        /// <summary>A log-in: a new random token replaces the user's previous one.</summary>
        public string IssueToken(UserRecord user)
        {
            user.Token = Ids.NewToken();
            return user.Token;
        }

        #endregion Users

        #region Teams

        public TeamRecord FindTeamOfUser(int userId)
        {
            return _teams.Find(t => t.UserId == userId);
        }

        public TeamRecord FindTeamByName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return null;
            string wanted = name.Trim();
            return _teams.Find(t => string.Equals(t.Name, wanted, StringComparison.OrdinalIgnoreCase));
        }

        public TeamRecord CreateTeam(UserRecord user, string name, string country)
        {
            var team = new TeamRecord
            {
                TeamId = _nextTeamId,
                UserId = user.UserId,
                Name = name.Trim(),
                Country = country,
                TournamentName = string.Empty,
                Level = 1,
                Logo = "team-" + _nextTeamId + ".png",
            };
            AddTeam(team);
            return team;
        }

        #endregion Teams

        #region Loading

        private void AddUser(UserRecord user)
        {
            if (user.UserId <= 0 || FindUser(user.UserId) != null)
                user.UserId = _nextUserId;
            _users.Add(user);
            _nextUserId = Math.Max(_nextUserId, user.UserId + 1);
        }

        private void AddTeam(TeamRecord team)
        {
            if (team.TeamId <= 0 || _teams.Exists(t => t.TeamId == team.TeamId))
                team.TeamId = _nextTeamId;
            _teams.Add(team);
            _nextTeamId = Math.Max(_nextTeamId, team.TeamId + 1);
        }

        private static UserRecord ReadUser(JsonObject item)
        {
            var user = new UserRecord
            {
                UserId = Json.Int(item["userId"], 0),
                DisplayName = Json.Text(item["displayName"]) ?? string.Empty,
                Email = Json.Text(item["email"]),
                Password = Json.Text(item["password"]),
                RegistrationStatus = Json.Text(item["registrationStatus"]) ?? RegistrationStatuses.NotRegistered,
                LoginMethod = Json.Text(item["loginMethod"]) ?? LoginMethods.Empty,
                IsConfirmed = Json.Bool(item["isConfirmed"], false),
                FacebookId = Json.Text(item["facebookId"]),
                Logo = Json.Text(item["logo"]),
                Level = Json.Int(item["level"], 1),
                Experience = Json.Int(item["experience"], 0),
                ExperienceToNextLevel = Json.Int(item["experienceToNextLevel"], 0),
            };
            var devices = item["deviceIds"] as JsonArray;
            if (devices != null)
            {
                foreach (JsonNode device in devices)
                {
                    string id = Json.Text(device);
                    if (!string.IsNullOrEmpty(id))
                        user.DeviceIds.Add(id);
                }
            }

            return user;
        }

        private static TeamRecord ReadTeam(JsonObject item)
        {
            return new TeamRecord
            {
                TeamId = Json.Int(item["teamId"], 0),
                UserId = Json.Int(item["userId"], 0),
                Name = Json.Text(item["name"]) ?? string.Empty,
                Country = Json.Text(item["country"]) ?? "None",
                TournamentName = Json.Text(item["tournamentName"]) ?? string.Empty,
                Level = Json.Int(item["level"], 1),
                Won = Json.Int(item["won"], 0),
                Loss = Json.Int(item["loss"], 0),
                Logo = Json.Text(item["logo"]),
                IsBot = Json.Bool(item["isBot"], false),
            };
        }

        private static JsonObject ReadFile(string dataFolder, string fileName)
        {
            string path = Path.Combine(dataFolder ?? string.Empty, fileName);
            if (!File.Exists(path))
                return new JsonObject();

            try
            {
                var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
                return JsonNode.Parse(File.ReadAllText(path), null, options) as JsonObject ?? new JsonObject();
            }
            catch (JsonException e)
            {
                throw new InvalidDataException("Bad JSON in " + path + ": " + e.Message, e);
            }
        }

        private static IEnumerable<JsonObject> Items(JsonObject file, string key)
        {
            var array = file[key] as JsonArray;
            if (array == null)
                yield break;

            foreach (JsonNode node in array)
            {
                var item = node as JsonObject;
                if (item != null)
                    yield return item;
            }
        }

        #endregion Loading
    }
}
