/*
 * A batsman's state for running between the creases. OnStateEnter takes the start and end points
 * and a possibly fractional run count, then starts the first leg. Each arrival counts one cycle
 * and waits for the turn animation before sending the agent to the next end. CheckState moves the
 * batsman to idle once the completed cycles reach the run count, and a count of zero leaves at
 * once.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace CricketManager.Game
{
	public class BatsmanRunState : PlayerMoveState
	{		
		public struct BatsmanRunsInfo
		{
			public Vector3 StartPosition;
			public Vector3 EndPosition;
			public float RunsCount;
			public Batsman OtherBatsman;
		}

		enum EBatsmanRunState 
		{
			WaitForRun,
			Run,
			HitPitch
		}

		const string cAnimatorRunTurn = "Run Turn";

		const int cAnimatorFastRunMinValue = 2;
		const int cAnimatorFastRunMaxValue = 5;

		Vector3 _startPoint;
		Vector3 _finishPoint;
		
		int _cyclesCount;

		float _runsCount;
		int _currentCycle;
		Vector3 _pointToRun;
		EBatsmanRunState _batsmanRunState;
		
		float _moveSpeed;
		float _moveTypeValue;

		Batsman _otherBatsman;

		public BatsmanRunState(GameObject gameObject, Animator animator, NavMeshAgent navMeshAgent, FsmSystem fsmSystem) :
			base(gameObject, animator, navMeshAgent, fsmSystem)
		{
		}
		
		public override void OnStateEnter (params object[] args)
		{
			BatsmanRunsInfo batsmanRunsInfo = new BatsmanRunsInfo();
			
			foreach (var arg in args) 
			{
				if(arg is BatsmanRunsInfo) 
				{
					batsmanRunsInfo = (BatsmanRunsInfo)arg;
				}
			}


			_batsmanRunState = EBatsmanRunState.Run;
			
			_currentCycle = 0;
			
			// Fractional runs round up: 2.5 runs become 3 legs, and CheckState ends the run when
			// the third one is done, since 3 ≥ 2.5.
			_cyclesCount = Mathf.CeilToInt(batsmanRunsInfo.RunsCount);
			_runsCount = batsmanRunsInfo.RunsCount;
			
			_startPoint = batsmanRunsInfo.StartPosition;
			_finishPoint = batsmanRunsInfo.EndPosition;

			_otherBatsman = batsmanRunsInfo.OtherBatsman;

			if (_runsCount == 0.0f)
			{
				FsmSystem.PerformTransition<PlayerIdleState>();
				return;
			}

			PlayerInfo.PlayerAgent.updateRotation = true;

			_moveSpeed = GetMoveSpeed(Player.EPlayerMoveType.Run);
			_moveTypeValue = GetMoveTypeValue(Player.EPlayerMoveType.Run);
			MoveToNextPoint();
		}
		
		public override void CheckState() 
		{
			// Leaves once the completed cycles reach the run count.
			if (_currentCycle >= _runsCount)
			{
				FsmSystem.PerformTransition<PlayerIdleState>();
			}
		}

		public override void UpdateState()
		{
			switch (_batsmanRunState)
			{
			case EBatsmanRunState.WaitForRun:
				WaitAnotherBatsman();
				break;

			case EBatsmanRunState.Run:
				ProccessRun();
				break;
					
			case EBatsmanRunState.HitPitch:
				HitPitch();				
				break;
						
			default:
				break;
			}
		}		
		
		protected override float GetMoveTypeValue (Player.EPlayerMoveType moveType)
		{
			float moveValue = 0.0f;

			switch (moveType) 
			{
			case Player.EPlayerMoveType.Run:
				// With int arguments, Random.Range leaves out the maximum, so the value is 2, 3 or
				// 4.
				moveValue = UnityEngine.Random.Range(cAnimatorFastRunMinValue, cAnimatorFastRunMaxValue);
				break;			
			}

			return moveValue;
		}

		/// <summary>
		/// Even cycles aim at startPoint and odd ones at finishPoint, so cycle 0 goes to the start
		/// position.
		/// </summary>
		Vector3 GetNextPointToMove(int currentCycle, Vector3 startPoint, Vector3 finishPoint)
		{			
			Vector3 nextPoint = currentCycle % 2 == 0 ? startPoint : finishPoint;

			return nextPoint;
		}

		void ProccessRun()
		{
			SetupAnimator(CurrentSpeed, CurrentDirection, 0.2f, 0.5f);
			SetupNavAgent();

			if (AgentIsDone())
			{
				PlayerInfo.PlayerAgent.Stop();
				PlayerInfo.PlayerAgent.updateRotation = false;

				float distance = Vector3.Distance(PlayerInfo.CricketPlayer.transform.position, _pointToRun);

				++_currentCycle;
				PlayerInfo.PlayerAgent.updateRotation = false;
				_batsmanRunState = EBatsmanRunState.HitPitch;

				// The turn is triggered only when the batsman ended up within one unit of the
				// target and more legs remain.
				if (distance < 1.0f && _currentCycle != _cyclesCount)
				{
					PlayerInfo.PlayerAnimator.SetTrigger(cAnimatorRunTurn);
				}
			}
		}

		/// <summary>
		/// Holds speed at zero until the animator is in Run Turn, then waits for that clip to
		/// finish before the next leg; on the last leg it stays here, and CheckState ends the
		/// state.
		/// </summary>
		void HitPitch()
		{
			CurrentSpeed = 0.0f;
			SetupAnimator(CurrentSpeed, CurrentDirection, 0.2f, 0.5f);
			
			AnimatorStateInfo animatorStateInfo = PlayerInfo.PlayerAnimator.GetCurrentAnimatorStateInfo(0);

			if (animatorStateInfo.shortNameHash != Animator.StringToHash(cAnimatorRunTurn))
				return;

			CurrentSpeed = 1.0f;
			PlayerInfo.PlayerAnimator.SetFloat(cAnimatorSpeedParam, CurrentSpeed);
				
			if(animatorStateInfo.normalizedTime < 1.0f) 
				return;
					
			PlayerInfo.PlayerAgent.updateRotation = true;
			_batsmanRunState = EBatsmanRunState.Run;
			MoveToNextPoint();
		}

		void MoveToNextPoint()
		{
			_pointToRun = GetNextPointToMove(_currentCycle, _startPoint, _finishPoint);

			float totalDistance = Vector3.Distance(_startPoint, _finishPoint);
			float restRuns = _runsCount - _currentCycle;
			// With a 20-unit pitch and 0.5 runs left, this is 20 − 20 × 0.5 = 10, so the agent
			// stops 10 units short and covers half a length; with a full run or more left the stop
			// distance is 1.
			float restTotalDistance = totalDistance - totalDistance * restRuns;
			float stopDistance = restRuns < 1.0f ? restTotalDistance : 1.0f;

			StartMovePlayer(null, _pointToRun, _moveSpeed, _moveTypeValue, stopDistance);
		}

		/// <summary>
		/// Goes back to running once the other batsman's animator speed parameter is above walk
		/// speed.
		/// </summary>
		void WaitAnotherBatsman() 
		{
			if (_otherBatsman.PlayerAnimator.GetFloat(cAnimatorSpeedParam) > cWalkSpeed)
			{				
				_batsmanRunState = EBatsmanRunState.Run;
			}
		}
	}
}
