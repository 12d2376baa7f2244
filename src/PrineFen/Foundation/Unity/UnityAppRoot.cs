/*
 * Boots the application: a single persistent root object creates the standard services, registers
 * them in a dependency container, sets up the state manager and then lets subclasses add their own
 * services. Static members give other framework code access to that singleton's container,
 * localization and main-thread dispatch, so they need the root to exist. Message, confirmation and
 * wait boxes are built as parameter objects and pushed as a popup state, MessageBoxState. That
 * state shows them on its scene view and reports the pressed button to the caller's close handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TinyIoC;
using PrineFen.Foundation;
namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Popup state that takes its MessageBoxParams from the push arguments, displays them when
    /// activated and invokes their close handler when it exits.
    /// </summary>
    internal class MessageBoxState: UnityMessageBoxState
    {
        /// <summary>
        /// Exits with the button that closed the box; the parameterless Exit reports
        /// PopupButtonId.None instead.
        /// </summary>
        public override void Exit(PopupButtonId buttonId)
        {
            base.Exit();

            if (_params != null && _params.CloseHandler != null)
            {
                _params.CloseHandler(buttonId);
            }
        }

        public override StatePresentationModeId PresentationMode
        {
            get { return StatePresentationModeId.Popup; }
        }

        #region Protected members

        public override void Exit()
        {
			base.Exit();

			if (_params != null && _params.CloseHandler != null)
            {
                _params.CloseHandler(PopupButtonId.None);
            }
        }

		protected override void OnPush (object[] args)
		{
			base.OnPush (args);

			// Only the first MessageBoxParams among the arguments is used. The params receive this
			// state through Reset here, and receive null in OnPop.
			foreach(object obj in args)
			{
				if (obj is MessageBoxParams)
				{
					_params = obj as MessageBoxParams;
					_params.Reset(this);
					break;
				}
			}

			// Pushing without any MessageBoxParams throws, so a pushed message box holds params
			// until it is popped.
			if (_params == null)
			{
				throw new ArgumentException("No arguments are supplied");
			}
		}

		protected override void OnPop ()
		{
			if (_params != null)
			{
				_params.Reset(null);
				_params = null;
			}

			base.OnPop ();
		}

		protected override void OnActivate (bool firstActivate)
		{
			base.OnActivate (firstActivate);

			if (_params != null)
			{
				// Nothing is shown when the level's UnitySceneBehaviour does not implement
				// IUnityMessageBoxView.
				IUnityMessageBoxView view = GetLevelBehaviour<UnitySceneBehaviour>() as IUnityMessageBoxView;
				if (view != null)
				{
					view.Show(_params.Title, _params.Message, _params.PopupType, _params.MessageType);
				}
			}
		}

		#endregion

        #region INameContext implementation

        public override string Name
        {
            get { return "MessageBox"; }
        }

        #endregion

        #region Private members
        
        private MessageBoxParams _params;

        #endregion
    }
    
    public class UnityAppRoot: UnityEngine.MonoBehaviour, IAppTools, INamedContext
    {
        #region MonoBehaviour's callbacks

        /// <summary>
        /// The steps run in this order for a reason: the singleton check throws before anything is
        /// created, and the standard services exist before the state manager registers itself into
        /// their container.
        /// </summary>
        private void Awake()
        {
			// Initialize singlton instance
			InitInstance();

			// Mark as not destroyable
			UnityEngine.Object.DontDestroyOnLoad(gameObject);

            // Create service root game object
            GameObject serviceRoot = gameObject.CreateChild("Services");

			// Create standard services
			InitializeStdServices(serviceRoot);
			
			// Create game application state manager
			InitializeStateManager(serviceRoot);

            // Create application services root game object
            GameObject appServiceRoot = gameObject.CreateChild("AppServices");

			// Create application specific services
			InitializeAppServices(appServiceRoot);
        }

        private void OnDestroy()
        {
            // Outside standalone mode, the state manager lives on its own DontDestroyOnLoad object
            // outside this root, so it is destroyed explicitly here.
            if (_stateManager != null)
            {
                MonoBehaviour managerMono = _stateManager as MonoBehaviour;
                if (managerMono != null && managerMono.gameObject != null)
                {
                    UnityEngine.Object.Destroy(managerMono.gameObject);
                }
            }
            
            // Removes the global trace listener added during initialization, so Trace output stops
            // reaching this console.
            if (_traceListener != null)
            {
                System.Diagnostics.Trace.Listeners.Remove(_traceListener);
            }           
            
            // Clearing the singleton makes IsCreated report false and lets a new root pass the
            // check in InitInstance.
            _instance = null;
        }

        #endregion

        #region Private members

        public static bool IsCreated
        {
            get { return _instance != null; }
        }

        public static UnityAppModeId AppMode
        { 
            get { return _appMode; }
        }
        
        /// <summary>
        /// This property and the other static helpers below dereference the singleton, so they
        /// throw NullReferenceException unless IsCreated is true.
        /// </summary>
        internal static IDependencyResolver RootDependencyResolver
        {
            get { return _instance._dependencyContainer; }
        }

        internal static GameObject CreateAppRoot<T>(UnityAppModeId mode = UnityAppModeId.Default) where T : UnityAppRoot
        {
            // The mode is stored before the GameObject is built because adding the component runs
            // its Awake immediately, and Awake reads _appMode for logging and in
            // CreateStateManager.
            _appMode = mode;
            
            // Create application root game object and attach UnityAppRoot component
            return new GameObject(_defaultRootName, typeof(T));            
        }

        internal static IDependencyContainer CreateDependencyContainer(GameObject go, bool rootContainer = false)
        {
            // Only the root container is backed by TinyIoCContainer.Current; other containers keep
            // whatever the component itself provides.
            UnityIocContainer container = go.AddComponent<UnityIocContainer>();
            
            if (rootContainer)
            {
                container.IocContainer = TinyIoCContainer.Current;
            }
            
            return container;            
        }
        
        internal static string GetLocalizedString(string stringId)
        {
            return _instance._localizationManager.GetText(stringId);
        }
        
        internal static void ExecuteOnMainThread(Action action)
        {
            _instance._threadManager.RunOnMainThread(action);
        }

		protected IDependencyContainer _dependencyContainer
		{
			get;
			private set;
		}
        
        private static UnityAppModeId _appMode = UnityAppModeId.Default;


        private void InitInstance()
		{
			// A second root throws here, before it marks itself persistent or creates any
			// services.
			if (_instance != null)
			{
				throw new System.Exception("Only one instance of AppRoot is allowed");
			}

			// Save singleton instance reference
			_instance = this;
		}
        
        private void InitializeStdServices(GameObject serviceRoot)
        {
            // The console is created first so that later steps can log, and the trace listener is
            // then built around it.
            _dependencyContainer = CreateDependencyContainer(gameObject, true);
            
            _console = CreateConsole(serviceRoot);
            _console.Log(this, "'{0}' is being initialized for mode {1}", AppName, _appMode);
            _dependencyContainer.Register<IConsole>(_console);

            _traceListener = CreateTraceListener(_console);
            System.Diagnostics.Trace.Listeners.Add(_traceListener);

            _userSettings = CreateUserSettings(serviceRoot);
            _dependencyContainer.Register<IUserSettings>(_userSettings);

            _fileSystem = CreateFileSystem(serviceRoot);
            _dependencyContainer.Register<IFileSystem>(_fileSystem);

            _inputManager = CreateInputManager(serviceRoot);
            _dependencyContainer.Register<IInputManager>(_inputManager);

            _localizationManager = CreateLocalizationManager(serviceRoot);
            // The localization manager is registered under both interfaces, as is the audio
            // manager below, so both lookups resolve to the same object.
            _dependencyContainer.Register<ILocalizationManager>(_localizationManager);
			_dependencyContainer.Register<ITextProvider>(_localizationManager);

            _audioManager = CreateAudioManager(serviceRoot);
            _dependencyContainer.Register<IUnityAudioManager>(_audioManager);
			_dependencyContainer.Register<IAudioManager>(_audioManager);

            _resourceManager = CreateResourceManager(serviceRoot);
            _dependencyContainer.Register<IUnityResourceManager>(_resourceManager);

            _threadManager = CreateThreadManager(serviceRoot);
            _dependencyContainer.Register<IThreadManager>(_threadManager);
            
            // The root itself is registered last as IAppTools, which exposes the message-box
            // helpers.
            _dependencyContainer.Register<IAppTools>(this);
        }
        
        private void InitializeStateManager(GameObject serviceRoot)
        {
            IDependencyContainer dependencyContainer = _dependencyContainer;
            // The container is passed by reference so CreateStateManager can replace it. Outside
            // standalone mode, IAppStateManager is then registered in the manager's own container
            // rather than in the root one.
            _stateManager = CreateStateManager(serviceRoot, ref dependencyContainer);
            dependencyContainer.Register<IAppStateManager>(_stateManager);
        }        

        protected virtual IConsole CreateConsole(GameObject serviceRoot)
        {
            return serviceRoot.CreateServiceManager<UnityConsole>(true);
        }
        
        protected virtual System.Diagnostics.TraceListener CreateTraceListener(IConsole console)
        {
            return new UnityTraceListener(console);
        }

        protected virtual IUserSettings CreateUserSettings(GameObject serviceRoot)
        {
            return serviceRoot.CreateServiceManager<UnityUserSettings>(true);
        }
        
        protected virtual IFileSystem CreateFileSystem(GameObject serviceRoot)
        {
            return serviceRoot.CreateServiceManager<UnityFileSystem>(true);
        }
        
        protected virtual ILocalizationManager CreateLocalizationManager(GameObject serviceRoot)
        {
			return serviceRoot.CreateServiceManager<UnityLocalizationManager>(true);
        }
        
        protected virtual IInputManager CreateInputManager(GameObject serviceRoot)
        {
			return serviceRoot.CreateServiceManager<UnityInputManager>(true);
        }

        protected virtual IUnityAudioManager CreateAudioManager(GameObject serviceRoot)
        {
			return serviceRoot.CreateServiceManager<UnityAudioManager>(true);
        }

        protected virtual IUnityResourceManager CreateResourceManager(GameObject serviceRoot)
        {
            return serviceRoot.CreateServiceManager<UnityResourceManager>(true);
        }
        
        protected virtual IThreadManager CreateThreadManager(GameObject serviceRoot)
        {
            return serviceRoot.CreateServiceManager<UnityThreadManager>(true);
        }

        protected virtual IAppStateManager CreateStateManager(GameObject serviceRoot, ref IDependencyContainer dependencyContainer)
        {
            // In StandaloneLevel mode a dummy manager is created under the service root. In every
            // other mode a full manager gets its own persistent GameObject and dependency
            // container, where it is also registered as the transition factory.
            if (_appMode == UnityAppModeId.StandaloneLevel)
            {
                return serviceRoot.CreateServiceManager<UnityAppDummyStateManager>(true);
            }
            else
            {
                GameObject go = new GameObject();
                DontDestroyOnLoad(go);
                
                dependencyContainer = CreateDependencyContainer(go);
                UnityAppStateManager appStateManager = go.CreateServiceManager<UnityAppStateManager>();
                
                dependencyContainer.Register<IUnityAppStateTransitionFactory>(appStateManager);
                return appStateManager;
            }
        }
        
        /// <summary>
        /// Hook for subclasses, called last in Awake with the AppServices object, after all
        /// standard services and the state manager exist; it does nothing by default.
        /// </summary>
        protected virtual void InitializeAppServices(GameObject serviceRoot)
        {
        }

        protected IAppStateManager _stateManager
        {
            get;
            private set;
        }
        #endregion

        #region IAppTools implementation
        
        protected IConsole _console
        {
            get;
            private set;
        }
        
        protected System.Diagnostics.TraceListener _traceListener
        {
            get;
            private set;
        }

        protected IUserSettings _userSettings
        {
            get;
            private set;
        }

        protected IFileSystem _fileSystem
        {
            get;
            private set;
        }

        protected ILocalizationManager _localizationManager
        {
            get;
            private set;
        }

        protected IInputManager _inputManager
        {
            get;
            private set;
        }

        protected IUnityAudioManager _audioManager
        {
            get;
            private set;
        }

        protected IUnityResourceManager _resourceManager
        {
            get;
            private set;
        }
        
        protected IThreadManager _threadManager
        {
            get;
            private set;
        }

        public virtual string AppName
        {
            get { return "DefaultApp"; }
        }

        /// <summary>
        /// Title and message are passed through the localization manager as text ids. The returned
        /// params object doubles as the popup controller. With UnityAppStateManager the push is
        /// only queued, so the popup state does not exist yet when this method returns.
        /// </summary>
        public virtual IPopupController MessageBox(string message, string title, MessageTypeId messageType, Action<PopupButtonId> closeHandler)
		{
            MessageBoxParams popup = new MessageBoxParams()
            {
                PopupType = PopupTypeId.Information,
                Title = _localizationManager.GetText(title),
                Message = _localizationManager.GetText(message),
                MessageType = messageType,
                CloseHandler = closeHandler
            };

            _stateManager.PushState<MessageBoxState>(popup);

            return popup;
        }
        
        public virtual IPopupController ConfirmationBox(string message, string title, MessageTypeId messageType, Action<PopupButtonId> closeHandler)
		{
            MessageBoxParams popup = new MessageBoxParams()
            {
                PopupType = PopupTypeId.Confirmation,
                Title = _localizationManager.GetText(title),
                Message = _localizationManager.GetText(message),
            MessageType = messageType,
                CloseHandler = closeHandler
            };

            _stateManager.PushState<MessageBoxState>(popup);
            
            return popup;
		}

        /// <summary>
        /// A wait box has no title or close handler, so closing it calls no callback.
        /// </summary>
        public virtual IPopupController WaitBox(string message)
		{
            MessageBoxParams popup = new MessageBoxParams()
            {
                PopupType = PopupTypeId.Wait,
                Message = _localizationManager.GetText(message),
            };

            _stateManager.PushState<MessageBoxState>(popup);

            return popup;
        }

        #endregion
        
        #region Private members

		// Singleton instance
		private static UnityAppRoot _instance;

        private const string _defaultRootName = "AppRoot";

        #endregion
        
        #region INameContext implementation
        
        /// <summary>
        /// Matches the name CreateAppRoot gives the root object.
        /// </summary>
        public string Name
        {
            get { return _defaultRootName; }
        }

        #endregion
    }    
}
