/*
 * Moves a cricket ball game object from where it is to a fixed point or a moving transform, either
 * purely along a computed path or by handing it over to the Unity physics engine partway. A
 * MoveBallToPosition overload records what to follow, then SetupBallForMoving resets timing and
 * state and picks one per-frame handler, stored in _updateAction, that the owner's Update calls
 * each frame. Every handler turns elapsed time into a 0–1 progress value, lays the path out with
 * ProcessBallMoving and CalculateBallBending, and sets BallState to Idle once the ball has arrived
 * or slowed down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CricketManager.Game
{
	public class Ball 
	{		
		//Public fields..
		public Transform BallTransform 
		{
			get;
			private set;
		}

		public EBallState BallState
		{
			get;
			private set;
		}

		//Length of movement animation
		public float MoveTime
		{
			get;
			private set;
		}
			
		public Vector3 StartPosition
		{
			get;
			private set;
		}

		public Vector3 Destination 
		{
			get;
			private set;
		}
		//..Public fields
		
		public float BallSpeed
		{
			get
			{
				return cBallSpeed;
			}
		}

		public float BallThrowSpeed 
		{
			get
			{
				return cBallThrowSpeed;
			}
		}
		
		public float MoveProgress 
		{
			get;
			private set;
		}
				
		enum EBallFollowingType 
		{
			Position,
			Transform,
			Bat,
		}
		
		const string cTrailTransformName = "Trail";
		const string cLevelCollidersTag = "LevelColliders";
		
		const float cBallSpeed = 15.0f;
		const float cBallThrowSpeed = 8.0f;

		const float cBounceDist = 0.6f;
		const float cGroundHeight = 0.0f;
		const float cMinBallVelocity = 0.2f;

		const float cForceMultiplier = 10.0f;
		const float cRaycastDistance = 2.0f;

		const float cMinMoveProgressToCheckCollision = 0.5f;
		
		readonly Rigidbody _ballRigidbody;
		
		EBallThrowType _currentThrowType = EBallThrowType.MoveStraightLine;		
		List<Vector3> _ballDebugPos = new List<Vector3>();
		readonly GameObject _ballTrail;
		
		Action _updateAction;

		float _moveStartTime;
		
		Vector3 _forceDirection;

		Transform _endPoint = null;

		float _throwMultiplier;
		float _throwBouncedMultiplier;

		EBallFollowingType _followingType;
		BatsmanHitState _hitState;

		Vector3 _lastPos;
	
		Transform _destination;
		Transform _precalculatedTransform;
		
		float _tempStartTime = -1.0f;
		
		float _lastBallPositionTimeStamp;
		float _startMoveTime;

		/// <summary>
		/// Requires a Rigidbody on the ball and a child named by cTrailTransformName; if
		/// Transform.Find returns null for that child, reading .gameObject throws.
		/// </summary>
		public Ball(GameObject ball) 
		{
			BallTransform = ball.transform;
			_ballRigidbody = BallTransform.GetComponent<Rigidbody>();
			_ballTrail = BallTransform.Find(cTrailTransformName).gameObject;		
		}

		/// <summary>
		/// Has to be called once per frame by the owner; it does nothing after StopBall or after a
		/// handler has cleared _updateAction.
		/// </summary>
		public void Update()
		{
			if (_updateAction != null)
				_updateAction();
		}
		
		public void MoveBallToPosition(Vector3 endPoint, EBallThrowType throwType, EBallMoveType moveType) 
		{
			_endPoint = null;
			_followingType = EBallFollowingType.Position;
			SetupBallForMoving(endPoint, throwType, moveType);
		}
		
		/// <summary>
		/// The target is read live through _endPoint on every frame, so the ball tracks the
		/// transform if it moves; only the starting distance and MoveTime come from its position at
		/// this call.
		/// </summary>
		public void MoveBallToPosition(Transform endPoint, EBallThrowType throwType, EBallMoveType moveType)
		{
			_endPoint = endPoint;
			_followingType = EBallFollowingType.Transform;
			SetupBallForMoving(endPoint.position, throwType, moveType);
		}

		/// <summary>
		/// Kinematic is switched off first, or the impulse would have no effect on the body.
		/// </summary>
		public void AddForce(Vector3 direction) 
		{
			_ballRigidbody.isKinematic = false;			
			_ballRigidbody.AddForce(direction, ForceMode.Impulse);
		}
		
		public void StopBall()	
		{
			BallState = EBallState.Idle;
			_updateAction = null;
			_ballRigidbody.isKinematic = true;
			_ballTrail.SetActive(false);
		}
		
		/// <summary>
		/// Stopping first makes the body kinematic and clears the handler, so neither physics nor
		/// the path moves the ball away from the parent's origin.
		/// </summary>
		public void SetParent(Transform parent) 
		{
			StopBall();
							
			BallTransform.parent = parent;
			BallTransform.localPosition = Vector3.zero;
		}
		
		/// <summary>
		/// Checks the state once per step, which is once per frame when the iterator is run as a
		/// Unity coroutine; the callback runs once, after the wanted state is seen, and may be
		/// null.
		/// </summary>
		public IEnumerator WaitForBallState(EBallState ballState, Action callback)
		{
			while(BallState != ballState)
				yield return 0;
			
			if (callback != null)
				callback();
		}
		
		//Move ball to position..
		void SetupBallForMoving(Vector3 endPoint, EBallThrowType throwType, EBallMoveType moveType) 
		{
			// Callers set _endPoint and _followingType before calling this, because
			// ProcessBallMoving reads them.
			_tempStartTime = -1.0f;
			_currentThrowType = throwType;	
			MoveProgress = 0.0f;		
			_ballRigidbody.isKinematic = true;			
			BallState = EBallState.Move;
			
			float distance = Vector3.Distance(BallTransform.position, endPoint);
			
			// MoveTime is distance divided by speed: a 16-unit throw takes 16 / 8 = 2 s, while 15
			// units at the normal speed takes 1 s.
			if (throwType == EBallThrowType.Throw) 
			{
				MoveTime = distance / cBallThrowSpeed;
			}
			else 
			{
				MoveTime = distance / cBallSpeed;
			}
			
			_moveStartTime = Time.time;
			_ballTrail.SetActive(true);
			Destination = endPoint;
			StartPosition = BallTransform.position;
			// These scale progress for the two halves of a throw: 1/0.6 maps 0–0.6 to 0–1 before
			// the bounce, and 1/0.4 maps 0.6–1 to 0–1 after it.
			_throwMultiplier = 1.0f / cBounceDist;
			_throwBouncedMultiplier = 1.0f / (1.0f - cBounceDist);
			_startMoveTime = Time.time;
			
			switch (moveType)
			{
			case EBallMoveType.Simple:
				// The lambdas capture throwType and endPoint as they are now, so a later call
				// replaces the handler entirely and does not change a running one.
				_updateAction = () => ProcessBallMovingSimple(throwType, endPoint);
				break;
					
			case EBallMoveType.CheckCollision:
				_updateAction = () => ProcessMovingWithCollision(throwType, endPoint);
				break;

			case EBallMoveType.AddForce:
				_updateAction = () => ProcessMovingWithForce(throwType, endPoint);
				break;

			case EBallMoveType.MoveWithPhysics:
				_updateAction = () => ProcessMovingWithSimplePhysics(throwType, endPoint);
				break;								
			}
		}
		
		void ProcessBallMoving(EBallThrowType throwType, Vector3 endPoint, float lerpDelta) 
		{
			// The ball leaves its parent only once progress is above zero, so on a frame with zero
			// progress it stays attached where it is.
			if(BallTransform.parent != null && lerpDelta > 0.0f)
				BallTransform.parent = null;

			Vector3 ballPosition = Vector3.Lerp(StartPosition, endPoint, lerpDelta);
			MoveProgress = lerpDelta;
			BallTransform.LookAt(endPoint);

			//Calculate current height..
			ballPosition.y = CalculateBallBending(throwType, lerpDelta, StartPosition.y, endPoint.y);
			//..Calculate current height
			
			switch (_followingType)
			{
			case EBallFollowingType.Position:
				BallTransform.position = ballPosition;
				break;
			
			case EBallFollowingType.Transform:
				CorrectBallPosition(_endPoint, ballPosition, throwType != EBallThrowType.Throw, lerpDelta);							
				break;
			}			
		}
		
		void ProcessBallMovingSimple(EBallThrowType throwType, Vector3 endPoint) 
		{
			float lerpDelta = CalculateLerpDelta(_moveStartTime, MoveTime);

			ProcessBallMoving(throwType, endPoint, lerpDelta);			

			if (lerpDelta >= 1.0f) 
			{
				MoveProgress = 1.0f;
				StopBall();
			}
		}

		/// <summary>
		/// Follows the path until it is halfway there; after that, a one-unit forward ray that hits
		/// something stores the reflected direction and turns physics on, which also stops further
		/// ray checks.
		/// </summary>
		void ProcessMovingWithForce(EBallThrowType throwType, Vector3 endPoint) 
		{
			float lerpDelta = CalculateLerpDelta(_moveStartTime, MoveTime);
									
			if (_ballRigidbody.isKinematic && lerpDelta > cMinMoveProgressToCheckCollision) 
			{
				RaycastHit hitCollider;
				bool hitCollision = Physics.Raycast(BallTransform.position, BallTransform.forward, out hitCollider, 1.0f);

				if (hitCollision) 
				{
					Vector3 hitDirection = hitCollider.point - BallTransform.position;
					_forceDirection = Vector3.Reflect(hitDirection, hitCollider.normal);
					_ballRigidbody.isKinematic = false;
				}								
			}
										
			if (lerpDelta >= 1.0f) 
			{
				MoveProgress = 1.0f;

				// The impulse is applied only once, when Roll is entered: its size is MoveTime ×
				// 10, so a 2 s move pushes with magnitude 20; with no recorded hit,
				// _forceDirection keeps its earlier value.
				if (BallState != EBallState.Roll) 
				{
					_ballTrail.SetActive(false);
					BallState = EBallState.Roll;									
					AddForce(_forceDirection.normalized * MoveTime  * cForceMultiplier);
				}
				
				if (_ballRigidbody.velocity.magnitude < cMinBallVelocity && BallState == EBallState.Roll) 
				{
					BallState = EBallState.Idle;
					_updateAction = null;
				}
			}
			else 
			{
				ProcessBallMoving(throwType, endPoint, lerpDelta);
			}
		}
		
		/// <summary>
		/// Moves along the path to the end, then makes the body non-kinematic and keeps polling
		/// until its speed drops below cMinBallVelocity.
		/// </summary>
		void ProcessMovingWithSimplePhysics(EBallThrowType throwType, Vector3 endPoint) 
		{
			float lerpDelta = CalculateLerpDelta(_moveStartTime, MoveTime);

			if (lerpDelta >= 1.0f) 
			{
				_ballTrail.SetActive(false);
				_ballRigidbody.isKinematic = false;
				MoveProgress = 1.0f;

				if (_ballRigidbody.velocity.magnitude < cMinBallVelocity) 
				{
					BallState = EBallState.Idle;
					_updateAction = null;
				}
			}
			else 
			{
				ProcessBallMoving(throwType, endPoint, lerpDelta);
			}
		}

		/// <summary>
		/// While kinematic it follows the path; past halfway, a hit on a rigidbody tagged
		/// LevelColliders turns physics on and sets Roll, and after one more path step physics
		/// moves the ball alone.
		/// </summary>
		void ProcessMovingWithCollision(EBallThrowType throwType, Vector3 endPoint) 
		{
			float lerpDelta = CalculateLerpDelta(_moveStartTime, MoveTime);

			if (_ballRigidbody.isKinematic) 
			{
				if (!CheckCollision(cLevelCollidersTag, cRaycastDistance) || lerpDelta < cMinMoveProgressToCheckCollision) 
				{
					ProcessBallMoving(throwType, endPoint, lerpDelta);
				}
				else
				{
					_ballRigidbody.isKinematic = false;
					BallState = EBallState.Roll;					
					ProcessBallMoving(throwType, endPoint, lerpDelta);					
				}
			}

			if (lerpDelta >= 1.0f) 
			{
				_ballTrail.SetActive(false);
				MoveProgress = 1.0f;
				
				// Idle requires the overall speed and the vertical velocity both to be below 0.2,
				// so a ball that is still falling keeps the handler running.
				if (_ballRigidbody.velocity.magnitude < cMinBallVelocity && _ballRigidbody.velocity.y < cMinBallVelocity)				
				{
					_ballTrail.SetActive(false);
					_updateAction = null;
					BallState = EBallState.Idle;
				}
			}			
		}
		
		/// <summary>
		/// Elapsed time over duration, clamped: 0 at the start, 0.5 halfway through a 2 s move
		/// (after 1 s), and 1 from then on.
		/// </summary>
		float CalculateLerpDelta(float startTime, float animationTime) 
		{			
			float lerpDelta = (Time.time - startTime) / animationTime;
			lerpDelta = Mathf.Clamp01(lerpDelta);
			
			return lerpDelta;
		}
		
		float CalculateBallBending(EBallThrowType throwType, float lerpDelta, float startHeight, float endHeight) 
		{
			switch (throwType)
			{
			case EBallThrowType.MoveStraightLine:					
				return Mathf.Lerp(startHeight, endHeight, lerpDelta);
					
			// The arc sits on top of a straight height blend; sin(progress·π) peaks at the
			// midpoint, so a 1 s move rises 1 unit above the line there.
			case EBallThrowType.MoveByCurve:					
				float curveAngle = lerpDelta * Mathf.PI;
				float curveHeight = MoveTime * Mathf.Sin(curveAngle);
				float heightLerpDelta = Mathf.Lerp(startHeight, endHeight, lerpDelta);

				return heightLerpDelta + curveHeight;

			// Drops to ground height by 60% of progress, then climbs to endHeight; at progress 0.3
			// the scaled value is 0.5, so Coserp gives 1 − cos(π/4) ≈ 0.29 of the way down.
			case EBallThrowType.Throw:
				if(lerpDelta < cBounceDist)
				{
					return Coserp(startHeight, cGroundHeight, lerpDelta * _throwMultiplier);
				}
				else
				{					
					return Sinerp(cGroundHeight, endHeight, (lerpDelta - cBounceDist) * _throwBouncedMultiplier);
				}
			}

			return 0.0f;
		}
		
		/// <summary>
		/// Returns true only when the ray hits a collider whose attached rigidbody has the given
		/// tag; a hit with no rigidbody counts as no hit.
		/// </summary>
		bool CheckCollision(string layerTag, float rayDistance) 
		{			
			RaycastHit hitCollider;
			bool hitCollision = Physics.Raycast(BallTransform.position, BallTransform.forward, out hitCollider, rayDistance);

			if (hitCollision) 
			{
				if (hitCollider.rigidbody != null && hitCollider.rigidbody.tag == layerTag)
					return true;
			}

			return false;
		}
		
		/// <summary>
		/// Eases out: sin(value·π/2) rises fast and then flattens, so value 0 gives start and 1
		/// gives end.
		/// </summary>
		float Sinerp(float start, float end, float value)
		{			
			float t = value * Mathf.PI * 0.5f;
			t = Mathf.Sin(t);
			
			return Mathf.Lerp(start, end, t);
		}
		
		/// <summary>
		/// Eases in: 1 − cos(value·π/2) starts flat and speeds up, reaching end exactly at value 1.
		/// </summary>
		static float Coserp(float start, float end, float  value)
		{					
			float t = value * Mathf.PI * 0.5f;
			t = Mathf.Cos(t);
			
			return Mathf.Lerp(start, end, 1.0f - t);
		}
		
		/// <summary>
		/// Blends the path position toward a point that moves from the start to the target's
		/// current position, weighted by progress, so at progress 1 the ball sits exactly on the
		/// target.
		/// </summary>
		void CorrectBallPosition(Transform endPoint, Vector3 ballPosition, bool correctHeight, float lerpDelta) 
		{						
			Vector3 endPointPosition = Vector3.Lerp(StartPosition, endPoint.position, lerpDelta);
			Vector3 correctedPosition = Vector3.Lerp(ballPosition, endPointPosition, lerpDelta);
						
			if(!correctHeight) 
			{
				//Height correction..
				correctedPosition.y = ballPosition.y;				
			}
						
			BallTransform.position = correctedPosition;
		}
		//..Move ball to position	
		
	}
}
