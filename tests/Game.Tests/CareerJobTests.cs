using System.Collections.Generic;
using System.Linq;
using Cricket.Messaging;
using CricketManager.Game;
using Xunit;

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
			// The other five teams, two a page: the last page has one.
			Assert.Equal(new[] { 101, 102 }, Ids(Search(1, 2, ETeamsSearchType.Global, EPlayerStatus.Any)));
			Assert.Equal(5, Root.Data.Team.TeamsMetaInfo.TotalCount);
			Assert.Equal(3, Root.Data.Team.TeamsMetaInfo.PageCount);
			Assert.Equal(new[] { 42 }, Ids(Search(3, 2, ETeamsSearchType.Global, EPlayerStatus.Any)));

			// Online (a bot always is) by wins; a user signing in on the console joins them.
			Assert.Equal(new[] { 102, 101, 103 }, Ids(Search(1, 100, ETeamsSearchType.Rankings, EPlayerStatus.Online)));
			Assert.Equal("Sam Rivers is online", Server.RunConsoleLine("online 41"));
			Assert.Equal(new[] { 102, 101, 41, 103 }, Ids(Search(1, 100, ETeamsSearchType.Rankings, EPlayerStatus.Online)));
			Assert.Equal(new[] { 42 }, Ids(Search(1, 100, ETeamsSearchType.Global, EPlayerStatus.Offline)));

			// Within one level of the team's 3; the newest first.
			Assert.Equal(new[] { 101, 102, 41 }, Ids(Search(1, 10, ETeamsSearchType.NearMyLevels, EPlayerStatus.Any)));
			Assert.Equal(new[] { 42, 41, 103, 102, 101 }, Ids(Search(1, 10, ETeamsSearchType.JustJoined, EPlayerStatus.Any)));

			// An invite to a user's team waits on it; cancelled, it no longer does.
			Root.WebSocket.SendMatchInvite(41);
			WaitUntil(() => Sent("\"status\":\"sent\""));
			CareerFriendlyItem lions = Search(1, 10, ETeamsSearchType.Friends, EPlayerStatus.Any).Single(i => i.TeamId == 41);
			Assert.True(lions.RequestSent);
			Assert.True(lions.IsOnline);
			Assert.Equal("Sam Rivers", lions.PlayerName);
			Root.WebSocket.ProcessMatchInvite(41, EInviteStatus.Canceled);
			WaitUntil(() => Sent("\"url\":\"match/process-invite\""));
			Assert.False(Search(1, 10, ETeamsSearchType.Friends, EPlayerStatus.Any).Single(i => i.TeamId == 41).RequestSent);
			Assert.Equal("No invite to Northgate Lions", Server.RunConsoleLine("accept 41"));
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
}
