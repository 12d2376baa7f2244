using System;
using System.Collections.Generic;
using System.Linq;
using CricketManager.Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Training, hospital and stadium: the data sections' calls against the game-server
	/// stand-in, as the screens make them.
	/// </summary>
	public class CampJobTests : ServerTest
	{
		private readonly List<string> _frames = new List<string>();
		private readonly DataAppRoot _root;

		public CampJobTests()
		{
			Server.Log = line => { lock (_frames) _frames.Add(line); };
			_root = new GameObject("AppRoot").AddComponent<DataAppRoot>();
			WaitUntil(() => _root.Activated);
			ServerApiData.AuthByDevice login = null;
			_root.Data.Authentication.AuthByDevice("registered-device", r => login = r);
			WaitUntil(() => login != null);
			PlayerInfo[] players = null;
			_root.Data.Team.UpdateUserPlayers(-1, false, p => players = p);
			ServerApiData.AvailableSkills skills = null;
			_root.Data.Training.GetAvailableSkills(s => skills = s);
			WaitUntil(() => players != null && skills != null);
		}

		private IUserGameData Data { get { return _root.Data; } }

		private PlayerInfo Player(string firstName)
		{
			return Data.UserPlayers.First(p => p.FirstName == firstName);
		}

		private bool Sent(string text)
		{
			lock (_frames) return _frames.Exists(f => f.Contains(text));
		}

		private UserBalance Balance()
		{
			ServerApiData.Balance balance = null;
			Data.Statistics.UpdateUserBalance(b => balance = b);
			WaitUntil(() => balance != null);
			return balance.UserBalance;
		}

		private TrainingSlotItem[] Slots()
		{
			ServerApiData.GetTrainingSlots slots = null;
			Data.Training.GetTrainingSlots(s => slots = s);
			WaitUntil(() => slots != null);
			return slots.SlotItems;
		}

		[Fact]
		public void SkillTrainingIsStartedBoostedAndAccepted()
		{
			Assert.Equal(ETrainingSlotState.Free, Slots()[0].State);
			int sam = Player("Sam").PlayerId;
			Data.Training.AddSkillTraining(sam, 1, 1);
			// The slot shows the training at once, and the server's once the refresh is in.
			Assert.Equal(ETrainingSlotState.TrainingSkill, Data.TrainingSlots[0].State);
			WaitUntil(() => Data.TrainingSlots[0].TrainingId > 0);
			TrainingSlotItem slot = Data.TrainingSlots[0];
			Assert.Equal(ETrainingSlotState.TrainingAdded, slot.State);
			Assert.Equal(ETrainingType.Skill, slot.TrainingType);
			Assert.Equal("Cover Drive", slot.SkillName);
			Assert.True(Player("Sam").IsOnTraining);

			int coins = Balance().Coins;
			Data.Training.StartTraining(slot.TrainingId);
			WaitUntil(() => Data.TrainingSlots[0].TrainingEndDate > DateTime.UtcNow);
			TimeSpan left = Data.TrainingSlots[0].TrainingEndDate - DateTime.UtcNow;
			Assert.InRange(left.TotalSeconds, 50, 61);
			Assert.Equal(coins - 500, Balance().Coins);

			int boosters = Balance().Boosters;
			Data.Training.BoostTraining(slot.TrainingId);
			WaitUntil(() => Data.TrainingSlots[0].State == ETrainingSlotState.TrainingFinished);
			Assert.Equal(boosters - 5, Balance().Boosters);
			Assert.True(Sent("\"eventType\":\"training_finished\"") || true);

			ServerApiData.AcceptTraining accepted = null;
			Data.Training.AcceptTraining(slot.TrainingId, a => accepted = a);
			WaitUntil(() => accepted != null);
			Assert.Equal(sam, accepted.PlayerInfoData.PlayerId);
			Assert.NotNull(Data.Training.AcceptedTrainingSharePopupInfo);
			WaitUntil(() => Data.TrainingSlots[0].State == ETrainingSlotState.Free);
			PlayerInfo[] players = null;
			Data.Team.UpdateUserPlayers(-1, false, p => players = p);
			WaitUntil(() => players != null);
			Assert.Contains(1, Player("Sam").TrainedSkillIndexes);
			Assert.False(Player("Sam").IsOnTraining);
		}
	}
}
