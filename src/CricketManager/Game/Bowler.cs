/*
 * Turns a field player into a bowler by registering throw and move states on its state machine.
 * ThrowBall and both MoveToPosition overloads become transitions that pass their arguments on to
 * those states. Emotions pick a random index from bowler-specific sets and write it straight to
 * the animator.
 */
using UnityEngine;
using UnityEngine.AI;

namespace CricketManager.Game
{
	public class Bowler : FieldPlayer
	{
		readonly int[] _happyAnimationIndexes = { 1, 2, 3 };
		readonly int[] _sadAnimationIndexes = { 0 };
	
		public Transform BallPoint 
		{
			get;
			set;
		}
		
		/// <summary>
		/// The player type is always Bowler, so callers cannot choose it.
		/// </summary>
		public Bowler(GameObject playerRoot, Vector3 startPos, ICommonRoot commonRoot, IResourcesManager resourcesManager) : base(playerRoot, startPos, commonRoot, resourcesManager, EPlayerType.Bowler)
		{
			// Both states must be registered before ThrowBall or MoveToPosition can transition to
			// them.
			BowlerThrowState walkState = new BowlerThrowState(CricketPlayer, PlayerAnimator, PlayerAgent, FsmSystem);	
			BowlerMoveState moveState = new BowlerMoveState(CricketPlayer, PlayerAnimator, PlayerAgent, FsmSystem);	

			FsmSystem.AddState<BowlerThrowState>(walkState);
			FsmSystem.AddState<BowlerMoveState>(moveState);
		}
			
		/// <summary>
		/// The optional callback is passed as a second transition argument after the end position,
		/// and it may be null.
		/// </summary>
		public void ThrowBall(Vector3 endPosition, System.Action action = null)
		{
			FsmSystem.PerformTransition<BowlerThrowState>(endPosition, action);
		}
		
		public override void MoveToPosition(Vector3 endPosition, EPlayerMoveType moveType)
		{			
			FsmSystem.PerformTransition<BowlerMoveState>(endPosition, moveType);
		}
		
		/// <summary>
		/// This overload passes the Transform itself to the move state rather than its current
		/// position.
		/// </summary>
		public override void MoveToPosition(Transform endPosition, EPlayerMoveType moveType)
		{
			FsmSystem.PerformTransition<BowlerMoveState>(endPosition, moveType);
		}

		/// <summary>
		/// The happy or sad index is chosen at random from a bowler-specific set and replaces the
		/// default index.
		/// </summary>
		public override void SetPlayerEmotion(EPlayerEmotionType emotionType, bool enable)
		{						
			StopPlayer();
			int animationIndex = PlayerEmotions[emotionType].AnimationIndex;
			
			if(emotionType == EPlayerEmotionType.Happy)
			{
				animationIndex = _happyAnimationIndexes[UnityEngine.Random.Range(0, _happyAnimationIndexes.Length)];
			}
			
			if(emotionType == EPlayerEmotionType.Sad) 
			{			
				// The sad set has one entry, so Range(0, 1) always returns 0.
				animationIndex = _sadAnimationIndexes[UnityEngine.Random.Range(0, _sadAnimationIndexes.Length)];
			}
			
			// Unlike the batsman, the bowler has no one-shot path, so the index and emotion flag
			// are set every time, including when the emotion is disabled.
			PlayerAnimator.SetFloat(cAnimatorEmotionIndex, animationIndex);
			PlayerAnimator.SetBool(cAnimatorEmotion, enable);
		}
	}
}
