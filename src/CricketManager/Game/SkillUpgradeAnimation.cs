/*
 * Plays a skill-upgrade achievement effect on top of AchievementAnimationBase. AnimateAchievement
 * hides FxHolder and starts a coroutine that waits for GetLoadingImages, plays fanfares and adapts
 * the canvas. PrepareForAnimation then fills in the skill text and sprite before calling
 * SetupMovePoint. StartAnimation, the overridden hook, grows the icon and description. Once the
 * glow scale finishes, it shrinks the description away and moves the icon to the end point. On
 * arrival the main effect replays there, then the callback runs and the object is destroyed, so
 * each instance plays once.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    [System.Serializable]
    public class SkillUpgradeAnimation : AchievementAnimationBase
    {
        private ISoundsController _soundsController;
        #region Animation sprites
        [SerializeField] [Header("Animation sprites")] private Image _achievementImage;
        [SerializeField] private Image _mainFxImage;
        [SerializeField] private Image _glowImage;
        [SerializeField] private Text _skillDescription;
        #endregion
        #region Movement animation
        [SerializeField] [Header("Movement stuff")] private AnimationCurve _movementCurve;
        [SerializeField] private AnimationCurve _achievmentScaleCurve;
        [SerializeField] private AnimationCurve _glowScaleCurve;
        [SerializeField] private AnimationCurve _endScaleCurve;

        [SerializeField] private Vector3 _startControlPointDirection;
        [SerializeField] private Vector3 _endControlPointDirection;

        [SerializeField] private float _movementAnimationTime;
        [SerializeField] private float _frameAnimationTime;
        #endregion

        public void AnimateAchievement(Vector3 startPoint, Vector3 endPoint, string skillDescription, Sprite skillSprite,
                                       float animationTime = 1f, System.Action callback = null)
        {
            // Zero scale keeps the effect invisible while the setup coroutine runs.
            FxHolder.transform.localScale = Vector3.zero;
            StartCoroutine(ProcessAnimation(startPoint, endPoint, skillDescription, skillSprite, animationTime, callback));
        }

        protected override void StartAnimation(Vector3 startPoint, Vector3 endPoint, Vector3 startControlPoint, Vector3 endControlPoint,
                                               System.Action callback)
        {
            _glowImage.rectTransform.localScale = Vector3.one;
            _mainFxImage.rectTransform.localScale = Vector3.one;

            // The main effect's frame sequence plays once here with no follow-up. Meanwhile the
            // icon grows toward 1.5 times its size and the description grows to full size on the
            // same curve.
            StartCoroutine(ProcessAnimateSprites(_mainFxImage, FxSprites, _frameAnimationTime));

            StartCoroutine(ProcessScale(_achievementImage.rectTransform, _achievmentScaleCurve, Vector3.one * 1.5f, 0.5f));

            StartCoroutine(ProcessScale(_skillDescription.rectTransform, _achievmentScaleCurve, Vector3.one, 0.5f));

            // Completion of the glow scale starts the second phase. The description shrinks to
            // nothing, and the icon returns toward normal size while it travels along
            // _movementCurve to endPoint.
            StartCoroutine(ProcessScale(_glowImage.rectTransform, _glowScaleCurve, Vector3.one, 1f,
                                        () =>
                                        {
                                            StartCoroutine(ProcessScale(_skillDescription.rectTransform, Vector3.zero,
                                                                        0.5f));

                                            StartCoroutine(ProcessScale(_achievementImage.rectTransform, Vector3.one,
                                                                        _movementAnimationTime));


                                            StartCoroutine(ProcessMoveObject(_achievementImage.transform, _movementCurve, startPoint,
                                                                             endPoint, startControlPoint, endControlPoint,
                                                                             _movementAnimationTime, () => OnAchievementReachDestination(endPoint, callback)));
                                        }));

            StartCoroutine(ProcessRotation(_glowImage.rectTransform, Vector3.forward, 90f, 2f));
        }

        private IEnumerator ProcessAnimation(Vector3 startPoint, Vector3 endPoint, string skillDescription, Sprite skillSprite, float animationTime, System.Action callback)
        {
            // Nothing else starts until GetLoadingImages finishes. The sound controller is
            // resolved once and then reused from the field.
            yield return StartCoroutine(GetLoadingImages());

            _soundsController = _soundsController ?? ResolveDependency<ISoundsController>();
            _soundsController.PlayFanfares();

            StartCoroutine(AdaptCanvas(startPoint, () => PrepareForAnimation(startPoint, endPoint, skillDescription, skillSprite, callback)));
        }

        private void PrepareForAnimation(Vector3 startPoint, Vector3 endPoint, string skillDescription, Sprite skillSprite, System.Action callback)
        {
            _skillDescription.text = skillDescription;
            _achievementImage.sprite = skillSprite;
            // The icon is sized to the sprite's own pixel rect, so skillSprite must not be null.
            // For example, a 128 by 96 sprite gives a 128 by 96 sizeDelta.
            _achievementImage.rectTransform.sizeDelta = new Vector2(skillSprite.rect.width, skillSprite.rect.height);

            SetupMovePoint(startPoint, endPoint, _startControlPointDirection, _endControlPointDirection, callback);
        }

        /// <summary>
        /// The callback runs only after the replayed main effect finishes at endPoint, and before
        /// the FX sprites are unloaded and the object destroyed.
        /// </summary>
        private void OnAchievementReachDestination(Vector3 endPoint, System.Action callback)
        {
            StartCoroutine(ProcessScale(_achievementImage.rectTransform, _endScaleCurve, Vector3.one, 0.5f));

            StartCoroutine(FadeAchievement());

            _mainFxImage.transform.localScale = Vector3.one;
            _mainFxImage.transform.position = endPoint;

            StartCoroutine(ProcessAnimateSprites(_mainFxImage, FxSprites, _frameAnimationTime, () =>
            {
                callback?.Invoke();
                UnloadSprites(FxSprites);
                Destroy(gameObject);
            }));
        }

        private IEnumerator FadeAchievement()
        {
            // Fading starts 0.1 s after arrival and targets the current colour with alpha 0.
            yield return new WaitForSeconds(0.1f);
            Color newColor = _achievementImage.color;
            newColor.a = 0f;
            StartCoroutine(ProcessColorObject(_achievementImage, newColor, 0.5f));
        }
    }
}
