/*
 * Sends match-setup requests: match info for a rival team, fielding strategies, and the per-match
 * strategy, bowlers and batting order, read and written by the current match id. Only the fielding
 * strategies are cached, on the root, with a one-day limit; the per-match getters pass their
 * callbacks straight to SendRequest. SaveMatchStrategy writes the new id into the root's
 * SelectedFielderStrategy, so a later cached UpdateFieldingStrategies reports it. Every call that
 * uses the match id reads DataControllerRoot.Match.CurrentMatchData, which must be set first.
 */
using CricketManager.Game;
using System;
using System.Collections;
using SimpleJSON;
using static CricketManager.Game.ServerApiData;

namespace CricketManager.Game
{
	public class GameSetupData : DataControllerSection, IGameSetupData
	{
		#region Config
		/// <summary>
		/// One day, used only by UpdateFieldingStrategies.
		/// </summary>
		private readonly TimeSpan _updateRate = new TimeSpan(1, 0, 0, 0);
		#endregion

		#region Constructor
		public GameSetupData(UserGameDataController controllerBase, IServerApi serverApi) :
												base(controllerBase, serverApi)
		{
		} 
		#endregion

		#region Getters
		public void InitMatchInfo(int rivalTeamId = 0,
								  Action<InitMatchInfo> onDataUpdated = null,
								  Action<RequestErrorData> onRequestFailed = null)
		{
			// rivalTeamId defaults to 0 and is sent as its string form; nothing from the response
			// is stored.
			var rivalTeamIdArg = new ServerApiArgument("rivalTeamId", rivalTeamId.ToString());

			Action<InitMatchInfo> successCallback = info =>
			{
				DataControllerRoot.ProcessCallback(onDataUpdated, info);
			};

			SendRequest(successCallback, onRequestFailed, rivalTeamIdArg);
		}

        public void UpdateFieldingStrategies(Action<FieldingStrategy> onDataUpdated = null,
                                           Action<RequestErrorData> onRequestFailed = null)
        {
            TimeSpan localElapsedTime = DataControllerRoot.DateTimeDifference(typeof(FieldingStrategy),
                                                                              "strategies");

            // A cache hit needs the strategy list and the selected strategy both present, plus an
            // elapsed time under one day; if any one is missing, the data is refetched.
            if (DataControllerRoot.FieldingStrategies != null &&
                DataControllerRoot.SelectedFielderStrategy != null &&
                localElapsedTime < _updateRate)
            {
                // Builds the response from the root's state, so it reflects any id set by
                // SaveMatchStrategy since the last fetch.
                var result = new FieldingStrategy()
                {
                    SelectedFielderStrategyId = DataControllerRoot.SelectedFielderStrategy.StrategyId,
                    FieldingStrategies = DataControllerRoot.FieldingStrategies
                };

                DataControllerRoot.ProcessCallback(onDataUpdated, result);
                return;
            }

            Action<FieldingStrategy> successCallback = strategy =>
            {
                DataControllerRoot.FieldingStrategies = strategy.FieldingStrategies;

                // Replaces the selected-strategy object with a new one holding only the returned
                // id.
                DataControllerRoot.SelectedFielderStrategy = 
                    new SelectedFielderStrategyInfo() { StrategyId = strategy.SelectedFielderStrategyId };

                DataControllerRoot.ProcessCallback(onDataUpdated, strategy);
            };

            SendRequest(successCallback, onRequestFailed);
        }

		public void GetMatchStrategy(Action<GetMatchStrategy> onDataUpdated = null,
									 Action<RequestErrorData> onRequestFailed = null)
		{
			// A null CurrentMatchData throws here before any request is sent.
			var matchIdArg = new ServerApiArgument("matchId",
												   Convert.ToString(DataControllerRoot.Match.CurrentMatchData.MatchId));

			SendRequest(onDataUpdated, onRequestFailed, matchIdArg);
		}

		public void GetMatchBowlers(Action<GetMatchBowlers> onDataUpdated = null,
									Action<RequestErrorData> onRequestFailed = null)
		{
			var matchIdArg = new ServerApiArgument("matchId",
												   Convert.ToString(DataControllerRoot.Match.CurrentMatchData.MatchId));

			SendRequest(onDataUpdated, onRequestFailed, matchIdArg);
		}

		public void GetMatchBatsmenOrder(Action<GetMatchBatsmenOrder> onDataUpdated = null,
									     Action<RequestErrorData> onRequestFailed = null)
		{
			var matchIdArg = new ServerApiArgument("matchId",
												   Convert.ToString(DataControllerRoot.Match.CurrentMatchData.MatchId));

			SendRequest(onDataUpdated, onRequestFailed, matchIdArg);
		}
		#endregion

		#region Setters
		public void SaveMatchBatsmenOrder(TacticsItem[] batsmenOrder,
										  Action onDataUpdated = null,
										  Action<RequestErrorData> onRequestFailed = null)
		{
            // Neither match save touches any cache; the success callback runs after the
            // coroutine's request completes.
            DataControllerRoot.Behaviour.StartCoroutine(ProcessSaveMatchBatsmenOrder(batsmenOrder, onDataUpdated, onRequestFailed));
		}

		public void SaveMatchBowlers(TacticsItem[] bowlers,
									 Action onDataUpdated = null,
									 Action<RequestErrorData> onRequestFailed = null)
		{
            DataControllerRoot.Behaviour.StartCoroutine(ProcessSaveMatchBowlers(bowlers, onDataUpdated, onRequestFailed));
		}

		public void ChangeBowler(int playerId,
							     int nextOver,
							     Action<ChangeBowler> onDataUpdated = null,
							     Action<RequestErrorData> onRequestFailed = null)
		{
			var playerIdArg = new ServerApiArgument("playerId", Convert.ToString(playerId));
			// The over number is sent under the key "over".
			var nextOverArg = new ServerApiArgument("over", Convert.ToString(nextOver));
			var matchIdArg = new ServerApiArgument("matchId",
												   Convert.ToString(DataControllerRoot.Match.CurrentMatchData.MatchId));

			SendRequest(onDataUpdated, onRequestFailed, playerIdArg, nextOverArg, matchIdArg);
		}

		public void SaveMatchStrategy(int tacticsId,
									  Action<SaveGameTactics> onDataUpdated = null,
									  Action<RequestErrorData> onRequestFailed = null)
		{
			// Here matchId and strategyId are passed as raw values, while the other match calls
			// convert them to strings first.
			var matchIdArg = new ServerApiArgument("matchId", DataControllerRoot.Match.CurrentMatchData.MatchId);
			var strategyIdArg = new ServerApiArgument("strategyId", tacticsId);

			Action<SaveGameTactics> successCallback = tactics =>
			{
				// Creates the selection if it is missing, so the id can be stored even before
				// UpdateFieldingStrategies has run.
				if (DataControllerRoot.SelectedFielderStrategy == null)
				{
					DataControllerRoot.SelectedFielderStrategy = new SelectedFielderStrategyInfo();
				}

				// Uses the tacticsId argument, not the response. A later UpdateFieldingStrategies
				// cache hit therefore reports this id as selected, provided the strategy list is
				// loaded and under one day old.
				DataControllerRoot.SelectedFielderStrategy.StrategyId = tacticsId;

				DataControllerRoot.ProcessCallback(onDataUpdated, tactics);
			};

			SendRequest(successCallback, onRequestFailed, matchIdArg, strategyIdArg);
		} 
		#endregion

        #region Private Tools
        private IEnumerator ProcessSaveMatchBatsmenOrder(TacticsItem[] batsmenOrder,
                                           Action onDataUpdated = null,
                                           Action<RequestErrorData> onRequestFailed = null)
        {
            // The match id is read when the coroutine body starts, not when SaveMatchBatsmenOrder
            // is called.
            var request = ServerApi.SaveMatchBatsmenOrder(DataControllerRoot.Token, batsmenOrder, 
                                                      DataControllerRoot.Match.CurrentMatchData.MatchId);

            yield return request.Execute();

            if (request.IsCompetedSuccessfully)
            {
                DataControllerRoot.ProcessCallback(onDataUpdated);
                yield break;
            }

            // Reached only when the request did not complete successfully.
            DataControllerRoot.ProcessRequestError(request, onRequestFailed);
        }

        private IEnumerator ProcessSaveMatchBowlers(TacticsItem[] bowlers,
                                  Action onDataUpdated = null,
                                  Action<RequestErrorData> onRequestFailed = null)
        {
            // Same flow as the batting-order save, using the bowlers endpoint.
            var request = ServerApi.SaveMatchBowlers(DataControllerRoot.Token, bowlers,
                                                     DataControllerRoot.Match.CurrentMatchData.MatchId);

            yield return request.Execute();

            if (request.IsCompetedSuccessfully)
            {
                DataControllerRoot.ProcessCallback(onDataUpdated);
                yield break;
            }

            DataControllerRoot.ProcessRequestError(request, onRequestFailed);
        } 
        #endregion 
	}
}
