/*
 * A batsman's finite-state-machine state for facing a delivery. On entry it reads hit settings
 * from the transition arguments, freezes the agent and puts the animator in its waiting-to-hit
 * pose. It then waits in WaitBall until SetFixedPosition supplies the ball's travel time. After
 * that it counts down and starts either a normal or a dismissal hit animation so the swing's
 * action moment matches the ball's arrival, and it moves to PlayerIdleState once the animator is
 * back in its idle tree.
 */
using UnityEngine;
using UnityEngine.AI;

namespace CricketManager.Game
{
	public class BatsmanHitState : PlayerFsmState
	{
		readonly int _idleTreeHash = Animator.StringToHash("Base Layer.Idle Tree");
		readonly int _hitTreeHash = Animator.StringToHash("Base Layer.HitTree");

		const string cAnimatorWaitHitTree = "WaitHit Tree";
		const string cAnimatorWaitHit = "WaitHit";
		const string cAnimatorHitValue = "HitValue";
		
		const string cAnimatorHitDismissal = "HitDismissal";
		const string cAnimatorHitState = "Hit";
		const float cHitTransitionLength = 0.15f;
			
		/// <summary>
		/// Sent as a transition argument to OnStateEnter; SocketInfo supplies both the hit socket
		/// point and the animation's action time.
		/// </summary>
		public struct BatsmanHitInfo 
		{
			public EBatsmanDirectionType DirectionType;
			public Ball Ball;
			public PlayerSocketInfo SocketInfo;	
			public bool QuickHit;
			public EHitDismissalState HitDismissalState;
			public Transform BatPoint;
		}
	
		public Vector3 HitPoint
		{
			get;
			private set;
		}

		public float RemainingHitTime 
		{
			get;
			private set;
		}

		public float HitTime 
		{
			get
			{
				return _hitInfo.AnimationInfo.ActionTime;
			}
		}

		public Transform BatPoint 
		{
			get;
			private set;
		}
		
		BatsmanAnimationData _animationData;
		EBatsmanDirectionType _directionType;
		Ball _ball;
		EBatsmanHitState _hitState;
		EHitDismissalState _hitDismissalState;
		PlayerSocketInfo _hitInfo;

		float _hitTime;
		
		bool _quickHit;
		
		Vector3 _fixedPosition;
		Quaternion _fixedRotation;
		
		public BatsmanHitState(GameObject gameObject, Animator animator, NavMeshAgent navMeshAgent, FsmSystem fsmSystem) :
			base(gameObject, animator, navMeshAgent, fsmSystem)
		{
		}
		
		/// <summary>
		/// If more than one argument has the same type, the last one wins; with no BatsmanHitInfo,
		/// every field keeps its default.
		/// </summary>
		public override void OnStateEnter (params object[] args)
		{
			PlayerInfo.PlayerAgent.Stop();
			_directionType = EBatsmanDirectionType.None;
			BatsmanHitInfo batsmanHitInfo = new BatsmanHitInfo();

			foreach (var arg in args) 
			{
				if(arg is BatsmanHitInfo) 
				{
					batsmanHitInfo = (BatsmanHitInfo)arg;
				}
				
				if(arg is BatsmanAnimationData)
				{
					_animationData = (BatsmanAnimationData)arg;
				}
			}
			
			_directionType = batsmanHitInfo.DirectionType;
			
			_ball = batsmanHitInfo.Ball;
			_quickHit = batsmanHitInfo.QuickHit;
			_hitInfo = batsmanHitInfo.SocketInfo;
			_hitDismissalState = batsmanHitInfo.HitDismissalState;
			BatPoint = batsmanHitInfo.BatPoint;

			CurrentDirection = 0.0f;
			CurrentSpeed = 0.0f;
		
			if(_quickHit) 
			{
				// A quick hit starts the waiting animation at its halfway point instead of from
				// the beginning.
				PlayerInfo.PlayerAnimator.Play(cAnimatorWaitHitTree, 0, 0.5f);
			}
			
			if (_hitDismissalState == EHitDismissalState.None) 
			{
				// Root motion is turned off only for a non-dismissal hit, so HitBall can pin the
				// player in place; OnStateExit turns it back on in every case.
				PlayerInfo.PlayerAnimator.applyRootMotion = false;
			}
			
			PlayerInfo.PlayerAnimator.SetBool(cAnimatorWaitHit, true);
			_hitState = EBatsmanHitState.WaitBall;
		}

		public override void OnStateExit()
		{
			base.OnStateExit();
			Debug.Log("OnStateExit");

			PlayerInfo.PlayerAnimator.applyRootMotion = true;
		}
		
		public override void CheckState() 
		{

		}
		
		public override void UpdateState()
		{
			SetupAnimator(CurrentSpeed, CurrentDirection, 0.2f, 0.5f);
			
			HitPoint = _hitInfo.SocketPoint.position;
			
			AnimatorStateInfo animatorStateInfo = PlayerInfo.PlayerAnimator.GetCurrentAnimatorStateInfo(0);
			AnimatorClipInfo[] animatorClipInfo = PlayerInfo.PlayerAnimator.GetCurrentAnimatorClipInfo(0); 
			if (_hitTreeHash == animatorStateInfo.fullPathHash  && animatorClipInfo.Length >= 1) 
			{
				// Action time minus the seconds already played: with ActionTime 0.4 in a 1 s clip
				// at normalized time 0.25, 0.15 s are left; -1 means the hit tree is not playing.
				RemainingHitTime = _hitInfo.AnimationInfo.ActionTime - animatorStateInfo.normalizedTime * animatorClipInfo[0].clip.length;
			}   
			else 
			{
				RemainingHitTime = -1.0f;
			}

			switch (_hitState)
			{
			case EBatsmanHitState.WaitBall:
				break;
					
			case EBatsmanHitState.Hit:
				HitBall();
				break;
					
			case EBatsmanHitState.BallHitted:
				WaitForIdle();
				break;
						
			default:
				break;
			}
			
		}

		/// <summary>
		/// moveTime is the ball's remaining travel time; if it is 1.2 s and the swing's action
		/// moment comes 0.4 s into the clip, the swing starts after 0.8 s.
		/// </summary>
		public void SetFixedPosition(Vector3 fixedPosition, Quaternion fixedRotation, float moveTime) 
		{
			_fixedRotation = fixedRotation;
			_fixedPosition = fixedPosition;

			Debug.Log("moveTime : " + moveTime);
			Debug.Log("_hitInfo.AnimationInfo.ActionTime : " + _hitInfo.AnimationInfo.ActionTime);

			_hitTime = moveTime - _hitInfo.AnimationInfo.ActionTime;
			_hitState = EBatsmanHitState.Hit;		
		}
				
		void WaitForIdle() 
		{			
			AnimatorStateInfo animatorStateInfo = PlayerInfo.PlayerAnimator.GetCurrentAnimatorStateInfo(0);

			if (_idleTreeHash != animatorStateInfo.fullPathHash)
				return;

			FsmSystem.PerformTransition<PlayerIdleState>();
		}
		
		/// <summary>
		/// For a non-dismissal hit the player's position and rotation are reset on every frame of
		/// the countdown, against any other movement.
		/// </summary>
		void HitBall() 
		{
			if (_hitDismissalState == EHitDismissalState.None) 
			{
				PlayerInfo.CricketPlayer.transform.position = _fixedPosition;
				PlayerInfo.CricketPlayer.transform.rotation = _fixedRotation;
			}

			if (_hitTime > 0)
			{
				_hitTime -= Time.deltaTime;
			}
			else 
			{				
				// A Batsman dismissal plays the dismissal animation; LegBeforeWicket and None play
				// the normal hit; any other value only clears WaitHit and moves on.
				if(_hitDismissalState == EHitDismissalState.Batsman) 
					DismissalHitBall();
				
				if(_hitDismissalState == EHitDismissalState.LegBeforeWicket || _hitDismissalState == EHitDismissalState.None)
					LegalHitBall(_directionType);
					
				PlayerInfo.PlayerAnimator.SetBool(cAnimatorWaitHit, false);
				_hitState = EBatsmanHitState.BallHitted;
			}
		}
		
		void LegalHitBall(EBatsmanDirectionType direction) 
		{
			PlayerInfo.PlayerAnimator.SetFloat(cAnimatorHitValue, CalculateHitIndex(direction));	
			PlayerInfo.PlayerAnimator.SetTrigger(cAnimatorHitState);
			PlayerInfo.PlayerAnimator.SetBool(cAnimatorWaitHit, false);
		}
		
		void DismissalHitBall() 
		{
			PlayerInfo.PlayerAnimator.SetFloat(cAnimatorHitValue, _animationData.DismissalHitIndex);	
			PlayerInfo.PlayerAnimator.SetTrigger(cAnimatorHitDismissal);
			PlayerInfo.PlayerAnimator.SetBool(cAnimatorWaitHit, false);
		}

		/// <summary>
		/// The direction's enum value is used directly as the HitValue animator parameter.
		/// </summary>
		static int CalculateHitIndex(EBatsmanDirectionType hitDirection)
		{
			int result = (int)hitDirection;

			return result;
		}	

		public enum EBatsmanHitState
		{
			WaitBall,
			Hit,
			BallHitted
		}
		
	}
}
