/*
 * Moves its transform's local position and rotation to a target pose, either at once or by
 * interpolating over several frames in a coroutine, and can return to the local pose captured in
 * Awake. Each animated call starts its own coroutine from the current pose and always ends by
 * snapping exactly to the target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrineFen.Foundation;

namespace PrineFen.Foundation.Unity
{
    public class UnityAnimatedTransform : UnityMonoBehaviour
    {
        /// <summary>
        /// Default animation time
        /// </summary>
        /// <remarks>1 sec</remarks>
        [SerializeField]
        private float _defaultAnimTime = 1;
        
        /// <summary>
        /// Local pose recorded in Awake, which Reset and ResetAnimated return to.
        /// </summary>
        private Vector3 _initialPosition;
        private Quaternion _initialRotation;
        private bool _hasInitialPose;

        #region MonoBehaviour's callbacks
        
        public void Reset()
        {
            // Before Awake has captured a pose, for example when Unity calls Reset in the editor,
            // the transform is left as it is instead of being set to zeroed values.
            if (!_hasInitialPose)
            {
                return;
            }
            transform.localPosition = _initialPosition;
            transform.localRotation = _initialRotation;
        }
	
        public Coroutine ResetAnimated()
        {
            return StartCoroutine(SetTransformAnimatedInternal(_initialPosition, _initialRotation, _defaultAnimTime));
        }

        public Coroutine ResetAnimated(float time)
        {
            return StartCoroutine(SetTransformAnimatedInternal(_initialPosition, _initialRotation, time));
        }
        
        public void SetTransform(Vector3 newPosition, Quaternion newRotation)
        {
            transform.localPosition = newPosition;
            transform.localRotation = newRotation;
        }

		public Coroutine SetTransformAnimated(Vector3 targetPosition, Quaternion targetRotation)
        {
            return StartCoroutine(SetTransformAnimatedInternal(targetPosition, targetRotation, _defaultAnimTime));
        }
        
        public Coroutine SetTransformAnimated(Vector3 targetPosition, Quaternion targetRotation, float time)
        {
            return StartCoroutine(SetTransformAnimatedInternal(targetPosition, targetRotation, time));
        }

        private IEnumerator SetTransformAnimatedInternal(Vector3 targetPosition, Quaternion targetRotation, float time)
        {
            // A zero or negative time skips the loop. Because StartCoroutine runs the iterator up
            // to its first yield, the target is then applied within the call itself.
            if (time > 0)
            {
                float animTime = 0;
                float t = 0;

                Vector3 startPosition = transform.localPosition;
                Quaternion startRotation = transform.localRotation;

                while (animTime < time)
                {
                    // t is taken before animTime advances, so the first frame applies t = 0 and
                    // the last frame stays below 1. With time 1 and frames of 0.4 s, t runs 0,
                    // 0.4, 0.8, and the loop then ends with animTime at 1.2.
                    t = animTime / time;
                    animTime += Time.deltaTime;

                    transform.localPosition = Vector3.Lerp(startPosition, targetPosition, t);
                    transform.localRotation = Quaternion.Slerp(startRotation, targetRotation, t);
                    yield return null;
                }
            }
            
            // Snaps to the exact target because the loop never applies t = 1.
            transform.localPosition = targetPosition;
            transform.localRotation = targetRotation;
		}

        #endregion
        
        private void Awake()
        {
            _initialPosition = transform.localPosition;
            _initialRotation = transform.localRotation;
            _hasInitialPose = true;
        }
    }
}
