using System.Collections.Generic;
using System.IO;
using System.Linq;
using CricketManager.Game;
using Facebook.Unity;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// A job run from the game's first scene against the game-server stand-in, whose frames are
	/// logged.
	/// </summary>
	public abstract class JobTest : MenuTest
	{
		private readonly List<string> _frames = new List<string>();

		protected JobTest()
		{
			Server.Log = line => { lock (_frames) _frames.Add(line); };
		}

		/// <summary>Whether the stand-in's frame log holds a line with that text.</summary>
		protected bool Logged(string text)
		{
			lock (_frames) return _frames.Exists(f => f.Contains(text));
		}

		protected override string Describe()
		{
			lock (_frames)
				return base.Describe() + "\nstand-in:\n" + string.Join("\n", _frames.Skip(System.Math.Max(0, _frames.Count - 30)).Select(Shorten));
		}

		public override void Dispose()
		{
			FB.StandInReset();
			PlayGamesPlatform.StandInReset();
			base.Dispose();
		}

		/// <summary>Starts the game with a new device and waits for its log-in screen (the team panel).</summary>
		protected LoginScreenBehaviour StartAtLoginScreen()
		{
			Player.FirstScene.Load();
			WaitUntil(() => Object.FindObjectOfType<LoginScreenState>() != null && Object.FindObjectOfType<LoginScreenBehaviour>() != null, 30f);
			RunFrames(20);
			return Object.FindObjectOfType<LoginScreenBehaviour>();
		}

		protected static void Type(object view, string field, string text)
		{
			Field<InputField>(view, field).text = text;
		}

		protected static T View<T>() where T : Object
		{
			return Object.FindObjectOfType<T>();
		}
	}

	/// <summary>The log-in screen and the start menu.</summary>
	public class LoginJobTests : JobTest
	{
		/// <summary>The text of the log-in screen's own notice, once it shows.</summary>
		private string WaitForNotice(LoginScreenBehaviour login, string text)
		{
			Text notice = Field<Text>(login, "_customNotificationText");
			Assert.True(PlayerLoop.RunUntil(() => notice.text.Contains(text), 15f), "notice: " + notice.text);
			return notice.text;
		}

		[Fact]
		public void EmailSignInRefusesAWrongPasswordThenGoesOnToTheStartMenu()
		{
			LoginScreenBehaviour login = StartAtLoginScreen();

			// From the team panel back to the log-in buttons, then to the sign-in panel.
			login.OnRegisterBackClick();
			RunFrames(20);
			login.OnSignInClicked();
			RunFrames(20);
			Type(login, "_emailSignInInput", "player@example.com");
			Type(login, "_passwordSignInInput", "wrongpass");
			login.OnSignInClicked();
			WaitForNotice(login, "Wrong email or password");
			Assert.NotNull(Object.FindObjectOfType<LoginScreenState>());

			Type(login, "_passwordSignInInput", "secret");
			login.OnSignInClicked();
			WaitUntil(() => Object.FindObjectOfType<StartMenuScreenState>() != null, 30f);
		}

		[Fact]
		public void RegistrationChecksItsFieldsAndTheConfirmationIsResentAfterItsCoolDown()
		{
			LoginScreenBehaviour login = StartAtLoginScreen();
			login.OnRegisterBackClick();
			RunFrames(20);
			login.OnRegisterBackClick();
			RunFrames(20);

			// The code's own checks, before any request: the name, then the e-mail, then the password.
			Type(login, "_userNameInput", string.Empty);
			login.OnSignInClicked();
			WaitForNotice(login, "User name is incorrect");
			Type(login, "_userNameInput", "Newcomer");
			Type(login, "_emailInput", "not-an-address");
			login.OnSignInClicked();
			WaitForNotice(login, "Email format is incorrect");
			Type(login, "_emailInput", "newcomer@example.com");
			Type(login, "_passwordInput", "12345");
			login.OnSignInClicked();
			WaitForNotice(login, "Password must contain");

			// Upper-case letters pass the format check: the register request goes out.
			Type(login, "_emailInput", "Newcomer@Example.com");
			Type(login, "_passwordInput", "123456");
			login.OnSignInClicked();
			WaitUntil(() => Logged("\"url\":\"register-by-email\""));
			Button resend = Field<Button>(login, "_resendButton");
			WaitUntil(() => resend.gameObject.activeSelf);

			// The resend button shows only after its cool-down; a resend locks it for another one.
			RunUntil(() => resend.transform.localScale.x > 0.99f, 40f);
			login.OnResendButtonClicked();
			// The lock starts with the server's answer, which comes in real time.
			WaitUntil(() => Logged("\"url\":\"resend-registration-email\""));
			PlayerLoop.RunUntil(() => false, 2f);
			Assert.False(resend.interactable);
			RunUntil(() => resend.interactable, 40f);
		}

		[Fact]
		public void FacebookAndGoogleSignInTakeTheSignedOutBranchUntilAnAccountIsSignedIn()
		{
			LoginScreenBehaviour login = StartAtLoginScreen();
			login.OnRegisterBackClick();
			RunFrames(20);

			// No account: the plug-in reports the login failed and no request goes out.
			login.OnFacebookClicked();
			RunFrames(20);
			Assert.False(Logged("auth-by-facebook"));

			FB.StandInSetAccount("1001", "fb-token-1", false);
			login.OnFacebookClicked();
			WaitUntil(() => Logged("auth-by-facebook"));
			// The device's new user has no team yet: the team panel comes after the success panel.
			WaitUntil(() => Field<GameObject>(login, "_registrationSuccessPanel").activeSelf);

			// On the next launch the device's Facebook-linked user, still without a team, is back on
			// the log-in screen; the bundles are on disk now, and the services are made once.
			Application.Quit();
			PlayerLoop.Reset();
			login = StartAtLoginScreen();
			Assert.Single(Object.FindObjectsOfType<SplashScreenController>());

			login.OnGoogleClicked();
			RunFrames(20);
			Assert.False(Logged("auth-by-google"));
			PlayGamesPlatform.StandInSignIn("g-1", "Player G", "google-id-token", "auth-code");
			login.OnGoogleClicked();
			WaitUntil(() => Logged("\"googleId\":\"google-id-token\""));
		}

		[Fact]
		public void StartMenuKeepsItsSettingsSchedulesTheRemindersAndLogsOut()
		{
			// A new team's start menu asks the server for its market players once its tutorial states
			// are in; a logout sent before that (the menu acts in the frame it opens) is answered
			// first, so the menu's own start does not go on to the game menu.
			LoginScreenBehaviour login = StartAtLoginScreen();
			Type(login, "_teamNameInputField", "Owls");
			login.OnCountryToggleClicked(3);
			login.OnNextClicked();
			WaitUntil(() => View<StartMenuScreenState>() != null && View<StartMenuScreenBehaviour>() != null, 60f);
			var menu = View<StartMenuScreenBehaviour>();

			// The reminders are scheduled as the menu opens.
			Assert.Equal(new[] { 1, 2, 3 }, AndroidJavaClass.StandInNotifications.Keys.OrderBy(k => k));

			menu.OnSettingsClicked();
			menu.OnGraphicsLevelChanged(2);
			Field<Toggle>(menu, "_notificationToggle").isOn = false;
			menu.OnNotificationClick();
			menu.OnBackClicked();
			Assert.Equal(8, QualitySettings.GetQualityLevel());
			IApplicationSettings settings = View<StartMenuScreenState>().ApplicationSettings;
			settings.CurrentGraphicLevel = EGraphicLevel.Low;
			settings.LoadSettings();
			Assert.Equal(EGraphicLevel.High, settings.CurrentGraphicLevel);
			Assert.False(settings.IsNotificationEnabled);

			menu.OnLogoutClicked();
			WaitUntil(() => View<LoginScreenState>() != null && View<LoginScreenBehaviour>() != null, 30f);
			Assert.Equal(ERegistrationStatus.None, View<LoginScreenState>().RegistrationStatus);
			Assert.True(Logged("\"url\":\"logout\""));
		}
	}
}
