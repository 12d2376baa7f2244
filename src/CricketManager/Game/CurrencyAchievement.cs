/*
 * Shows a currency reward. After loading the flipbook it plays the soft or hard currency sound,
 * fits the canvas with the holder at the start point, sets the score text, and derives curve
 * control points through SetupMovePoint, which calls the StartAnimation override. That override
 * dims the screen and pops the icon and text in while a flipbook plays, then shrinks the text
 * while the icon flies to the end point. On arrival a second flipbook and a fade-out play; the end
 * of that flipbook runs the caller's callback before the object destroys itself.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    [Serializable]
    public class CurrencyAchievement : AchievementAnimationBase
    {
        #region Constants

        private const float cFadeImageAlpha = 0.65f;
        private const float cFadeImageAlphaAnimationTime = 0.1f;

        #endregion

        #region Private fields

        private ISoundsController _soundsController;

        #endregion

        #region Editor data

        [Header("Animation sprites")]
        [SerializeField] private Image _fadeImage;
        [SerializeField] private Image _achievementImage;
        [SerializeField] private Image _mainFxImage;
        [SerializeField] private Text _scoreText;

        [Header("Movement stuff")]
        [SerializeField] private AnimationCurve _movementCurve;

        [SerializeField] private AnimationCurve _initialScaleCurve;
        [SerializeField] private AnimationCurve _endScaleCurve;
        [SerializeField] private Vector3 _startControlPointDirection;
        [SerializeField] private Vector3 _endControlPointDirection;
        [SerializeField] private float _movementAnimationTime;
        [SerializeField] private float _scaleAnimationTime;
        [SerializeField] private float _frameAnimationTime;

        #endregion

        private Action _endCallback;

        public void AnimateAchievement(Vector3 startPoint, Vector3 endPoint, string scoreText, bool isSoftCurrency,
            float animationTime = 1.0f, Action callback = null)
        {
            FxHolder.transform.localScale = Vector3.zero;
            StartCoroutine(ProcessAnimation(startPoint, endPoint, scoreText, isSoftCurrency, animationTime, callback));
        }

        protected override void StartAnimation(Vector3 startPoint, Vector3 endPoint, Vector3 startControlPoint,
            Vector3 endControlPoint, Action callback)
        {
            // Kept in a field because only OnAnimationEnded, at the far end of the nested chain,
            // needs it.
            _endCallback = callback;

            var fadeImageColor = _fadeImage.color;
            fadeImageColor.a = cFadeImageAlpha;
            StartCoroutine(ProcessColorObject(_fadeImage, fadeImageColor, cFadeImageAlphaAnimationTime));

            // The icon's scale is the initial curve times 3, while the text uses the same curve
            // times 1, so both follow one timing.
            StartCoroutine(ProcessScale(_achievementImage.rectTransform, _initialScaleCurve, Vector3.one*3f,
                _scaleAnimationTime));
            StartCoroutine(ProcessScale(_scoreText.rectTransform, _initialScaleCurve, Vector3.one,
                _scaleAnimationTime));

            // Everything after the first flipbook is chained in its completion callback; the
            // nesting fixes the order of intro, flight and outro.
            StartCoroutine(ProcessAnimateSprites(_mainFxImage, FxSprites, _frameAnimationTime, () =>
            {
                StartCoroutine(ProcessScale(_scoreText.rectTransform, Vector3.zero, _scaleAnimationTime*0.5f));
                // Runs alongside the move with the same duration, so the icon settles from its
                // enlarged size back to 1 during the flight.
                StartCoroutine(ProcessScale(_achievementImage.rectTransform, Vector3.one, _movementAnimationTime));

                StartCoroutine(ProcessMoveObject(_achievementImage.transform, _movementCurve, startPoint, endPoint,
                    startControlPoint,
                    endControlPoint, _movementAnimationTime, () =>
                    {
                        // The effect image is moved to where the icon landed, so the second burst
                        // plays at the destination.
                        _mainFxImage.transform.position = _achievementImage.transform.position;
                        _mainFxImage.rectTransform.localScale = Vector3.one;

                        // fadeImageColor is the local captured by both lambdas. ProcessColorObject
                        // starts from the image's current colour, so this fades out from the
                        // dimmed value to alpha 0.
                        fadeImageColor.a = 0f;
                        StartCoroutine(ProcessColorObject(_fadeImage, fadeImageColor, cFadeImageAlphaAnimationTime));
                        StartCoroutine(ProcessAnimateSprites(_mainFxImage, FxSprites, _frameAnimationTime,
                            OnAnimationEnded));
                        StartCoroutine(ProcessScale(_achievementImage.rectTransform, _endScaleCurve, Vector3.one,
                            _scaleAnimationTime));
                    }));
            }));
        }

        private IEnumerator ProcessAnimation(Vector3 startPoint, Vector3 endPoint, string scoreText,
            bool isSoftCurrency, float animationTime = 1.0f, Action callback = null)
        {
            yield return StartCoroutine(GetLoadingImages());

            // Resolved on first use and kept for later plays.
            _soundsController = _soundsController ?? ResolveDependency<ISoundsController>();
            if (isSoftCurrency)
            {
                _soundsController.PlayGetSoftCurrency();
            }
            else
            {
                _soundsController.PlayGetHardCurrency();
            }

            StartCoroutine(AdaptCanvas(startPoint, () =>
            {
                _scoreText.text = scoreText;

                SetupMovePoint(startPoint, endPoint, _startControlPointDirection, _endControlPointDirection, callback);
            }));
        }

        private void OnAnimationEnded()
        {
            if (_endCallback != null)
            {
                _endCallback();
            }

            UnloadSprites(FxSprites);

            Destroy(gameObject);
        }
    }
}
