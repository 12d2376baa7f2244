// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The read-only catalogues of the game, seeded from the data files: what exists to buy, to
    /// train, to win or to read (skills, shop items, buildings, training grounds, hints,
    /// tutorials, avatars, frames, trophies, achievements, daily bonuses and quests, player
    /// forms, leagues) and the squad every new team gets. The items stay the JSON objects of the
    /// files; what a user or team has of them lives in the records.
    /// </summary>
    internal sealed class Catalog
    {
        public Catalog()
        {
            Skills = new List<JsonObject>();
            SoftCurrencyPacks = new List<JsonObject>();
            HardCurrencyPacks = new List<JsonObject>();
            Boosters = new List<JsonObject>();
            Buildings = new List<JsonObject>();
            TrainingGrounds = new List<JsonObject>();
            HospitalBeds = new List<JsonObject>();
            Healing = new JsonObject();
            CharacteristicTraining = new JsonObject();
            Hints = new List<string>();
            TutorialNames = new List<string>();
            Avatars = new List<JsonObject>();
            Frames = new List<JsonObject>();
            Trophies = new List<JsonObject>();
            Achievements = new List<JsonObject>();
            DailyBonuses = new List<JsonObject>();
            DailyQuests = new List<JsonObject>();
            MainQuest = new JsonObject();
            FormPatterns = new List<JsonObject>();
            FormColors = new List<JsonObject>();
            FormDefaults = new JsonObject();
            Leagues = new List<JsonObject>();
            Squad = new List<JsonObject>();
            Overs = new List<JsonObject>();
            FieldingStrategies = new List<JsonObject>();
            Stadium = new JsonObject();
            Finance = new JsonObject();
            Logos = new JsonObject();
        }

        /// <summary>skills.json "skills": skillId, name, effect, description, icon, activityType, specialization, trainingDuration (s), costSoftCurrency, costHardCurrency, sort, tactics.</summary>
        public List<JsonObject> Skills { get; private set; }

        /// <summary>shop.json "softCurrency" / "hardCurrency": itemId, productId, name, image, amount, bonus, price, isBestPrice, isMostPopular.</summary>
        public List<JsonObject> SoftCurrencyPacks { get; private set; }
        public List<JsonObject> HardCurrencyPacks { get; private set; }

        /// <summary>shop.json "boosters": boosterId, name, icon, price, duration (s).</summary>
        public List<JsonObject> Boosters { get; private set; }

        /// <summary>buildings.json "buildings": type (stadium, hospital, training_camp), name, description, upgradeCostPerLevel, boostCost, acceleration, increaseBy.</summary>
        public List<JsonObject> Buildings { get; private set; }

        /// <summary>buildings.json "stadium": fansPerLevel, ticketPrice, minTicketPrice, maxTicketPrice.</summary>
        public JsonObject Stadium { get; set; }

        /// <summary>buildings.json "trainingGrounds": index, isPremium, unlockLevel, costHardCurrency.</summary>
        public List<JsonObject> TrainingGrounds { get; private set; }

        /// <summary>buildings.json "hospitalBeds": index, unlockLevel (the same beds for fitness and for morale).</summary>
        public List<JsonObject> HospitalBeds { get; private set; }

        /// <summary>buildings.json "healing": secondsPerPoint, softPerPoint (a point restored), boostCost.</summary>
        public JsonObject Healing { get; set; }

        /// <summary>buildings.json "characteristicTraining": secondsPerPoint, softPerPoint, boostPerPoint (of the value trained).</summary>
        public JsonObject CharacteristicTraining { get; set; }

        /// <summary>hints.json "hints": texts.</summary>
        public List<string> Hints { get; private set; }

        /// <summary>tutorials.json "tutorials": the lower-case tutorial names the client asks for.</summary>
        public List<string> TutorialNames { get; private set; }

        /// <summary>profile.json "avatars": avatarId, image, cost, isDefault.</summary>
        public List<JsonObject> Avatars { get; private set; }

        /// <summary>profile.json "frames": frameId, color {r,g,b,a}, cost.</summary>
        public List<JsonObject> Frames { get; private set; }

        /// <summary>profile.json "trophies": trophyId, name, icon, type (ETournamentLeagueType name).</summary>
        public List<JsonObject> Trophies { get; private set; }

        /// <summary>profile.json "achievements": id, name, description, levels [{target, rewardType, rewardAmount}].</summary>
        public List<JsonObject> Achievements { get; private set; }

        /// <summary>daily.json "bonuses": dayIndex, bonusType, rewardType, amount (one per day of the cycle).</summary>
        public List<JsonObject> DailyBonuses { get; private set; }

        /// <summary>daily.json "quests": questId, description, sectionType, rewardType, rewardAmount, totalProgressPoints.</summary>
        public List<JsonObject> DailyQuests { get; private set; }

        /// <summary>daily.json "mainQuest": mainQuestId, rewardType, rewardAmount.</summary>
        public JsonObject MainQuest { get; set; }

        /// <summary>daily.json "loginBonus": amount (coins) and the share text.</summary>
        public JsonObject LoginBonus { get; set; }

        /// <summary>forms.json "patterns": id, title, image, cost; "colors": name, cost; "template"; "defaults".</summary>
        public List<JsonObject> FormPatterns { get; private set; }
        public List<JsonObject> FormColors { get; private set; }
        public string FormTemplate { get; set; }
        public JsonObject FormDefaults { get; set; }

        /// <summary>logos.json: "patterns", "shapes", "symbols" (id, title, image, mask?, cost), "colors" (name, cost), "defaults" (patternId, shapeId, symbolId, primaryColor, patternColor).</summary>
        public JsonObject Logos { get; set; }

        /// <summary>tournaments.json "leagues": id, name, level, type (ETournamentLeagueType name); "newTeamLeagueId".</summary>
        public List<JsonObject> Leagues { get; private set; }
        public int NewTeamLeagueId { get; set; }

        /// <summary>tournaments.json "finance": daily income and outcome figures for the reports.</summary>
        public JsonObject Finance { get; set; }

        /// <summary>players.json "squad": the players every team gets when it is registered.</summary>
        public List<JsonObject> Squad { get; private set; }

        /// <summary>overs.json "overs": each {"balls":[{kind, runs, direction}]}; a match plays them in turn (wrapping).</summary>
        public List<JsonObject> Overs { get; private set; }

        /// <summary>fielding.json "strategies": strategyId (its place in the list, as the client indexes them), name, isDefault, side, positions {number: name}.</summary>
        public List<JsonObject> FieldingStrategies { get; private set; }

        /// <summary>The id of the default fielding strategy (isDefault, else the first), or 0.</summary>
        public int DefaultStrategyId
        {
            get
            {
                foreach (JsonObject strategy in FieldingStrategies)
                {
                    if (Json.Bool(strategy["isDefault"], false))
                        return Json.Int(strategy["strategyId"], 0);
                }

                return FieldingStrategies.Count > 0 ? Json.Int(FieldingStrategies[0]["strategyId"], 0) : 0;
            }
        }

        public JsonObject FindBuilding(string type)
        {
            return Find(Buildings, "type", type);
        }

        public JsonObject FindLeague(int id)
        {
            return FindById(Leagues, "id", id);
        }

        public static JsonObject FindById(IEnumerable<JsonObject> items, string key, int id)
        {
            foreach (JsonObject item in items)
            {
                if (Json.Int(item[key], int.MinValue) == id)
                    return item;
            }

            return null;
        }

        /// <summary>The item of that id; a refusal with the message when there is none.</summary>
        public static JsonObject RequireById(IEnumerable<JsonObject> items, string key, int id, string message)
        {
            JsonObject item = FindById(items, key, id);
            if (item == null)
                throw new RpcException(message);
            return item;
        }

        public static JsonObject Find(IEnumerable<JsonObject> items, string key, string value)
        {
            foreach (JsonObject item in items)
            {
                if (string.Equals(Json.Text(item[key]), value, System.StringComparison.OrdinalIgnoreCase))
                    return item;
            }

            return null;
        }
    }
}
