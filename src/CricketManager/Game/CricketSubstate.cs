/*
 * Base for game substates bound to a scene behaviour of type TSceneBehaviour. When pushed, it
 * takes the first argument as the owning state or scene switcher and keeps the other arguments for
 * lookup by type. It then starts a coroutine that waits, frame by frame, until the scene behaviour
 * exists. Once found, the behaviour is stored and a start action is passed through
 * OnSceneReadyToStart, which by default runs it at once so the behaviour is initialised with this
 * substate. Services are resolved in OnInitDependencies and exposed as properties for derived
 * states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cricket.Messaging;
using Facebook.Unity;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    public abstract class CricketSubstate<TSceneBehaviour> : UnityAppSubstate
        where TSceneBehaviour : CricketSceneBehaviour
    {
        private const float cScreenFadeTime = 2f;

        protected CricketSubstate()
        {
        }

        public virtual void StartFadeScreen(bool fadeIn, Action callback = null, float customIntensity = -1)
        {
            // Callers get control back at once; the callback runs inside the coroutine rather than
            // before this method returns.
            StartCoroutine(FadeScreen(fadeIn, callback, customIntensity));
        }

        public virtual void OnSceneStarted()
        {
        }

        #region UnityAppSubstate impl

        protected override void OnInitDependencies()
        {
            // The base class runs first; each service property here stays null until its
            // ResolveDependency call has run.
            base.OnInitDependencies();

            UserSettings = ResolveDependency<IUserSettings>();
            AudioManager = ResolveDependency<IUnityAudioManager>();
            UserGameDataController = ResolveDependency<IUserGameData>();
            SoundController = ResolveDependency<ISoundsController>();
            SplashScreen = ResolveDependency<ISplashScreen>();

            UiAnimationControllerBase = ResolveDependency<IUiAnimation>();
            UiAnimationControllerV2 = ResolveDependency<IUiAnimationAlternative>();

            WebSocketConnection = ResolveDependency<IWebSocketRequests>();

            PopupController = ResolveDependency<IPopup>();

            ResourcesManager = ResolveDependency<IResourcesManager>();

            ShareController = ResolveDependency<ISharePopup>();

            Settings = ResolveDependency<IApplicationSettings>();

            DependencyController = ResolveDependency<IRequestDependencyController>();
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            // args must hold at least one element, or RemoveAt(0) throws; for example [switcher,
            // 5, "x"] leaves StateArguments as [5, "x"].
            var store = new List<object>(args);
            store.RemoveAt(0);
            StateArguments = store.ToArray();

            // The same first argument is cast to two types; either property is null when that
            // object is not of the matching type.
            SubSceneSwitcher = args[0] as ISubSceneSwitcher;

            RootState = args[0] as CricketManagerState;

            if (SubSceneSwitcher == null)
            {
                Debug.LogWarning("SubSceneSwitcher is null");
            }

            // Started last, so StateArguments, SubSceneSwitcher and RootState are already set when
            // the scene behaviour is initialised.
            StartCoroutine(SceneWaiter());
        }

        /// <summary>
        /// Overrides may delay calling startScene, for example until loading ends;
        /// SceneView.InitializeParentState runs only once it is called.
        /// </summary>
        public virtual void OnSceneReadyToStart(Action startScene)
        {
            startScene();
        }

        public void OnRequestFailed(RequestErrorData errorData)
        {
            // Prefers the description and falls back to the message only when the description is
            // null or empty.
            string message = string.IsNullOrEmpty(errorData.ErrorDescription) ? errorData.ErrorMessage : errorData.ErrorDescription;
            AppTools.MessageBox(message);
            SplashScreen.HideSceneSplashScreen();
        }

        public void OnShareClick(SharePopupInfo sharePopupInfo)
        {
            // System.Uri throws if ShareImageUrl is not a valid absolute URI; the same link is
            // passed as both the shared content and its picture.
            Uri link = new Uri(sharePopupInfo.ShareImageUrl);
            FacebookPlugin.Share(link, sharePopupInfo.Title, sharePopupInfo.Description, link);
        }

        #endregion

        public TSceneBehaviour SceneView { get; protected set; }

        public ISubSceneSwitcher SubSceneSwitcher { get; protected set; }

        public ISoundsController SoundController { get; protected set; }

        public ISplashScreen SplashScreen { get; protected set; }

        public IUiAnimation UiAnimationControllerBase { get; protected set; }

        public IUiAnimationAlternative UiAnimationControllerV2 { get; protected set; }

        public IPopup PopupController { get; protected set; }

        public IUserGameData UserGameDataController { get; protected set; }

        public IUserSettings UserSettings { get; private set; }

        public IAppTools AppTools
        {
            get
            {
                return _appTools;
            }
        }

        public IWebSocketRequests WebSocketConnection { get; private set; }

        public IUnityAudioManager AudioManager { get; private set; }

        public IResourcesManager ResourcesManager { get; private set; }

        public ISharePopup ShareController { get; private set; }

        public IApplicationSettings Settings { get; private set; }

        public Vector2 ReferenceScreenResolution
        {
            get
            {
                // A new 2048 by 1536 (4:3) vector is built on every read.
                return new Vector2(2048, 1536);
            }
        }

        public object[] StateArguments { get; private set; }

        public CricketManagerState RootState { get; private set; }

        protected IStateSwitcher StateSwitcher { get; private set; }

        public IRequestDependencyController DependencyController { get; private set; }

        /// <summary>
        /// Returns the first argument that is a T, in push order; call only after OnPush has set
        /// StateArguments.
        /// </summary>
        protected T GetArgumentOfType<T>()
        {
            foreach (var arg in StateArguments)
            {
                if (arg is T)
                {
                    return (T)arg;
                }
            }
            Debug.LogWarningFormat("No argument of type \"{0}\" is found.", typeof(T).Name);
            // With no match, a default-constructed T is returned: a zero value for value types,
            // and an exception for types lacking a public parameterless constructor.
            return Activator.CreateInstance<T>();
        }

        IEnumerator SceneWaiter()
        {
            // Yielding null resumes on the next frame; if the behaviour never appears, the
            // coroutine keeps polling and SceneView stays unset.
            while (GetSceneBehaviour<TSceneBehaviour>() == null)
            {
                yield return null;
            }

            SceneView = GetSceneBehaviour<TSceneBehaviour>();
            // The lambda captures this substate, so the behaviour is linked to it only when the
            // start action is actually invoked.
            OnSceneReadyToStart(() => { SceneView.InitializeParentState(this); });
        }

        /// <summary>
        /// Invokes the callback, when one is given, as soon as the coroutine starts, and then ends.
        /// </summary>
        private IEnumerator FadeScreen(bool fadeIn, Action callback, float customIntensity = -1)
        {
            if (callback != null)
            {
                callback();
            }

            yield break;
        }
    }
}
