// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The team's buildings (stadium, hospital, training camp; buildings.json), its training
    /// grounds, and the finance figures that follow from the stadium and the squad.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>
        /// get-stadium-info {token}: {"buildingInfo": BuildingInfo, "stadiumInfo": {level,
        /// fansAmount (the capacity: fansPerLevel times the level)}}.
        /// </summary>
        private JsonObject GetStadiumInfo(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            BuildingRecord stadium = context.State.Building(team, BuildingTypes.Stadium);
            return new JsonObject
            {
                ["buildingInfo"] = ReplyShapes.Building(context, team, BuildingTypes.Stadium),
                ["stadiumInfo"] = new JsonObject
                {
                    ["level"] = stadium.Level,
                    ["fansAmount"] = StadiumCapacity(context, stadium),
                },
            };
        }

        /// <summary>get-hospital-info {token}: {"buildingInfo": BuildingInfo}.</summary>
        private JsonObject GetHospitalInfo(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            return new JsonObject { ["buildingInfo"] = ReplyShapes.Building(context, team, BuildingTypes.Hospital) };
        }

        /// <summary>get-training-info {token}: {"buildingInfo": BuildingInfo} of the training camp.</summary>
        private JsonObject GetTrainingInfo(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            return new JsonObject { ["buildingInfo"] = ReplyShapes.Building(context, team, BuildingTypes.TrainingCamp) };
        }

        /// <summary>get-training-slots {token}: {"trainingGrounds":[...]}, each busy with its training, or free or locked by the camp's level and the premium grounds bought.</summary>
        private JsonObject GetTrainingSlots(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            int campLevel = context.State.Building(team, BuildingTypes.TrainingCamp).Level;
            var grounds = new JsonArray();
            foreach (JsonObject ground in context.State.Catalog.TrainingGrounds)
                grounds.Add(ReplyShapes.TrainingSlot(context, team, campLevel, ground));
            return new JsonObject { ["trainingGrounds"] = grounds };
        }

        /// <summary>
        /// get-finance-stadium-info {userId (-1: own), token}: stadiumId (the team's id), name,
        /// level, ticketPrice, fansAmount (capacity), currentFansCount (the team's fans, at most
        /// the capacity), minTicketPrice, maxTicketPrice.
        /// </summary>
        private JsonObject GetFinanceStadiumInfo(RpcContext context)
        {
            UserRecord user = UserOfParam(context, "userId");
            TeamRecord team = context.State.FindTeamOfUser(user.UserId);
            if (team == null)
                throw new RpcException("The user has no team");

            BuildingRecord stadium = context.State.Building(team, BuildingTypes.Stadium);
            JsonObject building = ReplyShapes.Building(context, team, BuildingTypes.Stadium);
            int capacity = StadiumCapacity(context, stadium);
            JsonObject settings = context.State.Catalog.Stadium;
            return new JsonObject
            {
                ["stadiumId"] = team.TeamId,
                ["name"] = Json.Text(building["name"]),
                ["level"] = stadium.Level,
                ["ticketPrice"] = team.TicketPrice,
                ["fansAmount"] = capacity,
                ["currentFansCount"] = Math.Min(team.Fans, capacity),
                ["minTicketPrice"] = Json.Int(settings["minTicketPrice"], 1),
                ["maxTicketPrice"] = Json.Int(settings["maxTicketPrice"], 100),
            };
        }

        /// <summary>get-daily-report {token}: FinanceReportData of one day (FinanceReport below).</summary>
        private JsonObject GetDailyReport(RpcContext context)
        {
            return FinanceReport(context, 1);
        }

        /// <summary>get-season-report {token}: FinanceReportData of a season (daysPerSeason days of tournaments.json "finance").</summary>
        private JsonObject GetSeasonReport(RpcContext context)
        {
            return FinanceReport(context, Math.Max(1, Json.Int(context.State.Catalog.Finance["daysPerSeason"], 7)));
        }

        /// <summary>
        /// FinanceReportData: income (tickets: ticket price times the fans in the stadium;
        /// contracts: contractsPerDay) and outcome (team: the squad's salaries; stadium:
        /// upkeepPerLevel times the stadium's level), each item's total, the total, and the bank
        /// (the user's coins), over that many days.
        /// </summary>
        private static JsonObject FinanceReport(RpcContext context, int days)
        {
            UserRecord user = context.RequireUser();
            TeamRecord team = RequireTeam(context);
            JsonObject finance = context.State.Catalog.Finance;
            BuildingRecord stadium = context.State.Building(team, BuildingTypes.Stadium);

            int tickets = team.TicketPrice * Math.Min(team.Fans, StadiumCapacity(context, stadium)) * days;
            int contracts = Json.Int(finance["contractsPerDay"], 0) * days;
            int salaries = 0;
            foreach (PlayerRecord player in context.State.PlayersOfTeam(team.TeamId))
                salaries += player.Salary;
            salaries *= days;
            int upkeep = Json.Int(finance["upkeepPerLevel"], 0) * stadium.Level * days;

            return new JsonObject
            {
                ["income"] = ReportItem(0, tickets, contracts, 0, 0, 0),
                ["outcome"] = ReportItem(0, 0, 0, salaries, 0, upkeep),
                ["total"] = tickets + contracts - salaries - upkeep,
                ["bank"] = user.Coins,
            };
        }

        private static JsonObject ReportItem(int matches, int tickets, int contracts, int team, int transfers, int stadium)
        {
            return new JsonObject
            {
                ["matches"] = matches,
                ["tickets"] = tickets,
                ["contracts"] = contracts,
                ["team"] = team,
                ["transfers"] = transfers,
                ["stadium"] = stadium,
                ["total"] = matches + tickets + contracts + team + transfers + stadium,
            };
        }

        private static int StadiumCapacity(RpcContext context, BuildingRecord stadium)
        {
            return Json.Int(context.State.Catalog.Stadium["fansPerLevel"], 1000) * stadium.Level;
        }
    }
}
