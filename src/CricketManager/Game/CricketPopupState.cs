/*
 * Parallel app state that presents one popup level and handles its closing. OnPush reads the level
 * name, button handler, popup window, message, title and extra arguments by position, and binds
 * the window's close action to a Cancel close. Once the level loads, its CricketPopupLevel becomes
 * the finisher. ClosePopup lets that finisher run, then reports the pressed button and pops this
 * state.
 */
using System;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
    public class CricketPopupState : UnityAppState
    {
        string _levelName;
        PopupWindow _popupWindow;
        ISceneFinisher _sceneFinisher;
        Action<ENotificationButtonType> _notificationProcessor;

        public CricketPopupState() : base()
        {
        }

        /// <summary>
        /// Order matters here. The handler runs only after the level's FinishScene calls back, and
        /// the state is popped after the handler. OnLevelLoaded must have run first.
        /// </summary>
        public void ClosePopup(ENotificationButtonType buttonType)
        {
            _sceneFinisher.FinishScene(() =>
            {
                if (_notificationProcessor != null)
                {
                    _notificationProcessor(buttonType);
                }

                _stateManager.PopState();
            });
        }
        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();

            // A failed resolve is logged and swallowed, and properties resolved after the failing
            // one stay null.
            try
            {
                AnimationController = ResolveDependency<IUiAnimation>();
                SoundController = ResolveDependency<ISoundsController>();
                UserGameDataController = ResolveDependency<IUserGameData>();
                SplashScreen = ResolveDependency<ISplashScreen>();
                WebSocketConnection = ResolveDependency<Cricket.Messaging.IWebSocketRequests>();
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogFormat("Resolve error : {0}", ex.Message);
            }
        }
        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            // The positions must match the push in PopupController.ShowMessageBox, and six entries
            // are indexed. The as casts leave a mismatched entry null instead of throwing.
            _levelName = args[0] as string;
            _notificationProcessor = args[1] as Action<ENotificationButtonType>;
            _popupWindow = args[2] as PopupWindow;
            Message = args[3] as string;
            Title = args[4] as string;
            AdditionalArguments = args[5] as object[];

            if (_popupWindow != null)
            {
                // Closing through the window always reports Cancel.
                _popupWindow.Initialize(() => ClosePopup(ENotificationButtonType.Cancel));
            }
        }
        protected override void OnLevelLoaded()
        {
            base.OnLevelLoaded();

            _sceneFinisher = GetLevelBehaviour<CricketPopupLevel>();
        }

        public IPdaStateSwitcher StateSwitcher { get { return _stateManager; } }
        public override UnityAppStateFlags GetFlags()
        {
            return UnityAppStateFlags.DontPauseProcessing;
        }
        public IAppTools AppTools { get { return _appTools; } }
        public IUiAnimation AnimationController { get; private set; }
        public ISoundsController SoundController { get; private set; }
        public IUserGameData UserGameDataController { get; private set; }
        public string Message { get; private set; }
        public string Title { get; private set; }
        public object[] AdditionalArguments { get; private set; }
        public override StatePresentationModeId PresentationMode
        {
            get { return StatePresentationModeId.Parallel; }
        }
        public ISplashScreen SplashScreen { get; protected set; }
        public Cricket.Messaging.IWebSocketRequests WebSocketConnection { get; private set; }
        public override string Name { get { return _levelName; } }
    }
}
