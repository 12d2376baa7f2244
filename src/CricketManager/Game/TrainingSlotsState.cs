/*
 * Drives the training-slots screen: it leaves the screen, locks input, animates groups of UI
 * objects, resets the layout and scales the canvas, shows share popups, and refreshes slot data
 * once a server update arrives. Dependencies are resolved in OnInitDependencies and the tutorial
 * flag is read in OnPush. Share popups and the Facebook share button rely on the resolved
 * SharePopup and on the training's accepted share info. The scene behaviour is looked up again on
 * reset, on the back click and after each slot update, because it may not exist yet.
 */
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class TrainingSlotsState : CricketSubstate<TrainingSlotsBehaviour>
	{
		private TrainingSlotsBehaviour _slotsBehaviour;

		public ERegistrationStatus RegistrationStatus { get; set; }
		public IUserGameData UserGameData { get; private set; }
		public ISharePopup SharePopup { get; private set; }
		public bool OnRegister { get; set; }
		public bool OnSignIn { get; set; }
		public ECountryName CountryName { get; set; }
		public string ServerUrl { get; private set; }

		/// <summary>
		/// Set in OnPush from the first state argument.
		/// </summary>
		public bool IsOnTutorial { get; private set; }

		const float cAnimationTime = 0.2f;
		const float cAnimationDelay = 0.04f;
		const float cCenterPosition = 0.5f;

		/// <summary>
		/// Builds a new item on every read, so its end date is always 180 seconds after the moment
		/// of the read. It needs at least one entry in UserPlayers, or indexing [0] throws.
		/// </summary>
		public TrainingSlotItem TutorialSlot
		{
			get
			{
				return new TrainingSlotItem
				{
					Type = ETrainingSlotType.Regular,
					PlayerId = UserGameDataController.UserPlayers[0].PlayerId,
					CurrencyType = ECurrencyType.Vip,
					Index = 1,
					PlayerName = UserGameDataController.UserPlayers[0].ShortName,
					TrainingDuration = TimeSpan.FromSeconds(180),
					SkillId = 1,
					State = ETrainingSlotState.CanTrain,
					TrainingEndDate = DateTime.UtcNow + TimeSpan.FromSeconds(180),
					TrainingType = ETrainingType.Characteristic
				};
			}
		}

		/// <summary>
		/// Same as TutorialSlot but locked, with unlock level 4.
		/// </summary>
		public TrainingSlotItem TutorialSlotLocked1
		{
			get
			{
				return new TrainingSlotItem
				{
					Type = ETrainingSlotType.Regular,
					PlayerId = UserGameDataController.UserPlayers[0].PlayerId,
					CurrencyType = ECurrencyType.Vip,
					Index = 1,
					PlayerName = UserGameDataController.UserPlayers[0].ShortName,
					TrainingDuration = TimeSpan.FromSeconds(180),
					SkillId = 1,
					State = ETrainingSlotState.Locked,
					UnlockLevel = 4,
					TrainingEndDate = DateTime.UtcNow + TimeSpan.FromSeconds(180),
					TrainingType = ETrainingType.Characteristic
				};
			}
		}

		/// <summary>
		/// Same as TutorialSlot but locked, with unlock level 6.
		/// </summary>
		public TrainingSlotItem TutorialSlotLocked2
		{
			get
			{
				return new TrainingSlotItem
				{
					Type = ETrainingSlotType.Regular,
					PlayerId = UserGameDataController.UserPlayers[0].PlayerId,
					CurrencyType = ECurrencyType.Vip,
					Index = 1,
					PlayerName = UserGameDataController.UserPlayers[0].ShortName,
					TrainingDuration = TimeSpan.FromSeconds(180),
					SkillId = 1,
					State = ETrainingSlotState.Locked,
					UnlockLevel = 6,
					TrainingEndDate = DateTime.UtcNow + TimeSpan.FromSeconds(180),
					TrainingType = ETrainingType.Characteristic
				};
			}
		}

		public TrainingSlotsState()
		{
		}

		public void ProcessCloseClick()
		{
			SubSceneSwitcher.SwitchToScene("TrainingPlayers");
		}

		public void ProcessBackClick()
		{
			// Avatars are unloaded before the splash starts; the state change to GameMenuState is
			// passed to the splash as its callback.
			var behaviour = GetSceneBehaviour<TrainingSlotsBehaviour>();

			if (behaviour != null)
				behaviour.UnloadPlayerAvatars();

			SplashScreen.ShowLevelSplashScreen(() =>
			{
				SubSceneSwitcher.ParentStateSwitcher.SetState<GameMenuState>();
			}, true);
		}

		/// <summary>
		/// A null locker makes this a no-op. Moving it to the last sibling draws it above its
		/// siblings so it catches UI clicks; moving it to the first sibling puts it behind them.
		/// </summary>
		public void EnableInputLock(bool enable, GameObject inputLocker)
		{
			if (inputLocker == null)
				return;

			inputLocker.SetActive(enable);

			if (enable)
				inputLocker.transform.SetAsLastSibling();
			else
				inputLocker.transform.SetAsFirstSibling();
		}

		public void ShowObjects(GameObject[] objs, bool show, Action callback = null)
		{
			UiAnimationControllerBase.ScaleObjectGroup(cAnimationTime,
			                                           cAnimationDelay,
			                                           show,
			                                           callback,
			                                           objs);
		}

		public void ProcessCallback(Action callback)
		{
			if (callback != null)
				callback();
		}

		/// <summary>
		/// The callback runs before _slotsBehaviour is cached, so the callback cannot rely on this
		/// call having refreshed that field.
		/// </summary>
		public void ResetScene(CanvasScaler scaler, GameObject mainPanel, GameObject teamPanel, Action callback = null)
		{
			AdaptCanvas(scaler);

			UiAnimationControllerBase.SetObjectViewportPos(mainPanel, cCenterPosition, 2.0f);
			UiAnimationControllerBase.SetObjectViewportPos(teamPanel, cCenterPosition, 2.0f);

			ProcessCallback(callback);

			_slotsBehaviour = GetSceneBehaviour<TrainingSlotsBehaviour>();
		}

		public void ShowSharingPopup(EPlayerCharacteristicType characteristicType)
		{
			// The counter is kept in user settings, so the throttle lasts across sessions.
			int counter = 0;
			UserSettings.GetValue("statTrainingShare", out counter);

			// The popup shows only when the stored count is a multiple of 7. For example, count 0
			// shows it, counts 1 to 6 skip it, and count 7 shows it again. The count goes up on
			// every call.
			if (counter % 7 == 0)
			{
				SharePopup.ShowTrainingCharacteristicPopup(characteristicType,
				                                           UserGameDataController.Training.AcceptedTrainingSharePopupInfo,
				                                           OnShareClick);
			}

			counter++;
			UserSettings.SetValue("statTrainingShare", counter);

			if (SharePopup.NewLevelShare != null)
			{
				SharePopup.ShowPopup(EShareImageType.NewLevelGirls,
				                     SharePopup.NewLevelShare,
				                     OnShareClick);
				// Cleared after showing so the level-up share appears only once.
				SharePopup.NewLevelShare = null;
			}
		}

		/// <summary>
		/// Unlike the characteristic overload, this shows the popup on every call, with no counter.
		/// </summary>
		public void ShowSharingPopup(ESpecializationType skillSpecializationType)
		{
			SharePopup.ShowTrainingSkillPopup(skillSpecializationType,
			                                  UserGameDataController.Training.AcceptedTrainingSharePopupInfo,
			                                  OnShareClick);

			if (SharePopup.NewLevelShare != null)
			{
				SharePopup.ShowPopup(EShareImageType.NewLevelGirls,
				                     SharePopup.NewLevelShare,
				                     OnShareClick);
				SharePopup.NewLevelShare = null;
			}
		}

		public void OnShareButtonClick(System.Object sender, EventArgs args)
		{
			string description = UserGameDataController.Training.AcceptedTrainingSharePopupInfo.Description;
			string title = UserGameDataController.Training.AcceptedTrainingSharePopupInfo.Title;
			string imageUrl = UserGameDataController.Training.AcceptedTrainingSharePopupInfo.ShareImageUrl;
			// The Uri constructor throws if the share image URL is null or malformed.
			var url = new Uri(imageUrl);

			FacebookPlugin.Share(url, title, description);
		}

		public void OnTrainingSlotsUpdateSuccess(ServerApiData.GetTrainingSlots data)
		{
			// The behaviour is looked up again because the scene may have changed; the splash is
			// hidden even when no behaviour is found.
			_slotsBehaviour = GetSceneBehaviour<TrainingSlotsBehaviour>();

			if (_slotsBehaviour != null)
				_slotsBehaviour.SetTrainingSlotsData();

			SplashScreen.HideSceneSplashScreen();
		}

		protected override void OnPush(object[] args)
		{
			base.OnPush(args);

			// The unboxing cast throws if the first argument is null or not a bool.
			IsOnTutorial = (bool)StateArguments[0];
		}

		protected override void OnInitDependencies()
		{
			base.OnInitDependencies();

			UserGameData = ResolveDependency<IUserGameData>();
			ServerUrl = ResolveDependency<IServerApi>().ServerUrl;
			SharePopup = ResolveDependency<ISharePopup>();
		}

		void AdaptCanvas(CanvasScaler scaler)
		{
			// Taking the smaller ratio makes the scaled canvas fit in both dimensions. For
			// example, a 3840x1440 screen against a 1280x720 reference gives a width ratio of 3
			// and a height ratio of 2, so the scale is 2.
			var heightRatio = Screen.height / ReferenceScreenResolution.y;
			var widthRatio = Screen.width / ReferenceScreenResolution.x;
			float scale = Mathf.Min(heightRatio, widthRatio);
			scaler.scaleFactor = scale;
		}
	}
}
