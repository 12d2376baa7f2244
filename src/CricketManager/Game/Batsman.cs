/*
 * Turns a base player into a batsman that can run between two points and show happy or sad
 * reactions. StartRun packs its arguments into a runs info struct and hands it to the run state
 * through the shared state machine. SetPlayerEmotion chooses either a looping indexed emotion or a
 * one-shot clip, and it uses the common root's coroutine runner to switch the one-shot off after a
 * delay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

namespace CricketManager.Game
{
	public class Batsman : Player
	{
		const string cOneShotEmotion = "OneShotEmotion";
		
		/// <summary>
		/// These indexes replace the default happy index only when the coin flip rejects the
		/// one-shot clip.
		/// </summary>
		readonly int[] _happyAnimationIndexes = {3, 4, 5, 6, 7};
		readonly int[] _sadAnimationIndexes = {0, 1, 2};
		
		/// <summary>
		/// Adds the running state on top of the base player states.
		/// </summary>
		public Batsman(GameObject playerRoot, Vector3 startPos, ICommonRoot commonRoot, IResourcesManager resourcesManager, EPlayerType playerType = EPlayerType.NonStriker) 
			: base(playerRoot, startPos, commonRoot, playerType, resourcesManager)
		{				
			// The run state shares this player's animator, agent and state machine, and it has to
			// be registered here before StartRun can transition to it.
			BatsmanRunState batsmanRunState = new BatsmanRunState(CricketPlayer, PlayerAnimator, PlayerAgent, FsmSystem);
			FsmSystem.AddState<BatsmanRunState>(batsmanRunState);
		}

		public void StartRun(Vector3 startPoint, Vector3 finishPoint, float countRuns, Batsman otherBatsman) 
		{
			BatsmanRunState.BatsmanRunsInfo batsmanRunsInfo = new BatsmanRunState.BatsmanRunsInfo()
			{
				StartPosition = startPoint,
				EndPosition = finishPoint,
				RunsCount = countRuns,				
				OtherBatsman = otherBatsman,
			};

			// The run state reads the struct from its entry arguments. A count such as 2.5 gives
			// three legs, and the last leg stops short.
			FsmSystem.PerformTransition<BatsmanRunState>(batsmanRunsInfo);
		}

		public override void SetPlayerEmotion (EPlayerEmotionType emotionType, bool enable)
		{			
			// Clearing the wait-hit flag and stopping the player first takes the batsman out of a
			// hit stance before any emotion plays.
			PlayerAnimator.SetBool(cAnimatorWaitHitParameterName, false);												
			StopPlayer();

			int animationIndex = PlayerEmotions[emotionType].AnimationIndex;
			// For a happy emotion, a coin flip chooses between a one-shot clip and a looping
			// indexed emotion. Sad always uses a looping clip.
			bool oneShotEmotion = UnityEngine.Random.value > 0.5f;
			
			if(emotionType == EPlayerEmotionType.Happy)
			{
				if (!oneShotEmotion) 
				{
					animationIndex = _happyAnimationIndexes[UnityEngine.Random.Range(0, _happyAnimationIndexes.Length)];
				}
			}

			if(emotionType == EPlayerEmotionType.Sad) 
			{
				animationIndex = _sadAnimationIndexes[UnityEngine.Random.Range(0, _sadAnimationIndexes.Length)];
				oneShotEmotion = false;
			}
							
				
			// The looping path sets both the index and the emotion flag. The one-shot path only
			// toggles its own flag and, when disabling, also clears the looping flag.
			if(!oneShotEmotion) 
			{						
				PlayerAnimator.SetFloat(cAnimatorEmotionIndex, animationIndex);
				PlayerAnimator.SetBool(cAnimatorEmotion, enable);
			}
			else 
			{
				PlayerAnimator.SetBool(cOneShotEmotion, enable);
				if(!enable)
					PlayerAnimator.SetBool(cAnimatorEmotion, false);
			}
					
			// A one-shot is switched off again after 1 s so it does not replay.
			if(oneShotEmotion && enable)						
				CommonRoot.ExecuteCoroutine(EnablePlayerAnimationWithDelay(1.0f, cOneShotEmotion, false));
		}
		
		/// <summary>
		/// Waits the given number of seconds and then sets the named animator bool. With 1.0 and
		/// false, it ends a one-shot emotion.
		/// </summary>
		IEnumerator EnablePlayerAnimationWithDelay(float delay, string playerAnimation, bool enable) 
		{
			yield return new WaitForSeconds(delay);			
			PlayerAnimator.SetBool(playerAnimation, enable);
		}
	}
}
