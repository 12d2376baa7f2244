// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The buildings' names and upgrades: an upgrade pays upgradeCost (coins) and takes
    /// upgradeSecondsPerLevel × level seconds (buildings.json); a boost pays boostCost
    /// (boosters) and ends it now; when it ends stadium_building_upgraded is pushed; applying a
    /// finished upgrade raises the level.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>save-stadium-info {name, description, token}: {"buildingInfo", "stadiumInfo"} as get-stadium-info.</summary>
        private JsonObject SaveStadiumInfo(RpcContext context)
        {
            SaveBuildingName(context, BuildingTypes.Stadium);
            return GetStadiumInfo(context);
        }

        /// <summary>save-hospital-info {name, description, token}: {"buildingInfo"}.</summary>
        private JsonObject SaveHospitalInfo(RpcContext context)
        {
            return SaveBuildingName(context, BuildingTypes.Hospital);
        }

        /// <summary>save-training-info {name, description, token}: {"buildingInfo"} of the training camp.</summary>
        private JsonObject SaveTrainingInfo(RpcContext context)
        {
            return SaveBuildingName(context, BuildingTypes.TrainingCamp);
        }

        /// <summary>upgrade-stadium {token}: {"buildingInfo", "sharePopupInfo"} with the upgrade running.</summary>
        private JsonObject UpgradeStadium(RpcContext context)
        {
            return UpgradeBuilding(context, BuildingTypes.Stadium);
        }

        private JsonObject UpgradeHospital(RpcContext context)
        {
            return UpgradeBuilding(context, BuildingTypes.Hospital);
        }

        private JsonObject UpgradeTraining(RpcContext context)
        {
            return UpgradeBuilding(context, BuildingTypes.TrainingCamp);
        }

        /// <summary>boost-building-upgrade {type (main, hospital, training_camp), token}: a running upgrade pays the boost and ends now; {}.</summary>
        private JsonObject BoostBuildingUpgrade(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            string type = SectionType(context);
            BuildingRecord building = context.State.Building(team, type);
            if (!(building.UpgradeEnd > building.UpgradeStart))
                throw new RpcException("No upgrade is running");
            if (building.UpgradeEnd <= DateTime.UtcNow)
                throw new RpcException("The upgrade is already finished");

            Pay(context, 0, Json.Int(ReplyShapes.Building(context, team, type)["boostCost"], 0));
            building.UpgradeEnd = DateTime.UtcNow;
            _server.PushEvent(team.UserId.ToString(), cNotifications, "stadium_building_upgraded", UpgradedEvent(context, team, type));
            return null;
        }

        /// <summary>apply-building-upgrade {type, token}: a finished upgrade raises the level; {"buildingInfo", "sharePopupInfo"}.</summary>
        private JsonObject ApplyBuildingUpgrade(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            string type = SectionType(context);
            BuildingRecord building = context.State.Building(team, type);
            if (!(building.UpgradeEnd > building.UpgradeStart) || building.UpgradeEnd > DateTime.UtcNow)
                throw new RpcException("The upgrade is not finished");

            building.Level++;
            building.UpgradeStart = building.UpgradeEnd = DateTime.MinValue;
            JsonObject info = ReplyShapes.Building(context, team, type);
            return new JsonObject
            {
                ["buildingInfo"] = info,
                ["sharePopupInfo"] = ReplyShapes.SharePopup(context, "Upgrade complete", Json.Text(info["name"]) + " is now level " + building.Level, type + "-" + building.Level + ".png"),
            };
        }

        private static JsonObject SaveBuildingName(RpcContext context, string type)
        {
            TeamRecord team = RequireTeam(context);
            string name = (context.Param("name") ?? string.Empty).Trim();
            if (name.Length == 0)
                throw new RpcException("Empty name");

            BuildingRecord building = context.State.Building(team, type);
            building.Name = name;
            building.Description = context.Param("description") ?? building.Description;
            return new JsonObject { ["buildingInfo"] = ReplyShapes.Building(context, team, type) };
        }

        private JsonObject UpgradeBuilding(RpcContext context, string type)
        {
            TeamRecord team = RequireTeam(context);
            BuildingRecord building = context.State.Building(team, type);
            if (building.UpgradeEnd > building.UpgradeStart)
                throw new RpcException("The building is already upgrading");

            JsonObject item = context.State.Catalog.FindBuilding(type) ?? new JsonObject();
            Pay(context, Json.Int(ReplyShapes.Building(context, team, type)["upgradeCost"], 0), 0);
            building.UpgradeStart = DateTime.UtcNow;
            building.UpgradeEnd = building.UpgradeStart.AddSeconds(Json.Int(item["upgradeSecondsPerLevel"], 0) * building.Level);
            DateTime ends = building.UpgradeEnd;
            At(ends, () => building.UpgradeEnd == ends, team.UserId, "stadium_building_upgraded", () => UpgradedEvent(context, team, type));

            JsonObject info = ReplyShapes.Building(context, team, type);
            return new JsonObject
            {
                ["buildingInfo"] = info,
                ["sharePopupInfo"] = ReplyShapes.SharePopup(context, "Upgrade started", Json.Text(info["name"]) + " is being upgraded", type + "-" + building.Level + ".png"),
            };
        }

        /// <summary>The event's data: {"buildingInfo"} named by the catalogue's name, by which the client tells the buildings apart.</summary>
        private static JsonObject UpgradedEvent(RpcContext context, TeamRecord team, string type)
        {
            JsonObject info = ReplyShapes.Building(context, team, type);
            info["name"] = Json.Text((context.State.Catalog.FindBuilding(type) ?? new JsonObject())["name"]) ?? type;
            return new JsonObject { ["buildingInfo"] = info };
        }

        /// <summary>The type param as the client's stadium screen sends it: "main" (or "stadium"), "hospital", "training_camp".</summary>
        private static string SectionType(RpcContext context)
        {
            string type = context.Param("type");
            if (type == "main")
                return BuildingTypes.Stadium;
            if (BuildingTypes.All.Contains(type))
                return type;
            throw new RpcException("Unknown building");
        }
    }
}
