/*
 * Animates UI objects with coroutines: it fades them, scales them linearly or along an
 * AnimationCurve, rotates them, and moves them in a viewport space where 0..1 spans the parent
 * canvas. Public methods start a coroutine and return at once, and optional callbacks report
 * completion. Group methods start one animation per object, staggered by a delay, and wait for the
 * last one before calling back. Per-frame timing uses unscaled delta time, so animations keep
 * running while Time.timeScale is zero. Shared state is the sounds controller from Initialize, the
 * default timers for the ScaleAndFadeObjects shorthand, and one tracked rotation enumerator for
 * StartRotation and StopRotation.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PrineFen.Foundation.Unity;

using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;

namespace CricketManager.Game
{
    public class UiAnimationControllerAlternative : UnityServiceManager, IUiAnimationAlternative
    {
        #region Fields Declaration

        // Constants
        private const float cScreenOffset = 0.5f;
        /// <summary>
        /// The right or top edge in viewport units, used as the far edge when moving an object off
        /// screen.
        /// </summary>
        private const float cScreenSize   = 1f;
        /// <summary>
        /// The default number of seconds between steps of StartRotation.
        /// </summary>
        private const float cRotationTime = 0.02f;

        // Variables
        private float _defaultAnimationTime;
        private float _defaultDelay;

        /// <summary>
        /// Only the most recent StartRotation coroutine is kept here, so StopRotation can stop just
        /// that one.
        /// </summary>
        private IEnumerator _rotationEnumerator;

        /// <summary>
        /// Dereferenced by every overload that plays a sound, so Initialize must run before any of
        /// them.
        /// </summary>
        private ISoundsController _soundsController;

        #endregion


        #region Initialization

        /// <summary>
        /// Must be called before any sound-playing animation is requested.
        /// </summary>
        public void Initialize(ISoundsController soundsController)
        {
            _soundsController = soundsController;
        }

        /// <summary>
        /// Can be set once when the representation is made, instead of adding animation timers every time.
        /// </summary>
        public void SetDefaultTimers(float animationTime, float animationDelay)
        {
            _defaultAnimationTime = animationTime;
            _defaultDelay         = animationDelay;
        }

        #endregion


        #region Fading functions

        /// <summary>
        /// Tweens CanvasGroup.alpha, which also multiplies the alpha of every graphic under the
        /// group.
        /// </summary>
        public void FadeUiElement(CanvasGroup uiElement, float time, float targetAlphaLevel, Action callback = null)
        {
            StartCoroutine(ProcessUiElementFade(uiElement, time, targetAlphaLevel, callback));
        }

        /// <summary>
        /// Fades the overlay to alpha 0. Afterwards it hands the objects moved by FadeScreenOut
        /// back to their old parents and sends the overlay behind its siblings.
        /// </summary>
        public void FadeScreenIn(GameObject obj, float time, Transform[] originParents = null)
        {
            FadeObject(obj, time, 0f, () => ReturnOriginParents(obj, originParents));
        }

        public void FadeScreenIn(GameObject obj, float time, Action callback, Transform[] originParents = null)
        {
            FadeObject(obj, time, 0f, () => ReturnOriginParents(obj, originParents, callback));
        }

        /// <summary>
        /// Forwards with no completion callback.
        /// </summary>
        public Transform[] FadeScreenOut(GameObject obj, float time, params GameObject[] mask)
        {
            return FadeScreenOut(obj, time, null, mask);
        }

        /// <summary>
        /// Pair this with FadeScreenIn, passing it the returned array. The array lists the former
        /// parents in the same order as mask, and restoring them relies on that order.
        /// </summary>
        public Transform[] FadeScreenOut(GameObject obj, float time, Action callback, params GameObject[] mask)
        {
            // Moving the overlay to last sibling makes it draw over the other children of its
            // parent.
            obj.transform.SetAsLastSibling();

            // For example, mask [A, B] with parents P1 and P2 returns [P1, P2], and A and B become
            // the overlay's last two children. Being children of the overlay, they draw above it
            // and stay visible while the rest is dimmed.
            Transform[] originParents = new Transform[mask.Length];
            for (int i = 0; i < mask.Length; i++)
            {
                originParents[i] = mask[i].transform.parent;
                mask[i].transform.SetParent(obj.transform);
            }

            FadeObject(obj, time, 1f, callback);
            return originParents;
        }

        /// <summary>
        /// The disappear sound plays whenever requested, whatever the target alpha is.
        /// </summary>
        public void FadeObject(GameObject obj, float time, float alpha, bool isPlayDisappearSound, Action callback = null)
        {
            if (isPlayDisappearSound)
            {
                _soundsController.PlayWindowDisappearSound();
            }

            StartCoroutine(ProcessFadeObject(obj, time, alpha, callback));
        }

        public void FadeObject(GameObject obj, float time, float alpha, Action callback = null)
        {
            StartCoroutine(ProcessFadeObject(obj, time, alpha, callback));
        }

        /// <summary>
        /// No sound is played; the callback fires after the whole group finishes.
        /// </summary>
        public void FadeObjectGroup(float time, float delay, float alpha, Action callback, params GameObject[] objs)
        {
            StartCoroutine(ProcessFadeObjectGroup(objs, time, delay, alpha, false, false, callback));
        }

        public void FadeObjectGroup(float time, float delay, float alpha, params GameObject[] objs)
        {
            StartCoroutine(ProcessFadeObjectGroup(objs, time, delay, alpha, false, false, null));
        }

        /// <summary>
        /// A sound is considered here, but it plays only when isPlaySoundForDisappearObjects is
        /// true.
        /// </summary>
        public void FadeObjectGroup(float time, float delay, float alpha, bool isPlaySoundForDisappearObjects, Action callback, params GameObject[] objs)
        {
            StartCoroutine(ProcessFadeObjectGroup(objs, time, delay, alpha, true, isPlaySoundForDisappearObjects, callback));
        }

        /// <summary>
        /// Each fade is started without being awaited. With 3 objects, time 0.3 and delay 0.1, the
        /// fades start at about 0, 0.1 and 0.2s, and the loop also waits after the last one. The
        /// callback therefore runs near 0.6s, after the last fade ends near 0.5s. An empty list
        /// still waits the full time before calling back.
        /// </summary>
        private IEnumerator ProcessFadeObjectGroup(IList<GameObject> objs, float time, float delay, float alpha, bool isPlaySound, bool isDisappearGroup, Action callback)
        {
            foreach (GameObject obj in objs)
            {
                FadeObject(obj, time, alpha, null);

                yield return StartCoroutine(WaitForTime(delay));
            }

            if (isPlaySound && isDisappearGroup)
            {
                _soundsController.PlayWindowDisappearSound();
            }

            if (callback != null)
            {
                yield return StartCoroutine(WaitForTime(time));
                callback();
            }
        }

        /// <summary>
        /// obj must carry a MaskableGraphic such as an Image or a Text. alphaStep is in alpha per
        /// second: fading from 0 to 1 over 0.5s gives 2, so a 0.016s frame adds 0.032.
        /// </summary>
        private static IEnumerator ProcessFadeObject(GameObject obj, float time, float alpha, Action callback)
        {
            float           timer       = 0f;
            MaskableGraphic maskedImg   = obj.GetComponent<MaskableGraphic>();
            Color           color       = maskedImg.color;
            float           alphaStep   = (alpha - color.a) / time;

            while (timer < time)
            {
                // A destroyed graphic compares equal to null under Unity's equality, so the fade
                // stops early but still runs the callback.
                if (maskedImg == null)
                {
                    InvokeProcessingCallback(callback);
                    yield break;
                }

                color.a += alphaStep * Time.unscaledDeltaTime;
                maskedImg.color = color;

                timer += Time.unscaledDeltaTime;
                yield return null;
            }

            // Frame times rarely sum to exactly time, so the last frame can overshoot. Writing the
            // exact target removes that overshoot. With time 0 the loop never runs and the alpha
            // is set directly.
            if (timer >= time)
            {
                color.a = alpha;
                maskedImg.color = color;
                InvokeProcessingCallback(callback);
            }
        }

        /// <summary>
        /// Restores children only when their count equals the number of stored parents, meaning the
        /// overlay has no children other than the masks. If the counts differ, nothing is
        /// reparented, but the overlay is still sent back and the callback still runs.
        /// </summary>
        private static void ReturnOriginParents(GameObject obj, IList<Transform> originParents, Action callback = null)
        {
            if (originParents != null && originParents.Count == obj.transform.childCount)
            {
                foreach (Transform parent in originParents)
                {
                    // Index 0 is taken every time because each SetParent removes that child and
                    // shifts the rest down. The first stored parent therefore receives the first
                    // child.
                    obj.transform.GetChild(0).SetParent(parent);
                }
            }

            obj.transform.SetAsFirstSibling();

            InvokeProcessingCallback(callback);
        }

        #endregion


        #region Scaling Functions

        public void ScaleObjectByCurve(GameObject obj, float time, AnimationCurve animCurve, Action callback = null)
        {
            StartCoroutine(ProcessCurvedScaleObject(obj, time, animCurve, callback));
        }

        public void ScaleObjectByCurve(GameObject obj, float time, AnimationCurve animCurve, float middleCallbackPosition, Action middleCallback, Action callback = null)
        {
            StartCoroutine(ProcessCurvedScaleObject(obj, time, animCurve, callback, middleCallbackPosition, middleCallback));
        }

        /// <summary>
        /// Scales the object by curve, invoking the middle callback once when the given position of the animation is hit.
        /// </summary>
        private IEnumerator ProcessCurvedScaleObject(GameObject obj, float time, AnimationCurve animCurve, Action callback = null, float middleCallbackPosition = 0f, Action middleCallback = null)
        {
            Transform objTransform = obj.transform;

            float timer = 0f;
            bool middleShown = false;
            while (timer <= 1f)
            {
                // The check sits inside the loop, which ends once progress passes 1. A position
                // must therefore fall within the sampled progress to fire; for example, 0.5 with
                // time 0.4 fires about 0.2s in.
                if (!middleShown && timer >= middleCallbackPosition)
                {
                    InvokeProcessingCallback(middleCallback);
                    middleShown = true;
                }
                
                float scale = animCurve.Evaluate(timer);
                objTransform.localScale = Vector3.one * scale;

                timer += Time.unscaledDeltaTime / time;
                yield return null;
            }

            // The curve's value at 1 is written so the final scale does not depend on where the
            // last frame landed.
            float targetScale = animCurve.Evaluate(1f);
            objTransform.localScale = Vector3.one * targetScale;

            InvokeProcessingCallback(callback);
        }

        public void ScaleObjectGroupByCurve(float time, float delay, AnimationCurve animCurve, Action callback, params GameObject[] objs)
        {
            StartCoroutine(ProcessCurvedObjectGroupScale(time, delay, animCurve, false, false, callback, objs));
        }

        /// <summary>
        /// The group must hold at least one object, because the last one is handled separately.
        /// isAbilityToPlaySound gates the sound, and isPlaySound picks appear or disappear. Unlike
        /// the other group methods, the callback goes to the last object's own scale, so it fires
        /// when that scale ends, with no extra wait.
        /// </summary>
        private IEnumerator ProcessCurvedObjectGroupScale(float time, float delay, AnimationCurve animCurve, bool isPlaySound, bool isAbilityToPlaySound, Action callback, params GameObject[] objs)
        {
            // WaitForSeconds follows scaled time, so the stagger here pauses while Time.timeScale
            // is zero, unlike WaitForTime.
            WaitForSeconds waitTime = new WaitForSeconds(delay);

            for (int i = 0; i < objs.Length - 1; i++)
            {
                ScaleObjectByCurve(objs[i], time, animCurve);
                yield return waitTime;
            }

            if (isAbilityToPlaySound)
            {
                if (isPlaySound)
                {
                    _soundsController.PlayWindowAppearSound();
                }
                else
                {
                    _soundsController.PlayWindowDisappearSound();
                }
            }

            ScaleObjectByCurve(objs[objs.Length - 1], time, animCurve, callback);
        }

        /// <summary>
        /// isShowObject picks the target scale, one or zero, and when isPlaySound is set it also
        /// picks the appear or disappear sound.
        /// </summary>
        public void ScaleObject(GameObject obj, float time, bool isShowObject = true, bool isPlaySound = false, Action callback = null)
        {
            if (isPlaySound)
            {
                if (isShowObject)
                {
                    _soundsController.PlayWindowAppearSound();
                }
                else
                {
                    _soundsController.PlayWindowDisappearSound();
                }
            }

            Vector3 scale = isShowObject ? Vector3.one : Vector3.zero;

            StartCoroutine(ProcessScaleObject(obj, time, scale, callback));
        }

        public void ScaleObject(GameObject obj, float time, Vector3 scale)
        {
            StartCoroutine(ProcessScaleObject(obj, time, scale, null));
        }

        /// <summary>
        /// Plays the appear sound whatever scale is targeted.
        /// </summary>
        public void ScaleObject(GameObject obj, float time, Vector3 scale, bool isPlaySound)
        {
            if (isPlaySound)
            {
                _soundsController.PlayWindowAppearSound();
            }
            StartCoroutine(ProcessScaleObject(obj, time, scale, null));
        }
        /// <summary>
        /// Linear tween from the current localScale. The position is taken from timer before it
        /// advances, so the first frame writes the original scale. For example, going from 0 to 1
        /// over 0.25s gives a step of 4 per second, so 0.1s in the scale is 0.4.
        /// </summary>
        private static IEnumerator ProcessScaleObject(GameObject obj, float time, Vector3 scale, Action callback)
        {
            float timer = 0f;
            Vector3 originScale = obj.transform.localScale;

            Vector3 scaleStep = (scale - originScale) / time;

            while (timer < time)
            {
                // Stops early on a destroyed object and still runs the callback, so callers'
                // completion logic is not lost.
                if (obj == null)
                {
                    InvokeProcessingCallback(callback);
                    yield break;
                }

                obj.transform.localScale = originScale + scaleStep * timer;

                timer += Time.unscaledDeltaTime;
                yield return null;
            }

            if (timer >= time)
            {
                obj.transform.localScale = scale;
                InvokeProcessingCallback(callback);
            }
        }

        public void ScaleObjectGroup(float time, float delay, bool isShowObject, Action callback, params GameObject[] objs)
        {
            StartCoroutine(ProcessScaleObjectGroup(objs, time, delay, isShowObject, false, false, callback));
        }

        public void ScaleObjectGroup(float time, float delay, bool isShowObject, bool isPlaySoundForAppearObjects, Action callback, params GameObject[] objs)
        {
            StartCoroutine(ProcessScaleObjectGroup(objs, time, delay, isShowObject, true, isPlaySoundForAppearObjects, callback));
        }

        public void ScaleObjectGroup(float time, float delay, bool isShowObject, params GameObject[] objs)
        {
            StartCoroutine(ProcessScaleObjectGroup(objs, time, delay, isShowObject, false, false, null));
        }

        public void ScaleObjectGroupByCurve(float time, float delay, AnimationCurve animCurve, bool isPlaySound, Action callback, params GameObject[] objs)
        {
            StartCoroutine(ProcessCurvedObjectGroupScale(time, delay, animCurve, isPlaySound, true, callback, objs));
        }

        /// <summary>
        /// The per-object sound is turned off so that one sound plays for the whole group, after
        /// every scale has started. The callback waits one extra animation time after the final
        /// delay.
        /// </summary>
        private IEnumerator ProcessScaleObjectGroup(IList<GameObject> objs, float time, float delay, bool isShowObject, bool isPlaySound, bool isAppearGroup, Action callback)
        {
            foreach (GameObject obj in objs)
            {
                ScaleObject(obj, time, isShowObject, false, null);
                yield return StartCoroutine(WaitForTime(delay));
            }

            if (isPlaySound && isAppearGroup)
            {
                if (isShowObject)
                {
                    _soundsController.PlayWindowAppearSound();
                }
                else
                {
                    _soundsController.PlayWindowDisappearSound();
                }
            }

            if (callback != null)
            {
                yield return StartCoroutine(WaitForTime(time));
                callback();
            }
        }

        #endregion


        #region Rotation

        public void RotateObject(GameObject obj, float time, Vector3 angle, Action callback = null)
        {
            StartCoroutine(ProcessRotateObject(obj, time, angle, callback));
        }

        /// <summary>
        /// Repeats full 360-degree turns around Z, each lasting time seconds. It has no handle for
        /// stopping, and the destroyed-object check runs only between turns.
        /// </summary>
        public void RotateObjectInfinitely(GameObject obj, float time)
        {
            StartCoroutine(ProcessInfiniteRotation(obj, time));
        }

        private IEnumerator ProcessInfiniteRotation(GameObject obj, float time)
        {
            while (true)
            {
                if (obj == null)
                {
                    yield break;
                }
                yield return StartCoroutine(ProcessRotateObject(obj, time, new Vector3(0f, 0f, 360f), null));
            }
        }

        /// <summary>
        /// Each frame composes the start rotation with Euler(angleStep * timer) instead of adding
        /// small steps. Angles of 360 or more therefore work: 360 over 1s gives Euler(0, 0, 180) at
        /// 0.5s. Multiplying on the right turns the object about its own axes.
        /// </summary>
        private static IEnumerator ProcessRotateObject(GameObject obj, float time, Vector3 angle, Action callback)
        {
            float timer = 0f;
            Vector3 angleStep = angle / time;

            Quaternion originRotation = obj.transform.rotation;

            while (timer < time)
            {
                obj.transform.rotation = originRotation * Quaternion.Euler(angleStep * timer);

                timer += Time.unscaledDeltaTime;
                yield return null;
            }

            if (timer >= time)
            {
                // For a full 360-degree turn this snap returns the object exactly to its starting
                // orientation.
                obj.transform.rotation = originRotation * Quaternion.Euler(angle);
                InvokeProcessingCallback(callback);
            }
        }

        /// <summary>
        /// Turns by Euler(rotationAxis) once every frameTime seconds. For example, (0, 0, 5) with
        /// the 0.02 default is nominally 250 degrees per second, but at most one step runs per
        /// frame.
        /// </summary>
        public void StartRotation(GameObject gameObjectToRotate, Vector3 rotationAxis, float frameTime = cRotationTime)
        {
            _rotationEnumerator = ProcessRotation(gameObjectToRotate, rotationAxis, frameTime);
            StartCoroutine(_rotationEnumerator);
        }

        /// <summary>
        /// The null guard makes repeated calls harmless.
        /// </summary>
        public void StopRotation()
        {
            if (_rotationEnumerator != null)
            {
                StopCoroutine(_rotationEnumerator);
                _rotationEnumerator = null;
            }
        }

        public void RotateObjectGroup(float time, float delay, Vector3 angle, Action callback, params GameObject[] objs)
        {
            StartCoroutine(ProcessRotateObjectGroup(objs, time, delay, angle, callback));
        }

        public void RotateObjectGroup(float time, float delay, Vector3 angle, params GameObject[] objs)
        {
            StartCoroutine(ProcessRotateObjectGroup(objs, time, delay, angle, null));
        }

        /// <summary>
        /// Staggers the rotations like the fade and scale groups and calls back one animation time
        /// after the final delay.
        /// </summary>
        private IEnumerator ProcessRotateObjectGroup(IList<GameObject> objs, float time, float delay, Vector3 angle, Action callback)
        {
            foreach (GameObject obj in objs)
            {
                RotateObject(obj, time, angle);
                yield return StartCoroutine(WaitForTime(delay));
            }

            if (callback != null)
            {
                yield return StartCoroutine(WaitForTime(time));
                callback();
            }
        }

        #endregion


        #region Moving

        /// <summary>
        /// x and y are viewport coordinates; isShowObject only picks which sound plays.
        /// </summary>
        public void MoveObject(GameObject obj, float time, float x, float y, bool isShowObject, bool isPlaySound, Action callback = null)
        {
            if (isPlaySound)
            {
                if (isShowObject)
                {
                    _soundsController.PlayWindowAppearSound();
                }
                else
                {
                    _soundsController.PlayWindowDisappearSound();
                }
            }
            StartCoroutine(ProcessMoveObject(obj, time, x, y, callback));
        }

        /// <summary>
        /// Unlike the other MoveObject overloads, this one moves in anchoredPosition units, moves
        /// linearly and ignores z.
        /// </summary>
        public void MoveObject(GameObject obj, float time, Vector3 movePosition, Action callback = null)
        {
            StartCoroutine(ProcessMoveObjectSimple(obj, time, movePosition.x, movePosition.y, callback));
        }

        public void MoveObject(GameObject obj, float time, float x, float y, Action callback = null)
        {
            StartCoroutine(ProcessMoveObject(obj, time, x, y, callback));
        }

        /// <summary>
        /// Origin and target are viewport positions. The origin is read before the first yield, and
        /// the move itself begins on the next frame.
        /// </summary>
        private IEnumerator ProcessMoveObject(GameObject obj, float time, float x, float y, Action callback)
        {
            float timer = 0f;

            Vector2 originPosition = GetObjectPosition(obj);
            Vector2 targetPosition = new Vector2(x, y);

            yield return null;

            while (timer <= 1f)
            {
                if (obj == null)
                {
                    InvokeProcessingCallback(callback);
                    yield break;
                }

                timer += Time.unscaledDeltaTime / time;

                // This is (1 - cos(pi*t)) / 2, an ease-in-out curve. At t 0.25 it is about 0.146,
                // at 0.5 it is 0.5, and at 1 it is 1.
                float value = Mathf.Abs((Mathf.Cos(timer * Mathf.PI)) - 1f) * 0.5f;

                Vector2 currentPosition = Vector2.Lerp(originPosition, targetPosition, value);

                // With time zero, timer becomes infinite and cos gives NaN. Such frames are
                // skipped and the final snap places the object.
                if (!float.IsNaN(currentPosition.x) && !float.IsInfinity(currentPosition.x))
                {
                    SetObjectViewportPos(obj, currentPosition.x, currentPosition.y);
                }

                yield return null;
            }

            // Progress can pass 1 on the last frame, where the cosine turns back slightly. Setting
            // the exact target corrects that.
            if (timer >= 1f)
            {
                SetObjectViewportPos(obj, x, y);
                InvokeProcessingCallback(callback);
            }
        }

        /// <summary>
        /// Needs a RectTransform. Progress comes from total time since the start, not from summed
        /// frame deltas, so uneven frames do not add drift.
        /// </summary>
        private IEnumerator ProcessMoveObjectSimple(GameObject obj, float time, float x, float y, Action callback)
        {
            float startTime = Time.unscaledTime;
            float lerpDelta = 0;
            float animTime = 1f / time;

            RectTransform objTransform = obj.GetComponent<RectTransform>();

            Vector2 originPosition = objTransform.anchoredPosition;
            Vector2 targetPosition = new Vector2(x, y);

            while (lerpDelta < 1f)
            {
                if (obj == null)
                {
                    InvokeProcessingCallback(callback);
                    yield break;
                }

                // Vector2.Lerp clamps its factor to 0..1, so a factor past 1 on the last frame
                // still lands on the target.
                lerpDelta = (Time.unscaledTime - startTime) * animTime;
                Vector2 currentPosition = Vector2.Lerp(originPosition, targetPosition, lerpDelta);
                objTransform.anchoredPosition = currentPosition;

                yield return 0;
            }

            objTransform.anchoredPosition = targetPosition;
            InvokeProcessingCallback(callback);
        }

        /// <summary>
        /// The disappear sound plays before the move, whichever direction is chosen.
        /// </summary>
        public void MoveObjectOutOfScreen(GameObject obj, float time, UiAnimationController.EMoveDirection direction, bool isPlaySound, Action callback = null)
        {
            if (isPlaySound)
            {
                _soundsController.PlayWindowDisappearSound();
            }
            MoveObjectOutOfScreen(obj, time, direction, callback);
        }

        /// <summary>
        /// Each direction keeps the other coordinate and moves the object's position one full
        /// object size past the chosen edge. For example, with a width of 0.3 a Left move goes to x
        /// = -0.3, and a Right move goes to x = 1.3.
        /// </summary>
        public void MoveObjectOutOfScreen(GameObject obj, float time, UiAnimationController.EMoveDirection direction, Action callback = null)
        {
            switch (direction)
            {
                case UiAnimationController.EMoveDirection.Left:
                    MoveObject(obj, time, -GetObjectSize(obj).x, GetObjectPosition(obj).y, callback);
                    break;

                case UiAnimationController.EMoveDirection.Right:
                    MoveObject(obj, time, cScreenSize + GetObjectSize(obj).x, GetObjectPosition(obj).y, callback);
                    break;

                case UiAnimationController.EMoveDirection.Up:
                    MoveObject(obj, time, GetObjectPosition(obj).x, cScreenSize + GetObjectSize(obj).y, callback);
                    break;

                case UiAnimationController.EMoveDirection.Down:
                    MoveObject(obj, time, GetObjectPosition(obj).x, -GetObjectSize(obj).y, callback);
                    break;
            }
        }

        public void MoveObjectGroup(float time, float delay, UiAnimationController.EMoveDirection direction, params GameObject[] objs)
        {
            StartCoroutine(ProcessMoveObjectGroup(objs, time, delay, UiAnimationController.EMoveType.OutOfBoundaries, UiAnimationController.EMoveAxis.Horizontal, direction));
        }

        public void MoveObjectGroup(float time, float delay, UiAnimationController.EMoveDirection direction, Action callback, params GameObject[] objs)
        {
            StartCoroutine(ProcessMoveObjectGroup(objs, time, delay, UiAnimationController.EMoveType.OutOfBoundaries, UiAnimationController.EMoveAxis.Horizontal, direction, 0f, 0f, callback));
        }

        /// <summary>
        /// The Up direction passed here is unused, because Offset ignores direction.
        /// </summary>
        public void MoveObjectGroup(float time, float delay, float xOffset, float yOffset, params GameObject[] objs)
        {
            StartCoroutine(ProcessMoveObjectGroup(objs, time, delay, UiAnimationController.EMoveType.Offset, UiAnimationController.EMoveAxis.Horizontal, UiAnimationController.EMoveDirection.Up, xOffset, yOffset));
        }

        public void MoveObjectGroup(float time, float delay, float xOffset, float yOffset, Action callback, params GameObject[] objs)
        {
            StartCoroutine(ProcessMoveObjectGroup(objs, time, delay, UiAnimationController.EMoveType.Offset, UiAnimationController.EMoveAxis.Horizontal, UiAnimationController.EMoveDirection.Up, xOffset, yOffset, callback));
        }

        /// <summary>
        /// position is passed as both x and y, and MoveDelayedObject uses only the one that matches
        /// axis.
        /// </summary>
        public void MoveObjectGroup(float time, float delay, UiAnimationController.EMoveAxis axis, float position, params GameObject[] objs)
        {
            StartCoroutine(ProcessMoveObjectGroup(objs, time, delay, UiAnimationController.EMoveType.AlongAxis, axis, UiAnimationController.EMoveDirection.Up, position, position));
        }

        public void MoveObjectGroup(float time, float delay, UiAnimationController.EMoveAxis axis, float position, Action callback, params GameObject[] objs)
        {
            StartCoroutine(ProcessMoveObjectGroup(objs, time, delay, UiAnimationController.EMoveType.AlongAxis, axis, UiAnimationController.EMoveDirection.Up, position, position, callback));
        }

        /// <summary>
        /// Staggers the moves like the other groups and calls back one animation time after the
        /// final delay.
        /// </summary>
        private IEnumerator ProcessMoveObjectGroup(IList<GameObject> objs, float time, float delay, UiAnimationController.EMoveType moveType, UiAnimationController.EMoveAxis axis = UiAnimationController.EMoveAxis.Horizontal, UiAnimationController.EMoveDirection direction = UiAnimationController.EMoveDirection.Up, float x = 0f, float y = 0f, Action callback = null)
        {
            foreach (GameObject obj in objs)
            {
                MoveDelayedObject(obj, time, moveType, axis, direction, x, y);

                yield return StartCoroutine(WaitForTime(delay));
            }

            if (callback != null)
            {
                yield return StartCoroutine(WaitForTime(time));
                callback();
            }
        }

        /// <summary>
        /// A null entry is skipped, but the group still waits its delay for it.
        /// </summary>
        private void MoveDelayedObject(GameObject obj, float time, UiAnimationController.EMoveType moveType, UiAnimationController.EMoveAxis axis, UiAnimationController.EMoveDirection direction, float x, float y)
        {
            if (obj == null)
            {
                return;
            }

            switch (moveType)
            {
                // AlongAxis sets one viewport coordinate and keeps the other.
                case UiAnimationController.EMoveType.AlongAxis:
                    switch (axis)
                    {
                        case UiAnimationController.EMoveAxis.Horizontal:
                            MoveObject(obj, time, x, GetObjectPosition(obj).y);
                            break;

                        case UiAnimationController.EMoveAxis.Vertical:
                            MoveObject(obj, time, GetObjectPosition(obj).x, y);
                            break;
                    }
                    break;

                // Offsets are in viewport units from the current position: (0.5, 0.5) with x 0.2
                // and y 0 moves to (0.7, 0.5).
                case UiAnimationController.EMoveType.Offset:
                    float xFinal = x + GetObjectPosition(obj).x;
                    float yFinal = y + GetObjectPosition(obj).y;
                    MoveObject(obj, time, xFinal, yFinal);
                    break;

                case UiAnimationController.EMoveType.OutOfBoundaries:
                    MoveObjectOutOfScreen(obj, time, direction);
                    break;
            }
        }

        #endregion


        #region Combined animations

        /// <summary>
        /// Runs two independent staggered groups over the same objects with the same timings, so
        /// each object scales and fades together. Only the fade group gets the callback, so it
        /// fires after the fade group's final wait.
        /// </summary>
        public void ScaleAndFadeObjects(float time, float delay, float alpha, bool isShowObject, Action callback, params GameObject[] objs)
        {
            ScaleObjectGroup(time, delay, isShowObject, objs);
            FadeObjectGroup(time, delay, alpha, callback, objs);
        }

        public void ScaleAndFadeObjects(GameObject[] objs, float time, float delay, float alpha, bool isShowObject, Action callback)
        {
            ScaleAndFadeObjects(time, delay, alpha, isShowObject, callback, objs);
        }

        /// <summary>
        /// Fades to alpha 1 when showing and to 0 when hiding, using the timers from
        /// SetDefaultTimers.
        /// </summary>
        public void ScaleAndFadeObjects(bool isShow, Action callback, params GameObject[] objs)
        {
            float alpha = isShow ? 1f : 0f;
            ScaleAndFadeObjects(_defaultAnimationTime, _defaultDelay, alpha, isShow, callback, objs);
        }

        public void ScaleAndFadeObjects(GameObject[] objs, bool show, Action callback)
        {
            ScaleAndFadeObjects(show, callback, objs);
        }

        #endregion


        #region Extra

        /// <summary>
        /// Returns size of passed UI object in active canvas.
        /// </summary>
        public Vector2 GetObjectSize(GameObject obj)
        {
            RectTransform rectTransform = obj.GetComponent<RectTransform>();
            CanvasScaler canvasScaler = obj.GetComponentInParent<CanvasScaler>();

            if (rectTransform == null)
            {
                throw new ArgumentException();
            }

            Vector2 sizeDelta   = rectTransform.rect.size;
            Vector2 scale       = obj.transform.localScale;

            Canvas parentCanvas = obj.GetComponentInParent<Canvas>();
            // Without a parent Canvas the screen size stands in for the canvas size.
            Vector2 canvasSize  = parentCanvas != null ? parentCanvas.pixelRect.size : new Vector2(Screen.width, Screen.height);

            // Dividing pixels by the scale factor gives canvas units. For example, 1920x1080 at
            // factor 2 is 960x540, so a 240-wide rect at scale 1 gives a width of 0.25.
            Vector2 uiSize = canvasSize / canvasScaler.scaleFactor;

            float x = (sizeDelta.x * scale.x) / uiSize.x;
            float y = (sizeDelta.y * scale.y) / uiSize.y;

            return new Vector2(x, y);
        }

        /// <summary>
        /// Sets object's local position in active canvas by screen center and size percentage.
        /// x = 0.0f is the left border of the screen.
        /// y = 0.0f is the bottom border of the screen.
        /// x = 1.0f is the right border of the screen.
        /// y = 1.0f is the top border of the screen.
        /// </summary>
        public void SetObjectViewportPos(GameObject obj, float x, float y)
        {
            if (obj == null)
            {
                return;
            }

            Canvas parentCanvas = obj.GetComponentInParent<Canvas>();
            CanvasScaler canvasScaler = obj.GetComponentInParent<CanvasScaler>();
            if (parentCanvas != null && canvasScaler != null)
            {
                Vector2 canvasSize  = parentCanvas.pixelRect.size;
                Vector2 viewSize    = canvasSize / canvasScaler.scaleFactor;

                // For example, on a 960-unit-wide view, x 0.75 gives 960 * (0.75 - 0.5) = 240
                // units right of the origin.
                float xDist     = viewSize.x * (x - cScreenOffset);
                float yDist     = viewSize.y * (y - cScreenOffset);
                Vector3 newPos  = new Vector3(xDist, yDist);

                obj.transform.localPosition = newPos;
            }
        }

        /// <summary>
        /// Returns position of passed UI object in active canvas.
        /// </summary>
        public Vector2 GetObjectPosition(GameObject obj)
        {
            Canvas parentCanvas = obj.GetComponentInParent<Canvas>();
            CanvasScaler canvasScaler = obj.GetComponentInParent<CanvasScaler>();
            if (parentCanvas == null)
            {
                // With no canvas the result is (1, 1), the top-right corner in viewport terms.
                // Movement that starts from this position begins there.
                return Vector2.one;
            }

            Vector2 canvasSize  = parentCanvas.pixelRect.size;

            Vector2 viewSize    = canvasSize / canvasScaler.scaleFactor;
            Vector3 localPos    = obj.transform.localPosition;

            float x             = ((localPos.x) / viewSize.x) + cScreenOffset;
            float y             = ((localPos.y) / viewSize.y) + cScreenOffset;

            Vector2 viewPos     = new Vector2(x, y);
            return viewPos;
        }

        #endregion


        #region Processing functions

        /// <summary>
        /// Lets every animation take an optional callback, since a null callback is skipped.
        /// </summary>
        private static void InvokeProcessingCallback(Action callback)
        {
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Waits on unscaled time, so group staggers continue while the game is paused. A time of
        /// zero or less finishes without yielding.
        /// </summary>
        private IEnumerator WaitForTime(float time)
        {
            float elapsedTime = 0f;
            while (elapsedTime < time)
            {
                elapsedTime += Time.unscaledDeltaTime;
                yield return 0;
            }
        }

        /// <summary>
        /// Same per-second step scheme as ProcessFadeObject, ending with an exact snap to the
        /// target. It has no destroyed-object check.
        /// </summary>
        private static IEnumerator ProcessUiElementFade(CanvasGroup uiElement, float time, float targetAlphaLevel, Action callback)
        {
            float timer         = 0f;
            float alphaStep     = (targetAlphaLevel - uiElement.alpha) / time;
            float alphaLevel    = uiElement.alpha;

            while (timer < time)
            {
                alphaLevel += alphaStep * Time.unscaledDeltaTime;
                uiElement.alpha = alphaLevel;

                timer += Time.unscaledDeltaTime;
                yield return null;
            }

            if (timer >= time)
            {
                uiElement.alpha = targetAlphaLevel;

                if (callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// Runs until StopRotation stops it or its host stops coroutines. Each step multiplies the
        /// current rotation on the right, turning the object about its own axes. WaitForSeconds
        /// follows scaled time, so this rotation halts while Time.timeScale is zero.
        /// </summary>
        private IEnumerator ProcessRotation(GameObject gameObjectToRotate, Vector3 rotationAxis, float frameTime)
        {
            Quaternion rotationStep = Quaternion.Euler(rotationAxis);
            WaitForSeconds waitTime = new WaitForSeconds(frameTime);

            while (true)
            {
                Transform objTransform  = gameObjectToRotate.transform;
                objTransform.rotation   *= rotationStep;

                yield return waitTime;
            }
        }

        #endregion
    }
}
