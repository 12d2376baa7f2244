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
    /// (settings.json, users.json, teams.json, players.json, bundles.json and the catalogues:
    /// skills, shop, buildings, hints, tutorials, profile, daily, forms, tournaments; a missing
    /// file is an empty list). Every read and write takes <see cref="Sync"/>; rpc handlers
    /// already run under it.
    /// </summary>
    internal sealed partial class GameState
    {
        private const string cDefaultClientVersion = "1.0.0";

        private readonly object _sync = new object();
        private readonly List<UserRecord> _users = new List<UserRecord>();
        private readonly List<TeamRecord> _teams = new List<TeamRecord>();
        private readonly List<BundleRecord> _bundles = new List<BundleRecord>();
        private readonly List<PlayerRecord> _players = new List<PlayerRecord>();
        private readonly Catalog _catalog = new Catalog();
        private int _nextUserId = 1;
        private int _nextTeamId = 1;
        private int _nextPlayerId = 1;
        private readonly List<MatchRecord> _matches = new List<MatchRecord>();
        private readonly List<InviteRecord> _invites = new List<InviteRecord>();
        private readonly Random _random = new Random();
        private int _nextMatchId = 1001;
        private int _nextBallId = 1;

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

        public IList<PlayerRecord> Players { get { return _players; } }

        public Catalog Catalog { get { return _catalog; } }

        /// <summary>settings.json "newUser": the balance a new user starts with.</summary>
        public int NewUserCoins { get; set; }
        public int NewUserBoosters { get; set; }

        /// <summary>settings.json "transferWindowOpen" and "transferWindowStart" (UTC).</summary>
        public bool TransferWindowOpen { get; set; }
        public DateTime TransferWindowStart { get; set; }

        /// <summary>
        /// settings.json "match": the pause between two match events (ms), the overs of an innings,
        /// and the length (s) of the coin-side and team-role timers and of the settings timer
        /// before each over.
        /// </summary>
        public int MatchStepDelayMs { get; set; }
        public int OversPerInnings { get; set; }
        public int TossTimerSeconds { get; set; }
        public int SettingsTimerSeconds { get; set; }

        public IList<MatchRecord> Matches { get { return _matches; } }

        public IList<InviteRecord> Invites { get { return _invites; } }

        /// <summary>For the coin and a bot's choices; use under <see cref="Sync"/>.</summary>
        public Random Random { get { return _random; } }

        public static GameState Load(string dataFolder)
        {
            var state = new GameState(dataFolder);

            JsonObject settings = ReadFile(dataFolder, "settings.json");
            string version = Json.Text(settings["supportedClientVersion"]);
            if (!string.IsNullOrEmpty(version))
                state.SupportedClientVersion = version;

            JsonObject newUser = settings["newUser"] as JsonObject ?? new JsonObject();
            state.NewUserCoins = Json.Int(newUser["coins"], 0);
            state.NewUserBoosters = Json.Int(newUser["boosters"], 0);
            state.TransferWindowOpen = Json.Bool(settings["transferWindowOpen"], true);
            state.TransferWindowStart = Json.ParseDate(Json.Text(settings["transferWindowStart"]), DateTime.UtcNow.Date);

            JsonObject match = settings["match"] as JsonObject ?? new JsonObject();
            state.MatchStepDelayMs = Math.Max(0, Json.Int(match["stepDelayMs"], 1500));
            state.OversPerInnings = Math.Max(1, Json.Int(match["oversPerInnings"], 2));
            state.TossTimerSeconds = Math.Max(1, Json.Int(match["tossTimerSeconds"], 15));
            state.SettingsTimerSeconds = Math.Max(1, Json.Int(match["settingsTimerSeconds"], 20));

            LoadCatalog(state._catalog, dataFolder);

            foreach (JsonObject item in Items(ReadFile(dataFolder, "users.json"), "users"))
                state.AddUser(ReadUser(item, state._catalog));
            foreach (JsonObject item in Items(ReadFile(dataFolder, "teams.json"), "teams"))
                state.AddTeam(ReadTeam(item, state._catalog));

            JsonObject players = ReadFile(dataFolder, "players.json");
            foreach (JsonObject item in Items(players, "freeAgents"))
            {
                PlayerRecord agent = ReadPlayer(item);
                agent.TeamId = 0;
                state.AddPlayer(agent);
            }

            // Every seeded team plays with a copy of the catalogue's squad.
            foreach (TeamRecord team in state._teams)
                state.GiveSquad(team);
            foreach (JsonObject item in Items(ReadFile(dataFolder, "bundles.json"), "bundles"))
            {
                state._bundles.Add(new BundleRecord
                {
                    Id = Json.Int(item["id"], state._bundles.Count + 1),
                    Version = Json.Int(item["version"], 1),
                    Name = Json.Text(item["name"]) ?? string.Empty,
                });
            }

            state.LoadSocial(dataFolder);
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

        public UserRecord FindUserWhere(Predicate<UserRecord> match)
        {
            return _users.Find(match);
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
            user.Coins = NewUserCoins;
            user.Boosters = NewUserBoosters;
            user.CreatedAt = DateTime.UtcNow;
            user.FrameId = FirstId(_catalog.Frames, "frameId", f => Json.Int(f["cost"], 0) == 0);
            if (!string.IsNullOrEmpty(deviceId))
                user.DeviceIds.Add(deviceId);
            AddUser(user);
            return user;
        }

        /// <summary>The id of the first catalogue item that matches, or 0.</summary>
        private static int FirstId(IEnumerable<JsonObject> items, string key, Predicate<JsonObject> match)
        {
            foreach (JsonObject item in items)
            {
                if (match(item))
                    return Json.Int(item[key], 0);
            }

            return 0;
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

        /// <summary>
        /// A new team of the user in the catalogue's league for new teams, its buildings at level
        /// 1, the default player form, and its squad (a copy of the catalogue's squad).
        /// </summary>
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
                LeagueId = _catalog.NewTeamLeagueId,
            };
            SetTeamDefaults(team, _catalog);
            AddTeam(team);
            GiveSquad(team);
            return team;
        }

        public TeamRecord FindTeam(int teamId)
        {
            return _teams.Find(t => t.TeamId == teamId);
        }

        /// <summary>The teams of a league.</summary>
        public List<TeamRecord> TeamsOfLeague(int leagueId)
        {
            return _teams.FindAll(t => t.LeagueId == leagueId);
        }

        #endregion Teams

        #region Players

        public PlayerRecord FindPlayer(int playerId)
        {
            return _players.Find(p => p.PlayerId == playerId);
        }

        public List<PlayerRecord> PlayersOfTeam(int teamId)
        {
            return _players.FindAll(p => p.TeamId == teamId);
        }

        /// <summary>Players with no team: the free agents on the market.</summary>
        public List<PlayerRecord> FreeAgents()
        {
            return _players.FindAll(p => p.TeamId == 0);
        }

        /// <summary>A copy of the catalogue's squad joins a team that has no players yet.</summary>
        public void GiveSquad(TeamRecord team)
        {
            if (_players.Exists(p => p.TeamId == team.TeamId))
                return;

            foreach (JsonObject item in _catalog.Squad)
            {
                PlayerRecord player = ReadPlayer(item);
                player.PlayerId = 0;
                player.TeamId = team.TeamId;
                player.IsActive = true;
                AddPlayer(player);
            }
        }

        #endregion Players

        #region Tutorials

        /// <summary>The user's state of a tutorial (created, not completed, on first use).</summary>
        public TutorialRecord Tutorial(UserRecord user, string name)
        {
            string key = (name ?? string.Empty).Trim().ToLowerInvariant();
            TutorialRecord tutorial;
            if (!user.Tutorials.TryGetValue(key, out tutorial))
            {
                tutorial = new TutorialRecord();
                user.Tutorials[key] = tutorial;
            }

            return tutorial;
        }

        public bool IsKnownTutorial(string name)
        {
            string key = (name ?? string.Empty).Trim().ToLowerInvariant();
            return _catalog.TutorialNames.Count == 0 || _catalog.TutorialNames.Contains(key);
        }

        #endregion Tutorials

        #region Buildings

        /// <summary>The team's building of that type (created at level 1 on first use).</summary>
        public BuildingRecord Building(TeamRecord team, string type)
        {
            BuildingRecord building;
            if (!team.Buildings.TryGetValue(type, out building))
            {
                building = new BuildingRecord();
                team.Buildings[type] = building;
            }

            return building;
        }

        #endregion Buildings

        #region Matches

        public MatchRecord FindMatch(int matchId)
        {
            return _matches.Find(m => m.MatchId == matchId);
        }

        /// <summary>The user's match that is not over yet, or null.</summary>
        public MatchRecord RunningMatchOfUser(int userId)
        {
            return _matches.Find(m => !m.Ended && m.SideOfUser(userId) != null);
        }

        /// <summary>
        /// A new match, the host calling the coin side; it starts in the inited phase. A user's
        /// match still running is ended first (a user plays one match at a time).
        /// </summary>
        public MatchRecord CreateMatch(TeamRecord host, TeamRecord guest)
        {
            foreach (TeamRecord team in new[] { host, guest })
            {
                MatchRecord running = team.IsBot ? null : RunningMatchOfUser(team.UserId);
                if (running != null)
                {
                    running.Ended = true;
                    running.Phase = MatchPhases.Finished;
                    running.FinishedAt = DateTime.UtcNow;
                }
            }

            var match = new MatchRecord
            {
                MatchId = _nextMatchId++,
                Host = new MatchSide { Team = host, UserId = host.IsBot ? 0 : host.UserId },
                Guest = new MatchSide { Team = guest, UserId = guest.IsBot ? 0 : guest.UserId },
                StartedAt = DateTime.UtcNow,
                OversPerInnings = OversPerInnings,
                ChooserTeamId = host.TeamId,
            };
            _matches.Add(match);
            return match;
        }

        /// <summary>A new id for a ball (its log id and its key-moment id).</summary>
        public int NewBallId()
        {
            return _nextBallId++;
        }

        /// <summary>The ball (LastOverItem) with that log or key-moment id, or null.</summary>
        public JsonObject FindBall(int ballId)
        {
            foreach (MatchRecord match in _matches)
            {
                foreach (JsonObject ball in match.Balls)
                {
                    if (Json.Int(ball["log"]?["matchLogId"], 0) == ballId)
                        return ball;
                }
            }

            return null;
        }

        #endregion Matches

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

        private void AddPlayer(PlayerRecord player)
        {
            if (player.PlayerId <= 0 || _players.Exists(p => p.PlayerId == player.PlayerId))
                player.PlayerId = _nextPlayerId;
            _players.Add(player);
            _nextPlayerId = Math.Max(_nextPlayerId, player.PlayerId + 1);
        }

        private static void SetTeamDefaults(TeamRecord team, Catalog catalog)
        {
            if (team.TicketPrice <= 0)
                team.TicketPrice = Json.Int(catalog.Stadium["ticketPrice"], 10);
            if (team.FormPatternId <= 0)
                team.FormPatternId = Json.Int(catalog.FormDefaults["patternId"], 0);
            if (string.IsNullOrEmpty(team.PrimaryColor))
                team.PrimaryColor = Json.Text(catalog.FormDefaults["primaryColor"]) ?? "white";
            if (string.IsNullOrEmpty(team.PatternColor))
                team.PatternColor = Json.Text(catalog.FormDefaults["patternColor"]) ?? "blue";
            if (team.FormPatternId > 0 && !team.BoughtPatternIds.Contains(team.FormPatternId))
                team.BoughtPatternIds.Add(team.FormPatternId);
            if (team.Fans <= 0)
                team.Fans = Json.Int(catalog.Stadium["fansPerLevel"], 1000);
            if (string.IsNullOrEmpty(team.TournamentName))
            {
                JsonObject league = catalog.FindLeague(team.LeagueId);
                team.TournamentName = league == null ? string.Empty : (Json.Text(league["name"]) ?? string.Empty);
            }
        }

        private static void LoadCatalog(Catalog catalog, string dataFolder)
        {
            catalog.Skills.AddRange(Items(ReadFile(dataFolder, "skills.json"), "skills"));

            JsonObject shop = ReadFile(dataFolder, "shop.json");
            catalog.SoftCurrencyPacks.AddRange(Items(shop, "softCurrency"));
            catalog.HardCurrencyPacks.AddRange(Items(shop, "hardCurrency"));
            catalog.Boosters.AddRange(Items(shop, "boosters"));

            JsonObject buildings = ReadFile(dataFolder, "buildings.json");
            catalog.Buildings.AddRange(Items(buildings, "buildings"));
            catalog.TrainingGrounds.AddRange(Items(buildings, "trainingGrounds"));
            catalog.Stadium = buildings["stadium"] as JsonObject ?? new JsonObject();
            catalog.HospitalBeds.AddRange(Items(buildings, "hospitalBeds"));
            catalog.Healing = buildings["healing"] as JsonObject ?? new JsonObject();
            catalog.CharacteristicTraining = buildings["characteristicTraining"] as JsonObject ?? new JsonObject();

            catalog.Hints.AddRange(Texts(ReadFile(dataFolder, "hints.json"), "hints"));
            foreach (string name in Texts(ReadFile(dataFolder, "tutorials.json"), "tutorials"))
                catalog.TutorialNames.Add(name.ToLowerInvariant());

            JsonObject profile = ReadFile(dataFolder, "profile.json");
            catalog.Avatars.AddRange(Items(profile, "avatars"));
            catalog.Frames.AddRange(Items(profile, "frames"));
            catalog.Trophies.AddRange(Items(profile, "trophies"));
            catalog.Achievements.AddRange(Items(profile, "achievements"));

            JsonObject daily = ReadFile(dataFolder, "daily.json");
            catalog.DailyBonuses.AddRange(Items(daily, "bonuses"));
            catalog.DailyQuests.AddRange(Items(daily, "quests"));
            catalog.MainQuest = daily["mainQuest"] as JsonObject ?? new JsonObject();
            catalog.LoginBonus = daily["loginBonus"] as JsonObject ?? new JsonObject();

            JsonObject forms = ReadFile(dataFolder, "forms.json");
            catalog.FormPatterns.AddRange(Items(forms, "patterns"));
            catalog.FormColors.AddRange(Items(forms, "colors"));
            catalog.FormTemplate = Json.Text(forms["template"]) ?? string.Empty;
            catalog.FormDefaults = forms["defaults"] as JsonObject ?? new JsonObject();

            JsonObject tournaments = ReadFile(dataFolder, "tournaments.json");
            catalog.Leagues.AddRange(Items(tournaments, "leagues"));
            catalog.NewTeamLeagueId = Json.Int(tournaments["newTeamLeagueId"], 0);
            catalog.Finance = tournaments["finance"] as JsonObject ?? new JsonObject();

            catalog.Squad.AddRange(Items(ReadFile(dataFolder, "players.json"), "squad"));
            catalog.Overs.AddRange(Items(ReadFile(dataFolder, "overs.json"), "overs"));
            catalog.FieldingStrategies.AddRange(Items(ReadFile(dataFolder, "fielding.json"), "strategies"));
        }

        private static PlayerRecord ReadPlayer(JsonObject item)
        {
            var player = new PlayerRecord
            {
                PlayerId = Json.Int(item["playerId"], 0),
                TeamId = Json.Int(item["teamId"], 0),
                FirstName = Json.Text(item["firstName"]) ?? string.Empty,
                LastName = Json.Text(item["lastName"]) ?? string.Empty,
                NickName = Json.Text(item["nickName"]) ?? string.Empty,
                DateOfBirth = Json.Text(item["dateOfBirth"]) ?? string.Empty,
                Handedness = Json.Text(item["handedness"]) ?? "Right",
                Avatar = Json.Text(item["avatar"]),
                Level = Json.Int(item["level"], 1),
                Experience = Json.Int(item["experience"], 0),
                Salary = Json.Int(item["salary"], 0),
                Batting = Json.Int(item["batting"], 0),
                Bowling = Json.Int(item["bowling"], 0),
                Keeping = Json.Int(item["keeping"], 0),
                Fielding = Json.Int(item["fielding"], 0),
                Power = Json.Int(item["power"], 0),
                Agility = Json.Int(item["agility"], 0),
                Speed = Json.Int(item["speed"], 0),
                Stamina = Json.Int(item["stamina"], 0),
                Health = Json.Int(item["health"], 100),
                Morale = Json.Int(item["morale"], 100),
                CostSoft = Json.Int(item["costSoft"], 0),
                CostHard = Json.Int(item["costHard"], 0),
                Aggression = Json.Text(item["aggression"]) ?? "Normal",
                IsActive = Json.Bool(item["isActive"], true),
                IsInjured = Json.Bool(item["isInjured"], false),
                IsOnTraining = Json.Bool(item["isOnTraining"], false),
                IsInHospital = Json.Bool(item["isInHospital"], false),
                Matches = Json.Int(item["matches"], 0),
                Runs = Json.Int(item["runs"], 0),
                Wickets = Json.Int(item["wickets"], 0),
            };
            player.Specializations.AddRange(Texts(item, "specializations"));
            player.AvailableSkillIds.AddRange(Ints(item, "availableSkillIds"));
            player.TrainedSkillIds.AddRange(Ints(item, "trainedSkillIds"));
            return player;
        }

        private static UserRecord ReadUser(JsonObject item, Catalog catalog)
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
                Coins = Json.Int(item["coins"], 0),
                Boosters = Json.Int(item["boosters"], 0),
                CreatedAt = Json.ParseDate(Json.Text(item["createdAt"]), DateTime.UtcNow),
                FrameId = Json.Int(item["frameId"], 0),
                DisablePushNotifications = Json.Bool(item["disablePushNotifications"], false),
                DisableMatchResultNotifications = Json.Bool(item["disableMatchResultNotifications"], false),
            };
            user.BoughtAvatarIds.AddRange(Ints(item, "boughtAvatarIds"));
            user.BoughtFrameIds.AddRange(Ints(item, "boughtFrameIds"));
            user.TrophyIds.AddRange(Ints(item, "trophyIds"));
            var progress = item["achievementProgress"] as JsonObject;
            if (progress != null)
            {
                foreach (KeyValuePair<string, JsonNode> pair in progress)
                {
                    int id;
                    if (int.TryParse(pair.Key, out id))
                        user.AchievementProgress[id] = Json.Int(pair.Value, 0);
                }
            }

            // A user whose tutorials are completed has played every tutorial of the catalogue.
            if (Json.Bool(item["tutorialsCompleted"], false))
            {
                foreach (string name in catalog.TutorialNames)
                    user.Tutorials[name] = new TutorialRecord { IsCompleted = true, IsTutorialPlayed = true };
            }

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

        private static TeamRecord ReadTeam(JsonObject item, Catalog catalog)
        {
            var team = new TeamRecord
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
                LeagueId = Json.Int(item["leagueId"], 0),
                TicketPrice = Json.Int(item["ticketPrice"], 0),
                Fans = Json.Int(item["fans"], 0),
                FormPatternId = Json.Int(item["formPatternId"], 0),
                PrimaryColor = Json.Text(item["primaryColor"]),
                PatternColor = Json.Text(item["patternColor"]),
            };
            team.BoughtPatternIds.AddRange(Ints(item, "boughtPatternIds"));
            team.PremiumGroundsBought.AddRange(Ints(item, "premiumGroundsBought"));

            var buildings = item["buildings"] as JsonObject;
            if (buildings != null)
            {
                foreach (KeyValuePair<string, JsonNode> pair in buildings)
                {
                    var building = pair.Value as JsonObject ?? new JsonObject();
                    team.Buildings[pair.Key] = new BuildingRecord
                    {
                        Level = Json.Int(building["level"], 1),
                        Name = Json.Text(building["name"]),
                        Description = Json.Text(building["description"]),
                        UpgradeStart = Json.ParseDate(Json.Text(building["upgradeStart"]), DateTime.MinValue),
                        UpgradeEnd = Json.ParseDate(Json.Text(building["upgradeEnd"]), DateTime.MinValue),
                    };
                }
            }

            SetTeamDefaults(team, catalog);
            return team;
        }

        private static IEnumerable<string> Texts(JsonObject item, string key)
        {
            var array = item[key] as JsonArray;
            if (array == null)
                yield break;

            foreach (JsonNode node in array)
            {
                string text = Json.Text(node);
                if (!string.IsNullOrEmpty(text))
                    yield return text;
            }
        }

        private static IEnumerable<int> Ints(JsonObject item, string key)
        {
            var array = item[key] as JsonArray;
            if (array == null)
                yield break;

            foreach (JsonNode node in array)
            {
                int value = Json.Int(node, int.MinValue);
                if (value != int.MinValue)
                    yield return value;
            }
        }

        internal static JsonObject ReadFile(string dataFolder, string fileName)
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

        internal static IEnumerable<JsonObject> Items(JsonObject file, string key)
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
