using CricketManager.Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The tutorials of a new team's first run.</summary>
	public class TutorialJobTests : JobTest
	{
		[Fact]
		public void NewTeamsGameMenuAndCareerTutorialsAreTappedOrSkipped()
		{
			LoginScreenBehaviour login = StartAtLoginScreen();
			Field<InputField>(login, "_teamNameInputField").text = "Lions";
			login.OnCountryToggleClicked(3);
			login.OnNextClicked();

			// The new team is not on the main tutorial (its squad is full), so the game menu ends the
			// transfers tutorial with its last step.
			WaitUntil(() => View<TutorialPopupBehaviour>() != null && View<GameMenuUIBehaviour>() != null, 60f);
			Assert.Equal(ETutorialState.Transfer, Field<ETutorialState>(View<TutorialPopupBehaviour>(), "_selectedTutorial"));
			Assert.True(Logged("\"tutorialName\":\"managescreentutorial\""));

			RunFrames(40);
			View<TutorialPopupBehaviour>().OnTutorialTap();
			WaitUntil(() => View<TutorialPopupBehaviour>() == null);

			// The career's own tutorial, skipped: saved as the career tutorial.
			View<GameMenuUIBehaviour>().OnCareerButtonClicked();
			WaitUntil(() => View<TutorialPopupBehaviour>() != null && View<CareerSceneBehaviour>() != null, 30f);
			Assert.Equal(ETutorialState.Career, Field<ETutorialState>(View<TutorialPopupBehaviour>(), "_selectedTutorial"));
			RunFrames(40);
			View<TutorialPopupBehaviour>().OnSkipClicked();
			View<TutorialPopupBehaviour>().OnSkipConfirmed();
			WaitUntil(() => Logged("\"url\":\"save-tutorial-state\"") && View<TutorialPopupBehaviour>() == null);
			Assert.True(Logged("\"tutorialName\":\"career\""));

			// Once finished it does not show again.
			View<CareerSceneBehaviour>().OnBackButtonClicked();
			WaitUntil(() => View<GameMenuUIBehaviour>() != null && View<CareerSceneBehaviour>() == null, 30f);
			RunFrames(40);
			View<GameMenuUIBehaviour>().OnCareerButtonClicked();
			WaitUntil(() => View<CareerSceneBehaviour>() != null, 30f);
			PlayerLoop.RunUntil(() => false, 2f);
			Assert.Null(View<TutorialPopupBehaviour>());
		}
	}
}
