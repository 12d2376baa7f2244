/*
 * Drives the user profile sub-screen. Services are resolved at dependency setup, and the sub-scene
 * switcher arrives as the first push argument. A coroutine then waits for the scene's
 * ProfileUserBehaviour and hands it this state. Click handlers close the screen, open the shop, or
 * run a frame-then-avatar save chain.
 */
using System;
using System.Collections;

using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game {
public class ProfileUserState : UnityAppSubstate {
	public ProfileUserState() {}

	protected override void OnInitDependencies() {
		base.OnInitDependencies();

		UserGameDataController = ResolveDependency<IUserGameData>();
		SoundController = ResolveDependency<ISoundsController>();
		SplashScreenController = ResolveDependency<ISplashScreen>();
		UiAnimationController = ResolveDependency<IUiAnimationAlternative>();
		PopupController = ResolveDependency<IPopup>();
		DependencyController = ResolveDependency<IRequestDependencyController>();
	}

	protected override void OnPush(params object[] args) {
		base.OnPush(args);

		// If args[0] is not an ISubSceneSwitcher this is null, and the click handlers will throw.
		SubSceneSwitcher = args[0] as ISubSceneSwitcher;

		// Polls once per frame, because the scene behaviour may not exist yet when the state is
		// pushed.
		StartCoroutine(SceneWaiter());
	}

	public void ProcessCloseClick() {
		SubSceneSwitcher.SwitchToScene(string.Empty);
	}

	public void ProcessAddCurrencyClick(ECurrencyType type) {
		SplashScreenController.ShowLevelSplashScreen( () => {
			// Passes the shop the state type to return to plus the currency type.
			SubSceneSwitcher.ParentStateSwitcher.SetState<ShopState>(new object[] { typeof(ProfileRootState), type });
		});
	}

	/// <summary>
	/// Issues one request per pass and re-enters itself on completion. With both set: frame
	/// request, then avatar request, then both are null and the callback runs.
	/// </summary>
	public void ProcessAvatarPurchasing(UserFrameInfo frameInfo, UserAvatarInfo avatarInfo, Action callback) {
		_avatarInfo = avatarInfo;
		_frameInfo = frameInfo;

		if( _avatarInfo == null && _frameInfo == null ) {
			if( callback != null ) {
				callback();
			}
			return;
		}

		SplashScreenController.ShowSceneSplashScreen();
		Action onUpdateAction = () => {
			ProcessAvatarPurchasing(_frameInfo, _avatarInfo, callback);
		};

		if( _frameInfo != null ) {
			// A BoughtId of -1 means the frame is not owned yet, so it is bought; otherwise the
			// existing id is saved.
			if( _frameInfo.BoughtId == -1 ) {
				UserGameDataController.User.BuyFrame(_frameInfo, frame => {
					onUpdateAction();
				});
			} else {
				UserGameDataController.User.SaveFrame(_frameInfo.BoughtId, frame => {
					onUpdateAction();
				});
			}

			// Cleared before the request completes, so the re-entry in onUpdateAction sees the
			// frame as handled.
			_frameInfo = null;
		} else if( _avatarInfo != null ) {
			UserGameDataController.User.ChooseAvatar(avatarInfo.AvatarId, avatar => {
				onUpdateAction();
			});

			_avatarInfo = null;
		}
	}

	private IEnumerator SceneWaiter() {
		while(GetSceneBehaviour<ProfileUserBehaviour>() == null) {
			yield return null;
		}

		GetSceneBehaviour<ProfileUserBehaviour>().InitializeParentState(this, UiAnimationController);
	}

	public IUiAnimationAlternative UiAnimationController { get; private set; }
	public IUserGameData UserGameDataController { get; private set; }
	public ISoundsController SoundController { get; private set; }
	public ISplashScreen SplashScreenController { get; private set; }
	public IPopup PopupController { get; private set; }
	public IAppTools AppTools { get { return _appTools; } }
	public ISubSceneSwitcher SubSceneSwitcher { get; private set; }
	public IRequestDependencyController DependencyController { get; private set; }

	private UserAvatarInfo _avatarInfo = null;
	private UserFrameInfo _frameInfo = null;
}
}
