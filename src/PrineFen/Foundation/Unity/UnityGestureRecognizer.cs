/*
 * Gesture recognizer base that runs a state machine from Update. In Possible it asks the subclass
 * whether a gesture starts from mouse or touch. In Started it advances each frame through
 * GetNextState and reports phases to the subclass hooks, and finished states are reset on the next
 * frame. RequireGestureRecognizerToFail adds this recognizer to another's acceptor list, so it
 * waits while that one runs and then resumes or fails. Nothing runs while Delegate is null.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace PrineFen.Foundation.Unity
{
	abstract class UnityGestureRecognizer : UnityMonoBehaviour, IGestureRecognizer, IGestureInfo, IEnumerable<GestureTouchPosition>
	{
		#region Private Fields

		// Mouse buttons as Input numbers them; the mouse pointer's id and the first touch's id as
		// the event system numbers them.
		protected const int MOUSE_BUTTON_LEFT = 0;
		protected const int MOUSE_BUTTON_RIGHT = 1;
		protected const int TOUCH_ID_MOUSE = -1;
		protected const int TOUCH_ID_FIRST_TOUCH = 0;

		[SerializeField]
		bool _emulateTouchesWithMouse = true;

		/// <summary>
		/// _failAcceptors are recognizers waiting on this one; _failTarget is the one this
		/// recognizer waits on.
		/// </summary>
		List<UnityGestureRecognizer> _failAcceptors = new List<UnityGestureRecognizer> (4);
		UnityGestureRecognizer _failTarget = null;
		GestureRecognizerStateId _state = GestureRecognizerStateId.Possible;
		GesturePhaseId _gesturePhase = GesturePhaseId.Began;
		GestureInputSourceId _inputSource = GestureInputSourceId.Touch;
		/// <summary>
		/// Grows by Time.deltaTime while Started or Waiting, and is exposed as TimeSinceStarted.
		/// </summary>
		float _startedTime = 0f;
		#endregion

		#region Public Properties

		public bool EmulateTouchesWithMouse
		{
			get { return _emulateTouchesWithMouse; }
			set {
				_emulateTouchesWithMouse = value;
			}
		}
		#endregion

		#region Internal helpers
		protected void ExecuteDelegate()
		{
			if (Delegate != null) {
				Delegate (this);
			}
		}

		protected void Fail()
		{
			State = GestureRecognizerStateId.Failed;
			// Only acceptors still Waiting are resumed, so an idle one is left alone.
			foreach (var acceptor in _failAcceptors) {
				if (acceptor._state == GestureRecognizerStateId.Waiting) {
					acceptor.Resume ();
				}
			}
		}

		protected void Cancel()
		{
			State = GestureRecognizerStateId.Cancelled;
			foreach (var acceptor in _failAcceptors) {
				acceptor.Resume ();
			}
		}

		protected void End()
		{
			State = GestureRecognizerStateId.Ended;
			// A recognized gesture fails every acceptor, so a gesture waiting on it never fires.
			foreach (var acceptor in _failAcceptors) {
				acceptor.Fail ();
			}
		}

		/// <summary>
		/// Fills activeTouches with touches that have not ended or been cancelled; a just-began
		/// touch counts only when it is not over UI. Returns false when more than
		/// expectedTouchCount qualify. For example, with expected 2 and touches [moved, moved],
		/// there are 2 active and 0 world touches and touchCount equals 2, so the result is false.
		/// Adding a third touch that began over UI makes touchCount 3, so the result is true.
		/// activeTouches needs room for expectedTouchCount entries.
		/// </summary>
		protected bool CheckContinuousGestureStart(int expectedTouchCount, Touch[] activeTouches)
		{
			int touchCount = Input.touchCount;
			if (touchCount >= expectedTouchCount) {
				bool active;
				int worldTouches = 0;
				int activeTouchCount = 0;

				for (int i = 0; i < touchCount; ++i) {
					var touch = Input.GetTouch (i);
					active = false;
					if (touch.phase != TouchPhase.Ended && 
							touch.phase != TouchPhase.Canceled) {

						if (touch.phase == TouchPhase.Began) {
							if (IsWorldTouch (touch.fingerId)) {
								active = true;
								worldTouches++;
							}
						} else {
							active = true;
						}
					}

					if (active) {
						if (activeTouchCount >= expectedTouchCount) {
							return false;
						}
						activeTouches [activeTouchCount] = touch;
						activeTouchCount++;
					}
				}
				if (activeTouchCount == expectedTouchCount) {
					// require expected amount of touches for gesture to start, but allow
					// more touches to be in input
					if (touchCount > expectedTouchCount) {
						return true;
					}
					// at least one of the active touches should be related to the world
					return worldTouches > 0; 
				}
			}
			return false;
		}

		/// <summary>
		/// True when the pointer is not over an event-system object; the default -1 is the mouse
		/// pointer id.
		/// </summary>
		protected bool IsWorldTouch(int touchId = -1)
		{
			return !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject (touchId);
		}

		private void Update()
		{
			if (Delegate != null) {
				switch (_state) {
				case GestureRecognizerStateId.Possible :
					TryStart ();
					break;
				case GestureRecognizerStateId.Started:
					_startedTime += Time.deltaTime;
					OnUpdate (false);
					break;
				case GestureRecognizerStateId.Waiting:
					_startedTime += Time.deltaTime;
					break;
				// Ended, Failed and Cancelled land here and go back to Possible on the next frame.
				default:
					Reset ();
					break;
				}
			}
		}

		/// <summary>
		/// If the fail target is Started right now the gesture waits; otherwise it starts at once
		/// via OnUpdate(true).
		/// </summary>
		void TryStart()
		{
			if (OnStart ()) {
				// update touch info with touch start position
				OnGestureUpdateTouchPosition (_inputSource, true);
				// we handle recognizers which require other recognizers to fail for
				// gesture to be recognized: prepare target, wait for it to fail, then
				// start this gesture. A little bit convoluted, but hey, it works:-)
				if (_failTarget != null && _failTarget._state == GestureRecognizerStateId.Started) {
					State = GestureRecognizerStateId.Waiting;
				} else {
					OnUpdate (true);
				}
			}
		}

		protected bool OnStart()
		{
			// Mouse is tried before touch when emulation is on, and the matching source is kept
			// for later updates.
			if (Input.mousePresent && _emulateTouchesWithMouse && OnGestureStart (GestureInputSourceId.Mouse)) {
				_inputSource = GestureInputSourceId.Mouse;
				return true;
			} else if (Input.touchSupported && OnGestureStart (GestureInputSourceId.Touch)) {
				_inputSource = GestureInputSourceId.Touch;
				return true;
			}
			return false;
		}

		/// <summary>
		/// started is true on the first frame or on resume: the state becomes Started without a
		/// position refresh, since TryStart already set it. Later frames refresh the position and
		/// report Changed. Ended refreshes, reports and fails acceptors, while Cancelled and
		/// failure report nothing to the subclass.
		/// </summary>
		protected void OnUpdate(bool started)
		{
			GestureRecognizerStateId newState = GetNextState (_inputSource);
			if (newState == GestureRecognizerStateId.Started) {
				if (started) {
					State = GestureRecognizerStateId.Started;
					_gesturePhase = GesturePhaseId.Started;
				} else {
					_gesturePhase = GesturePhaseId.Changed;
					OnGestureUpdateTouchPosition (_inputSource, false);
				}
				OnGestureUpdate (_inputSource, _gesturePhase);
			} else if (newState == GestureRecognizerStateId.Ended) {
				_gesturePhase = GesturePhaseId.Ended;
				OnGestureUpdateTouchPosition (_inputSource, false);
				OnGestureUpdate (_inputSource, _gesturePhase);
				End ();
			} else if (newState == GestureRecognizerStateId.Cancelled) {
				_gesturePhase = GesturePhaseId.Ended;
				Cancel ();
			} else {
				_gesturePhase = GesturePhaseId.Ended;
				Fail ();
			}
		}

		void Resume()
		{
			OnUpdate (true);
		}

		/// <summary>
		/// The base returns Cancelled, so a subclass without an override cancels on its first
		/// update.
		/// </summary>
		protected virtual GestureRecognizerStateId GetNextState(GestureInputSourceId inputSource)
		{
			return GestureRecognizerStateId.Cancelled;
		}

		#endregion

		#region Handlers for updates from derived class
		protected virtual bool OnGestureStart(GestureInputSourceId inputSource)
		{
			return false;
		}

		protected virtual void OnGestureUpdate (GestureInputSourceId inputSource, GesturePhaseId gesturePhase)
		{
		}

		protected virtual void OnGestureUpdateTouchPosition(GestureInputSourceId inputSource, bool initialPosition)
		{
		}
		#endregion

		#region IGestureRecognizer Members

		public bool Enabled
		{
			get { return enabled; }
			set {
				// Disabling a recognizer that is not idle cancels it first, which resumes its
				// acceptors.
				if (!value) {
					if (_state != GestureRecognizerStateId.Possible) {
						Cancel ();
					}
				}
				enabled = value;
			}
		}

		public GestureRecognizerStateId State
		{
			get { return _state; }
			private set {
				_state = value;
			}
		}

		public Action<IGestureRecognizer> Delegate { get; set; }

		/// <summary>
		/// Unlinks from any previous target first; a null target, or one that is not a
		/// UnityGestureRecognizer, leaves no link.
		/// </summary>
		public void RequireGestureRecognizerToFail(IGestureRecognizer other)
		{
			if (_failTarget != null) {
				_failTarget._failAcceptors.Remove (this);
			}
			_failTarget = other as UnityGestureRecognizer;
			if (_failTarget != null) {
				_failTarget._failAcceptors.Add (this);
			}
		}

		public IGestureInfo TouchInfo
		{
			get { return this; }
		}

		public virtual void Reset()
		{
			_startedTime = 0f;
			_gesturePhase = GesturePhaseId.Began;
			State = GestureRecognizerStateId.Possible;
		}

		#endregion

		#region IGestureInfo Members

		/// <summary>
		/// Averages current and last coordinates over all touches, so touches at (0,0) and (10,4)
		/// give (5,2). It throws when there are no touches.
		/// </summary>
		public virtual GestureTouchPosition CenterPoint
		{
			get {
				int count = TouchCount;
				if (count > 0) {
					if (count == 1) {
						return GetTouch (0);
					} else {
						GestureTouchPosition center = GetTouch (0);
						for (int i = 1; i < count; i++) {
							var position = GetTouch (i);
							center.X += position.X;
							center.Y += position.Y;
							center.LastX += position.LastX;
							center.LastY += position.LastY;
						}
						center.X /= count;
						center.Y /= count;
						center.LastX /= count;
						center.LastY /= count;
						return center;
					}
				} else {
					throw new InvalidOperationException ("No touches are available");
				}
			}
		}

		public GesturePhaseId Phase
		{
			get { return _gesturePhase; }
		}

		public GestureInputSourceId InputSource
		{
			get { return _inputSource; }
		}

		public float TimeSinceStarted
		{
			get { return _startedTime; }
		}

		public virtual bool IsContinuous
		{
			get { return false; }
		}

		public virtual int TouchCount
		{
			get { return 0; }
		}

		public virtual GestureTouchPosition GetTouch(int touchId)
		{
			throw new IndexOutOfRangeException ();
		}

		public IEnumerator<GestureTouchPosition> GetEnumerator()
		{
			for (int i = 0; i < TouchCount; i++) {
				yield return GetTouch (i);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator ();
		}

		#endregion
	}
}
