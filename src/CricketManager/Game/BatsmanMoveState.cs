/*
 * A batsman's walking state, which changes only its speeds and randomly chosen walk animation
 * variants.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace CricketManager.Game
{
	public class BatsmanMoveState : PlayerMoveState 
	{
		readonly int[] _happyWalkAnimationIndexes = new int[] { 4, 5, 6 };
		readonly int[] _sadWalkAnimationIndexes = new int[] { 1, 2, 3 };
		
		public BatsmanMoveState(GameObject gameObject, Animator animator, NavMeshAgent navMeshAgent, FsmSystem fsmSystem) :
			base(gameObject, animator, navMeshAgent, fsmSystem)
		{
		}
		
		/// <summary>
		/// HappyRun and WalkSad use the shared walk speed; every other move type gets 1.0.
		/// </summary>
		protected override float GetMoveSpeed (Player.EPlayerMoveType moveType)
		{
			float moveSpeed = 1.0f;

			switch (moveType) 
			{
			case Player.EPlayerMoveType.HappyRun:
			case Player.EPlayerMoveType.WalkSad:
				moveSpeed = cWalkSpeed;
				break;
			}

			return moveSpeed;
		}

		/// <summary>
		/// Random.Range with ints excludes its maximum, so any of the three entries can be picked;
		/// move types not listed return 0.
		/// </summary>
		protected override float GetMoveTypeValue (Player.EPlayerMoveType moveType)
		{
			switch (moveType)
			{
			case Player.EPlayerMoveType.WalkSad:
				return _sadWalkAnimationIndexes[UnityEngine.Random.Range(0, _sadWalkAnimationIndexes.Length)];
				
			case Player.EPlayerMoveType.HappyRun:
				return _happyWalkAnimationIndexes[UnityEngine.Random.Range(0, _happyWalkAnimationIndexes.Length)];
			}

			return 0.0f;
		}		
	}

}
