using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Represents the Unity application state.
    /// </summary>
    public abstract class UnityAppStateBase : UnityMonoBehaviour, IAppState, IUnityAppStateData
    {
        #region Serialized fields
        
        [SerializeField, ReadOnlyField("Main Camera")]
        private GameObject _mainCameraGo;
        [SerializeField, ReadOnlyField("Input Root")]
        private GameObject _inputRootGo;
        [SerializeField, ReadOnlyField("Content Root")]
        private GameObject _contentRootGo;
        [SerializeField, ReadOnlyField]
        private int _stackIndex;
        [SerializeField, ReadOnlyField]
        private bool _active;
        #endregion //Serialized fields
        #region PDA

        private bool _isActivated;
        
        #region IPdaState Members

        /// <inheritdoc />
        public virtual void Exit()
        {
            // Exiting always pops the top of the stack through the switcher, not necessarily this
            // state, so it assumes this state is on top.
            _stateManager.PopState();
        }

        #endregion //IPdaState Members

        #endregion //PDA

        #region Scene stuff

        public abstract UnityLevelManager SceneManager
        {
            get;
        }

        /// <summary>
        /// Gets the scene behaviour by its type. The search in Id is limited by scene object root.
        /// </summary>
        /// <typeparam name="T">MonoBehaviour type contained by root GameObject.</typeparam>
        protected T GetLevelBehaviour<T>() where T : class
        {
            // Returns null before a level loads, so callers must handle null.
            if (!SceneManager.IsLevelLoaded)
                return null;
                
            return SceneManager.LevelRootGo.GetComponent<T>();
        }
        
        /// <summary>
        /// Gets the scene behaviour by its type from any GameObject of loaded scene.
        /// </summary>
        /// <typeparam name="T">MonoBehaviour type contained by root GameObject.</typeparam>
        protected T GetSceneBehaviour<T>() where T : class
        {
            if (SceneManager.IsLevelLoaded)
            {
                // Root objects are searched in enumeration order, and the first match wins.
                foreach (var rootGo in SceneManager)
                {
                    var component = rootGo.GetComponent<T>();
                    if (component != null)
                        return component;
                }
            }

            return default(T);
        }

        #endregion //Scene stuff

        #region Initialization

        /// <summary>
        /// Initializes this object.
        /// </summary>
        internal void Initialize(IPdaStateSwitcher stateManager, int stackIndex, GameObject contentRootGo, GameObject cameraGo, GameObject inputRootGo)
        {
            // Prefixing with the stack index keeps the names of repeated states distinct in the
            // hierarchy.
            name = string.Format("{0}_{1}", stackIndex, Name);
            _stateManager = stateManager;
            _stackIndex = stackIndex;
            _mainCameraGo = cameraGo;
            _contentRootGo = contentRootGo;
            _inputRootGo = inputRootGo;
            // Input starts disabled; only Activate turns it on, so a pushed state ignores input
            // until it is activated.
            _inputRootGo.SetActive(false);
            // Dependencies resolve last, after the fields that overrides may read are set.
            OnInitDependencies();
        }
        
        #endregion //Initialization

        #region Push/Pop/Activate/Deactivate

        /// <summary>
        /// Called by state manager in order to perform push operation for current object.
        /// </summary>
        /// <param name="args">Method arguments passing to state from call of States.Push(args).</param>
        internal void Push(params object[] args)
        {
            OnPush(args);
        }

        /// <summary>
        /// Called by state manager in order to perfom pop operation for current object.
        /// </summary>
        /// <param name="destroy">true - delete object after end of pop operation.</param>
        internal void Pop(bool destroy = false)
        {
            // OnPop runs while the object is still active, before it is hidden or destroyed.
            OnPop();
            if (destroy)
            {
                // first disable to prevent the object from being drawn before it is destroyed
                gameObject.SetActive(false);
                // Destroy is deferred to the end of the frame, which is why the object is
                // deactivated first.
                Destroy(gameObject);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Activates this state.
        /// </summary>
        internal void Activate()
        {
            SetInputEnabled(true);
            // firstActivate is true only on the first call, because the flag is set after the
            // callback.
            OnActivate(!_isActivated);
            _isActivated = true;
            _active = true;
        }

        /// <summary>
        /// Deactivates this state.
        /// </summary>
        internal void Deactivate()
        {
            // The deactivation order mirrors activation: the flag clears first, and input goes off
            // after OnDeactivate.
            _active = false;
            OnDeactivate();
            SetInputEnabled(false);
        }

        #endregion //Push/Pop/Activate/Deactivate

        #region Overridable

        /// <summary>
        /// Called Iotd resolve dependencies and initialize internal state object members.
        /// </summary>
        protected virtual void OnInitDependencies()
        {
            _console = this.ResolveDependency<IConsole>();
            _appTools = this.ResolveDependency<IAppTools>();
        }

        /// <summary>
        /// Called at the beginning of push.
        /// </summary>
        /// <remarks>Place all code of initializing state/bulding UI here.</remarks>
        protected virtual void OnPush(object[] args)
        {
        }

		public virtual void ProcessStateExit()
		{
			// This calls only OnPop and neither hides nor destroys the object, unlike Pop.
			OnPop();
		}

		/// <summary>
		/// Called at the end of pop.
		/// </summary>
		/// <remarks>Place all code of destructing state here.</remarks>
		protected virtual void OnPop()
        {
        }

        /// <summary>
        /// Called when state activated.
        /// </summary>
        /// <remarks>Place all initialize code of state (enabling, etc) here.</remarks>
        /// <param name="firstActivate">is true when first state activation processed.</param>
        protected virtual void OnActivate(bool firstActivate)
        {
        }

        /// <summary>
        /// Called when state deactivated.
        /// </summary>
        /// <remarks>Place all deinitializing/drawing update and containres disable code here.</remarks>
        protected virtual void OnDeactivate()
        {
        }

        #endregion //Overridable

        #region IUnityAppState Members

        /// <inheritdoc />
        public Camera MainCamera
        {
            get
            {
                if (_mainCameraGo != null)
                    return _mainCameraGo.GetComponent<Camera>();

                return null;
            }
        }

        /// <inheritdoc />
        public GameObject MainCameraGo
        {
            get { return _mainCameraGo; }
            internal set { _mainCameraGo = value; }
        }

        /// <inheritdoc />
        public GameObject ContentRootGo
        {
            get { return _contentRootGo; }
        }

        /// <inheritdoc />
        public bool ContentEnabled
        {
            get { return _contentRootGo.activeSelf; }
            set { _contentRootGo.SetActive(value); }
        }

        /// <inheritdoc />
        public GameObject InputRootGo
        {
            get { return _inputRootGo; }
        }

        /// <inheritdoc />
        public bool InputEnabled
        {
            get { return _inputRootGo.activeSelf; }
            set { SetInputEnabled(value); }
        }

        private void SetInputEnabled(bool enabled)
        {
            _inputRootGo.SetActive(enabled);
            // Both the input root and UI input under the content root are toggled together.
            UnityUtility.EnableUiInput(_contentRootGo, enabled);
        }

        /// <inheritdoc />
        public virtual StatePresentationModeId PresentationMode
        {
            get { return StatePresentationModeId.Grouping; }
        }

        #endregion //IUnityAppState Members

        #region IPdaState Members
        
        /// <inheritdoc />
        public bool IsActive
        {
            get { return _active; }
        }
        #endregion //IPdaState Members

        #region Properties

        protected IConsole _console { get; private set; }

        protected IPdaStateSwitcher _stateManager { get; private set; }

        protected IAppTools _appTools { get; private set; }

        public int StackIndex
        {
            get { return _stackIndex; }
        }

        public virtual string Name
        {
            get { return GetType().Name; }
        }

        #endregion //Properties
    }
}
