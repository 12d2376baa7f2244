/*
 * Plays a level-up achievement effect built on AchievementAnimationBase. AnimateAchievement hides
 * FxHolder and starts a coroutine that waits for GetLoadingImages, plays fanfares, adapts the
 * canvas and hands off to SetupMovePoint. StartAnimation, the overridden hook, then runs parallel
 * coroutines for frame effects, spinning images, glow scaling and rotation, and finally moves the
 * achievement image to the end point. On arrival a last effect plays, then the callback runs, the
 * FX sprites are unloaded and the game object is destroyed, so each instance plays once.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    [System.Serializable]
    public class PlayerLevelUpgrade : AchievementAnimationBase
    {
        private ISoundsController _soundsController;
        #region Animation sprites
        [SerializeField] [Header("Animation sprites")] private Image _achievementImage;
        [SerializeField] private Image _additionAchievementImage;
        [SerializeField] private Image _mainFxImage;
        [SerializeField] private Image _additionalFxImage;
        [SerializeField] private Image _glowImage;
        #endregion
        #region Movement animation
        [SerializeField] [Header("Movement stuff")] private AnimationCurve _movementCurve;
        [SerializeField] private AnimationCurve _achievmentScaleCurve;
        [SerializeField] private AnimationCurve _glowScaleCurve;
        [SerializeField] private AnimationCurve _endScaleCurve;

        [SerializeField] private Vector3 _startControlPointDirection;
        [SerializeField] private Vector3 _endControlPointDirection;

        [SerializeField] private Vector3 _startScaleOffset;
        [SerializeField] private Vector3 _endScaleOffset;

        [SerializeField] private float _movementAnimationTime;
        [SerializeField] private float _frameAnimationTime;
        [SerializeField] private float _achievementDelayTime;
        #endregion

        public void AnimateAchievement(Vector3 startPoint, Vector3 endPoint, float animationTime = 1f, System.Action callback = null)
        {
            // Zero scale keeps the effect invisible while the setup coroutine runs.
            FxHolder.transform.localScale = Vector3.zero;
            StartCoroutine(ProcessAnimation(startPoint, endPoint, animationTime, callback));
        }

        protected override void StartAnimation(Vector3 startPoint, Vector3 endPoint,
                                               Vector3 startControlPoint, Vector3 endControlPoint, System.Action callback)
        {
            _glowImage.rectTransform.localScale = Vector3.one * 2f;
            _mainFxImage.rectTransform.localScale = Vector3.one;
            _additionalFxImage.rectTransform.localScale = Vector3.one * 2f;

            // Both spin targets are offsets from startPoint, so the spin happens near the start
            // whatever endPoint is.
            Vector3 startScaleMovePoint = startPoint + _startScaleOffset;
            Vector3 endScalePoint = startPoint + _endScaleOffset;

            // The additional effect starts its frame sequence only when the main effect's sequence
            // completes, so the two play one after the other rather than together.
            StartCoroutine(ProcessAnimateSprites(_mainFxImage, FxSprites, _frameAnimationTime, () =>
            {
                StartCoroutine(ProcessAnimateSprites(_additionalFxImage, FxSprites, _frameAnimationTime));
            }));

            // The additional image spins only after the _achievementDelayTime wait inside
            // StartSpinMainAchievement, while the main image below spins at once.
            StartCoroutine(StartSpinMainAchievement(startScaleMovePoint, endScalePoint));

            // When the main spin ends, the image is reset to normal size and the additional image
            // is hidden. The image then shrinks toward 0.45 scale while it travels along
            // _movementCurve to endPoint over the same _movementAnimationTime. Arrival triggers
            // OnAchievementReachDestination.
            StartCoroutine(ProcessSpinningObject(_achievementImage.transform, startScaleMovePoint, endScalePoint, 3,
                                                 _achievmentScaleCurve, 0.4f, () =>
                                                 {
                                                     _achievementImage.rectTransform.localScale = Vector3.one;
                                                     _additionAchievementImage.gameObject.SetActive(false);

                                                     StartCoroutine(ProcessScale(_achievementImage.rectTransform, Vector3.one * 0.45f,
                                                                                 _movementAnimationTime));

                                                     StartCoroutine(ProcessMoveObject(_achievementImage.transform, _movementCurve, startPoint,
                                                                                      endPoint, startControlPoint, endControlPoint,
                                                                                      _movementAnimationTime, () => OnAchievementReachDestination(endPoint, callback)));
                                                 }));

            StartCoroutine(ProcessScale(_glowImage.rectTransform, _glowScaleCurve, Vector3.one, 1f));

            StartCoroutine(ProcessRotation(_glowImage.rectTransform, Vector3.forward ,90f, 2f));
        }

        private IEnumerator ProcessAnimation(Vector3 startPoint, Vector3 endPoint, float animationTime = 1f, System.Action callback = null)
        {
            // Yielding on GetLoadingImages holds everything else until that coroutine finishes.
            // The sound controller is resolved once and then reused from the field.
            yield return StartCoroutine(GetLoadingImages());

            _soundsController = _soundsController ?? ResolveDependency<ISoundsController>();
            _soundsController.PlayFanfares();

            StartCoroutine(AdaptCanvas(startPoint, () => SetupMovePoint(startPoint, endPoint, _startControlPointDirection,
                                                                        _endControlPointDirection, callback)));
        }

        private void OnAchievementReachDestination(Vector3 endPoint, System.Action callback)
        {
            // At the destination the image gets a final scale pulse from _endScaleCurve, starts
            // fading, and the main effect replays there. The callback runs before the sprites are
            // unloaded and the object is destroyed.
            StartCoroutine(ProcessScale(_achievementImage.rectTransform, _endScaleCurve, Vector3.one, 0.5f));

            StartCoroutine(FadeAchievement());

            _mainFxImage.transform.position = endPoint;
            _mainFxImage.rectTransform.localScale = Vector3.one;

            StartCoroutine(ProcessAnimateSprites(_mainFxImage, FxSprites, _frameAnimationTime, () =>
            {
                callback?.Invoke();
                UnloadSprites(FxSprites);
                Destroy(gameObject);
            }));
        }

        private IEnumerator FadeAchievement()
        {
            // Fading starts 0.25 s after arrival and targets the image's current colour with alpha
            // 0.
            yield return new WaitForSeconds(0.25f);
            Color newColor = _achievementImage.color;
            newColor.a = 0f;
            StartCoroutine(ProcessColorObject(_achievementImage, newColor, 0.5f));
        }

        private IEnumerator StartSpinMainAchievement(Vector3 scaleStartPosition, Vector3 scaleEndPosition)
        {
            yield return new WaitForSeconds(_achievementDelayTime);
            StartCoroutine(ProcessSpinningObject(_additionAchievementImage.transform, scaleStartPosition, scaleEndPosition, 3,
                                                 _achievmentScaleCurve, 0.5f));
        }
    }
}
