/*
 * Fetches and caches the user's finance data from the server: balances, stadium info, daily and
 * season reports, sponsor contracts and player salary details. Read methods first check a cached
 * copy on the shared data controller and how long ago it was stored. A fresh enough copy goes
 * straight to the callback with no request; otherwise a request is sent, and its handler updates
 * the cache before calling back. For ticket prices, the write method drops the cached stadium data
 * and fetches it again.
 */
using System;
using System.Collections.Generic;

namespace CricketManager.Game
{
	public class UserFinance : DataControllerSection, IUserFinanceData
	{
		private readonly UserGameDataController _baseDataController;
		/// <summary>
		/// Cache lifetime for stadium info and the player list: one day.
		/// </summary>
		private readonly TimeSpan _updateRate = new TimeSpan(1, 0, 0, 0);
		/// <summary>
		/// Cache lifetime for daily and season reports: five minutes.
		/// </summary>
		private readonly TimeSpan _reportsUpdateRate = new TimeSpan(0, 0, 5, 0);

		public UserFinance(UserGameDataController controllerBase, IServerApi serverApi) : base(controllerBase, serverApi)
		{
			_baseDataController = controllerBase;
		}

		/// <summary>
		/// Filled by OnStadiumInfoUpdated when another user's stadium is fetched, meaning any
		/// userId other than -1; the user's own stadium goes to DataControllerRoot instead.
		/// </summary>
		public FinanceStadiumData NonUserStadiumInfo { get; set; }
		/// <summary>
		/// Set from each successful ConfirmContract response; null until the first one.
		/// </summary>
		public SharePopupInfo ConfirmedContractSharePopupInfo { get; private set; }

		/// <summary>
		/// Always sends a request, with no cache check. The received balances replace
		/// DataControllerRoot.UserFinances before the callback runs.
		/// </summary>
		public void UpdateUserFinance(Action<ServerApiData.Finance> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
		{
			Action<ServerApiData.Finance> onFinanceReceived = finance =>
			{
				DataControllerRoot.UserFinances = finance.UserFinances;
				DataControllerRoot.ProcessCallback(onDataUpdated, finance);
			};

			SendRequest<ServerApiData.Finance>(onFinanceReceived, onRequestFailed, new IServerApiArgument[0]);
		}

		public void GetStadiumInfo(int userId = -1, Action<ServerApiData.GetFinanceStadiumInfo> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
		{
			TimeSpan timeSinceUpdate = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetFinanceStadiumInfo), "FinanceStadiumInfo");

			// Only the user's own stadium (userId -1) is served from cache, and only when data
			// exists and was stored less than a day ago. Example: stored 3 hours ago, the callback
			// gets the cached data and no request is sent.
			if (DataControllerRoot.FinanceStadiumData != null && timeSinceUpdate < _updateRate && userId == -1)
			{
				var stadiumInfo = new ServerApiData.GetFinanceStadiumInfo();
				stadiumInfo.StadiumData = DataControllerRoot.FinanceStadiumData;

				DataControllerRoot.ProcessCallback(onDataUpdated, stadiumInfo);
			}
			else
			{
				Action<ServerApiData.GetFinanceStadiumInfo> onInfoReceived = info => OnStadiumInfoUpdated(info, onDataUpdated, userId);

				// -1 is sent as an empty userId value; any other id is sent as its decimal string,
				// so 42 becomes "42".
				string userIdValue = userId == -1 ? string.Empty : Convert.ToString(userId);
				IServerApiArgument userIdArgument = new ServerApiArgument("userId", userIdValue);

				SendRequest<ServerApiData.GetFinanceStadiumInfo>(true, onInfoReceived, onRequestFailed, new IServerApiArgument[] { userIdArgument });
			}
		}

		public void GetDailyReport(Action<ServerApiData.GetDailyReport> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null, bool forced = false)
		{
			TimeSpan timeSinceUpdate = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetDailyReport), "dailyReport");

			// forced skips the cache. A report stored 2 minutes ago is reused; one stored 6
			// minutes ago is fetched again.
			if (DataControllerRoot.FinanceDailyReport != null && timeSinceUpdate < _reportsUpdateRate && !forced)
			{
				var report = new ServerApiData.GetDailyReport();
				report.ReportData = DataControllerRoot.FinanceDailyReport;

				DataControllerRoot.ProcessCallback(onDataUpdated, report);
			}
			else
			{
				Action<ServerApiData.GetDailyReport> onReportReceived = report =>
				{
					// The report is cached and the callback runs first. InsertDataIntoTable is
					// then called with the same type and key that DateTimeDifference reads above.
					DataControllerRoot.FinanceDailyReport = report.ReportData;
					DataControllerRoot.ProcessCallback(onDataUpdated, report);
					DataControllerRoot.InsertDataIntoTable(typeof(ServerApiData.GetDailyReport), string.Empty, "dailyReport");
				};

				SendRequest<ServerApiData.GetDailyReport>(true, onReportReceived, onRequestFailed, new IServerApiArgument[0]);
			}
		}

		public void GetSeasonReport(Action<ServerApiData.GetSeasonReport> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
		{
			TimeSpan timeSinceUpdate = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetSeasonReport), "seasonReport");

			// Same five-minute cache as the daily report, with no parameter to force a refresh.
			if (DataControllerRoot.FinanceSeasonReport != null && timeSinceUpdate < _reportsUpdateRate)
			{
				var report = new ServerApiData.GetSeasonReport();
				report.ReportData = DataControllerRoot.FinanceSeasonReport;

				DataControllerRoot.ProcessCallback(onDataUpdated, report);
			}
			else
			{
				Action<ServerApiData.GetSeasonReport> onReportReceived = report =>
				{
					DataControllerRoot.FinanceSeasonReport = report.ReportData;
					DataControllerRoot.ProcessCallback(onDataUpdated, report);
					DataControllerRoot.InsertDataIntoTable(typeof(ServerApiData.GetSeasonReport), string.Empty, "seasonReport");
				};

				SendRequest<ServerApiData.GetSeasonReport>(true, onReportReceived, onRequestFailed, new IServerApiArgument[0]);
			}
		}

		public void GetFinanceContracts(Action<ServerApiData.GetContracts> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
		{
			// Raw contracts are stored and AvailableContracts is rebuilt before the callback, so
			// the callback can read the converted list.
			Action<ServerApiData.GetContracts> onContractsReceived = info =>
			{
				DataControllerRoot.FinanceContracts = info.Contracts;
				UpdateContractsInfo(null);
				DataControllerRoot.ProcessCallback(onDataUpdated, info);
			};

			SendRequest<ServerApiData.GetContracts>(onContractsReceived, onRequestFailed, new IServerApiArgument[0]);
		}

		public void ConfirmContract(int contractId, Action<ServerApiData.ConfirmContract> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
		{
			Action<ServerApiData.ConfirmContract> onContractConfirmed = contract =>
			{
				ConfirmedContractSharePopupInfo = contract.SharePopupInfo;
				DataControllerRoot.ProcessCallback(onDataUpdated, contract);
			};

			IServerApiArgument idArgument = new ServerApiArgument("id", contractId.ToString());

			SendRequest<ServerApiData.ConfirmContract>(onContractConfirmed, onRequestFailed, new IServerApiArgument[] { idArgument });
		}

		public void DeclineContract(int contractId, Action<ServerApiData.DeclineContract> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
		{
			IServerApiArgument idArgument = new ServerApiArgument("id", contractId.ToString());

			// The caller's callback is passed straight through; no cached contract data changes
			// here.
			SendRequest<ServerApiData.DeclineContract>(onDataUpdated, onRequestFailed, new IServerApiArgument[] { idArgument });
		}

		public void GetFinancePlayers(Action<ServerApiData.GetFinancePlayers> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null, bool overwrite = false)
		{
			TimeSpan timeSinceUpdate = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetFinancePlayers), "financePlayers");

			// overwrite forces a request. Unlike the report methods, this method stores the
			// received list without calling InsertDataIntoTable.
			if (DataControllerRoot.FinancePlayers != null && !overwrite && timeSinceUpdate < _updateRate)
			{
				var players = new ServerApiData.GetFinancePlayers();
				players.FinancePlayers = DataControllerRoot.FinancePlayers;

				DataControllerRoot.ProcessCallback(onDataUpdated, players);
			}
			else
			{
				Action<ServerApiData.GetFinancePlayers> onPlayersReceived = players =>
				{
					DataControllerRoot.FinancePlayers = players.FinancePlayers;
					DataControllerRoot.ProcessCallback(onDataUpdated, players);
				};

				SendRequest<ServerApiData.GetFinancePlayers>(onPlayersReceived, onRequestFailed, new IServerApiArgument[0]);
			}
		}

		public void GetFinancePlayerInfo(int playerId, Action<ServerApiData.GetFinancePlayerInfo> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
		{
			bool isCached = false;

			// A cached player counts only when its id matches and IsUpdateRequired is false. On a
			// hit the callback runs immediately and no request is made.
			if (DataControllerRoot.UserPlayers != null)
			{
				foreach (PlayerInfo player in DataControllerRoot.UserPlayers)
				{
					if (player.PlayerId == playerId && !player.IsUpdateRequired)
					{
						var playerInfo = new ServerApiData.GetFinancePlayerInfo();
						playerInfo.FinancePlayerInfo = player;

						DataControllerRoot.FinancePlayerInfo = player;
						DataControllerRoot.ProcessCallback(onDataUpdated, playerInfo);

						isCached = true;
						break;
					}
				}
			}

			if (!isCached)
			{
				Action<ServerApiData.GetFinancePlayerInfo> onInfoReceived = responce => OnPlayerInfoUpdated(responce, onDataUpdated);
				IServerApiArgument playerIdArgument = new ServerApiArgument("playerId", playerId.ToString());

				// On a cache miss, ProcessRequest runs as a coroutine on the base controller's
				// Behaviour directly, rather than through SendRequest.
				_baseDataController.Behaviour.StartCoroutine(_baseDataController.ProcessRequest<ServerApiData.GetFinancePlayerInfo>(true, onInfoReceived, onRequestFailed, new IServerApiArgument[] { playerIdArgument }));
			}
		}

		public void ChangePlayerSalary(int playerId, int playerSalary, Action<ServerApiData.ChangePlayerSalary> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
		{
			IServerApiArgument playerIdArgument = new ServerApiArgument("playerId", Convert.ToString(playerId));
			IServerApiArgument salaryArgument = new ServerApiArgument("salary", Convert.ToString(playerSalary));

			// OnPlayerSalaryChanged only forwards the response; cached player data is left
			// unchanged.
			Action<ServerApiData.ChangePlayerSalary> onSalaryChanged = info => OnPlayerSalaryChanged(info, onDataUpdated, playerId, playerSalary);

			SendRequest<ServerApiData.ChangePlayerSalary>(onSalaryChanged, onRequestFailed, new IServerApiArgument[] { playerIdArgument, salaryArgument });
		}

		public void ChangeStadiumTicketPrice(int ticketCost, Action<ServerApiData.ChangeTicketPrice> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
		{
			Action<ServerApiData.ChangeTicketPrice> onPriceChanged = ticket =>
			{
				// Clearing the cache makes the next GetStadiumInfo call fail its cache check and
				// send a request. That call gets no callbacks, so the caller's onDataUpdated
				// receives only the ticket response.
				DataControllerRoot.FinanceStadiumData = null;
				GetStadiumInfo(-1, null, null);
				DataControllerRoot.ProcessCallback(onDataUpdated, ticket);
			};

			IServerApiArgument costArgument = new ServerApiArgument("cost", Convert.ToString(ticketCost));

			// Cached stadium data is dropped before sending, so it is null while the change is
			// pending, and it stays null if the request fails.
			DataControllerRoot.FinanceStadiumData = null;

			SendRequest<ServerApiData.ChangeTicketPrice>(onPriceChanged, onRequestFailed, new IServerApiArgument[] { costArgument });
		}

		/// <summary>
		/// Builds one ContractInfo per FinanceContracts entry, in the same order, and replaces
		/// AvailableContracts as a whole. FinanceContracts must already be set when this runs.
		/// </summary>
		private void UpdateContractsInfo(Action callback = null)
		{
			var contracts = new List<ContractInfo>();

			for (int i = 0; i < DataControllerRoot.FinanceContracts.Length; i++)
			{
				contracts.Add(CreateContractInfo(DataControllerRoot.FinanceContracts[i]));
			}

			DataControllerRoot.AvailableContracts = contracts.ToArray();
			DataControllerRoot.ProcessCallback(callback);
		}

		/// <summary>
		/// Copies four fields: IsSigned becomes Purchased and Name becomes SponsorName.
		/// </summary>
		private ContractInfo CreateContractInfo(FinanceContractItem contractItem)
		{
			var contractInfo = new ContractInfo();
			contractInfo.Description = contractItem.Description;
			contractInfo.Purchased = contractItem.IsSigned;
			contractInfo.SponsorName = contractItem.Name;
			contractInfo.IsLocked = contractItem.IsLocked;

			return contractInfo;
		}

		private void OnStadiumInfoUpdated(ServerApiData.GetFinanceStadiumInfo stadiumInfo, Action<ServerApiData.GetFinanceStadiumInfo> onDataUpdated, int userId = -1)
		{
			// -1 means the user's own stadium, which updates the shared cache; any other id is
			// kept apart in NonUserStadiumInfo.
			if (userId == -1)
			{
				DataControllerRoot.FinanceStadiumData = stadiumInfo.StadiumData;
			}
			else
			{
				NonUserStadiumInfo = stadiumInfo.StadiumData;
			}

			// Called in both branches with the same type and key that GetStadiumInfo passes to
			// DateTimeDifference.
			DataControllerRoot.InsertDataIntoTable(typeof(ServerApiData.GetFinanceStadiumInfo), string.Empty, "FinanceStadiumInfo");
			DataControllerRoot.ProcessCallback(onDataUpdated, stadiumInfo);
		}

		private void OnPlayerInfoUpdated(ServerApiData.GetFinancePlayerInfo playerInfo, Action<ServerApiData.GetFinancePlayerInfo> onDataUpdated)
		{
			// Builds the skills container from the response's trained and available skill indexes
			// and the controller's available skills before the player is stored.
			playerInfo.FinancePlayerInfo.Skills = new PlayerSkillsContainer(playerInfo.FinancePlayerInfo.TrainedSkillIndexes, playerInfo.FinancePlayerInfo.AvailableSkillIndexes, DataControllerRoot.AvailableSkills);
			_baseDataController.FinancePlayerInfo = playerInfo.FinancePlayerInfo;

			int playerId = playerInfo.FinancePlayerInfo.PlayerId;

			// Replaces the matching cached player and clears its update flag, so later lookups are
			// served from the cache. UserPlayers may be null here, in which case nothing is replaced.
			for (int i = 0; _baseDataController.UserPlayers != null && i < _baseDataController.UserPlayers.Length; i++)
			{
				if (_baseDataController.UserPlayers[i].PlayerId == playerId)
				{
					_baseDataController.UserPlayers[i] = playerInfo.FinancePlayerInfo;
					_baseDataController.UserPlayers[i].IsUpdateRequired = false;
					break;
				}
			}

			_baseDataController.ProcessCallback(onDataUpdated, playerInfo);
		}

		private void OnPlayerSalaryChanged(ServerApiData.ChangePlayerSalary salary, Action<ServerApiData.ChangePlayerSalary> onDataUpdated, int playerId, int playerSalary)
		{
			DataControllerRoot.ProcessCallback(onDataUpdated, salary);
		}
	}
}
