/*
 * Opens the settings from the game menu, changes the switches and levels, and checks what is sent
 * to the server, what is applied locally and what comes back on reopening; it then resets the
 * tutorials and logs out. OpenSettings returns only after the screen's _isUserOptionsUpdated field
 * is set and twenty more frames have run.
 */
using CricketManager.Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The settings opened from the game menu.</summary>
	public class SettingsJobTests : JobTest
	{
		private SettingsBehaviour OpenSettings()
		{
			View<GameMenuUIBehaviour>().OnSettingsButtonClicked();
			WaitUntil(() => View<SettingsState>() != null && View<SettingsBehaviour>() != null);
			SettingsBehaviour settings = View<SettingsBehaviour>();
			// The controls are read or changed only once this field of the screen is true.
			WaitUntil(() => Field<bool>(settings, "_isUserOptionsUpdated"));
			RunFrames(20);
			return settings;
		}

		[Fact]
		public void OptionsAreSavedAndReadBackAndTheTutorialsReset()
		{
			StartAtGameMenu();
			SettingsBehaviour settings = OpenSettings();
			Field<Toggle>(settings, "_notificationToggle").isOn = false;
			// Each control is given the new value, and its handler is called with the same value.
			settings.OnNotificationChanged(false);
			Field<Toggle>(settings, "_matchResultToggle").isOn = false;
			settings.OnMatchResultStateChanged(false);
			settings.OnGraphicsLevelChanged(0);
			Field<Slider>(settings, "_soundSlider").value = 0.3f;
			settings.OnSoundLevelChanged(0.3f);
			settings.OnBackButtonClicked();
			// Leaving by back sends set-user-options, which the log must show.
			WaitUntil(() => Logged("\"url\":\"set-user-options\""));
			WaitUntil(() => View<SettingsBehaviour>() == null && View<GameMenuUIBehaviour>() != null);
			// Graphics level 0 has been applied to the quality settings.
			Assert.Equal(0, QualitySettings.GetQualityLevel());

			// The switches come back from the server, the levels from the saved settings.
			settings = OpenSettings();
			Assert.False(Field<Toggle>(settings, "_notificationToggle").isOn);
			Assert.False(Field<Toggle>(settings, "_matchResultToggle").isOn);
			// The two values are compared to three decimal places.
			Assert.Equal(0.3f, Field<Slider>(settings, "_soundSlider").value, 3);
			Assert.True(Field<Toggle>(settings, "_graphicsLowToggle").isOn);

			// Every tutorial is reset and the menu starts again with them.
			settings.OnGoButtonClick();
			WaitUntil(() => Logged("\"url\":\"reset-tutorial-state\""));
			WaitUntil(() => View<SettingsBehaviour>() == null && View<GameMenuUIBehaviour>() != null, 30f);
			// The request body must carry isReseted set to true.
			Assert.True(Logged("\"isReseted\":true"));
		}

		[Fact]
		public void LogoutLeavesForTheLogInScene()
		{
			StartAtGameMenu();
			OpenSettings().OnLogoutClicked();
			WaitUntil(() => View<LoginSceneBehaviour>() != null && View<GameMenuUIBehaviour>() == null, 30f);
			Assert.True(Logged("\"url\":\"logout\""));
		}
	}
}
