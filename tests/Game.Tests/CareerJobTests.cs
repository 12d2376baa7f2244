using System;
using System.Collections.Generic;
using System.Linq;
using Cricket.Messaging;
using GameServer;
using CricketManager.Game;
using PrineFen.Foundation;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// The career's team search, play-off and invites: the data controller and the websocket as
	/// the game joins them, against the game-server stand-in and its console (another user).
	/// </summary>
	public class CareerJobTests : MatchTest
	{
		private List<CareerFriendlyItem> Search(int page, int limit, ETeamsSearchType type, EPlayerStatus status)
		{
			List<CareerFriendlyItem> before = Root.Data.CareerFriendlyPlayers;
			Root.Data.Team.FindTeams(page, limit, type, status, false, () => { });
			WaitUntil(() => Root.Data.CareerFriendlyPlayers != before);
			RunFrames(2);
			return Root.Data.CareerFriendlyPlayers;
		}

		private static int[] Ids(List<CareerFriendlyItem> items)
		{
			return items.Select(i => i.TeamId).ToArray();
		}

		[Fact]
		public void TeamSearchPagesFiltersAndMarksTheInvitesSent()
		{
			// Every other team, two a page: the last page has the rest.
			int[] all = Ids(Search(1, 100, ETeamsSearchType.Global, EPlayerStatus.Any));
			Assert.Equal(new[] { 101, 102, 103, 41, 42 }, all.Intersect(new[] { 1, 101, 102, 103, 41, 42 }));
			Assert.Equal(all.Take(2), Ids(Search(1, 2, ETeamsSearchType.Global, EPlayerStatus.Any)));
			int pages = (all.Length + 1) / 2;
			Assert.Equal(new[] { all.Length, pages }, new[] { Root.Data.Team.TeamsMetaInfo.TotalCount, Root.Data.Team.TeamsMetaInfo.PageCount });
			Assert.Equal(all.Skip(2 * (pages - 1)), Ids(Search(pages, 2, ETeamsSearchType.Global, EPlayerStatus.Any)));
			Assert.Empty(Search(pages + 1, 2, ETeamsSearchType.Global, EPlayerStatus.Any));

			// Online (a bot always is) by wins; a user signing in on the console joins them.
			Assert.Equal(new[] { 102, 101, 103 }, Ids(Search(1, 100, ETeamsSearchType.Rankings, EPlayerStatus.Online)));
			Assert.Equal("Sam Rivers is online", OperatorConsole.Execute(Server, "user online 41"));
			List<CareerFriendlyItem> online = Search(1, 100, ETeamsSearchType.Rankings, EPlayerStatus.Online);
			Assert.Equal(new[] { 102, 101, 41, 103 }, Ids(online));
			Assert.All(online, t => Assert.True(t.IsOnline));
			List<CareerFriendlyItem> offline = Search(1, 100, ETeamsSearchType.Global, EPlayerStatus.Offline);
			Assert.Contains(42, Ids(offline));
			Assert.All(offline, t => Assert.False(t.IsOnline || t.Team.IsBot || t.TeamId == 41));

			// Within one level of the team's 3; the newest first.
			List<CareerFriendlyItem> near = Search(1, 100, ETeamsSearchType.NearMyLevels, EPlayerStatus.Any);
			Assert.Equal(new[] { 101, 102, 41 }, Ids(near).Intersect(new[] { 101, 102, 103, 41, 42 }));
			Assert.All(near, t => Assert.InRange(t.Team.Level, 2, 4));
			Assert.Equal(all.Reverse(), Ids(Search(1, 100, ETeamsSearchType.JustJoined, EPlayerStatus.Any)));

			// The friends' list keeps the caller's friends (user 2's team).
			bool friends = false;
			Root.Data.Team.FindTeams(1, 500, ETeamsSearchType.Friends, EPlayerStatus.Any, true, () => friends = true);
			WaitUntil(() => friends);
			Assert.Equal(new[] { 2 }, Ids(Root.Data.CareerFriendlyFriends));

			// An invite to a user's team waits on it; cancelled, it no longer does.
			Root.WebSocket.SendMatchInvite(41);
			WaitUntil(() => Sent("\"status\":\"sent\""));
			CareerFriendlyItem lions = Search(1, 10, ETeamsSearchType.Friends, EPlayerStatus.Any).Single(i => i.TeamId == 41);
			Assert.True(lions.RequestSent);
			Assert.True(lions.IsOnline);
			Assert.Equal("Sam Rivers", lions.PlayerName);
			Assert.False(lions.Team.IsFriend);
			Root.WebSocket.ProcessMatchInvite(41, EInviteStatus.Canceled);
			WaitUntil(() => Sent("\"url\":\"match/process-invite\""));
			Assert.False(Search(1, 10, ETeamsSearchType.Friends, EPlayerStatus.Any).Single(i => i.TeamId == 41).RequestSent);
			Assert.Equal("No invite to Northgate Lions", OperatorConsole.Execute(Server, "user accept 41"));

			// The quick match cancels its own invite as refused.
			Root.WebSocket.SendMatchInvite(41);
			WaitUntil(() => Sent("\"status\":\"sent\"", 2));
			Root.WebSocket.ProcessMatchInvite(41, EInviteStatus.Refused);
			WaitUntil(() => Sent("\"url\":\"match/process-invite\"", 2));
			Assert.False(Search(1, 10, ETeamsSearchType.Friends, EPlayerStatus.Any).Single(i => i.TeamId == 41).RequestSent);
		}

		[Fact]
		public void PlayOffHoldsItsFinishedMatchesWhoseStatisticsOpen()
		{
			ServerApiData.GetPlayOffMatches playOff = null;
			Root.Data.Tournament.GetPlayOffMatches(p => playOff = p);
			WaitUntil(() => playOff != null);

			// The semi-finals were played; the final between their winners is to come.
			Assert.Equal(2, Root.Data.CareerPlayOffLeaders.Length);
			List<CareerPlayOffItem> semis = Root.Data.CareerPlayOffLeaders[0].CareerNet;
			CareerPlayOffItem final = Root.Data.CareerPlayOffLeaders[1].CareerNet.Single();
			Assert.All(semis, m => Assert.True(m.IsFinished));
			Assert.False(final.IsFinished);
			Assert.Equal(semis.Select(m => m.HostTeamWon ? m.HostTeamId : m.GuestTeamId), new[] { final.HostTeamId, final.GuestTeamId });
			Assert.Equal(new[] { 102, 101 }, new[] { semis[1].HostTeamId, semis[1].GuestTeamId });
			Assert.Single(Root.Data.CareerPlayOffLosers[0].CareerNet);

			// A match of two other teams opens its statistics too.
			MatchStatisticsData statistics = null;
			Root.Data.Statistics.GetMatchStatistics(semis[1].MatchId, s => statistics = s);
			WaitUntil(() => statistics != null);
			Assert.Equal("County League", statistics.LeagueType);
			Assert.Equal(semis[1].HostTeamPointsRuns, statistics.HostTeam.Runs);
			Assert.Equal(semis[1].HostTeamWon, statistics.HostTeam.IsWinner);
			Assert.NotEmpty(statistics.Highlights);
		}
	}

	/// <summary>
	/// The career, the invites and the match statistics, tapped through the Player's typed lines
	/// from the game menu; the stand-in's console lines play the other user.
	/// </summary>
	public class CareerScreenJobTests : MenuTest
	{
		private readonly List<string> _log = new List<string>();

		public CareerScreenJobTests()
		{
			Server.Log = line => { lock (_log) _log.Add(line); };
			Application.logMessageReceived += OnLog;
		}

		public override void Dispose()
		{
			Application.logMessageReceived -= OnLog;
			base.Dispose();
		}

		private void OnLog(string text, string stackTrace, LogType type)
		{
			lock (_log) _log.Add(text);
		}

		private bool Logged(string text)
		{
			lock (_log) return _log.Exists(l => l.Contains(text));
		}

		private static bool Active<T>() where T : Object
		{
			return Object.FindObjectOfType<T>() != null;
		}

		/// <summary>A tap, then its result; then the screen's animations play out, as before the next tap.</summary>
		private void TapAndWait(string line, Func<bool> result, float settle = 2f)
		{
			Tap(line);
			WaitUntil(result, 15f, line);
			PlayerLoop.RunUntil(() => false, settle);
		}

		[Fact]
		public void CareerTabsPlayOffStatisticsTableAndAFriendlyInviteRefusedThenAccepted()
		{
			StartAtGameMenu();
			Assert.Equal("Sam Rivers is online", OperatorConsole.Execute(Server, "user online 41"));
			TapAndWait("click GameMenuUIBehaviour OnCareerButtonClicked", Active<CareerScheduleState>);
			IUserGameData data = Object.FindObjectOfType<CareerScheduleState>().UserGameDataController;
			// A day's header and its match against each other team of the league.
			Assert.Equal(8, data.CareerScheduleGroup.Count);

			TapAndWait("click CareerSceneBehaviour OnToggleClicked 2", Active<CareerPlayOffState>);
			CareerPlayOffItem semi = data.CareerPlayOffLeaders[0].CareerNet[1];

			// The semi-final of two other teams: its statistics, tab by tab; back to the play-off.
			TapAndWait("click CareerPlayOffBehaviour OnUiElementClicked 0 1", () => States.ActiveState is GameStatisticsRootState && Active<GameStatisticsScoreState>());
			MatchStatisticsData match = Object.FindObjectOfType<GameStatisticsScoreState>().MatchData;
			Assert.Equal(semi.MatchId, match.MatchId);
			Assert.Equal(new[] { semi.HostTeamPointsRuns, semi.GuestTeamPointsRuns }, new[] { match.HostTeam.Runs, match.GuestTeam.Runs });
			TapAndWait("click GameStatisticsRootBehaviour OnToggleClicked true 2", () => Active<GameStatisticsHighlightsState>() && Object.FindObjectOfType<GameStatisticsHighlightsState>().MatchData == match, 2f);
			TapAndWait("click GameStatisticsRootBehaviour OnToggleClicked true 3", Active<GameStatisticsExpState>, 2f);
			TapAndWait("click GameStatisticsRootBehaviour OnBackButtonClicked", () => States.ActiveState is CareerSceneState && Active<CareerPlayOffState>());
			Assert.True(Exceptions.Count == 0, string.Join("\n", Exceptions));

			// The other bracket chosen, then the schedule and back: the play-off opens again.
			TapAndWait("click CareerPlayOffBehaviour OnFilterToggleClicked 1", () => true);
			TapAndWait("click CareerSceneBehaviour OnToggleClicked 0", Active<CareerScheduleState>);
			TapAndWait("click CareerSceneBehaviour OnToggleClicked 2", Active<CareerPlayOffState>);
			Assert.True(Exceptions.Count == 0, string.Join("\n", Exceptions));

			// The table by points (the blank scene lacks its cups' and tooltips' assets).
			TapAndWait("click CareerSceneBehaviour OnToggleClicked 1", Active<CareerGroupState>);
			Assert.Equal(new[] { 102, 1, 101, 41, 103 }, data.CareerGroups.Select(g => g.TeamId).ToArray());

			// The friendly tab shows the next page of four teams; refreshed past the last page, the first.
			TapAndWait("click CareerSceneBehaviour OnToggleClicked 3", Active<CareerFriendlyState>);
			TapAndWait("click CareerFriendlyBehaviour OnRefreshButtonClicked", () => data.CareerFriendlyPlayers.Exists(p => p.TeamId == 41 && p.IsOnline));
			TapAndWait("click CareerFriendlyBehaviour OnPlayButtonClicked 41", () => Logged("You have sent friendly match invite for \"Northgate Lions\""));
			TapAndWait("click MessageBoxBehaviour OnOk", () => true);
			Assert.Equal("Northgate Lions refuses the invite of Harbour Strikers", OperatorConsole.Execute(Server, "user refuse 41"));
			WaitUntil(() => Logged("Team Northgate Lions has refused your invitation") && !data.CareerFriendlyPlayers.Exists(p => p.RequestSent)
				&& Active<MessageBoxBehaviour>());

			TapAndWait("click MessageBoxBehaviour OnOk", () => true);
			TapAndWait("click CareerFriendlyBehaviour OnPlayButtonClicked 41", () => data.CareerFriendlyPlayers.Exists(p => p.RequestSent));
			Assert.StartsWith("Northgate Lions accepts the invite of Harbour Strikers", OperatorConsole.Execute(Server, "user accept 41"));
			WaitUntil(() => States.ActiveState is CoinSceneState && data.Match.CurrentMatchData != null);
			Assert.True(data.Match.CurrentMatchData.IsHost);
		}

		[Fact]
		public void AnotherUsersInvitePopupDeclinedThenAcceptedOverATeamsInformationIntoAMatchLeftMidway()
		{
			StartAtGameMenu();
			Assert.Equal("Northgate Lions invites Harbour Strikers", OperatorConsole.Execute(Server, "user invite 41 1"));
			WaitFor<NewInviteBehaviour>();
			PlayerLoop.RunUntil(() => false, 1f);

			// Declined, the server is told.
			TapAndWait("click NewInviteBehaviour OnCancel", () => Logged("\"url\":\"match/process-invite\""));

			// The career's table opens the inviting team's information (another job's screen) ...
			TapAndWait("click GameMenuUIBehaviour OnCareerButtonClicked", Active<CareerScheduleState>);
			TapAndWait("click CareerSceneBehaviour OnToggleClicked 1", Active<CareerGroupState>);
			TapAndWait("click CareerGroupBehaviour OnUiElementClicked 0 3", () => States.ActiveState is InformationRootState && Active<InformationUserState>());

			// ... where its next invite pops up; accepted, the toss follows.
			OperatorConsole.Execute(Server, "user invite 41 1");
			WaitFor<NewInviteBehaviour>();
			PlayerLoop.RunUntil(() => false, 1f);
			Server.MatchStepDelayMs = 200;
			Server.MatchTimerSeconds = 12;
			TapAndWait("click NewInviteBehaviour OnOk", () => States.ActiveState is CoinSceneState);
			IUserGameData data = Object.FindObjectOfType<CoinSceneState>().DataController;
			WaitUntil(() => data.Match.CurrentMatchData != null);
			InitializedMatchData match = data.Match.CurrentMatchData;
			Assert.False(match.IsHost);
			Assert.Equal("Northgate Lions", match.OpponentTeam.TeamName);

			// Played to its first over's summary, then left: back to the menu, the other user told.
			TossAndStrategy(match, 20);
			WaitUntil(() => match.State == EMatchState.SelectingStrategy && Active<OverSummaryState>(), 60f);
			PlayerLoop.RunUntil(() => false, 1f);
			TapAndWait("click OverSummaryBehaviour OnAutoResolveClicked", Active<OpponentLeftBehaviour>);
			TapAndWait("click OpponentLeftBehaviour OnPlayClicked", () => Logged("\"url\":\"quit-from-match\"") && Logged("opponent_left_match not sent (user 41"));
			WaitForMenu();
		}

		/// <summary>
		/// The toss (the user's call or role when the panel asks), then the strategy screen's order,
		/// the second innings', and ready. The toss's timers, set before, outlast its result on the
		/// screen (3 s) so the role's call is in time; the timers from the role's on last the given seconds.
		/// </summary>
		private void TossAndStrategy(InitializedMatchData match, int timerSeconds)
		{
			WaitUntil(() => match.IsCoinTossTimerStarted);
			if (match.IsChoosingCoinSide)
			{
				WaitUntil(() => CoinStep() == "InCoinToss");
				TapAndWait("click CoinSceneState OnCoinSideClicked true", () => match.State == EMatchState.ChooseTeamRole && match.IsTeamRoleTimerStarted);
				Assert.True(match.IsHeadsChosen);
			}
			WaitUntil(() => match.IsTeamRoleTimerStarted, 30f);
			Server.MatchTimerSeconds = timerSeconds;
			if (match.IsWonCoinToss)
			{
				WaitUntil(() => CoinStep() == "InTeamRole");
				Tap("click CoinSceneState OnTeamRoleClicked true");
			}
			// Lost, the other side chooses when the role timer ends.
			WaitUntil(() => States.ActiveState is StrategyRootState && Active<StrategyUiState>(), 30f);
			Assert.True(!match.IsWonCoinToss || match.IsFirstBatting);

			PlayerLoop.RunUntil(() => false, 1f);
			TapAndWait("click StrategyUiBehaviour OnNextButtonClicked", () => Logged("\"url\":\"save-match-"));
			TapAndWait("click StrategyUiBehaviour OnNextButtonClicked", () => Logged("\"url\":\"game-setup/set-ready-to-match\""));
			WaitUntil(() => States.ActiveState is GameSceneState, 30f);
		}

		/// <summary>Where the toss screen is: its panel for the coin side or the role is up when InCoinToss / InTeamRole.</summary>
		private static string CoinStep()
		{
			CoinSceneState coin = Object.FindObjectOfType<CoinSceneState>();
			return coin == null ? null : Field<object>(coin, "_state").ToString();
		}

		[Fact]
		public void QuickMatchListsTheOnlineTeamsAndAnInvitedBotIsPlayedOverByOverToItsStatistics()
		{
			Server.MatchStepDelayMs = 200;
			Server.MatchTimerSeconds = 12;
			StartAtGameMenu();
			OperatorConsole.Execute(Server, "user online 41");
			TapAndWait("click GameMenuUIBehaviour OnQuickMatchButtonClicked", () => Logged("\"url\":\"get-friends-list\""));
			IUserGameData data = Object.FindObjectOfType<GameMenuUIState>().UserGameDataController;

			// The clubs: the online teams by wins, the signed-in user's among the bots.
			TapAndWait("click QuickMatchPanel OnFilterToggleClicked true 1", () => data.CareerFriendlyPlayers != null && data.CareerFriendlyPlayers.Count == 4);
			Assert.Equal(new[] { 102, 101, 41, 103 }, data.CareerFriendlyPlayers.Select(p => p.TeamId).ToArray());

			// A bot's team (Riverside Hawks, its user 102) accepts at once: the toss, the user calling the coin as host. (The blank
			// scene's list rows lack their toggle's image, so the tap may end in an exception after
			// the invite is sent; the Player prints it and goes on.)
			try
			{
				Tap("click QuickMatchPanel OnPlayButtonClicked 102");
			}
			catch (System.Reflection.TargetInvocationException)
			{
			}
			WaitUntil(() => States.ActiveState is CoinSceneState && data.Match.CurrentMatchData != null && data.Match.CurrentMatchData.IsCoinTossTimerStarted);
			InitializedMatchData match = data.Match.CurrentMatchData;
			Assert.True(match.IsHost && match.IsChoosingCoinSide && match.IsPlayingWithBot);
			TossAndStrategy(match, 60);

			// Over by over: the first summary's ball replayed and the field changed; at the user's
			// first bowling over with another to come in its innings, the next bowler changed; then
			// ready. At the end the statistics (after the last summary, when it comes before them).
			int strategyId = data.FieldingStrategies[2].StrategyId;
			OverData changed = null;
			for (int summaries = 0; ; summaries++)
			{
				WaitUntil(() => States.ActiveState is GameStatisticsRootState || match.State == EMatchState.SelectingStrategy && Active<OverSummaryState>(), 60f);
				if (States.ActiveState is GameStatisticsRootState)
					break;
				PlayerLoop.RunUntil(() => false, 1f);
				OverData over = match.CurrentOverData;
				if (over.CommonInfo.IsMatchFinished)
				{
					Tap("click OverSummaryBehaviour OnReadyClicked");
					break;
				}
				// The top score is the batting side's, runs first.
				string topScore = Field<UnityEngine.UI.Text>(Object.FindObjectOfType<OverSummaryBehaviour>(), "_topTeamScore").text;
				Assert.Contains(topScore, new[] { match.UserTeam.Runs + "-" + match.UserTeam.Wickets, match.OpponentTeam.Runs + "-" + match.OpponentTeam.Wickets });
				if (summaries == 0)
				{
					TapAndWait("click OverSummaryBehaviour OnHighlightClicked 0", Active<ReplayUIState>, 2f);
					TapAndWait("click ReplayUIBehaviour OnBackButtonClicked", Active<OverSummaryState>);
					TapAndWait("click OverSummaryBehaviour OnChangeFieldClicked", Active<OverStrategyState>, 2f);
					// The strategies' names take the rows' long text width.
					PlayerLoop.RunUntil(() => false, 1f);
					Assert.All(Field<UnityEngine.UI.Text[]>(Object.FindObjectOfType<OverStrategyBehaviour>(), "_uiElementTexts"), t => Assert.Equal(530f, t.rectTransform.sizeDelta.x));
					Tap("click OverStrategyBehaviour OnClick _elementGo#3");
					TapAndWait("click OverStrategyBehaviour OnSaveClicked", Active<OverSummaryState>);
				}
				if (changed == null && over.InningType == EInningType.Bowling && !over.CommonInfo.IsInningFinished)
				{
					TapAndWait("click OverSummaryBehaviour OnChangePlayersClicked", Active<OverStrategyState>, 2f);
					Tap("click OverStrategyBehaviour OnClick _elementGo#3");
					TapAndWait("click OverStrategyBehaviour OnSaveClicked", () => Logged("\"url\":\"change-bowler\"") && Active<OverSummaryState>());
					changed = over;
				}
				TapAndWait("click OverSummaryBehaviour OnReadyClicked", () => match.State != EMatchState.SelectingStrategy, 0f);
			}
			WaitUntil(() => States.ActiveState is GameStatisticsRootState && Active<GameStatisticsScoreState>());
			Assert.Equal(match.MatchId, Object.FindObjectOfType<GameStatisticsScoreState>().MatchData.MatchId);

			// The overs played after the changes: the user's field, the chosen bowler.
			OverData[] overs = match.SyncList.Where(o => o.OverData != null).Select(o => o.OverData).ToArray();
			Assert.Equal(4, overs.Length);
			Assert.All(overs.Skip(1).Where(o => o.InningType == EInningType.Bowling), o => Assert.Equal(strategyId, o.StrategyId));
			Assert.Equal(changed.NextBowlerId, overs.Single(o => o.CommonInfo.InningsPlayed == changed.CommonInfo.InningsPlayed
				&& o.CommonInfo.Over == changed.CommonInfo.Over + 1).BowlerId);

			// A highlight replays its moment and comes back.
			TapAndWait("click GameStatisticsRootBehaviour OnToggleClicked true 2", Active<GameStatisticsHighlightsState>, 2f);
			TapAndWait("click GameStatisticsHighlightsBehaviour OnUiElementClicked 0 0", () => States.ActiveState is GameSceneState && Active<ReplayUIState>(), 2f);
			TapAndWait("click ReplayUIBehaviour OnBackButtonClicked", () => States.ActiveState is GameStatisticsRootState && Active<GameStatisticsHighlightsState>());
			Assert.True(Exceptions.Count == 0, string.Join("\n", Exceptions));
		}
	}
}
