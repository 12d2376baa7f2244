/*
 * Keeps the app's preferences in memory and moves them to and from an IUserSettings store under
 * fixed string keys. Initialize must run first to hand over the store. LoadSettings then reads
 * each key and falls back to a default when the key is missing. SaveSettings writes every property
 * back. Booleans are stored as ints, 1 for true and 0 for false.
 */
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
	public class ApplicationSettings : UnityServiceManager, IApplicationSettings
	{
		#region Variables

		private const string cMusicName = "Music_Enabled";
		private const string cSoundsName = "Sounds_Enabled";
		private const string cGraphicLevelName = "Graphic_Level";
		private const string cMusicVolumeName = "Music_Volume";
		private const string cSoundsVolumeName = "Sounds_Volume";
		private const string cNotificationName = "Notifications_Enabled";
		private const string cMatchResultName = "Match_Result_Enabled";
		private const string cPlayOffShown = "PlayOff_Shown";
		private const float cDefaultMusicVolume = 0.25f;
		private const float cDefaultSoundVolume = 0.5f;
		private const int cDefaultGraphicLevel = 1;

		#endregion

		#region Methods

		public void Initialize(IUserSettings userSettings)
		{
			UserSettings = userSettings;
		}

		public void LoadSettings()
		{
			int isMusicEnabledValue;
			// A missing key counts as enabled: GetValue returns false, so the left side is true
			// and the value is not checked. Any stored nonzero int also reads as true, so 2 means
			// enabled, just as 1 does.
			IsMusicEnabled = !UserSettings.GetValue(cMusicName, out isMusicEnabledValue) || isMusicEnabledValue != 0;

			int isSoundsEnabledValue;
			IsSoundsEnabled = !UserSettings.GetValue(cSoundsName, out isSoundsEnabledValue) || isSoundsEnabledValue != 0;

			int graphicLevelValue;
			// The stored int is cast straight to EGraphicLevel with no range check. A missing key
			// gives level 1.
			CurrentGraphicLevel = (EGraphicLevel)(UserSettings.GetValue(cGraphicLevelName, out graphicLevelValue) ? graphicLevelValue : cDefaultGraphicLevel);

			float musicVolumeValue;
			// A missing volume falls back to 0.25 here and to 0.5 for sounds below.
			MusicVolume = UserSettings.GetValue(cMusicVolumeName, out musicVolumeValue) ? musicVolumeValue : cDefaultMusicVolume;

			float soundsVolumeValue;
			SoundVolume = UserSettings.GetValue(cSoundsVolumeName, out soundsVolumeValue) ? soundsVolumeValue : cDefaultSoundVolume;

			int isNotificationEnableValue;
			bool isFoundSetting = UserSettings.GetValue(cNotificationName, out isNotificationEnableValue);
			IsNotificationEnabled = !isFoundSetting || isNotificationEnableValue != 0;

			int isMatchResultNotificationEnableValue;
			bool isMatchResultSettingFound = UserSettings.GetValue(cMatchResultName, out isMatchResultNotificationEnableValue);
			IsMatchResultNotificationEnabled = !isMatchResultSettingFound || isMatchResultNotificationEnableValue != 0;

			int playOffValue;
			bool isPlayOffValueFound = UserSettings.GetValue(cPlayOffShown, out playOffValue);
			// As with the other flags, a missing key makes this true.
			IsSundayPlayOffShown = !isPlayOffValueFound || playOffValue != 0;
		}

		public void SaveSettings()
		{
			// Convert bool to int.
			int enableMusic = IsMusicEnabled ? 1 : 0;
			// Writing 1 or 0 matches the nonzero test in LoadSettings, so a saved value reads back
			// unchanged.
			UserSettings.SetValue(cMusicName, enableMusic);

			// Convert bool to int.
			int enableSounds = IsSoundsEnabled ? 1 : 0;
			UserSettings.SetValue(cSoundsName, enableSounds);

			// The enum is saved as its underlying int and restored in LoadSettings by the opposite
			// cast.
			UserSettings.SetValue(cGraphicLevelName, (int)CurrentGraphicLevel);
			UserSettings.SetValue(cMusicVolumeName, MusicVolume);
			UserSettings.SetValue(cSoundsVolumeName, SoundVolume);

			// Convert bool to int.
			int enableNotification = IsNotificationEnabled ? 1 : 0;
			UserSettings.SetValue(cNotificationName, (int)enableNotification);

			int enableMatchNotification = IsMatchResultNotificationEnabled ? 1 : 0;
			UserSettings.SetValue(cMatchResultName, enableMatchNotification);

			int enablePlayOffCup = IsSundayPlayOffShown ? 1 : 0;
			UserSettings.SetValue(cPlayOffShown, enablePlayOffCup);
		}

		#endregion

		#region Properties

		public bool IsMusicEnabled
		{
			get;
			set;
		}

		public bool IsSoundsEnabled
		{
			get;
			set;
		}

		public EGraphicLevel CurrentGraphicLevel
		{
			get;
			set;
		}

		/// <summary>
		/// This is set only by Initialize and is null until then. LoadSettings and SaveSettings
		/// throw NullReferenceException if they are called first.
		/// </summary>
		public IUserSettings UserSettings
		{
			get;
			private set;
		}

		public float MusicVolume
		{
			get;
			set;
		}

		public float SoundVolume
		{
			get;
			set;
		}

		public bool IsNotificationEnabled
		{
			get;
			set;
		}

		public bool IsMatchResultNotificationEnabled
		{
			get;
			set;
		}

		public bool IsSundayPlayOffShown
		{
			get; 
			set;
		}
		#endregion
	}
}
