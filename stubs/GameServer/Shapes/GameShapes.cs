// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The game objects of the replies after log-in (players, skills, profile, buildings, shop,
    /// daily rewards, tournaments), each written under the client's member names with a
    /// lower-case first letter, from the records and the catalogue items.
    /// </summary>
    internal static partial class ReplyShapes
    {
        #region Users

        /// <summary>UserInfo (002): BaseInfo, ProfileUserInfo, TeamInfo, IsInGame.</summary>
        public static JsonObject UserInfo(RpcContext context, UserRecord user)
        {
            var data = new JsonObject
            {
                ["baseInfo"] = BaseUserInfo(user),
                ["profileUserInfo"] = ProfileUserInfo(context, user),
                ["isInGame"] = false,
            };

            TeamRecord team = context.State.FindTeamOfUser(user.UserId);
            if (team != null)
                data["teamInfo"] = TeamInfo(context, team);
            return data;
        }

        /// <summary>
        /// ProfileUserData (002): the profile page's figures: user, team, league, wins and losses,
        /// achievements completed (a level reached) and trophies won, each out of the catalogue's.
        /// </summary>
        public static JsonObject ProfileData(RpcContext context, UserRecord user)
        {
            TeamRecord team = context.State.FindTeamOfUser(user.UserId);
            JsonObject league = team == null ? null : context.State.Catalog.FindLeague(team.LeagueId);
            int completed = 0;
            foreach (JsonObject achievement in context.State.Catalog.Achievements)
            {
                if (AchievementLevel(user, achievement) > 0)
                    completed++;
            }

            var data = new JsonObject
            {
                ["userId"] = user.UserId,
                ["userName"] = user.DisplayName ?? string.Empty,
                ["userLogoUrl"] = ImageUrl(context, user.Logo),
                ["level"] = user.Level,
                ["isOnline"] = user.Token != null,
                ["createdAt"] = Json.Date(user.CreatedAt),
                ["completedAchievementCount"] = completed,
                ["totalAchievementCount"] = context.State.Catalog.Achievements.Count,
                ["collectedTrophiesCount"] = user.TrophyIds.Count,
                ["totalTrophyCount"] = context.State.Catalog.Trophies.Count,
            };

            if (team != null)
            {
                data["teamId"] = team.TeamId;
                data["teamName"] = team.Name;
                data["teamLogoUrl"] = ImageUrl(context, team.Logo);
                data["tournamentCountryId"] = Math.Max(0, Countries.Names.IndexOf(team.Country));
                data["country"] = team.Country;
                data["tournamentName"] = team.TournamentName ?? string.Empty;
                data["winCount"] = team.Won;
                data["lossCount"] = team.Loss;
                if (league != null && league["type"] != null)
                    data["leagueName"] = Json.Text(league["type"]);
            }

            return data;
        }

        /// <summary>UserFrameInfo (002): FrameId, BoughtId (-1 while not owned), FrameColor, Cost.</summary>
        public static JsonObject Frame(UserRecord user, JsonObject frame)
        {
            int frameId = Json.Int(frame["frameId"], 0);
            return new JsonObject
            {
                ["frameId"] = frameId,
                ["boughtId"] = OwnsFrame(user, frame) ? frameId : -1,
                ["frameColor"] = Json.Clone(frame["color"]) ?? new JsonObject { ["r"] = 1, ["g"] = 1, ["b"] = 1, ["a"] = 1 },
                ["cost"] = Json.Int(frame["cost"], 0),
            };
        }

        /// <summary>A free frame is everyone's; a paid one once bought.</summary>
        public static bool OwnsFrame(UserRecord user, JsonObject frame)
        {
            return Json.Int(frame["cost"], 0) == 0 || user.BoughtFrameIds.Contains(Json.Int(frame["frameId"], 0));
        }

        /// <summary>UserAvatarInfo (002): AvatarId, AvatarUrl, Cost, IsDefault.</summary>
        public static JsonObject Avatar(RpcContext context, JsonObject avatar)
        {
            return new JsonObject
            {
                ["avatarId"] = Json.Int(avatar["avatarId"], 0),
                ["avatarUrl"] = ImageUrl(context, Json.Text(avatar["image"])),
                ["cost"] = Json.Int(avatar["cost"], 0),
                ["isDefault"] = Json.Bool(avatar["isDefault"], false),
            };
        }

        /// <summary>ProfileTrophyData (002): TrophyId, TrophyName, IconUrl, IsCompleted (won by the user), TrophyType.</summary>
        public static JsonObject Trophy(RpcContext context, UserRecord user, JsonObject trophy)
        {
            int trophyId = Json.Int(trophy["trophyId"], 0);
            return new JsonObject
            {
                ["trophyId"] = trophyId,
                ["trophyName"] = Json.Text(trophy["name"]) ?? string.Empty,
                ["iconUrl"] = ImageUrl(context, Json.Text(trophy["icon"])),
                ["isCompleted"] = user.TrophyIds.Contains(trophyId),
                ["trophyType"] = Json.Text(trophy["type"]) ?? "FirstDivision",
            };
        }

        /// <summary>
        /// ProfileAchievementItem (002): the level reached so far (targets met), the progress
        /// towards the next level's target, and its reward (AchievementRewardInfo).
        /// </summary>
        public static JsonObject Achievement(UserRecord user, JsonObject achievement)
        {
            int id = Json.Int(achievement["id"], 0);
            int progress;
            user.AchievementProgress.TryGetValue(id, out progress);
            int reached = AchievementLevel(user, achievement);
            int collected;
            user.AchievementRewardsCollected.TryGetValue(id, out collected);

            var levels = achievement["levels"] as JsonArray ?? new JsonArray();
            int next = Math.Min(reached, Math.Max(0, levels.Count - 1));
            JsonObject level = levels.Count > 0 ? levels[next] as JsonObject : null;
            var rewards = new JsonArray();
            if (level != null)
            {
                rewards.Add(new JsonObject
                {
                    ["rewardType"] = Json.Text(level["rewardType"]) ?? "SoftCurrency",
                    ["rewardAmount"] = Json.Int(level["rewardAmount"], 0),
                });
            }

            return new JsonObject
            {
                ["id"] = id,
                ["name"] = Json.Text(achievement["name"]) ?? string.Empty,
                ["description"] = Json.Text(achievement["description"]) ?? string.Empty,
                ["level"] = reached,
                ["currentProgress"] = progress,
                ["totalProgress"] = level == null ? 0 : Json.Int(level["target"], 0),
                ["canCollectReward"] = reached > collected,
                ["rewardCollected"] = reached > 0 && reached == collected,
                ["rewardInfo"] = rewards,
            };
        }

        /// <summary>How many of the achievement's level targets the user's progress meets.</summary>
        public static int AchievementLevel(UserRecord user, JsonObject achievement)
        {
            int progress;
            user.AchievementProgress.TryGetValue(Json.Int(achievement["id"], 0), out progress);
            int reached = 0;
            var levels = achievement["levels"] as JsonArray ?? new JsonArray();
            foreach (JsonNode level in levels)
            {
                if (progress >= Json.Int(level == null ? null : level["target"], int.MaxValue))
                    reached++;
            }

            return reached;
        }

        #endregion Users

        #region Players

        /// <summary>
        /// PlayerInfo (002, with GeneralPlayerInfo): names, avatar, level and experience, salary,
        /// the game and body skills, cost, specializations, the skill ids available and trained,
        /// the squad flags, the open auction lot and the match figures. The skills container is built by the client.
        /// </summary>
        public static JsonObject Player(RpcContext context, PlayerRecord player)
        {
            LotRecord lot = context.Server.Market.OpenLotOfPlayer(player.PlayerId);
            string first = player.FirstName ?? string.Empty;
            string last = player.LastName ?? string.Empty;
            string shortName = first.Length > 0 ? first.Substring(0, 1) + ". " + last : last;
            int rating = (player.Batting + player.Bowling + player.Keeping + player.Fielding) / 4;
            var specializations = new JsonArray();
            foreach (string specialization in player.Specializations)
                specializations.Add(specialization);

            return new JsonObject
            {
                ["playerId"] = player.PlayerId,
                ["firstName"] = first,
                ["lastName"] = last,
                ["shortName"] = shortName,
                ["fullName"] = (first + " " + last).Trim(),
                ["dynamicName"] = shortName,
                ["avatarPath"] = ImageUrl(context, player.Avatar),
                ["level"] = player.Level,
                ["salary"] = player.Salary,
                ["experienceInfo"] = PlayerExperience(player),
                ["isUpdateRequired"] = false,
                ["nickName"] = player.NickName ?? string.Empty,
                ["dateOfBirth"] = player.DateOfBirth ?? string.Empty,
                ["handedness"] = player.Handedness ?? string.Empty,
                ["gameSkills"] = new JsonObject
                {
                    ["rating"] = rating,
                    ["avgRuns"] = player.Matches > 0 ? player.Runs / player.Matches : 0,
                    ["centuries"] = 0,
                    ["batting"] = player.Batting,
                    ["bowling"] = player.Bowling,
                    ["keeping"] = player.Keeping,
                    ["fielding"] = player.Fielding,
                    ["morale"] = player.Morale,
                },
                ["bodySkills"] = new JsonObject
                {
                    ["power"] = player.Power,
                    ["agility"] = player.Agility,
                    ["speed"] = player.Speed,
                    ["stamina"] = player.Stamina,
                    ["health"] = player.Health,
                    ["morale"] = player.Morale,
                },
                ["cost"] = new JsonObject { ["softCurrency"] = player.CostSoft, ["hardCurrency"] = player.CostHard },
                ["specializations"] = specializations,
                ["availableSkillIndexes"] = IntArray(player.AvailableSkillIds),
                ["trainedSkillIndexes"] = IntArray(player.TrainedSkillIds),
                ["auctionPrice"] = lot == null ? 0 : lot.NextPrice,
                ["isOnAuction"] = lot != null,
                ["isInjured"] = player.IsInjured,
                ["auctionLotId"] = lot == null ? 0 : lot.LotId,
                ["transfersPriceSoft"] = player.CostSoft,
                ["transfersPriceHard"] = player.CostHard,
                ["isOnTraining"] = player.IsOnTraining,
                ["isInHospital"] = player.IsInHospital,
                ["isFielder"] = player.Specializations.Contains("Fielding"),
                ["detailedInfo"] = new JsonObject
                {
                    ["matches"] = player.Matches,
                    ["innings"] = player.Matches,
                    ["highestScore"] = 0,
                    ["bowlingRuns"] = 0,
                    ["wickets"] = player.Wickets,
                },
                ["aggression"] = player.Aggression ?? "Normal",
                ["isMarketPlayerActive"] = player.IsActive,
            };
        }

        /// <summary>ExperienceInfo of a player: 100 experience points a level.</summary>
        private static JsonObject PlayerExperience(PlayerRecord player)
        {
            const int perLevel = 100;
            return new JsonObject
            {
                ["currentLevel"] = player.Level,
                ["nextLevel"] = player.Level + 1,
                ["currentExperience"] = player.Experience,
                ["experienceToNextLevel"] = perLevel,
                ["currentExperiencePercent"] = Math.Min(1f, (float)player.Experience / perLevel),
                ["battingSkillPoints"] = 0,
                ["bowlingSkillPoints"] = 0,
                ["fieldingSkillPoints"] = 0,
                ["keepingSkillPoints"] = 0,
            };
        }

        public static JsonArray Players(RpcContext context, IEnumerable<PlayerRecord> players)
        {
            var array = new JsonArray();
            foreach (PlayerRecord player in players)
                array.Add(Player(context, player));
            return array;
        }

        /// <summary>
        /// PlayerSkill (002): SkillId, Name, Effect, Description, IconUrl, ActivityType,
        /// SkillSpecializationType, TrainingDuration (s), the costs (CostSkillPoints by
        /// specialization name, none when skills.json gives none), Sort and Tactics.
        /// </summary>
        public static JsonObject Skill(RpcContext context, JsonObject skill)
        {
            return new JsonObject
            {
                ["skillId"] = Json.Int(skill["skillId"], 0),
                ["name"] = Json.Text(skill["name"]) ?? string.Empty,
                ["effect"] = Json.Text(skill["effect"]) ?? string.Empty,
                ["description"] = Json.Text(skill["description"]) ?? string.Empty,
                ["iconUrl"] = ImageUrl(context, Json.Text(skill["icon"])),
                ["activityType"] = Json.Text(skill["activityType"]) ?? "Active",
                ["skillSpecializationType"] = Json.Text(skill["specialization"]) ?? "Batting",
                ["trainingDuration"] = Json.Int(skill["trainingDuration"], 0),
                ["costSoftCurrency"] = Json.Int(skill["costSoftCurrency"], 0),
                ["costHardCurrency"] = Json.Int(skill["costHardCurrency"], 0),
                ["costSkillPoints"] = Json.Clone(skill["costSkillPoints"]) ?? new JsonObject(),
                ["sort"] = Json.Int(skill["sort"], 0),
                ["tactics"] = Json.Clone(skill["tactics"]) ?? new JsonArray(),
            };
        }

        #endregion Players

        #region Buildings

        /// <summary>
        /// BuildingInfo (002) of a team's building: the name and description (the team's own or
        /// the catalogue's), level, the next upgrade's cost (upgradeCostPerLevel times the level),
        /// boost cost, acceleration, increaseBy and the upgrade in progress, if any.
        /// </summary>
        public static JsonObject Building(RpcContext context, TeamRecord team, string type)
        {
            BuildingRecord building = context.State.Building(team, type);
            JsonObject item = context.State.Catalog.FindBuilding(type) ?? new JsonObject();
            bool inProgress = building.UpgradeEnd > building.UpgradeStart;
            var data = new JsonObject
            {
                ["name"] = building.Name ?? Json.Text(item["name"]) ?? type,
                ["description"] = building.Description ?? Json.Text(item["description"]) ?? string.Empty,
                ["level"] = building.Level,
                ["upgradeCost"] = Json.Int(item["upgradeCostPerLevel"], 0) * building.Level,
                ["boostCost"] = Json.Int(item["boostCost"], 0),
                ["acceleration"] = Json.Int(item["acceleration"], 0),
                ["increaseBy"] = Json.Int(item["increaseBy"], 0),
                ["inProgress"] = inProgress && building.UpgradeEnd > DateTime.UtcNow,
                ["isReadyToApply"] = inProgress && building.UpgradeEnd <= DateTime.UtcNow,
            };
            if (inProgress)
            {
                data["upgradeStartTime"] = Json.Date(building.UpgradeStart);
                data["upgradeEndTime"] = Json.Date(building.UpgradeEnd);
            }

            return data;
        }

        /// <summary>
        /// One training ground as DeserializeDataTrainingSlots reads it: locked while the training
        /// camp is below its unlock level or, for a premium ground, until it is bought; else free
        /// (no training runs in the stand-in).
        /// </summary>
        public static JsonObject TrainingGround(TeamRecord team, int campLevel, JsonObject ground)
        {
            int index = Json.Int(ground["index"], 0);
            bool premium = Json.Bool(ground["isPremium"], false);
            int unlockLevel = Json.Int(ground["unlockLevel"], 1);
            bool locked = campLevel < unlockLevel || (premium && !team.PremiumGroundsBought.Contains(index));
            return new JsonObject
            {
                ["trainingGroundIndex"] = index,
                ["isPremium"] = premium,
                ["trainingCampLevelUnlock"] = unlockLevel,
                ["costHardCurrency"] = Json.Int(ground["costHardCurrency"], 0),
                ["status"] = locked ? "locked" : "free",
            };
        }

        #endregion Buildings

        #region Shop

        /// <summary>ShopCurrencyItem (002): ItemId, ProductId, Name, ImageUrl, Amount, Bonus, Price, IsBestPrice, IsMostPopular.</summary>
        public static JsonObject CurrencyPack(RpcContext context, JsonObject pack)
        {
            return new JsonObject
            {
                ["itemId"] = Json.Int(pack["itemId"], 0),
                ["productId"] = Json.Text(pack["productId"]) ?? string.Empty,
                ["name"] = Json.Text(pack["name"]) ?? string.Empty,
                ["imageUrl"] = ImageUrl(context, Json.Text(pack["image"])),
                ["amount"] = Json.Int(pack["amount"], 0),
                ["bonus"] = Json.Int(pack["bonus"], 0),
                ["price"] = Json.Clone(pack["price"]) ?? 0,
                ["isBestPrice"] = Json.Bool(pack["isBestPrice"], false),
                ["isMostPopular"] = Json.Bool(pack["isMostPopular"], false),
            };
        }

        /// <summary>ShopBoosterItem (002): BoosterId, Name, IconUrl, Price, Duration, and whether the user's is running.</summary>
        public static JsonObject Booster(RpcContext context, UserRecord user, JsonObject booster)
        {
            int boosterId = Json.Int(booster["boosterId"], 0);
            DateTime expires;
            bool running = user.BoosterExpiry.TryGetValue(boosterId, out expires) && expires > DateTime.UtcNow;
            var data = new JsonObject
            {
                ["boosterId"] = boosterId,
                ["name"] = Json.Text(booster["name"]) ?? string.Empty,
                ["iconUrl"] = ImageUrl(context, Json.Text(booster["icon"])),
                ["price"] = Json.Int(booster["price"], 0),
                ["duration"] = Json.Int(booster["duration"], 0),
                ["isBought"] = running,
            };
            if (running)
                data["expireDate"] = Json.Date(expires);
            return data;
        }

        #endregion Shop

        #region Tournaments

        /// <summary>LeagueInfo (002): Id, Name (and the level DeserializeDataCurrentTournamentInfo reads).</summary>
        public static JsonObject League(JsonObject league)
        {
            return new JsonObject
            {
                ["id"] = Json.Int(league["id"], 0),
                ["name"] = Json.Text(league["name"]) ?? string.Empty,
                ["level"] = Json.Int(league["level"], 1),
            };
        }

        #endregion Tournaments

        public static JsonArray IntArray(IEnumerable<int> values)
        {
            var array = new JsonArray();
            foreach (int value in values)
                array.Add(value);
            return array;
        }
    }
}
