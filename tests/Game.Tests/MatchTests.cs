using System;
using System.Collections;
using System.Reflection;
using CricketManager.Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The game's match code (MatchEventHandler, MatchData, InitializedMatchData, the game play
	/// controller and the replay state) fed by match events the server stand-in pushes.
	/// </summary>
	public class MatchTests : MatchTest
	{
		[Fact]
		public void TossEventsLeadTheMatchThroughTheStatesTheTossScreenWaitsFor()
		{
			InitializedMatchData match = StartMatch();
			Assert.Same(match, Match.GetMatchDataById(MatchId));
			Assert.Equal(MatchId, Match.LastMatchId);
			Assert.True(Match.MatchIsActive(MatchId));
			Assert.Equal(EMatchState.CoinToss, match.State);
			Assert.True(match.IsHost);
			Assert.True(match.IsChoosingCoinSide);
			Assert.Equal("Valley Rovers", match.OpponentTeam.TeamName);
			Assert.True(match.IsPlayingWithBot);

			// The toss screen also waits for the coin-side timer.
			DateTime end = DateTime.UtcNow.AddSeconds(15);
			Push("coinside_timer_started", "{\"matchId\":" + MatchId + ",\"clientEndTime\":\"" + Time(end) + "\"}");
			WaitUntil(() => match.IsCoinTossTimerStarted);
			Assert.Equal(Time(end), Time(match.CoinSideTimerEnd));

			Push("cointoss_result", "{\"matchInfo\":" + MatchInfo() + ",\"tossResult\":\"won\",\"coinSide\":\"heads\"}");
			WaitUntil(() => match.State == EMatchState.ChooseTeamRole);
			Assert.True(match.IsWonCoinToss);
			Assert.True(match.IsHeadsChosen);

			Push("team_role_timer_started", "{\"matchId\":" + MatchId + ",\"clientEndTime\":\"" + Time(end) + "\"}");
			WaitUntil(() => match.IsTeamRoleTimerStarted);

			Push("cointoss_teamside_choosen", "{\"matchInfo\":" + MatchInfo() + ",\"teamRole\":\"bat\"}");
			WaitUntil(() => match.State == EMatchState.Strategy);
			Assert.True(match.IsFirstBatting);

			// Any other role is bowling first.
			Push("cointoss_teamside_choosen", "{\"matchInfo\":" + MatchInfo() + ",\"teamRole\":\"field\"}");
			WaitUntil(() => !match.IsFirstBatting);
			Assert.Equal(EMatchState.Strategy, match.State);
		}

		/// <summary>
		/// One delivery of each kind, as the server's over lists them; the replay state and the
		/// game play controller turn each into its play states the way ReplayUIBehaviour.SetupOver
		/// does.
		/// </summary>
		private static readonly object[][] Deliveries =
		{
			// moment, runs, outcome play state, closing play state, extra ball, fielding result
			new object[] { ESpecialMoments.Runs, 2, EPlayGameSubStates.RunsState, EPlayGameSubStates.BatsmanResultState, EExtraBallType.None, EFieldingResult.None },
			new object[] { ESpecialMoments.Boundary4, 4, EPlayGameSubStates.Boundary4State, EPlayGameSubStates.BatsmanResultState, EExtraBallType.None, EFieldingResult.None },
			new object[] { ESpecialMoments.Boundary6, 6, EPlayGameSubStates.Boundary6State, EPlayGameSubStates.BatsmanResultState, EExtraBallType.None, EFieldingResult.None },
			new object[] { ESpecialMoments.WideBall, 1, EPlayGameSubStates.WideBallState, EPlayGameSubStates.BowlerResultState, EExtraBallType.WideBall, EFieldingResult.None },
			new object[] { ESpecialMoments.NoBall, 1, EPlayGameSubStates.NoBallState, EPlayGameSubStates.BowlerResultState, EExtraBallType.NoBall, EFieldingResult.None },
			new object[] { ESpecialMoments.Bowled, 0, EPlayGameSubStates.BowledState, EPlayGameSubStates.BatsmanResultState, EExtraBallType.None, EFieldingResult.None },
			new object[] { ESpecialMoments.Caught, 0, EPlayGameSubStates.CaughtState, EPlayGameSubStates.BatsmanResultState, EExtraBallType.None, EFieldingResult.Caught },
			new object[] { ESpecialMoments.LegBeforeWicket, 0, EPlayGameSubStates.LbwState, EPlayGameSubStates.BatsmanResultState, EExtraBallType.None, EFieldingResult.None },
			new object[] { ESpecialMoments.RunOut, 1, EPlayGameSubStates.RunOutState, EPlayGameSubStates.BatsmanResultState, EExtraBallType.None, EFieldingResult.RunOut },
			new object[] { ESpecialMoments.Stumped, 0, EPlayGameSubStates.StumpedState, EPlayGameSubStates.BatsmanResultState, EExtraBallType.None, EFieldingResult.Stumped },
			new object[] { ESpecialMoments.HitWicket, 0, EPlayGameSubStates.HitWicketState, EPlayGameSubStates.BatsmanResultState, EExtraBallType.None, EFieldingResult.None },
		};

		[Fact]
		public void PlayedOverBecomesTheCurrentOverAndEachBallChoosesItsPlayStates()
		{
			InitializedMatchData match = StartMatch();
			Push("settings_timer_started", "{\"matchId\":" + MatchId + ",\"over\":1,\"inning\":1,\"clientEndTime\":\"" + Time(DateTime.UtcNow.AddSeconds(20)) + "\"}");
			WaitUntil(() => match.IsSettingsTimerStarted);

			string runs = "", directions = "", results = "";
			for (int i = 0; i < Deliveries.Length; i++)
			{
				string separator = i == 0 ? "" : ",";
				runs += separator + Deliveries[i][1];
				directions += separator + "\"" + (EBatsmanDirectionType)(i % 10) + "\"";
				results += separator + "{\"keyMoment\":{\"matchKeyMomentId\":" + (500 + i) + ",\"momentType\":\"" + Deliveries[i][0] + "\"}}";
			}
			Push("over_played", "{\"commonInfo\":{\"matchId\":" + MatchId + ",\"over\":1,\"inningsPlayed\":1},\"inningType\":\"Inning0\","
				+ "\"strikerId\":11,\"nonStrikerId\":12,\"bowlerId\":207,\"runs\":[" + runs + "],\"hitDirections\":[" + directions + "],"
				+ "\"overResults\":[" + results + "],\"hostTeam\":{\"runs\":15,\"wickets\":5,\"overs\":1,\"balls\":0},"
				+ "\"guestTeam\":{\"runs\":0,\"wickets\":0,\"overs\":0,\"balls\":0}}");
			WaitUntil(() => match.State == EMatchState.OverPlayed);

			// The score goes onto the match's teams; names stay.
			Assert.Equal(15, match.HostTeam.Runs);
			Assert.Equal(5, match.HostTeam.Wickets);
			Assert.Equal(1, match.HostTeam.Overs);
			Assert.Equal("Harbour Strikers", match.HostTeam.TeamName);
			Assert.Equal(0, match.GuestTeam.Runs);

			// The over is played once its following settings timer is there too.
			Assert.Null(match.GetNextSyncInfo());
			Push("settings_timer_started", "{\"matchId\":" + MatchId + ",\"over\":2,\"inning\":1,\"clientEndTime\":\"" + Time(DateTime.UtcNow.AddSeconds(20)) + "\"}");
			WaitUntil(() => match.GetNextSyncInfo() != null);

			// GameSceneState takes the next entry as the current over (up to its popup wait).
			IEnumerator initOverData = (IEnumerator)typeof(GameSceneState)
				.GetMethod("InitOverData", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(new GameObject("GameScene").AddComponent<GameSceneState>(), new object[] { match, null });
			initOverData.MoveNext();
			OverData over = match.CurrentOverData;
			Assert.NotNull(over);
			Assert.Equal(1, match.CurrentOver);
			Assert.Equal(1, match.CurrentInning);
			Assert.Equal(2, match.CurrentSyncInfo.TimerOver);
			Assert.Equal(11, over.StrikerId);
			Assert.Equal(207, over.BowlerId);
			Assert.Same(Root.Data.UserPlayers[0], over.Striker);
			Assert.Same(Root.Data.UserPlayers[1], over.NonStriker);
			Assert.Equal(Deliveries.Length, over.OverResults.Length);

			// Ball by ball, as the replay plays the over.
			Root.GamePlay.SetInningResultData(FieldWithCatchPoints());
			var replay = new GameObject("ReplayUI").AddComponent<ReplayUIState>();
			for (int i = 0; i < over.OverResults.Length; i++)
			{
				object[] expected = Deliveries[i];
				var moment = (ESpecialMoments)expected[0];
				Root.GamePlay.SetThrowStates(over.OverResults[i].KeyMoment.MomentType, true);
				ThrowBallResult result = replay.SetThrowResultFromOverData(over, i);

				Assert.Equal(moment, Root.GamePlay.SpecialMoment);
				Assert.Equal(EPlayGameSubStates.BowlerThrowBallState, Root.GamePlay.ThrowStates[0]);
				Assert.Equal(expected[2], Root.GamePlay.ThrowStates[1]);
				Assert.Equal(EPlayGameSubStates.ThrowResultState, Root.GamePlay.ThrowStates[2]);
				// Every moment but plain runs is shown again as a replay before the closing state.
				Assert.Equal(moment == ESpecialMoments.Runs ? 4 : 5, Root.GamePlay.ThrowStates.Count);
				if (moment != ESpecialMoments.Runs)
					Assert.Equal(expected[2], Root.GamePlay.ThrowStates[3]);
				Assert.Equal(expected[3], Root.GamePlay.ThrowStates[Root.GamePlay.ThrowStates.Count - 1]);

				Assert.Equal(expected[1], result.BattingResult.Runs);
				Assert.Equal((EBatsmanDirectionType)(i % 10), result.BattingResult.Direction);
				Assert.Equal(11, result.BattingResult.StrikerPlayerId);
				Assert.Equal(expected[4], result.BowlingThrowResult.ExtraBall);
				Assert.Equal(expected[5], result.FieldingResult.Result);
			}
			Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
		}

		[Fact]
		public void FinishedMarksTheMatchAndTheStatisticsFollow()
		{
			InitializedMatchData match = StartMatch();
			Push("finished", "{\"matchId\":" + MatchId + "}");
			WaitUntil(() => match.IsMatchFinished);

			// The roster and the user are fetched again; a user still in the match gets a last
			// sync entry (inning 3, over 1) timed about five minutes on, and no popup.
			WaitForRefetch(1);
			MatchSyncInfo last = match.SyncList[match.SyncList.Count - 1];
			Assert.Equal(3, last.TimerInning);
			Assert.Equal(1, last.TimerOver);
			Assert.InRange((last.TimerInfo.ClientEndTime - DateTime.UtcNow).TotalMinutes, 4.5, 5.1);
			Assert.DoesNotContain(Popups.Shown, p => p.Key == ENotificationType.MatchFinishedNotification);

			// At the match exit the game asks for the statistics of the last match.
			RequestErrorData error = null;
			MatchStatisticsData statistics = null;
			Root.Data.Statistics.GetMatchStatistics(Match.LastMatchId, s => statistics = s, e => error = e);
			WaitUntil(() => error != null || statistics != null);
			Assert.True(Sent("\"url\":\"get-match-statistics\""));
			Assert.True(Sent("\"matchId\":\"" + MatchId + "\""));

			// A reply with every figure, read as the server API reads one.
			statistics = ServerApiRoot.CreateJsonRequestSerializer().DeserializeResponse<ServerApiData.GetMatchStatistics>(
				"{\"success\":true,\"data\":{\"matchInfo\":{\"matchId\":42,\"league\":\"County League\",\"startedAt\":\"2024-05-01 10:00:00\",\"finishedAt\":\"2024-05-01 10:40:00\"},"
				+ "\"hostTeamInfo\":{\"teamId\":1,\"teamName\":\"Harbour Strikers\",\"isWinner\":true,\"runs\":151,\"wickets\":6,\"firstInningBatting\":true,"
				+ "\"battingStats\":[{\"playerId\":11,\"playerName\":\"A. Opener\",\"runs\":72}],"
				+ "\"bowlingStats\":[{\"playerId\":14,\"playerName\":\"C. Seamer\",\"overs\":4,\"balls\":0,\"maidens\":1,\"runs\":22,\"wickets\":3,\"wides\":1,\"economyRate\":5.5}]},"
				+ "\"guestTeamInfo\":{\"teamId\":101,\"teamName\":\"Valley Rovers\",\"runs\":140,\"wickets\":9},"
				+ "\"matchKeyMoments\":[{\"keyMoment\":{\"matchKeyMomentId\":501,\"momentType\":\"Boundary6\"}}]}}").Statistics;
			Assert.Equal(MatchId, statistics.MatchId);
			Assert.Equal(new DateTime(2024, 5, 1, 10, 40, 0), statistics.FinishedAt);
			Assert.True(statistics.HostTeam.IsWinner);
			Assert.Equal(151, statistics.HostTeam.Runs);
			Assert.Equal(72, statistics.HostTeam.BattingStats[0].Runs);
			StatisticsBowlingItem bowler = statistics.HostTeam.BowlingStats[0];
			Assert.Equal(new object[] { 14, 4, 1, 22, 3, 1, 5.5f }, new object[] { bowler.PlayerId, bowler.Overs, bowler.Maidens, bowler.Runs, bowler.Wickets, bowler.Wides, bowler.EconomyRate });
			Assert.Equal(9, statistics.GuestTeam.Wickets);
			Assert.Equal(ESpecialMoments.Boundary6, statistics.Highlights[0].KeyMoment.MomentType);

			// When both users have left, the finish is told by a popup, if the option is on.
			Root.Settings.IsMatchResultNotificationEnabled = true;
			Push("both_users_left_match", "{\"matchId\":" + MatchId + "}");
			WaitUntil(() => match.IsBothUsersLeft);
			Push("finished", "{\"matchId\":" + MatchId + "}");
			WaitUntil(() => Popups.Shown.Exists(p => p.Key == ENotificationType.MatchFinishedNotification));
			Assert.Equal(MatchId, Popups.Arguments[Popups.Arguments.Count - 1][0]);
			WaitForRefetch(2);
		}

		[Fact]
		public void InviteToABotIsPlayedOutByTheServerUpToItsStatistics()
		{
			Server.MatchStepDelayMs = 0;
			Server.MatchTimerSeconds = 1;
			Root.WebSocket.SendMatchInvite(101);
			WaitUntil(() => Match.CurrentMatchData != null);
			InitializedMatchData match = Match.CurrentMatchData;
			Assert.True(match.IsHost);
			Assert.True(match.IsPlayingWithBot);

			// No screen answers: the timers call the coin and the role; then the overs and the finish.
			WaitUntil(() => match.IsMatchFinished, 60f);
			// Each over is kept with its settings timer for the game scene, and the scores follow it.
			Assert.Equal(4, match.SyncList.FindAll(s => s.IsValid).Count);
			Assert.True(match.HostTeam.Runs + match.GuestTeam.Runs > 0);
			WaitForRefetch(1);

			MatchStatisticsData statistics = null;
			Root.Data.Statistics.GetMatchStatistics(match.MatchId, s => statistics = s);
			WaitUntil(() => statistics != null);
			Assert.Equal(match.MatchId, statistics.MatchId);
			Assert.Equal(1, statistics.HostTeam.TeamId);
			Assert.Equal(101, statistics.GuestTeam.TeamId);
			Assert.NotEmpty(statistics.HostTeam.BattingStats);
			Assert.NotEmpty(statistics.HostTeam.BowlingStats);
		}

		[Fact]
		public void OpponentLeavingMarksItAndExitLeavesTheMatch()
		{
			InitializedMatchData match = StartMatch();
			Push("opponent_left_match", "{}");
			WaitUntil(() => match.IsOpponentLeft);
			Assert.Equal(ENotificationType.OpponentLeft, Popups.Shown[0].Key);

			// Play on: nothing is sent.
			Popups.Shown[0].Value(ENotificationButtonType.OnContinuePlaying);
			RunFrames(5);
			Assert.False(Sent("\"url\":\"quit-from-match\""));

			// Exit: behind the level splash the match is quit on the server.
			Popups.Shown[0].Value(ENotificationButtonType.OnAutoResolveClicked);
			Assert.Equal(1, Splash.LevelSplashCount);
			WaitUntil(() => Sent("\"url\":\"quit-from-match\""));
			Assert.True(Sent("\"matchId\":\"" + MatchId + "\""));

			// The server then finishes the match.
			Push("finished", "{\"matchId\":" + MatchId + "}");
			WaitUntil(() => match.IsMatchFinished);
			WaitForRefetch(1);
		}
	}
}
