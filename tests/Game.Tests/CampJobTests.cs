using System;
using System.Collections.Generic;
using System.Linq;
using CricketManager.Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The rules the training slots rest on, through the data section against the game-server
	/// stand-in: the optimistic update of a slot rolled back on a refusal, and its queued
	/// requests.
	/// </summary>
	public class CampJobTests : SeedUserTest
	{
		public CampJobTests()
		{
			PlayerInfo[] players = null;
			Root.Data.Team.UpdateUserPlayers(-1, false, p => players = p);
			ServerApiData.AvailableSkills skills = null;
			Root.Data.Training.GetAvailableSkills(s => skills = s);
			WaitUntil(() => players != null && skills != null);
		}

		private PlayerInfo Player(string firstName)
		{
			return Data.UserPlayers.First(p => p.FirstName == firstName);
		}

		private TrainingSlotItem[] Slots()
		{
			ServerApiData.GetTrainingSlots slots = null;
			Data.Training.GetTrainingSlots(s => slots = s);
			WaitUntil(() => slots != null);
			return slots.SlotItems;
		}

		[Fact]
		public void RefusedRequestsRollTheSlotBackAndDropItsQueue()
		{
			Slots();
			// A locked ground: the slot shows the training until the refusal puts it back.
			RequestErrorData refused = null;
			Data.Training.AddSkillTraining(Player("Tom").PlayerId, 2, 4, null, e => refused = e);
			Assert.Equal(ETrainingSlotState.TrainingSkill, Data.TrainingSlots[3].State);
			WaitUntil(() => refused != null);
			Assert.Equal("The training ground is locked", refused.ErrorMessage);
			Assert.Equal(ETrainingSlotState.Locked, Data.TrainingSlots[3].State);
			Assert.True(Data.Training.CanAcceptSlot(4));

			// A slot takes one request at a time and queues three; the fifth is dropped. The
			// second goes out after the first is answered, and its refusal drops the rest.
			var errors = new List<string>();
			foreach (string name in new[] { "Sam", "Jack", "Harry", "Luke", "Ryan" })
				Data.Training.AddSkillTraining(Player(name).PlayerId, Player(name).AvailableSkillIndexes[0], 1, null, e => errors.Add(e.ErrorMessage));
			Assert.False(Data.Training.CanAcceptSlot(1));
			WaitUntil(() => errors.Count == 1);
			Assert.Equal("The training ground is busy", errors[0]);
			RunFrames(20);
			lock (Frames)
				Assert.Equal(1 + 2, Frames.Count(f => f.Contains("\"url\":\"add-skill-training\"")));
			Assert.Equal(Player("Sam").PlayerId, Slots()[0].PlayerId);

			// Too few boosters to boost a characteristic training: the server refuses and the
			// training runs on.
			Data.Training.AddCharacteristicTraining(Player("Tom").PlayerId, EPlayerCharacteristicType.Speed, 2);
			WaitUntil(() => Data.TrainingSlots[1].TrainingId > 0);
			int id = Data.TrainingSlots[1].TrainingId;
			Assert.Equal(2, Data.TrainingSlots[1].NewCharacteristicValue);
			Data.Training.StartTraining(id);
			WaitUntil(() => Data.TrainingSlots[1].TrainingEndDate > DateTime.UtcNow);
			refused = null;
			Data.Training.BoostTraining(id, null, e => refused = e);
			WaitUntil(() => refused != null);
			Assert.Equal("Not enough boosters", refused.ErrorMessage);
			Assert.Equal(ETrainingSlotState.TrainingInProgress, Data.TrainingSlots[1].State);
		}
	}
}
