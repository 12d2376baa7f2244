/*
 * Animator state behaviour that runs on entering its state. It writes a random whole number from 0
 * up to, but not including, _animationsCount into the parameter named _animationName, whether that
 * parameter is an Int or a Float.
 */
using UnityEngine;
using System;

public class RandomAnimation : StateMachineBehaviour 
{
	[SerializeField]
	private string _animationName;
	[SerializeField]
	private int _animationsCount;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (HasParameter(animator, _animationName, AnimatorControllerParameterType.Int))
        {
            animator.SetInteger(_animationName, UnityEngine.Random.Range(0, _animationsCount));
        }

        if (HasParameter(animator, _animationName, AnimatorControllerParameterType.Float))
        {
            animator.SetFloat(_animationName, (float)UnityEngine.Random.Range(0, _animationsCount));
        }
    }

    /// <summary>
    /// Matches both name and type, so a parameter with that name but another type is left
    /// untouched.
    /// </summary>
    bool HasParameter(Animator animator, string paramName, AnimatorControllerParameterType type)
    {
        foreach (AnimatorControllerParameter param in animator.parameters)
        {
            if (param.name == paramName && param.type == type)
                return true;
        }
        return false;
    }
}
