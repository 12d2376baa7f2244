/*
 * Static factories that create each game service as a component under a root GameObject, pass it
 * its dependencies through Initialize where it has one, and return it through its interface. Most
 * go through UnityUtility.CreateServiceManager. The scrolling controller is instead built as a
 * child GameObject. Callers must create services in dependency order: application settings before
 * the graphic and sounds controllers, the audio pool before the sounds controller, and the sounds
 * controller before the alternative UI animation and the share popup's animation. The audio pool,
 * special moment images, main thread and player model region factories call no Initialize method.
 */
using System;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public static class GameControllerRoot
	{
		#region Variables

		private const string cUiScrollingControllerName = "UIScrollingController";

		#endregion

		#region Methods

		public static IUiAnimation InitializeUiAnimationController(GameObject rootGo)
		{
			UiAnimationController uiAnimation = UnityUtility.CreateServiceManager<UiAnimationController>(rootGo, true);
            uiAnimation.Initialize();
			return uiAnimation;
		}

        public static IUiAnimationAlternative InitializeUiAnimationControllerAlternative(GameObject rootGo,ISoundsController soundsController)
        {
            UiAnimationControllerAlternative uiAnimation = UnityUtility.CreateServiceManager<UiAnimationControllerAlternative> (rootGo, true);
            // The alternative animation controller needs the sounds controller, so
            // InitializeSoundsController has to come first.
            uiAnimation.Initialize(soundsController); 
            return uiAnimation;
        }

		public static IUiScrolling InitializeUiScrollingController(GameObject rootGo)
		{
			// Unlike the other factories, this one builds a new named GameObject, nests it under
			// rootGo and adds the controller to it.
			GameObject controllerGo = new GameObject(cUiScrollingControllerName);
			if (controllerGo.transform != null)
			{
				// Setting transform.parent keeps the object's world position rather than its local
				// one.
				controllerGo.transform.parent = rootGo.transform;
			}

			return controllerGo.AddComponent<UiScrollingController>();
		}

		public static IUserGameData InitializeUserGameDataController(GameObject rootGo, IServerApi serverApi, IDatabase database, IAppTools appTools, Action enableMaintenance)
		{
			UserGameDataController userGameData = UnityUtility.CreateServiceManager<UserGameDataController>(rootGo, true);
			// enableMaintenance is passed through unchanged for UserGameDataController to call.
			userGameData.Initialize(serverApi, database, appTools, enableMaintenance);
			return userGameData;
		}

        public static ISplashScreen InitializeSplashScreen(GameObject rootGo, Canvas canvas, GameObject fadingPanel, Image image, RawImage background, Texture[] bgSprites, Text text, Image hintBg, Text hintText, IResourcesManager resourcesManager)
		{
            SplashScreenController splashScreeController = UnityUtility.CreateServiceManager<SplashScreenController>(rootGo, true);
            // All the splash UI references come from the caller, so they must already exist in the
            // scene.
            splashScreeController.Initialize(canvas, fadingPanel, image, background, bgSprites, text, hintBg, hintText, resourcesManager);
            return splashScreeController;
		}

        public static ISharePopup InitializeSharePopup(GameObject rootGo, IUiAnimationAlternative uiAnimation, IUserGameData gameData, ISoundsController soundsController, IResourcesManager resourcesManager)
		{
            SharePopupController sharePopupController = UnityUtility.CreateServiceManager<SharePopupController>(rootGo, true);
            sharePopupController.Initialize(uiAnimation, gameData, soundsController, resourcesManager);
			return sharePopupController;
		}

        public static IAudioSourcePool InitializeAudioSourcePool(GameObject rootGo)
        {
            // Initialize is not called here, so AudioSources stays null until something calls it.
            AudioSourcePoolController audioSourcePool = UnityUtility.CreateServiceManager<AudioSourcePoolController> (rootGo, true); 
			return audioSourcePool;
        }

        public static ISoundsController InitializeSoundsController(GameObject rootGo, IUnityAudioManager audioManager, IApplicationSettings applicationSettings, IAudioSourcePool audioSourcePool, IResourcesManager resourcesManager)
        {
            SoundsController soundsController = UnityUtility.CreateServiceManager<SoundsController> (rootGo, true); 
            // Settings and the audio pool are taken as already built by their own factories.
            soundsController.Initialize(audioManager, applicationSettings, audioSourcePool, resourcesManager);
			return soundsController;
        }


		public static ISpecialMomentImagesController InitializeSpecialMomentImagesController(GameObject rootGo)
		{
			var specialMomentImagesControllers = UnityUtility.CreateServiceManager<SpecialMomentImagesController> (rootGo, true); 

			return specialMomentImagesControllers;
		}

		/// <summary>
		/// Initializes the application settings.
		/// </summary>
		/// <returns>The application settings.</returns>
		public static IApplicationSettings InitializeApplicationSettings(GameObject rootGo, IUserSettings userSettings)
		{
			// This only stores the user-settings store. Nothing is read until LoadSettings runs,
			// which InitializeGraphicController triggers.
			var appSettings = UnityUtility.CreateServiceManager<ApplicationSettings>(rootGo, true);
            appSettings.Initialize(userSettings);
			return appSettings;
		}

		/// <summary>
		/// Initializes the graphic controller.
		/// </summary>
		/// <returns>The graphic controller.</returns>
		public static IGraphicController InitializeGraphicController(GameObject rootGo, IApplicationSettings applicationSettings)
		{
			// GraphicController.Initialize calls LoadSettings on these settings, so
			// InitializeApplicationSettings must have run on them first.
			GraphicController graphicController = UnityUtility.CreateServiceManager<GraphicController>(rootGo, true);
			graphicController.Initialize(applicationSettings);
			return graphicController;
		}

		public static IMainThreadOperationController InitializeIMainThreadOperationController(GameObject rootGo)
		{
			// Returned without an Initialize call; its queue is created by a field initializer, so
			// it accepts actions at once.
			return UnityUtility.CreateServiceManager<MainThreadOperationController> (rootGo, true);
		}

        public static IPlayerModelRegionManager InitializePlayerModelRegionManager(GameObject rootGo)
        {
            return UnityUtility.CreateServiceManager<PlayerModelRegionManager>(rootGo, true);
        }

		#endregion

	}
}
