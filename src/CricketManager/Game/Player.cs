/*
 * Wraps one player GameObject: it reads the NavMeshAgent and Animator from it, works out a start
 * pose facing the field centre, and builds a state machine whose idle, move and rotate states
 * share that object, animator and agent. Public move, rotate, stop and emotion calls become FSM
 * transitions with arguments, and Update forwards CheckState then UpdateState to whichever state
 * is current. WaitForMove and WaitForRotation poll in a coroutine until the FSM is back in the
 * idle state, then set a flag and run the callback. For the kit, the constructor finds the
 * material that uses the form shader, and InitializeForm loads three textures asynchronously into
 * it.
 */
using UnityEngine; 
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;

namespace CricketManager.Game
{
    /// <summary>
    /// Base class for all players
    /// </summary>
    public class Player
    {
        protected const string cAnimatorThrowCurve = "Throw curve";
        protected const string cAnimatorEmotion = "Emotions";
        protected const string cAnimatorWaitHitParameterName = "WaitHit";
        protected const string cAnimatorEmotionIndex = "EmotionIndex";
        /// <summary>
        /// FindMaterial matches this exact shader name to pick the renderer and material slot that
        /// receives the form textures and colours.
        /// </summary>
        private const string cFormShaderName = "PA/Mobile/Form DoF";
        /// <summary>
        /// The constructor looks up a child with this name; if there is none, EnableShadowProjector
        /// does nothing.
        /// </summary>
        private const string cShadowProjectorTransformName = "BlobShadowProjector";
        /// <summary>
        /// Multiplies elapsed time in RotateToPosition, so the turn completes after 1 / 2 = 0.5
        /// seconds.
        /// </summary>
        private const float cRotationSpeed = 2.0f;

        // the type of player move
        public enum EPlayerMoveType
        {
            Walk, 
            Run,
            HappyRun,
            WalkSad,
            /// <summary>
            /// These members reuse the values of HappyRun and Run, so they compare equal to them;
            /// GetMoveSpeed slows only Walk and WalkSad, so all of these move at run speed.
            /// </summary>
            Catcher = HappyRun,
            CatcherHook = HappyRun,
            TalkRun = Run,
            ReturnToBowler = Run,
            Stumped = Run,
        }

        public PlayerPosition StartPosition { get; private set; }
        public virtual int PlayerId { get; set; }
        /// <summary>
        /// Cleared by MoveToPosition and set again only by ProcessWaitForMove, so it stays false
        /// unless WaitForMove is called after a move.
        /// </summary>
        public bool ReachDestination { get; private set; }
        public bool ReachRotation { get; private set; }

        protected ICommonRoot CommonRoot { get; private set; }
        protected FsmSystem FsmSystem { get; set; }
        public GameObject CricketPlayer { get; protected set; }
        public Animator PlayerAnimator { get; protected set; }
        public NavMeshAgent PlayerAgent { get; protected set; }
        /// <summary>
        /// Starts with only Happy and Sad; SetPlayerEmotion indexes it directly, so any other
        /// emotion type throws KeyNotFoundException unless an entry is added.
        /// </summary>
        public Dictionary<EPlayerEmotionType, AnimationInfo> PlayerEmotions { get; protected set; }
        public EPlayerType PlayerType { get; private set; }

        private readonly Transform _shadowTransform;
        private readonly IResourcesManager _resourcesManager;
        private readonly Vector3 _fieldCenter = Vector3.zero;
        /// <summary>
        /// AnimationIndex is what SetPlayerEmotion writes to the EmotionIndex animator float.
        /// </summary>
        private readonly AnimationInfo _happyEmotionInfo = new AnimationInfo { AnimationIndex = 0, AnimationName = "Happy" };
        private readonly AnimationInfo _sadEmotionInfo = new AnimationInfo { AnimationIndex = 1, AnimationName = "Sad" };

        /// <summary>
        /// The instance material found by FindMaterial or given to SetFormMaterial; the texture
        /// callbacks write into it and skip their work while it is null.
        /// </summary>
        private Material _formMaterial;

        /// <summary>
        /// Set as a side effect of FindMaterial; while null, SetFormMaterial ignores its argument.
        /// </summary>
        private SkinnedMeshRenderer _formMeshRenderer;

        /// <summary>
        /// Kept as fields so the wait coroutines can compare FsmSystem.CurrentState to _idleState
        /// by reference.
        /// </summary>
        private PlayerIdleState _idleState;
        private PlayerMoveState _moveState;
        private PlayerRotateState _rotateState;
        #region Public Methods

        /// <summary>
        /// Constructor of the base player
        /// </summary>
        /// <param name="playerRoot">Reference to prefab of player</param>
        /// <param name="startPos">The start position</param>
        /// <param name="commonRoot">Common root reference</param>
        /// <param name="playerType">The current player type</param>
        /// <param name="resourcesManager"></param>
        public Player(GameObject playerRoot, Vector3 startPos, ICommonRoot commonRoot, 
            EPlayerType playerType, IResourcesManager resourcesManager)
        {
            PlayerType = playerType;

            CricketPlayer = playerRoot;

            // The prefab must carry both components, because the agent is configured straight away
            // without a null check.
            PlayerAgent = playerRoot.GetComponent<NavMeshAgent>();
            PlayerAnimator = playerRoot.GetComponent<Animator>();

            PlayerAgent.updateRotation = true;
            PlayerAgent.updatePosition = true;

            _resourcesManager = resourcesManager;
            // temporary solution
            var up = _fieldCenter - startPos;
            // LookRotation needs a non-zero direction; a player that starts exactly at the centre
            // faces world forward instead. For example, a start of (10,0,0) gives (-10,0,0), so
            // the player faces -X.
            if (up == Vector3.zero)
                up = Vector3.forward;

            StartPosition = new PlayerPosition();
            StartPosition.Position = startPos;
            StartPosition.Rotation = Quaternion.LookRotation(up.normalized);

            // A freshly built player is at rest, so both flags begin true.
            ReachRotation = true;
            ReachDestination = true;

            CommonRoot = commonRoot;
            PlayerEmotions = new Dictionary<EPlayerEmotionType, AnimationInfo>();
            PlayerEmotions.Add(EPlayerEmotionType.Happy, _happyEmotionInfo);
            PlayerEmotions.Add(EPlayerEmotionType.Sad, _sadEmotionInfo);
            // Registration comes before the FSM exists, but Update checks FsmSystem for null, so
            // an early update does nothing.
            CommonRoot.AddPlayerToUpdate(this);


            // InitializeStates creates FsmSystem and must run first; entering idle with no
            // arguments picks a random idle animation.
            InitializeStates();
            FsmSystem.PerformTransition<PlayerIdleState>();

            // Also stores the matching renderer in _formMeshRenderer.
            _formMaterial = FindMaterial(cFormShaderName);
            // Turns off shadow receiving and reflection and light probes on every skinned
            // renderer, including inactive ones.
            EnableShadowsRecieve(false);

            _shadowTransform = CricketPlayer.transform.Find(cShadowProjectorTransformName);
        }


        /// <summary>
        /// Destroying the player
        /// </summary>
        public void Dispose()
        {
            // Afterwards only Update copes with the cleared references; other public methods
            // should not be called after Dispose.
            CommonRoot = null;
            _formMaterial = null;

            FsmSystem = null;
            _idleState = null;
            _rotateState = null;
            _moveState = null;

            // The renderer's material instance is destroyed explicitly because Unity does not free
            // instanced materials along with the GameObject.
            if (_formMeshRenderer != null)
                Object.Destroy(_formMeshRenderer.material);

            Object.Destroy(CricketPlayer);
        }


        /// <summary>
        /// Setting the form material
        /// </summary>
        /// <param name="formMaterial"></param>
        public void SetFormMaterial(Material formMaterial)
        {
            if (_formMeshRenderer == null)
                return;

            _formMaterial = formMaterial;
            _formMeshRenderer.material = formMaterial;
        }

        /// <summary>
        /// Initialize player and set his color.
        /// </summary>
        /// <param name="formTitle">Form name</param>
        /// <param name="mainColor">Main color of the player</param>
        /// <param name="secondaryColor">Secondary color of the player</param>
        public void InitializeForm(string formTitle, Color mainColor, Color secondaryColor)
        {
            // The three requests may complete in any order; each callback sets a different shader
            // property, so the order does not matter. The lambda captures both colours for the
            // mask callback.
            _resourcesManager.GetAsset<Texture2D>("texture/playerforms", formTitle, formTexture => 
                OnFormTextureLoaded(formTexture, mainColor, secondaryColor));
            _resourcesManager.GetAsset<Texture2D>("texture/playerforms", "Form_Base_D", OnPlayerBaseTextureLoaded);
            _resourcesManager.GetAsset<Texture2D>("texture/playerforms", "Form_N", OnPlayerNormalTextureLoaded);
        }


        /// <summary>
        /// Move player to position
        /// </summary>
        /// <param name="endPosition">End position of moving</param>
        /// <param name="moveType">Move type (Walk or run)</param>
        public virtual void MoveToPosition(Vector3 endPosition, EPlayerMoveType moveType)
        {
            ReachDestination = false;
            // With a Vector3, the move state clears any previous follow transform.
            FsmSystem.PerformTransition<PlayerMoveState>(endPosition, moveType);
        }


        /// <summary>
        /// Move player to position
        /// </summary>
        /// <param name="endPosition">End position of moving</param>
        /// <param name="moveType">Move type (Walk or run)</param>
        public virtual void MoveToPosition(Transform endPosition, EPlayerMoveType moveType)
        {
            ReachDestination = false;
            // With a Transform, the move state sets the agent destination to its position again
            // every frame, so the player follows it.
            FsmSystem.PerformTransition<PlayerMoveState>(endPosition, moveType);
        }


        /// <summary>
        /// Player start rotate to init position
        /// </summary>
        /// <param name="targetPoint">The point at which we want to rotate the player</param>
        public void RotateToPoint(Vector3 targetPoint)
        {
            // ReachRotation is not cleared here, so it reads true throughout the turn.
            FsmSystem.PerformTransition<PlayerRotateState>(targetPoint);
        }


        /// <summary>
        /// Stop the player. All animations will be stopped and player go to IdleState
        /// </summary>
        public void StopPlayer()
        {
            FsmSystem.PerformTransition<PlayerIdleState>();
        }

        /// <summary>
        /// Reset all animator's booleans and triggers to false
        /// </summary>
        public void ResetPlayer()
        {
            // A true argument makes the idle state play the idle tree node and zero speed and
            // direction at once instead of damping them.
            FsmSystem.PerformTransition<PlayerIdleState>(true);
        
            // Only Bool and Trigger parameters are reset; Float and Int parameters keep their
            // values.
            foreach (AnimatorControllerParameter parameter in PlayerAnimator.parameters)
            {
                if (parameter.type == AnimatorControllerParameterType.Bool)
                    PlayerAnimator.SetBool(parameter.name, false);
                if (parameter.type == AnimatorControllerParameterType.Trigger)
                    PlayerAnimator.ResetTrigger(parameter.name);
            }
        }

        /// <summary>
        /// Start the select player emotion
        /// </summary>
        /// <param name="emotionType">Emotion type</param>
        /// <param name="enable">Enable or disable player emotion</param>
        public virtual void SetPlayerEmotion(EPlayerEmotionType emotionType, bool enable)
        {
            // The player is stopped first so that the agent halts and the idle state takes over
            // before the emotion starts. Happy sets EmotionIndex 0 and Sad sets 1.
            StopPlayer();
            PlayerAnimator.SetFloat(cAnimatorEmotionIndex, PlayerEmotions[emotionType].AnimationIndex);
            PlayerAnimator.SetBool(cAnimatorEmotion, enable);
        }


        /// <summary>
        /// Set random idle animation to player
        /// </summary>
        public void SetIdleAnimation(int index = -1)
        {
            // -1 makes the idle state choose at random among animation clips whose names contain
            // "Idle"; any other value is used as the index.
            FsmSystem.PerformTransition<PlayerIdleState>(index);
        }

        /// <summary>
        /// Update player state
        /// </summary>
        public void Update()
        {
            // Each call runs CheckState before UpdateState; the null checks make this a no-op
            // after Dispose.
            if (FsmSystem != null && FsmSystem.CurrentState != null)
            {
                FsmSystem.CurrentState.CheckState();
                FsmSystem.CurrentState.UpdateState();
            }
        }


        /// <summary>
        /// Coroutine to wait player rotation end
        /// </summary>
        /// <param name="callback">Delegate on player rotation end</param>
        public void WaitForRotation(System.Action callback)
        {
            // The rotate state moves itself to idle once the player faces the target, which ends
            // this wait.
            CommonRoot.ExecuteCoroutine(ProcessWaitForRotation(callback));
        }
        

        /// <summary>
        /// Start process of waiting for player is reached his position
        /// </summary>
        /// <param name="callback">Delegate on palyer reach position</param>
        public void WaitForMove(System.Action callback)
        {
            CommonRoot.ExecuteCoroutine(ProcessWaitForMove(callback));
        }
        #endregion Public Methods


        #region Private Methods

        /// <summary>
        /// A null callback is ignored.
        /// </summary>
        protected void InvokeCallback(System.Action callback)
        {
            if (callback != null)
                callback();
        }


        /// <summary>
        /// Enabling shadow projector under player
        /// </summary>
        /// <param name="enable"></param>
        public void EnableShadowProjector(bool enable)
        {
            if (_shadowTransform != null)
                _shadowTransform.gameObject.SetActive(enable);
        }


        /// <summary>
        /// Runs outside the FSM and changes neither ReachRotation nor the current state. The height
        /// difference to the point is not removed, so a point above or below the player tilts it.
        /// </summary>
        public IEnumerator RotateToPosition(Vector3 point)
        {
            float lerpDelta = 0;
            float startTime = Time.time;
            var startRotation = CricketPlayer.transform.rotation;

            var rotationDirection = point - CricketPlayer.transform.position;
            var endDirection = Quaternion.LookRotation(rotationDirection.normalized);
            while (lerpDelta < 1.0f)
            {
                // Example: 0.25 s after the start, lerpDelta is 0.5 and the player is halfway.
                // Quaternion.Lerp clamps the t value, so an overshoot on the last frame lands
                // exactly on the target.
                lerpDelta = (Time.time - startTime) * cRotationSpeed;
                CricketPlayer.transform.rotation = Quaternion.Lerp(startRotation, endDirection, lerpDelta);
                yield return 0;
            }
        }


        /// <summary>
        /// Calculate ball move time from player hand to some point
        /// </summary>
        protected float CalculateBallMoveTime(Vector3 startPoint, Vector3 endPoint, float ballSpeed)
        {
            // Only horizontal distance counts. From (0,2,0) to (30,0,40) the distance is 50, so a
            // speed of 25 gives 2 seconds; a speed of zero yields infinity or NaN, not an
            // exception.
            startPoint.y = 0.0f;
            endPoint.y = 0.0f;
            float distance = Vector3.Distance(startPoint, endPoint);
            float moveTime = distance / ballSpeed;
            return moveTime;
        }


        Material FindMaterial(string shaderName)
        {
            // Inactive children are searched too; the first renderer and slot whose shader name
            // matches wins.
            var renderers = CricketPlayer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            foreach (var renderer in renderers)
            {
                // we should look thought the sharedMaterials, because material will create the new material if it accesed to instance
                var sharedMaterials = renderer.sharedMaterials;
                for (int i = 0; i < sharedMaterials.Length; i++)
                {
                    var material = sharedMaterials[i];
                    if (material != null && material.shader != null && material.shader.name == shaderName)
                    {
                        _formMeshRenderer = renderer;
                        // Reading renderer.materials gives that renderer its own copies, so
                        // changing the form colours does not change the shared asset.
                        return renderer.materials[i];
                    }
                }
            }
            return null;
        }


        void EnableShadowsRecieve(bool enable)
        {
            var renderers = CricketPlayer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            foreach (var renderer in renderers)
            {
                renderer.receiveShadows = enable;
                renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
                renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            }
        }


        void InitializeStates()
        {
            // All three states share this FsmSystem and the same object, animator and agent, and
            // they are registered by type for PerformTransition.
            FsmSystem = new FsmSystem();
            _idleState = new PlayerIdleState(CricketPlayer, PlayerAnimator, PlayerAgent, FsmSystem);
            _moveState = new PlayerMoveState(CricketPlayer, PlayerAnimator, PlayerAgent, FsmSystem);
            _rotateState = new PlayerRotateState(CricketPlayer, PlayerAnimator, PlayerAgent, FsmSystem);

            FsmSystem.AddState<PlayerIdleState>(_idleState);
            FsmSystem.AddState<PlayerMoveState>(_moveState);
            FsmSystem.AddState<PlayerRotateState>(_rotateState);
        }


        IEnumerator ProcessWaitForRotation(System.Action callback)
        {
            // Any return to idle ends the loop, whether the player arrived, was stopped or left
            // the field; if the FSM is already idle, the loop is skipped.
            while (FsmSystem.CurrentState != _idleState)
            {
                yield return 0;
            }
            ReachRotation = true;
            if (callback != null)
                callback();
        }


        IEnumerator ProcessWaitForMove(System.Action callback)
        {
            while (FsmSystem.CurrentState != _idleState)
            {
                yield return 0;
            }
            // Set whenever the wait ends, even if the destination was not actually reached.
            ReachDestination = true;
            if (callback != null)
                callback();
        }


        void OnFormTextureLoaded(Texture2D formTexture, Color mainColor, Color secondaryColor)
        {
            // Unlike the other two callbacks, this one also skips a null texture; the base and
            // normal callbacks pass a null texture straight into the material.
            if (_formMaterial != null && formTexture != null)
            {
                _formMaterial.SetTexture("_MaskTex", formTexture);
                _formMaterial.SetColor("_Color1", mainColor);
                _formMaterial.SetColor("_Color2", secondaryColor);
            }
        }


        void OnPlayerBaseTextureLoaded(Texture2D texture)
        {
            if (_formMaterial != null)
            {
                _formMaterial.SetTexture("_BaseTex", texture);
            }
        }


        void OnPlayerNormalTextureLoaded(Texture2D texture)
        {
            if (_formMaterial != null)
            {
                _formMaterial.SetTexture("_NormalMap", texture);
            }
        }
        #endregion Private Methods
    }
}
