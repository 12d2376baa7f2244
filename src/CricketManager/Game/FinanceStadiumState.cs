/*
 * Substate for the stadium sub-scene. It resolves the services the stadium behaviour uses and
 * keeps both push arguments: the root's scene switcher and the tab-switch callback. It then waits
 * frame by frame until the stadium behaviour exists and hands itself over, and the behaviour's
 * SceneStarter keeps waiting until that hand-off.
 */
using PrineFen.Foundation.Unity;
using System;
using System.Collections;
using UnityEngine;

namespace CricketManager.Game
{
	public class FinanceStadiumState : UnityAppSubstate
	{
		public IPopup PopupController
		{
			get;
			private set;
		}

		public Action<int> SceneSwitcher
		{
			get;
			private set;
		}

		public ISubSceneSwitcher SubSceneSwitcher
		{
			get;
			private set;
		}

		public IUiAnimationAlternative UiAnimationController
		{
			get;
			private set;
		}

		public IUserGameData UserGameDataController
		{
			get;
			private set;
		}

		public ISoundsController SoundController
		{
			get;
			private set;
		}

		public ISplashScreen SplashScreen
		{
			get;
			private set;
		}

		public FinanceStadiumState()
		{
		}

		protected override void OnInitDependencies()
		{
			base.OnInitDependencies();

			UserGameDataController = ResolveDependency<IUserGameData>();
			SoundController = ResolveDependency<ISoundsController>();
			SplashScreen = ResolveDependency<ISplashScreen>();
			PopupController = ResolveDependency<IPopup>();
			UiAnimationController = ResolveDependency<IUiAnimationAlternative>();
		}

		protected override void OnPush(object[] args)
		{
			base.OnPush(args);

			// The argument order comes from AddSubState in the root state: the root state first,
			// then the tab-click callback.
			SubSceneSwitcher = args[0] as ISubSceneSwitcher;
			SceneSwitcher = args[1] as Action<int>;
			StartCoroutine(SceneWaiter());
		}

		public void ProcessCloseClick()
		{
			SubSceneSwitcher.SwitchToScene(string.Empty);
		}

		private IEnumerator SceneWaiter()
		{
			while(GetSceneBehaviour<FinanceStadiumBehaviour>() == null)
			{
				yield return null;
			}
			// This runs after the behaviour is found, which releases the wait in the behaviour's
			// SceneStarter.
			GetSceneBehaviour<FinanceStadiumBehaviour>().InitializeParentState(this);
		}
	}
}
