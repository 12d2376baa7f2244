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
			lock (_frames)
				Assert.Equal(1 + 2, _frames.Count(f => f.Contains("\"url\":\"add-skill-training\"")));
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

			// Cancelled, the ground is free again.
			Data.Training.CancelTraining(id);
			WaitUntil(() => Data.TrainingSlots[1].State == ETrainingSlotState.Free);
		}

		[Fact]
		public void PatientIsHealedBoostedAcceptedOrCancelled()
		{
			HospitalPlayerInfo[] players = null;
			Data.Hospital.GetHospitalPlayers(p => players = p);
			WaitUntil(() => players != null);
			HospitalPlayerInfo sam = players.First(p => p.FirstName == "Sam");
			Assert.Equal(70, sam.Fitness);
			Assert.Equal(600, sam.FitnessHospitalBedInfo.HealingCost);

			ServerApiData.GetHealingSlots slots = null;
			Data.Hospital.GetHealingSlots(EHealingType.Fitness, s => slots = s);
			WaitUntil(() => slots != null);
			Assert.Equal(new[] { EHealingSlotState.Free, EHealingSlotState.Free, EHealingSlotState.Locked }, slots.SlotItems.Select(s => s.State));

			bool done = false;
			Data.Hospital.AddHealing(sam.PlayerId, EHealingType.Fitness, 1, r => done = true);
			WaitUntil(() => done);
			HealingSlotItem bed = Bed(EHealingType.Fitness);
			Assert.Equal(EHealingSlotState.HealingAdded, bed.State);
			Assert.Equal(30, bed.AmountToRestore);

			done = false;
			Data.Hospital.StartHealing(bed.HospitalBedId, EHealingType.Fitness, r => done = true);
			WaitUntil(() => done);
			Assert.InRange((Bed(EHealingType.Fitness).HealingEndDate - DateTime.UtcNow).TotalSeconds, 20, 31);
			done = false;
			Data.Hospital.BoostHealing(bed.HospitalBedId, EHealingType.Fitness, r => done = true);
			WaitUntil(() => done);
			Assert.Equal(EHealingSlotState.HealingFinished, Bed(EHealingType.Fitness).State);

			ServerApiData.AcceptHealing accepted = null;
			Data.Hospital.AcceptHealing(bed.HospitalBedId, EHealingType.Fitness, r => accepted = r);
			WaitUntil(() => accepted != null);
			Assert.Equal(100, accepted.PlayerInfoData.BodySkills.Health);
			Assert.Equal(EHealingSlotState.Free, Bed(EHealingType.Fitness).State);

			// A morale bed, cancelled: free again.
			done = false;
			Data.Hospital.AddHealing(players.First(p => p.FirstName == "Jack").PlayerId, EHealingType.Morale, 2, r => done = true);
			WaitUntil(() => done);
			ServerApiData.CancelHealing cancelled = null;
			Data.Hospital.CancelHealing(Bed(EHealingType.Morale, 1).HospitalBedId, EHealingType.Morale, r => cancelled = r);
			WaitUntil(() => cancelled != null);
			Assert.Equal(EHealingSlotState.Free, Bed(EHealingType.Morale, 1).State);
		}

		[Fact]
		public void HealingEndsAtItsTimeAndTheEventIsPushed()
		{
			int pushed = 0;
			_root.WebSocket.SubscribeProcessor(_root.WebSocket[Cricket.Messaging.EWebSocketEventType.SubscribedData], "hospital_restore_morale_finished", n => pushed++);
			bool done = false;
			Data.Hospital.AddHealing(Player("Harry").PlayerId, EHealingType.Morale, 1, r => done = true);
			WaitUntil(() => done);
			done = false;
			Data.Hospital.StartHealing(Bed(EHealingType.Morale).HospitalBedId, EHealingType.Morale, r => done = true);
			WaitUntil(() => done);
			Assert.Equal(EHealingSlotState.HealingInProgress, Bed(EHealingType.Morale).State);
			WaitUntil(() => pushed == 1, 6f);
			Assert.Equal(EHealingSlotState.HealingFinished, Bed(EHealingType.Morale, 0, true).State);
		}

		[Fact]
		public void HospitalIsRenamedUpgradedBoostedAndApplied()
		{
			int pushed = 0;
			_root.WebSocket.SubscribeProcessor(_root.WebSocket[Cricket.Messaging.EWebSocketEventType.Private], "stadium_building_upgraded", n => pushed++);
			bool done = false;
			Data.Stadium.GetHospitalBuildingInfo(true, r => done = true);
			WaitUntil(() => done);
			done = false;
			Data.Stadium.SaveHospitalBuildingInfo("Clinic", "Our own", r => done = true);
			WaitUntil(() => done);
			Assert.Equal("Clinic", Data.HospitalInfo.Name);

			int coins = Balance().Coins;
			done = false;
			Data.Stadium.UpgradeHospitalBuilding(r => done = true);
			WaitUntil(() => done);
			Assert.True(Data.HospitalInfo.InProgress);
			Assert.Equal(coins - 1500, Balance().Coins);
			Assert.InRange((Data.HospitalInfo.UpgradeEndTime - DateTime.UtcNow).TotalSeconds, 10, 21);

			RequestErrorData refused = null;
			Data.Stadium.ApplyUpgradedBuilding("hospital", null, e => refused = e);
			WaitUntil(() => refused != null);
			Assert.Equal("The upgrade is not finished", refused.ErrorMessage);

			Data.Stadium.BoostUpgradedBuilding("hospital");
			WaitUntil(() => Data.HospitalInfo.IsReadyToApply && pushed == 1);
			ServerApiData.ApplyBuildingUpgrade applied = null;
			Data.Stadium.ApplyUpgradedBuilding("hospital", r => applied = r);
			WaitUntil(() => applied != null);
			Assert.Equal(2, Data.Stadium.UpgradedBuildingInfo.Level);
			// The third bed opens at level 2.
			Assert.Equal(EHealingSlotState.Free, Bed(EHealingType.Fitness, 2, true).State);
		}

		private HealingSlotItem Bed(EHealingType type, int index = 0, bool forced = false)
		{
			ServerApiData.GetHealingSlots slots = null;
			Data.Hospital.GetHealingSlots(type, s => slots = s, null, forced);
			WaitUntil(() => slots != null);
			return slots.SlotItems[index];
		}
	}
}
