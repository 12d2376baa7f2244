/*
 * Holds the current match state and the list of matches seen this session. It also sends the
 * requests to quit a match and to fetch a key moment or a match-log result; both fetches store
 * ThrowBallResult on the root before forwarding. AddMatchData keeps the list unique by MatchId and
 * makes the first initialized match current when none is set. GetMatchDataById creates and
 * registers a new entry for an unknown id. MatchIsActive is true only when the found entry is the
 * very object held in CurrentMatchData.
 */
using System;
using CricketManager.Game;
using static CricketManager.Game.ServerApiData;
using System.Collections.Generic;

namespace CricketManager.Game
{
	public class MatchData : DataControllerSection, IMatchData 
	{
		#region Data
		public bool IsMatchHost { get; set; }
        public int RivalTeamId { get; set; }
		public int LastMatchId { get; set; }
        public InitializedMatchData CurrentMatchData { get; set; }
        public List<InitializedMatchData> CurrentSessionMatches { get; set; }

        public bool IsMatchStarted { get; set; }
        #endregion

		#region Constructor
		public MatchData(UserGameDataController controllerBase, IServerApi serverApi) :
								                       base(controllerBase, serverApi)
		{
		} 
        #endregion

        #region Setters
        public void QuitFromMatch(Action<QuitFromMatch> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
        	// CurrentMatchData must be set, or this throws before the request is sent.
        	var matchIdArg = new ServerApiArgument("matchId", Convert.ToString(CurrentMatchData.MatchId));

            SendRequest(onDataUpdated, onRequestFailed, matchIdArg);
        }

        public void GetMatchKeyMoment(int keyMomentId, Action<MatchKeyMoment> onDataUpdated, Action<RequestErrorData> onRequestFailed = null)
        {
            Action<MatchKeyMoment> successCallback = moment =>
            {
                // Stored on the root before the callback, so the handler can read the result from
                // there as well.
                DataControllerRoot.ThrowBallResult = moment.ThrowBallResult;
                DataControllerRoot.ProcessCallback(onDataUpdated, moment);
            };

            var keyMomentIdArg = new ServerApiArgument("matchKeyMomentId", keyMomentId.ToString());

            SendRequest(successCallback, onRequestFailed, keyMomentIdArg);
        }

        public void GetMatchLogResult(int matchLogId, Action<GetMatchLogResult> onDataUpdated, Action<RequestErrorData> onRequestFailed = null)
        {
            Action<GetMatchLogResult> successCallback = moment =>
            {
                DataControllerRoot.ThrowBallResult = moment.ThrowBallResult;
                DataControllerRoot.ProcessCallback(onDataUpdated, moment);
            };

            var matchLogIdIdArg = new ServerApiArgument("matchLogId", matchLogId.ToString());

            SendRequest(successCallback, onRequestFailed, matchLogIdIdArg);
        }
        #endregion
        #region Getters
        public bool MatchIsActive(int matchId)
        {
            // Creates the list lazily, so CurrentSessionMatches is non-null after any of these
            // lookups.
            CurrentSessionMatches = CurrentSessionMatches ?? new List<InitializedMatchData>();

            InitializedMatchData matchData = null;

            // The loop does not stop at the first match; the last entry with this id wins, though
            // AddMatchData keeps ids unique.
            foreach(var item in CurrentSessionMatches)
            {
                if(item.MatchId == matchId)
                {
                    matchData = item;
                }
            }

            if(matchData == null)
            {
                return false;
            }

            // Compares references, so a different object with the same MatchId as the current
            // match returns false.
            return matchData == CurrentMatchData;
        }

        public InitializedMatchData GetMatchDataById(int matchId)
        {
            CurrentSessionMatches = CurrentSessionMatches ?? new List<InitializedMatchData>();

            foreach(var item in CurrentSessionMatches)
            {
                if(item.MatchId == matchId)
                {
                    return item;
                }
            }

            // The new entry is added to the session list; it becomes current only if no match is
            // current and its IsMatchInitialized is true.
            var result = new InitializedMatchData(matchId);
            AddMatchData(result);

            return result;
        }

        public void AddMatchData(InitializedMatchData data)
        {
            if(data == null)
            {
                return;
            }

            CurrentSessionMatches = CurrentSessionMatches ?? new List<InitializedMatchData>();

            foreach(var item in CurrentSessionMatches)
            {
                // A duplicate id is ignored, and the entry already in the list is kept.
                if(item.MatchId == data.MatchId)
                {
                    return;
                }
            }

            CurrentSessionMatches.Add(data);

            // Only the first initialized match becomes current; later ones never replace it here,
            // and LastMatchId follows the same rule.
            if(CurrentMatchData == null &&
               data.IsMatchInitialized)
            {
                CurrentMatchData = data;
                LastMatchId      = data.MatchId;
            }
        } 

        #endregion          
	}
}
