using System;
using System.Collections.Generic;
using System.Linq;
using CricketManager.Game;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Training, hospital and stadium, each job from the game menu: the Player's typed lines and
	/// the screens' handlers, against the game-server stand-in.
	/// </summary>
	public class CampScreenJobTests : MenuTest
	{
		private readonly List<string> _frames = new List<string>();

		public CampScreenJobTests()
		{
			Server.Log = line => { lock (_frames) _frames.Add(line); };
			StartAtGameMenu();
		}

		private IUserGameData Data
		{
			get { return UnityDependencyResolver.Resolve<IUserGameData>(Find<UnityAppStateManager>().gameObject); }
		}

		private static T Find<T>() where T : UnityEngine.Object
		{
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		private int Sent(string url)
		{
			lock (_frames) return _frames.Count(f => f.Contains("\"url\":\"" + url + "\""));
		}

		/// <summary>The requests of that url that the stand-in received.</summary>
		private int Asked(string url)
		{
			lock (_frames) return _frames.Count(f => f.Contains(" <- ") && f.Contains("\"url\":\"" + url + "\""));
		}

		private UserBalance Balance()
		{
			ServerApiData.Balance balance = null;
			Data.Statistics.UpdateUserBalance(b => balance = b);
			WaitUntil(() => balance != null);
			return balance.UserBalance;
		}

		/// <summary>The code's own message box showing that text; its Ok closes it.</summary>
		private void WaitForMessage(string text)
		{
			WaitUntil(() => Find<MessageBoxBehaviour>() != null
				&& Find<MessageBoxBehaviour>().GetComponentsInChildren<Text>(true).Any(t => t.text == text));
			Type("click MessageBoxBehaviour OnOk");
			WaitUntil(() => Find<MessageBoxBehaviour>() == null);
		}

		private int Pushed(string eventType)
		{
			lock (_frames) return _frames.Count(f => f.Contains("\"eventType\":\"" + eventType + "\""));
		}

		private void Type(string line)
		{
			Tap(line);
			RunFrames(5);
		}

		private TrainingSlot TrainingSlot(int index)
		{
			TrainingSlotsBehaviour slots = Find<TrainingSlotsBehaviour>();
			return slots == null ? null : slots.GetComponentsInChildren<TrainingSlot>(true).FirstOrDefault(s => s.SlotData != null && s.SlotData.Index == index);
		}

		private HealingSlot Bed(int index)
		{
			HospitalSlotsBehaviour beds = Find<HospitalSlotsBehaviour>();
			return beds == null ? null : beds.GetComponentsInChildren<HealingSlot>(true).FirstOrDefault(s => s.SlotData != null && s.SlotData.Index == index);
		}

		/// <summary>
		/// A tap on a player panel of the training list (a row's `_leftPanel` or `_rightPanel`):
		/// the list passes it on with the panel tapped.
		/// </summary>
		private void PickTrainingPlayer(string panel)
		{
			WaitUntil(() => Find<TrainingPlayersState>() != null && UnityEngine.Object.FindObjectsOfType<TrainingPlayersPanel>().Length > 0);
			RunFrames(40);
			Type("click TrainingPlayersBehaviour OnClick " + panel);
			RunFrames(40);
		}

		/// <summary>
		/// The first bed's button opens the list of players (loaded afresh, lowest value first);
		/// the player at that place goes into the bed, whose button then starts the healing.
		/// </summary>
		private void StartHealingInFirstBed(int place, string shortName)
		{
			int asked = Sent("get-hospital-players");
			Type("press _button");
			WaitUntil(() => Find<HospitalPlayersState>() != null && Sent("get-hospital-players") > asked && Data.Hospital.FitnessPlayerInfos != null);
			RunFrames(40);
			Type("click HospitalPlayersBehaviour OnUiElementClicked 0 " + place);
			WaitForBed(1, EHealingSlotState.Player);
			Assert.Equal(shortName, Bed(1).SlotData.PlayerName);
			Type("press _button");
			WaitForBed(1, EHealingSlotState.IsHealing);
		}

		/// <summary>
		/// An empty ground's add button (the Nth shown, the grounds before it being empty) opens
		/// the players; the player's skill button puts him on the ground for that skill; the
		/// ground's button (`_button#N`, one a ground) starts it.
		/// </summary>
		private void StartSkillTraining(int ground, string panel, string skillButton, string skillName)
		{
			Type("press _windowAddPlayerButton#" + ground);
			PickTrainingPlayer(panel);
			Type("press " + skillButton);
			WaitForSlot(ground, ETrainingSlotState.InProgress);
			Assert.Equal(skillName, TrainingSlot(ground).SlotData.SkillName);
			Type("press _button#" + ground);
			WaitForSlot(ground, ETrainingSlotState.Boosted);
		}

		private void WaitForSlot(int index, ETrainingSlotState state)
		{
			WaitUntil(() => TrainingSlot(index) != null && TrainingSlot(index).SlotData.State == state && Data.Training.CanAcceptSlot(index));
			RunFrames(5);
		}

		private void WaitForBed(int index, EHealingSlotState state)
		{
			WaitUntil(() => Bed(index) != null && Bed(index).SlotData.State == state);
			RunFrames(5);
		}

		[Fact]
		public void TrainingJob()
		{
			Type("click GameMenuUIBehaviour OnTrainingButtonClicked");
			WaitUntil(() => UnityEngine.Object.FindObjectsOfType<TrainingSlot>().Length == 4);
			int coins = Balance().Coins;

			// A skill for Ollie (the first row's right panel) on the first ground: started, boosted
			// (its event refreshes the slots), accepted (he has it; the share popup has its text).
			StartSkillTraining(1, "_rightPanel", "_referenceSkill(Clone)", "Cover Drive");
			Assert.Equal("O. Carter", TrainingSlot(1).SlotData.PlayerName);
			Type("press _button#1");
			WaitForSlot(1, ETrainingSlotState.Ready);
			Assert.Equal(1, Pushed("training_finished"));
			Type("press _button#1");
			WaitUntil(() => Data.Training.AcceptedTrainingSharePopupInfo != null && TrainingSlot(1).SlotData.State == ETrainingSlotState.Empty);
			WaitUntil(() => Data.UserPlayers.First(p => p.FirstName == "Ollie").TrainedSkillIndexes.Contains(1));
			Assert.Equal(coins - 500, Balance().Coins);

			// Speed for Ollie on the second ground: started, its boost costs more boosters than
			// there are (the screen's own check), cancelled.
			Type("press _windowAddPlayerButton#2");
			PickTrainingPlayer("_rightPanel");
			Type("click TrainingPlayersBehaviour OnTrainCharacteristicClicked 2");
			WaitForSlot(2, ETrainingSlotState.InProgress);
			Assert.Equal(3, TrainingSlot(2).SlotData.NewCharacteristicValue);
			Type("press _button#2");
			WaitForSlot(2, ETrainingSlotState.Boosted);
			Type("press _button#2");
			WaitForMessage("Not enough hard currency");
			Assert.Equal(1, Sent("boost-training"));
			Type("press _cancelButton#2");
			WaitForSlot(2, ETrainingSlotState.Empty);

			// Jack, the first of the second row (the list has a row for every three players): a
			// skill on the second ground, cancelled.
			Type("press _windowAddPlayerButton#2");
			PickTrainingPlayer("_leftPanel#2");
			Type("press _referenceSkill(Clone)");
			WaitForSlot(2, ETrainingSlotState.InProgress);
			Assert.Equal("J. Dawson", TrainingSlot(2).SlotData.PlayerName);
			int askedBeforeCancel = Asked("get-training-slots");
			Type("press _cancelButton#2");
			WaitForSlot(2, ETrainingSlotState.Empty);
			// The screen's own callback of the cancel asks for the slots too.
			WaitUntil(() => Asked("get-training-slots") >= askedBeforeCancel + 2);

			// The premium ground, bought: free.
			Type("press _windowUnlockButton");
			WaitForSlot(4, ETrainingSlotState.Empty);
			Assert.Equal(35 - 5 - 10, Balance().Boosters);

			// A short skill for Tom (the first row's left panel) on the third ground, left to run:
			// it ends at its time and its event has the slots fetched again.
			StartSkillTraining(3, "_leftPanel", "_referenceSkill(Clone)#2", "Steady Defence");
			Assert.Equal("T. Archer", TrainingSlot(3).SlotData.PlayerName);
			int fetched = Sent("get-training-slots");
			WaitUntil(() => Pushed("training_finished") == 2 && Sent("get-training-slots") > fetched);
			WaitForSlot(3, ETrainingSlotState.Ready);
		}

		[Fact]
		public void HospitalJob()
		{
			Type("click GameMenuUIBehaviour OnHealthButtonClicked");
			WaitUntil(() => Find<HospitalTeamState>() != null && Data.Hospital.FitnessPlayerInfos != null);
			RunFrames(40);
			Assert.Equal(70, Data.Hospital.FitnessPlayerInfos.First(p => p.FirstName == "Sam").Fitness);

			// Fitness: Sam, the lowest, in the first bed; started, boosted, accepted.
			Type("click HospitalRootBehaviour OnToggleClicked true 1");
			WaitForBed(1, EHealingSlotState.Empty);
			Assert.Equal(EHealingSlotState.Locked, Bed(3).SlotData.State);
			StartHealingInFirstBed(0, "S. Bishop");
			Type("press _button");
			WaitForBed(1, EHealingSlotState.Healed);
			Type("press _button");
			WaitUntil(() => Sent("accept-healing") == 1 && Bed(1).SlotData.State == EHealingSlotState.Empty);
			Type("click HospitalRootBehaviour OnToggleClicked true 0");
			WaitUntil(() => Data.Hospital.FitnessPlayerInfos != null && Data.Hospital.FitnessPlayerInfos.First(p => p.FirstName == "Sam").Fitness == 100);

			// Morale: Harry's healing ends by itself and its event refreshes the bed; then he is
			// taken out of it.
			Type("click HospitalRootBehaviour OnToggleClicked true 2");
			WaitForBed(1, EHealingSlotState.Empty);
			StartHealingInFirstBed(2, "H. Ellis");
			WaitForBed(1, EHealingSlotState.Healed);
			Assert.Equal(1, Sent("boost-healing"));
			Type("press _crossButton");
			WaitForBed(1, EHealingSlotState.Empty);
		}

		[Fact]
		public void StadiumJob()
		{
			Type("click GameMenuUIBehaviour OnStadiumButtonClicked");
			WaitUntil(() => Find<StadiumUiState>() != null && Data.HospitalInfo != null && Data.TrainingInfo != null);
			RunFrames(40);
			int coins = Balance().Coins;

			// The hospital: renamed, upgraded (not yet to be applied), boosted (its event clears
			// the cached beds), applied: level 2.
			Data.Hospital.GetHealingSlots(EHealingType.Fitness);
			Type("click StadiumUiBehaviour OnToggleClicked true 2");
			RunFrames(40);
			Type("click StadiumUiBehaviour OnEditClick");
			Type("type StadiumUiBehaviour userNameInput Clinic");
			Type("click StadiumUiBehaviour ExitNameEdit true");
			WaitUntil(() => Data.HospitalInfo.Name == "Clinic" && Data.Hospital.FitnessSlotItems != null);
			Type("click StadiumUiBehaviour OnUpgradeButtonClicked");
			WaitUntil(() => Data.HospitalInfo.InProgress);
			Assert.Equal(coins - 1500, Balance().Coins);
			Type("click StadiumUiBehaviour OnBoostButtonClicked");
			WaitUntil(() => Data.HospitalInfo.IsReadyToApply && Data.Hospital.FitnessSlotItems == null);
			RunFrames(5);
			Type("click StadiumUiBehaviour OnApplyButtonClicked");
			WaitUntil(() => Data.HospitalInfo.Level == 2);

			// The training camp: an upgrade applied before it is done meets the server's refusal.
			Type("click StadiumUiBehaviour OnToggleClicked true 1");
			RunFrames(40);
			Type("click StadiumUiBehaviour OnUpgradeButtonClicked");
			WaitUntil(() => Data.TrainingInfo.InProgress);
			Type("click StadiumUiBehaviour OnApplyButtonClicked");
			WaitForMessage("The upgrade is not finished");
			Assert.Equal(2, Data.TrainingInfo.Level);

			// Boosted, its event has the training slots fetched again; applied: level 3.
			int fetched = Sent("get-training-slots");
			Type("click StadiumUiBehaviour OnBoostButtonClicked");
			WaitUntil(() => Data.TrainingInfo.IsReadyToApply && Sent("get-training-slots") > fetched);
			RunFrames(5);
			// The refusal left its accept button to be tapped again.
			Assert.True(Field<Button>(Find<StadiumUiBehaviour>(), "_acceptButton").interactable);
			Type("click StadiumUiBehaviour OnApplyButtonClicked");
			WaitUntil(() => Data.TrainingInfo.Level == 3);

			// The stadium: renamed.
			Type("click StadiumUiBehaviour OnToggleClicked true 0");
			RunFrames(40);
			Type("click StadiumUiBehaviour OnEditClick");
			Type("type StadiumUiBehaviour userNameInput Lions Park");
			Type("click StadiumUiBehaviour ExitNameEdit true");
			WaitUntil(() => Data.StadiumInfo.Name == "Lions Park");
		}
	}
}
