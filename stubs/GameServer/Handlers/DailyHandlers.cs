// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Daily rewards (daily.json): the log-in bonus, the cycle of daily bonuses and the daily
    /// quests, each kept per user by UTC date. Collected coin and banknote rewards go to the
    /// balance.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>
        /// get-daily-bonus-info {loginType, token}: {"bonus":{"dailyBonusInfo":[{"amount"}],
        /// "sharePopupInfo"}}: the first call of a UTC day grants the log-in bonus (coins);
        /// later calls that day repeat the day's bonus without granting it again.
        /// </summary>
        private JsonObject GetDailyBonusInfo(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            JsonObject bonus = context.State.Catalog.LoginBonus;
            DateTime today = DateTime.UtcNow.Date;
            if (user.LoginBonusOn != today)
            {
                user.LoginBonusOn = today;
                user.LoginBonusAmount = Json.Int(bonus["amount"], 0);
                user.Coins += user.LoginBonusAmount;
            }

            return new JsonObject
            {
                ["bonus"] = new JsonObject
                {
                    ["dailyBonusInfo"] = new JsonArray { new JsonObject { ["amount"] = user.LoginBonusAmount } },
                    ["sharePopupInfo"] = ReplyShapes.SharePopup(context, Json.Text(bonus["shareTitle"]) ?? string.Empty,
                        Json.Text(bonus["shareDescription"]) ?? string.Empty, Json.Text(bonus["shareImage"])),
                },
            };
        }

        /// <summary>
        /// get-daily-bonuses-info {token}: DailyBonusesInfo {"dailyBonusItems":[{dayIndex, dayType
        /// (Collected, Current, Future), bonusType, bonusRewardType, bonusAmount, isCollected}],
        /// "isCollectedToday"} for the user's place in the cycle (a missed day starts it over).
        /// </summary>
        private JsonObject GetDailyBonusesInfo(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            bool collectedToday = RollDailyBonus(context, user);
            int count = context.State.Catalog.DailyBonuses.Count;
            int current = collectedToday ? (user.DailyBonusDay + count - 1) % Math.Max(1, count) : user.DailyBonusDay;
            var items = new JsonArray();
            for (int i = 0; i < count; i++)
            {
                JsonObject bonus = context.State.Catalog.DailyBonuses[i];
                bool collected = i < current || (i == current && collectedToday);
                items.Add(new JsonObject
                {
                    ["dayIndex"] = Json.Int(bonus["dayIndex"], i + 1),
                    ["dayType"] = i < current ? "Collected" : (i == current ? "Current" : "Future"),
                    ["bonusType"] = Json.Text(bonus["bonusType"]) ?? "Regular",
                    ["bonusRewardType"] = Json.Text(bonus["rewardType"]) ?? "Coins",
                    ["bonusAmount"] = Json.Int(bonus["amount"], 0),
                    ["isCollected"] = collected,
                });
            }

            return new JsonObject { ["dailyBonusItems"] = items, ["isCollectedToday"] = collectedToday };
        }

        /// <summary>collect-daily-bonus {token}: grants the current day's bonus once a UTC day and moves the cycle on.</summary>
        private JsonObject CollectDailyBonus(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            if (RollDailyBonus(context, user))
                throw new RpcException("The daily bonus is already collected today");
            if (context.State.Catalog.DailyBonuses.Count == 0)
                throw new RpcException("No daily bonuses");

            JsonObject bonus = context.State.Catalog.DailyBonuses[user.DailyBonusDay];
            Grant(user, Json.Text(bonus["rewardType"]), Json.Int(bonus["amount"], 0));
            user.DailyBonusDay = (user.DailyBonusDay + 1) % context.State.Catalog.DailyBonuses.Count;
            user.DailyBonusCollectedOn = DateTime.UtcNow.Date;
            return new JsonObject();
        }

        /// <summary>
        /// get-daily-quest-info {token}: DailyQuestInfo: today's quests (progress from the user's
        /// state; a new UTC day starts them over) and the main quest, collectable once every quest
        /// is collected.
        /// </summary>
        private JsonObject GetDailyQuestInfo(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            RollDailyQuests(user);
            JsonObject main = context.State.Catalog.MainQuest;
            var quests = new JsonArray();
            foreach (JsonObject quest in context.State.Catalog.DailyQuests)
            {
                int id = Json.Int(quest["questId"], 0);
                int total = Json.Int(quest["totalProgressPoints"], 1);
                int progress;
                user.QuestProgress.TryGetValue(id, out progress);
                bool collected = user.QuestsCollected.Contains(id);
                quests.Add(new JsonObject
                {
                    ["questId"] = id,
                    ["description"] = Json.Text(quest["description"]) ?? string.Empty,
                    ["sectionType"] = Json.Text(quest["sectionType"]) ?? "Training",
                    ["rewardType"] = Json.Text(quest["rewardType"]) ?? "Coins",
                    ["rewardAmount"] = Json.Int(quest["rewardAmount"], 0),
                    ["currentProgressPoints"] = Math.Min(progress, total),
                    ["totalProgressPoints"] = total,
                    ["canCollectReward"] = progress >= total && !collected,
                    ["isCollected"] = collected,
                });
            }

            int questCount = context.State.Catalog.DailyQuests.Count;
            return new JsonObject
            {
                ["dailyQuests"] = quests,
                ["mainQuestId"] = Json.Int(main["mainQuestId"], 0),
                ["mainRewardType"] = Json.Text(main["rewardType"]) ?? "Coins",
                ["mainRewardAmount"] = Json.Int(main["rewardAmount"], 0),
                ["currentQuestProgress"] = user.QuestsCollected.Count,
                ["totalQuestsProgress"] = questCount,
                ["canBeCollected"] = questCount > 0 && user.QuestsCollected.Count >= questCount && !user.MainQuestCollected,
                ["isCollected"] = user.MainQuestCollected,
            };
        }

        /// <summary>collect-daily-quest {id, token}: the reward of a finished quest, or of the main quest once all are collected.</summary>
        private JsonObject CollectDailyQuest(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            RollDailyQuests(user);
            int id = context.ParamInt("id", 0);
            JsonObject main = context.State.Catalog.MainQuest;
            if (id == Json.Int(main["mainQuestId"], int.MinValue))
            {
                if (user.MainQuestCollected || user.QuestsCollected.Count < context.State.Catalog.DailyQuests.Count)
                    throw new RpcException("The main quest cannot be collected");
                user.MainQuestCollected = true;
                Grant(user, Json.Text(main["rewardType"]), Json.Int(main["rewardAmount"], 0));
                return new JsonObject();
            }

            JsonObject quest = Catalog.RequireById(context.State.Catalog.DailyQuests, "questId", id, "Unknown quest");
            int progress;
            user.QuestProgress.TryGetValue(id, out progress);
            if (user.QuestsCollected.Contains(id) || progress < Json.Int(quest["totalProgressPoints"], 1))
                throw new RpcException("The quest cannot be collected");

            user.QuestsCollected.Add(id);
            Grant(user, Json.Text(quest["rewardType"]), Json.Int(quest["rewardAmount"], 0));
            return new JsonObject();
        }

        /// <summary>
        /// Whether the user collected the daily bonus today; a cycle whose last collection is
        /// older than yesterday starts over at its first day.
        /// </summary>
        private static bool RollDailyBonus(RpcContext context, UserRecord user)
        {
            DateTime today = DateTime.UtcNow.Date;
            if (user.DailyBonusCollectedOn.Date < today.AddDays(-1) || user.DailyBonusDay >= context.State.Catalog.DailyBonuses.Count)
                user.DailyBonusDay = 0;
            return user.DailyBonusCollectedOn.Date == today;
        }

        /// <summary>A new UTC day clears the quests' progress and collections.</summary>
        private static void RollDailyQuests(UserRecord user)
        {
            DateTime today = DateTime.UtcNow.Date;
            if (user.DailyQuestsDate == today)
                return;
            user.DailyQuestsDate = today;
            user.QuestProgress.Clear();
            user.QuestsCollected.Clear();
            user.MainQuestCollected = false;
        }

        /// <summary>Coins go to the soft balance, banknotes (boosters) to the hard one; other rewards are not kept.</summary>
        private static void Grant(UserRecord user, string rewardType, int amount)
        {
            if (string.Equals(rewardType, "Coins", StringComparison.OrdinalIgnoreCase))
                user.Coins += amount;
            else if (string.Equals(rewardType, "Banknotes", StringComparison.OrdinalIgnoreCase)
                || string.Equals(rewardType, "Boosters", StringComparison.OrdinalIgnoreCase))
                user.Boosters += amount;
        }
    }
}
