/*
 * Caches the player's default strategy id, default bowlers and default batting order. A getter
 * returns its cached value when one is loaded and the root reports under one day elapsed for that
 * response type and key; otherwise it requests fresh data, stores it, then forwards it to the
 * caller. After a successful save, each save method clears the matching cache and calls its getter
 * with no callbacks, so the data is fetched again. The strategy save goes through SendRequest. The
 * bowler and batting-order saves run coroutines on the root's Behaviour that call ServerApi
 * directly with the root's token.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static CricketManager.Game.ServerApiData;

namespace CricketManager.Game
{
	public class DefaultSettingsData : DataControllerSection, IDefaultSettingsData
	{
		#region Config
		/// <summary>
		/// One day (days, hours, minutes, seconds); cached values reported older than this are
		/// fetched again.
		/// </summary>
		private readonly TimeSpan _updateRate = new TimeSpan(1, 0, 0, 0);
		#endregion

		#region Data
		/// <summary>
		/// -1 means "not loaded": GetDefaultStrategy treats it as a cache miss, and
		/// SaveDefaultStrategy resets to it to force a refetch.
		/// </summary>
		private int _defaultTacticsId = -1;

		public int DefaultStrategy { get { return _defaultTacticsId; } set { _defaultTacticsId = value; } }

		public TacticsItem[] DefaultBowlers { get; set; }
        public TacticsItem[] DefaultBatsmenOrder { get; set; }
		#endregion

		#region Constructor
		public DefaultSettingsData(UserGameDataController controllerBase, IServerApi serverApi) :
												base(controllerBase, serverApi)
		{
		} 
		#endregion

		#region Getters
		public void GetDefaultStrategy(
										 Action<GetDefaultStrategy> onDataUpdated = null,
										 Action<RequestErrorData> onRequestFailed = null)
		{
			TimeSpan localElapsedTime = DataControllerRoot.DateTimeDifference(typeof(GetDefaultStrategy), "strategyId");

			// A cache hit needs both a loaded id and an elapsed time under one day, e.g. id 5 with
			// 3 hours elapsed returns 5 with no request, while 25 hours elapsed sends a request.
			if (DefaultStrategy != -1 && localElapsedTime < _updateRate)
			{
                var result = new GetDefaultStrategy() { DefaultTacticsId = DefaultStrategy };
                DataControllerRoot.ProcessCallback(onDataUpdated, result);
				return;
			}

			// The cache is written before the caller's callback runs, so the callback can already
			// read the new DefaultStrategy; on failure the cache is left unchanged.
			Action<GetDefaultStrategy> successCallback = strategy =>
			{
				DefaultStrategy = strategy.DefaultTacticsId;
				DataControllerRoot.ProcessCallback(onDataUpdated, strategy);
			};

			SendRequest(successCallback, onRequestFailed);
		}

		public void GetDefaultBowlers(
								Action<GetDefaultBowlers> onDataUpdated = null,
								Action<RequestErrorData> onRequestFailed = null)
		{
            TimeSpan localElapsedTime = DataControllerRoot.DateTimeDifference(typeof(GetDefaultBowlers), "bowlingOrder");

            // Only null counts as "not loaded"; an empty array returned by the server is served
            // from cache like any other value.
            if (DefaultBowlers != null && localElapsedTime < _updateRate)
            {
                var t = DefaultBowlers;
                // The result wraps the cached array itself, not a copy, so a caller that changes
                // its elements changes the cache.
                var result = new GetDefaultBowlers() { DefaultBowlers = t };
                DataControllerRoot.ProcessCallback(onDataUpdated, result);
                return;
            }

            Action<GetDefaultBowlers> successCallback = bowlers =>
            {
                DefaultBowlers = bowlers.DefaultBowlers;
                DataControllerRoot.ProcessCallback(onDataUpdated, bowlers);
            };

			SendRequest(successCallback, onRequestFailed);
		}

        public void GetDefaultBatsmenOrder(
                        Action<GetDefaultBatsmenOrder> onDataUpdated = null,
                        Action<RequestErrorData> onRequestFailed = null)
        {
            TimeSpan localElapsedTime = DataControllerRoot.DateTimeDifference(typeof(GetDefaultBatsmenOrder), "battingOrder");

            // Same cache rule as the bowlers: a non-null array that is under one day old is
            // returned without a request.
            if (DefaultBatsmenOrder != null && localElapsedTime < _updateRate)
            {
                var t = DefaultBatsmenOrder;
                var result = new GetDefaultBatsmenOrder() { DefaultBatsmenOrder = t };
                DataControllerRoot.ProcessCallback(onDataUpdated, result);
                return;
            }

            Action<GetDefaultBatsmenOrder> successCallback = batsmanOrder =>
            {
                DefaultBatsmenOrder = batsmanOrder.DefaultBatsmenOrder;
                DataControllerRoot.ProcessCallback(onDataUpdated, batsmanOrder);
            };

            SendRequest(successCallback, onRequestFailed);
        }
		#endregion

		#region Setters
        public void SaveDefaultBatsmenOrder(TacticsItem[] batsmenOrder,
                                            Action onDataUpdated = null,
                                            Action<RequestErrorData> onRequestFailed = null)
        {
            Action successCallback = () =>
            {
                // Nulling the cache first makes the following getter skip its cache check and
                // refetch; that refetch has no callbacks, so onDataUpdated fires right after it
                // starts, not after it finishes.
                DefaultBatsmenOrder = null;
                GetDefaultBatsmenOrder();
                DataControllerRoot.ProcessCallback(onDataUpdated);
            }; 

            // Running the save as a coroutine means successCallback runs only after the request
            // has completed successfully.
            DataControllerRoot.Behaviour.StartCoroutine(ProcessSaveDefaultBatsmenOrder(batsmenOrder, successCallback, onRequestFailed));
        }

		public void SaveDefaultBowlers(TacticsItem[] bowlers,
									   Action onDataUpdated = null,
									   Action<RequestErrorData> onRequestFailed = null)
		{
			Action successCallback = () =>
			{
                // Same invalidate-then-refetch order as the batting-order save.
                DefaultBowlers = null;
				GetDefaultBowlers();
				DataControllerRoot.ProcessCallback(onDataUpdated);
			};

            DataControllerRoot.Behaviour.StartCoroutine(ProcessSaveDefaultBowlers(bowlers, successCallback, onRequestFailed));
		}

		public void SaveDefaultStrategy(int tacticsId,
									    Action<SaveDefaultTactics> onDataUpdated = null,
									    Action<RequestErrorData> onRequestFailed = null)
		{
			Action<SaveDefaultTactics> successCallback = defaultTactic =>
			{
                // Resetting to -1 forces GetDefaultStrategy to skip the cache and send a request
                // rather than return the old id.
                DefaultStrategy = -1;
				GetDefaultStrategy();
				DataControllerRoot.ProcessCallback(onDataUpdated, defaultTactic);
			};

			var strategyIdArg = new ServerApiArgument("strategyId", tacticsId);
			SendRequest(successCallback, onRequestFailed, strategyIdArg);
		} 
		#endregion

        #region Private Tools
        private IEnumerator ProcessSaveDefaultBatsmenOrder(TacticsItem[] batsmenOrder,
                                 Action onDataUpdated = null,
                                 Action<RequestErrorData> onRequestFailed = null)
        {
            // Calls ServerApi directly with the root's token instead of going through SendRequest.
            var request = ServerApi.SaveDefaultBatsmenOrder(DataControllerRoot.Token, batsmenOrder);

            yield return request.Execute();

            // On success only the callback runs; otherwise the request and the failure handler go
            // to ProcessRequestError.
            if (request.IsCompetedSuccessfully)
            {
                DataControllerRoot.ProcessCallback(onDataUpdated);
                yield break;
            }

            DataControllerRoot.ProcessRequestError(request, onRequestFailed);
        }

        private IEnumerator ProcessSaveDefaultBowlers(TacticsItem[] bowlers,
                                 Action onDataUpdated = null,
                                 Action<RequestErrorData> onRequestFailed = null)
        {
            // Same flow as the batting-order save coroutine, using the bowlers endpoint.
            var request = ServerApi.SaveDefaultBowlers(DataControllerRoot.Token, bowlers);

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
