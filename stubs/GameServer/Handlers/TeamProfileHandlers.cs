// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The team's logo and kit constructors, a player's career figures, and the profile's
    /// avatar, frame, name and achievement rewards. Logo elements, kits and frames are paid in
    /// banknotes (the balance the client checks), avatars in coins.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        private static readonly string[] cLogoKinds = { "pattern", "shape", "symbol" };

        #region Logo

        /// <summary>
        /// load-logo-constructor-info {token}: {"elements":{"patterns","shapes","symbols":[{id,
        /// title, type, cost, url, maskUrl, isBought}], "colors":[{name, cost}]}, "constructorInfo":
        /// {"patterns","shapes","symbols": the team's element, "colors":{primaryColor, patternColor}}}.
        /// </summary>
        private JsonObject LoadLogoConstructorInfo(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            JsonObject logos = context.State.Catalog.Logos;
            var elements = new JsonObject();
            var chosen = new JsonObject();
            foreach (string kind in cLogoKinds)
            {
                var items = new JsonArray();
                foreach (JsonObject item in LogoItems(context, kind))
                    items.Add(LogoElement(context, team, kind, item));
                elements[kind + "s"] = items;
                JsonObject own = Catalog.FindById(LogoItems(context, kind), "id", LogoPart(team, kind));
                chosen[kind + "s"] = own == null ? new JsonObject() : LogoElement(context, team, kind, own);
            }

            elements["colors"] = Json.Clone(logos["colors"]) ?? new JsonArray();
            chosen["colors"] = new JsonObject { ["primaryColor"] = team.LogoPrimaryColor, ["patternColor"] = team.LogoPatternColor };
            return new JsonObject { ["elements"] = elements, ["constructorInfo"] = chosen };
        }

        /// <summary>
        /// buy-logo-elements {logoInfo (UserLogoConstructorInfo: pattern, shape, symbol objects
        /// or "", primaryColor, patternColor), token}: the elements not owned and the colours that
        /// differ from the saved logo's are paid for; the elements are then owned.
        /// </summary>
        private JsonObject BuyLogoElements(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            TeamRecord team = RequireTeam(context);
            JsonObject logoInfo = RequireObject(context, "logoInfo");
            var bought = new List<int>();
            int cost = 0;
            foreach (string kind in cLogoKinds)
            {
                JsonObject item = LogoItemOf(context, logoInfo, kind);
                int id = item == null ? 0 : Json.Int(item["id"], 0);
                if (item != null && id != LogoPart(team, kind) && !OwnsLogoItem(team, item))
                {
                    cost += Json.Int(item["cost"], 0);
                    bought.Add(id);
                }
            }

            cost += ChangedColorsCost(Json.Text(logoInfo["primaryColor"]), Json.Text(logoInfo["patternColor"]),
                team.LogoPrimaryColor, team.LogoPatternColor, context.State.Catalog.Logos["colors"] as JsonArray);
            Pay(context, user, 0, cost);
            team.BoughtLogoIds.AddRange(bought);
            return new JsonObject();
        }

        /// <summary>
        /// save-logo-constructor-info {logoInfo, token}: the team's logo takes the elements given
        /// (each owned; "" leaves that element) and both colours.
        /// </summary>
        private JsonObject SaveLogoConstructorInfo(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            JsonObject logoInfo = RequireObject(context, "logoInfo");
            var chosen = new JsonObject[cLogoKinds.Length];
            for (int i = 0; i < cLogoKinds.Length; i++)
            {
                chosen[i] = LogoItemOf(context, logoInfo, cLogoKinds[i]);
                if (chosen[i] != null && Json.Int(chosen[i]["id"], 0) != LogoPart(team, cLogoKinds[i]) && !OwnsLogoItem(team, chosen[i]))
                    throw new RpcException("The logo element " + Json.Int(chosen[i]["id"], 0) + " is not bought");
            }

            team.LogoPatternId = chosen[0] == null ? team.LogoPatternId : Json.Int(chosen[0]["id"], 0);
            team.LogoShapeId = chosen[1] == null ? team.LogoShapeId : Json.Int(chosen[1]["id"], 0);
            team.LogoSymbolId = chosen[2] == null ? team.LogoSymbolId : Json.Int(chosen[2]["id"], 0);
            team.LogoPrimaryColor = Json.Text(logoInfo["primaryColor"]) ?? team.LogoPrimaryColor;
            team.LogoPatternColor = Json.Text(logoInfo["patternColor"]) ?? team.LogoPatternColor;
            return new JsonObject();
        }

        /// <summary>
        /// upload-team-logo {image (PNG as base64), token}: the image becomes the team's logo,
        /// served under images/; {"teamInfo": TeamInfo}.
        /// </summary>
        private JsonObject UploadTeamLogo(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            byte[] png;
            try
            {
                png = Convert.FromBase64String(context.Param("image") ?? string.Empty);
            }
            catch (FormatException)
            {
                png = new byte[0];
            }

            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            for (int i = 0; i < signature.Length; i++)
            {
                if (png.Length < signature.Length || png[i] != signature[i])
                    throw new RpcException("The image is not a PNG");
            }

            string fileName = "team-" + team.TeamId + "-logo-" + (context.State.UploadedImages.Count + 1) + ".png";
            context.State.UploadedImages[fileName] = png;
            team.Logo = fileName;
            return new JsonObject { ["teamInfo"] = ReplyShapes.TeamInfo(context, team) };
        }

        private static IEnumerable<JsonObject> LogoItems(RpcContext context, string kind)
        {
            var items = context.State.Catalog.Logos[kind + "s"] as JsonArray ?? new JsonArray();
            foreach (JsonNode item in items)
            {
                if (item is JsonObject)
                    yield return (JsonObject)item;
            }
        }

        /// <summary>The catalogue item of the element of that kind in a UserLogoConstructorInfo; null when it names none.</summary>
        private static JsonObject LogoItemOf(RpcContext context, JsonObject logoInfo, string kind)
        {
            var element = Json.Nested(logoInfo[kind]) as JsonObject;
            if (element == null || Json.Int(element["id"], -1) < 0)
                return null;

            int id = Json.Int(element["id"], -1);
            return Catalog.RequireById(LogoItems(context, kind), "id", id, "Unknown logo " + kind + " " + id);
        }

        private static int LogoPart(TeamRecord team, string kind)
        {
            return kind == "pattern" ? team.LogoPatternId : kind == "shape" ? team.LogoShapeId : team.LogoSymbolId;
        }

        private static bool OwnsLogoItem(TeamRecord team, JsonObject item)
        {
            return Json.Int(item["cost"], 0) == 0 || team.BoughtLogoIds.Contains(Json.Int(item["id"], 0));
        }

        private static JsonObject LogoElement(RpcContext context, TeamRecord team, string kind, JsonObject item)
        {
            return new JsonObject
            {
                ["id"] = Json.Int(item["id"], 0),
                ["title"] = Json.Text(item["title"]) ?? string.Empty,
                ["type"] = kind,
                ["cost"] = Json.Int(item["cost"], 0),
                ["url"] = ReplyShapes.ImageUrl(context, Json.Text(item["image"])),
                ["maskUrl"] = ReplyShapes.ImageUrl(context, Json.Text(item["mask"])),
                ["isBought"] = OwnsLogoItem(team, item),
            };
        }

        #endregion Logo

        #region Kit

        /// <summary>
        /// buy-player-form {patternId, primaryColor, patternColor, token}: the pattern (when not
        /// owned) and each colour that differs from the team's kit are paid for; the pattern is owned.
        /// </summary>
        private JsonObject BuyPlayerForm(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            TeamRecord team = RequireTeam(context);
            JsonObject pattern = RequireFormPattern(context, context.ParamInt("patternId", 0));
            int id = Json.Int(pattern["id"], 0);
            bool owned = team.BoughtPatternIds.Contains(id) || Json.Int(pattern["cost"], 0) == 0;
            int cost = (owned ? 0 : Json.Int(pattern["cost"], 0)) + ChangedColorsCost(context.Param("primaryColor"),
                context.Param("patternColor"), team.PrimaryColor, team.PatternColor, context.State.Catalog.FormColors);
            Pay(context, user, 0, cost);
            if (!owned)
                team.BoughtPatternIds.Add(id);
            return new JsonObject();
        }

        /// <summary>
        /// save-player-form {playerForm (PlayerFormConstructorInfo: playerFormInfo {id...},
        /// primaryColor, patternColor, templateUrl), token}: the team's kit takes the owned pattern
        /// and the colours.
        /// </summary>
        private JsonObject SavePlayerForm(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            JsonObject form = RequireObject(context, "playerForm");
            var info = Json.Nested(form["playerFormInfo"]) as JsonObject ?? new JsonObject();
            JsonObject pattern = RequireFormPattern(context, Json.Int(info["id"], 0));
            int id = Json.Int(pattern["id"], 0);
            if (!team.BoughtPatternIds.Contains(id) && Json.Int(pattern["cost"], 0) != 0)
                throw new RpcException("The kit pattern " + id + " is not bought");

            team.FormPatternId = id;
            team.PrimaryColor = Json.Text(form["primaryColor"]) ?? team.PrimaryColor;
            team.PatternColor = Json.Text(form["patternColor"]) ?? team.PatternColor;
            return new JsonObject();
        }

        private static JsonObject RequireFormPattern(RpcContext context, int id)
        {
            return Catalog.RequireById(context.State.Catalog.FormPatterns, "id", id, "Unknown kit pattern " + id);
        }

        #endregion Kit

        #region Players

        /// <summary>
        /// get-player-info {playerId, token}: DetailedPlayerInfo, the player's career figures
        /// (matches, runs and wickets kept; the rest 0).
        /// </summary>
        private JsonObject GetPlayerInfo(RpcContext context)
        {
            context.RequireUser();
            PlayerRecord player = context.State.FindPlayer(context.ParamInt("playerId", 0));
            if (player == null)
                throw new RpcException("Unknown player");

            var data = new JsonObject { ["matches"] = player.Matches, ["innings"] = player.Matches, ["highestScore"] = player.Runs, ["wickets"] = player.Wickets };
            foreach (string key in new[] { "notOuts", "strikeRate", "centuries", "halfCenturies", "overs", "maidens", "bowlingRuns", "economyRate", "noBall", "wides", "catches", "runOuts", "stumpings" })
                data[key] = 0;
            return data;
        }

        #endregion Players

        #region Profile

        /// <summary>
        /// choose-avatar {avatarId, token}: the avatar becomes the user's picture; one not bought
        /// is bought first (its cost in coins).
        /// </summary>
        private JsonObject ChooseAvatar(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            JsonObject avatar = RequireAvatar(context, context.ParamInt("avatarId", 0));
            int id = Json.Int(avatar["avatarId"], 0);
            if (!user.BoughtAvatarIds.Contains(id))
            {
                Pay(context, user, Json.Int(avatar["cost"], 0), 0);
                user.BoughtAvatarIds.Add(id);
            }

            user.Logo = Json.Text(avatar["image"]);
            return new JsonObject();
        }

        /// <summary>get-avatar-info {avatarId, token}: {"avatarConstructor":{"avatarInfo":{avatarId, url, cost, isDefault}}}.</summary>
        private JsonObject GetAvatarInfo(RpcContext context)
        {
            context.RequireUser();
            JsonObject avatar = RequireAvatar(context, context.ParamInt("avatarId", 0));
            JsonObject info = ReplyShapes.Avatar(context, avatar);
            info["url"] = Json.Clone(info["avatarUrl"]);
            return new JsonObject { ["avatarConstructor"] = new JsonObject { ["avatarInfo"] = info } };
        }

        /// <summary>
        /// save-avatar-info {avatarId, avatarInfo, frameInfo (UserFrameInfo), token}: the user's
        /// picture and frame, each owned.
        /// </summary>
        private JsonObject SaveAvatarInfo(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            JsonObject avatar = RequireAvatar(context, context.ParamInt("avatarId", 0));
            if (!user.BoughtAvatarIds.Contains(Json.Int(avatar["avatarId"], 0)) && Json.Int(avatar["cost"], 0) != 0)
                throw new RpcException("The avatar is not bought");

            var frameInfo = context.ParamJson("frameInfo") as JsonObject;
            JsonObject frame = frameInfo == null ? null : RequireOwnedFrame(context, user, Json.Int(frameInfo["frameId"], 0));
            user.Logo = Json.Text(avatar["image"]);
            user.FrameId = frame == null ? user.FrameId : Json.Int(frame["frameId"], 0);
            return new JsonObject();
        }

        /// <summary>buy-frame {frameId, token}: the frame, paid in banknotes, is owned and shown.</summary>
        private JsonObject BuyFrame(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            JsonObject frame = Catalog.RequireById(context.State.Catalog.Frames, "frameId", context.ParamInt("frameId", 0), "Unknown frame");
            if (ReplyShapes.OwnsFrame(user, frame))
                throw new RpcException("The frame is already bought");

            Pay(context, user, 0, Json.Int(frame["cost"], 0));
            user.BoughtFrameIds.Add(Json.Int(frame["frameId"], 0));
            user.FrameId = Json.Int(frame["frameId"], 0);
            return new JsonObject();
        }

        /// <summary>save-frame {userAvatarFrameId (the bought id: the frame id), token}: the owned frame is shown.</summary>
        private JsonObject SaveFrame(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            user.FrameId = Json.Int(RequireOwnedFrame(context, user, context.ParamInt("userAvatarFrameId", 0))["frameId"], 0);
            return new JsonObject();
        }

        /// <summary>change-user-name {displayName, token}: refused when empty or unchanged.</summary>
        private JsonObject ChangeUserName(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            string name = (context.Param("displayName") ?? string.Empty).Trim();
            if (name.Length == 0)
                throw new RpcException("The name is empty");
            if (name == user.DisplayName)
                throw new RpcException("The name is unchanged");

            user.DisplayName = name;
            return new JsonObject();
        }

        /// <summary>
        /// collect-achievement-reward {achievementId, token}: the reward of the first level reached
        /// and not collected goes to the balance; refused when there is none.
        /// </summary>
        private JsonObject CollectAchievementReward(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            int id = context.ParamInt("achievementId", 0);
            JsonObject achievement = Catalog.RequireById(context.State.Catalog.Achievements, "id", id, "Unknown achievement");

            int collected;
            user.AchievementRewardsCollected.TryGetValue(id, out collected);
            if (ReplyShapes.AchievementLevel(user, achievement) <= collected)
                throw new RpcException("No reward to collect");

            var level = (achievement["levels"] as JsonArray)[collected] as JsonObject;
            int amount = Json.Int(level["rewardAmount"], 0);
            if (Json.Text(level["rewardType"]) == "HardCurrency")
                user.Boosters += amount;
            else
                user.Coins += amount;
            user.AchievementRewardsCollected[id] = collected + 1;
            PushBalance(context, user);
            return new JsonObject();
        }

        private static JsonObject RequireAvatar(RpcContext context, int id)
        {
            JsonObject avatar = Catalog.RequireById(context.State.Catalog.Avatars, "avatarId", id, "Unknown avatar");
            return avatar;
        }

        private static JsonObject RequireOwnedFrame(RpcContext context, UserRecord user, int id)
        {
            JsonObject frame = Catalog.FindById(context.State.Catalog.Frames, "frameId", id);
            if (frame == null || !ReplyShapes.OwnsFrame(user, frame))
                throw new RpcException("The frame is not bought");
            return frame;
        }

        #endregion Profile

        /// <summary>The call's parameter as a JSON object; refused when it is none.</summary>
        private static JsonObject RequireObject(RpcContext context, string key)
        {
            var value = context.ParamJson(key) as JsonObject;
            if (value == null)
                throw new RpcException("No " + key);
            return value;
        }

        /// <summary>The costs of the colours chosen that differ from the saved ones, by the colour list's prices.</summary>
        private static int ChangedColorsCost(string primary, string pattern, string savedPrimary, string savedPattern, IEnumerable<JsonNode> colors)
        {
            int cost = 0;
            foreach (JsonNode color in colors ?? new JsonArray())
            {
                string name = Json.Text(color["name"]);
                if (string.Equals(name, primary, StringComparison.OrdinalIgnoreCase) && !string.Equals(primary, savedPrimary, StringComparison.OrdinalIgnoreCase))
                    cost += Json.Int(color["cost"], 0);
                if (string.Equals(name, pattern, StringComparison.OrdinalIgnoreCase) && !string.Equals(pattern, savedPattern, StringComparison.OrdinalIgnoreCase))
                    cost += Json.Int(color["cost"], 0);
            }

            return cost;
        }

        /// <summary>
        /// Takes the coins and banknotes off the balance (refused when it is short of either) and
        /// pushes the new balance.
        /// </summary>
        private static void Pay(RpcContext context, UserRecord user, int coins, int banknotes)
        {
            if (coins > user.Coins || banknotes > user.Boosters)
                throw new RpcException("Not enough money");
            user.Coins -= coins;
            user.Boosters -= banknotes;
            PushBalance(context, user);
        }
    }
}
