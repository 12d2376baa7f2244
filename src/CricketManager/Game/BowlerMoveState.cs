/*
 * A bowler's movement state, which only chooses a random celebration animation for HappyRun.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace CricketManager.Game
{	
	public class BowlerMoveState : PlayerMoveState 
	{
		const int cHappyRunMinAnimationIndex = 1;
		const int cHappyRunMaxAnimationIndex = 6;
		
		public BowlerMoveState(GameObject gameObject, Animator animator, NavMeshAgent navMeshAgent, FsmSystem fsmSystem) :
			base(gameObject, animator, navMeshAgent, fsmSystem)
		{
		}
		
		protected override float GetMoveTypeValue (Player.EPlayerMoveType moveType)
		{
			float moveValue = 0.0f;

			switch (moveType) 
			{
			case Player.EPlayerMoveType.HappyRun:
				// Random.Range with ints excludes its maximum, giving 1 to 5; other move types
				// return 0.
				moveValue = UnityEngine.Random.Range(cHappyRunMinAnimationIndex, cHappyRunMaxAnimationIndex);
				break;
			}

			return moveValue;
		}
	}
}
