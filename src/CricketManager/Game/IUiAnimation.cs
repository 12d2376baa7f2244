/*
 * Declares UI tweening for GameObjects: fade, scale, rotate and move, each for one object and for
 * a group with a delay parameter, with optional completion callbacks. Group overloads put params
 * GameObject[] last, so a callback must come before the objects. FadeScreenOut returns a
 * Transform[], and FadeScreenIn accepts one as originParents. IUiAnimationAlternative adds
 * overloads with sound flags, explicit scale or position vectors, and endless rotation.
 */
using UnityEngine;

namespace CricketManager.Game
{
    public interface IUiAnimation
    {
        /// <summary>
        /// Takes only the sounds controller. Later calls expose sound solely through their
        /// isPlaySound-style flags.
        /// </summary>
        void Initialize(ISoundsController soundsController);

        void FadeUiElement(CanvasGroup uiElement, float time, float targetAlphaLevel, System.Action callback = null);

        void FadeScreenIn(GameObject obj, float time, Transform[] originParents = null);

        void FadeScreenIn(GameObject obj, float time, System.Action callback, Transform[] originParents = null);

        /// <summary>
        /// mask is a params array, so FadeScreenOut(obj, time) passes no masks. The callback
        /// overload needs the callback before any mask objects.
        /// </summary>
        Transform[] FadeScreenOut(GameObject obj, float time, params GameObject[] mask);

        Transform[] FadeScreenOut(GameObject obj, float time, System.Action callback, params GameObject[] mask);

        void FadeObject(GameObject obj, float time, float alpha, System.Action callback = null);

        /// <summary>
        /// With params last, FadeObjectGroup(time, delay, alpha) with no objects is legal and
        /// passes an empty array. The next overload adds only a callback.
        /// </summary>
        void FadeObjectGroup(float time, float delay, float alpha, params GameObject[] objs);

        void FadeObjectGroup(float time, float delay, float alpha, System.Action callback, params GameObject[] objs);

        /// <summary>
        /// isShowObject defaults to true, so omitting it asks for the show direction.
        /// </summary>
        void ScaleObject(GameObject obj, float time, bool isShowObject = true, bool isPlaySound = false, System.Action callback = null);

        void ScaleObjectGroup(float time, float delay, bool isShowObject, params GameObject[] objs);

        void ScaleObjectByCurve(GameObject obj, float time, AnimationCurve animCurve, System.Action callback = null);

        /// <summary>
        /// This overload adds a second callback and a float position for it, on top of the plain
        /// curve overload above.
        /// </summary>
        void ScaleObjectByCurve(GameObject obj, float time, AnimationCurve animCurve, float middleCallbackPosition, System.Action middleCallback, System.Action callback = null);

        void ScaleObjectGroupByCurve(float time, float delay, AnimationCurve animCurve, System.Action callback, params GameObject[] objs);

        void ScaleObjectGroup(float time, float delay, bool isShowObject, System.Action callback, params GameObject[] objs);

        void RotateObject(GameObject obj, float time, Vector3 angle, System.Action callback = null);

        void RotateObjectGroup(float time, float delay, Vector3 angle, params GameObject[] objs);

        void RotateObjectGroup(float time, float delay, Vector3 angle, System.Action callback, params GameObject[] objs);

        void MoveObject(GameObject obj, float time, float x, float y, System.Action callback = null);

        void MoveObject(GameObject obj, float time, float x, float y, bool isShowObject, bool isPlaySound, System.Action callback = null);

        /// <summary>
        /// EMoveDirection and EMoveAxis are nested in UiAnimationController, so these overloads tie
        /// callers to that type.
        /// </summary>
        void MoveObjectOutOfScreen(GameObject obj, float time, UiAnimationController.EMoveDirection direction, System.Action callback = null);

        void MoveObjectGroup(float time, float delay, UiAnimationController.EMoveDirection direction, params GameObject[] objs);

        void MoveObjectGroup(float time, float delay, UiAnimationController.EMoveDirection direction, System.Action callback, params GameObject[] objs);

        /// <summary>
        /// The three MoveObjectGroup families are told apart by their leading arguments: a
        /// direction, an x and y offset pair, or an axis with a position.
        /// </summary>
        void MoveObjectGroup(float time, float delay, float xOffset, float yOffset, params GameObject[] objs);

        void MoveObjectGroup(float time, float delay, float xOffset, float yOffset, System.Action callback, params GameObject[] objs);

        void MoveObjectGroup(float time, float delay, UiAnimationController.EMoveAxis axis, float position, params GameObject[] objs);

        void MoveObjectGroup(float time, float delay, UiAnimationController.EMoveAxis axis, float position, System.Action callback, params GameObject[] objs);

        /// <summary>
        /// GetObjectSize, SetObjectViewportPos and GetObjectPosition take no time argument and
        /// return or apply values directly.
        /// </summary>
        Vector2 GetObjectSize(GameObject obj);

        void SetObjectViewportPos(GameObject obj, float x, float y);

        Vector2 GetObjectPosition(GameObject obj);

        /// <summary>
        /// Overloads that start with a GameObject[] put the callback last, while the params forms
        /// put it before the objects. The two shortest forms take no time, delay or alpha.
        /// </summary>
        void ScaleAndFadeObjects(float time, float delay, float alpha, bool isShowObject, System.Action callback, params GameObject[] objs);

        void ScaleAndFadeObjects(GameObject[] objs, float time, float delay, float alpha, bool isShowObject, System.Action callback);

        void ScaleAndFadeObjects(bool isShow, System.Action callback, params GameObject[] objs);

        void ScaleAndFadeObjects(GameObject[] objs, bool show, System.Action callback);

        void SetDefaultTimers(float animationTime, float animationDelay);

        /// <summary>
        /// frameTime defaults to 0. StopRotation names no object, so it cannot choose among
        /// rotations started on different objects.
        /// </summary>
        void StartRotation(GameObject gameObjectToRotate, Vector3 rotationAxis, float frameTime = 0f);

        void StopRotation();
    }

    /// <summary>
    /// Extends IUiAnimation with overloads that add sound flags, an explicit scale or move target,
    /// and endless rotation.
    /// </summary>
    public interface IUiAnimationAlternative : IUiAnimation
    {
        void RotateObjectInfinitely(GameObject obj, float time);

        /// <summary>
        /// These two overloads take a target Vector3 in place of the base show flag. The compiler
        /// picks them by the type of the third argument.
        /// </summary>
        void ScaleObject(GameObject obj, float time, Vector3 scale, bool isPlaySound);
        void ScaleObject(GameObject obj, float time, Vector3 scale);

        void ScaleObjectGroup(float time, float delay, bool isShowObject, bool isPlaySoundForAppearObjects, System.Action callback, params GameObject[] objs);

        /// <summary>
        /// Adding the bool before the callback keeps this overload distinct from the base
        /// FadeObjectGroup that takes a callback.
        /// </summary>
        void FadeObjectGroup(float time, float delay, float alpha, bool isPlaySoundForDisappearObjects, System.Action callback, params GameObject[] objs);

        void ScaleObjectGroupByCurve(float time, float delay, AnimationCurve animCurve, bool isPlaySound, System.Action callback, params GameObject[] objs);

        void MoveObjectOutOfScreen(GameObject obj, float time, UiAnimationController.EMoveDirection direction, bool isPlaySound, System.Action callback = null);

        void MoveObject(GameObject obj, float time, Vector3 movePosition, System.Action callback = null);

        void FadeObject(GameObject obj, float time, float alpha, bool isPlayDisappearSound, System.Action callback = null);
    }
}
