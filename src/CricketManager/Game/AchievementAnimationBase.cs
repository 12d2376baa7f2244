/*
 * Base for the achievement pop-up animations. It fits the canvas to the screen, loads a 24-frame
 * particle flipbook into FxSprites, and offers coroutine helpers that move, scale, rotate,
 * recolour or flip sprites on UI elements. The subclasses here hide FxHolder, wait on
 * GetLoadingImages, then start AdaptCanvas. Its callback leads to SetupMovePoint, which derives
 * Bezier control points and hands them to the overridable StartAnimation. The move, scale, rotate,
 * colour and spin helpers turn elapsed Time.time into progress by multiplying it by the reciprocal
 * of their duration, stop once progress reaches 1, and then invoke their optional callback.
 */
#region

using System;
using System.Collections;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace CricketManager.Game
{
    [Serializable]
    public class AchievementAnimationBase : UnityMonoBehaviour
    {
        #region Constants

        private const float cTimeToAdaptCanvas = 0.1f;

        private const string cParticleImageAssetName = "particle_black_{0}";
        private const string cTextureAchievementAssetsPath = "texture/achievement";

        private const string cAchievementImageFormat = "D4";
        private const int cImagesCount = 24;

        #endregion

        #region Fields

        /// <summary>
        /// Resolution the layout is authored for; AdaptCanvas scales by the smaller of the
        /// screen-to-reference ratios on the two axes.
        /// </summary>
        private readonly Vector2 _referenceScreenResolution = new Vector2(2048, 1536);

        /// <summary>
        /// Root of the animated content. Subclasses set its scale to zero before loading, and
        /// AdaptCanvas restores it to one, so nothing shows until the canvas has been fitted.
        /// </summary>
        [SerializeField] private RectTransform _fxHolder;
        private IResourcesManager _resourcesManager;

        #endregion

        #region Properties

        protected Sprite[] FxSprites { get; private set; }
        protected RectTransform FxHolder
        {
            get { return _fxHolder; }
        }

        #endregion

        protected IEnumerator AdaptCanvas(Vector3 startPosition, Action callback)
        {
            var scaler = gameObject.GetComponentInChildren<CanvasScaler>();
            var verticalRatio = Screen.height/_referenceScreenResolution.y;
            var horizontalRation = Screen.width/_referenceScreenResolution.x;
            // Taking the minimum keeps the whole reference layout on screen: at 1920x1080 the
            // ratios are 0.703 vertically and 0.9375 horizontally, so the factor becomes 0.703.
            var scaleRatio = Mathf.Min(verticalRatio, horizontalRation);
            scaler.scaleFactor = scaleRatio;

            yield return new WaitForSeconds(cTimeToAdaptCanvas);

            // The holder is positioned and made visible only after the delay; the callback then
            // continues the sequence.
            _fxHolder.transform.position = startPosition;
            _fxHolder.transform.localScale = Vector3.one;

            if (callback != null)
            {
                callback();
            }
        }

        protected void SetupMovePoint(Vector3 startPoint, Vector3 endPoint, Vector3 startControlPointDirection,
            Vector3 endControlPointDirection, Action callback)
        {
            // Each control point sits half the start-to-end distance from its endpoint, along the
            // given direction. For start (0,0,0), end (10,0,0) and start direction (0,1,0), the
            // start control point is (0,5,0). Directions are not normalized, so their length also
            // scales the offset.
            var distance = Vector3.Distance(startPoint, endPoint);
            var offset = distance*0.5f;
            var startControlPoint = startPoint + startControlPointDirection*offset;
            var endControlPoint = endPoint + endControlPointDirection*offset;
            StartAnimation(startPoint, endPoint, startControlPoint, endControlPoint, callback);
        }

        /// <summary>
        /// Empty hook that SetupMovePoint calls; subclasses override it to run their own sequence
        /// with the computed points.
        /// </summary>
        protected virtual void StartAnimation(Vector3 startPoint, Vector3 endPoint, Vector3 startControlPoint,
            Vector3 endControlPoint, Action callback)
        {
        }

        protected IEnumerator ProcessSpinningObject(Transform spinningTransform, Vector3 startPosition,
            Vector3 endPosition, int spinningCount, AnimationCurve scaleCurve, float animationTime,
            Action callback = null)
        {
            // Each pass restarts at startPosition and lerps to endPosition over animationTime, so
            // the object travels the path spinningCount times. A count of zero or less goes
            // straight to the callback.
            for (var i = 0; i < spinningCount; i++)
            {
                var startTime = Time.time;
                var lerpDelta = 0f;
                var newAnimationTime = 1f/animationTime;
                while (lerpDelta < 1)
                {
                    lerpDelta = (Time.time - startTime)*(newAnimationTime);
                    var scaleData = scaleCurve.Evaluate(lerpDelta);
                    // Vector3.Lerp clamps its parameter, so a last frame whose progress exceeds 1
                    // still ends exactly at endPosition.
                    spinningTransform.position = Vector3.Lerp(startPosition, endPosition, lerpDelta);
                    spinningTransform.localScale = Vector3.one*scaleData;
                    yield return 0;
                }
            }

            if (callback != null)
            {
                callback();
            }
        }

        protected IEnumerator ProcessMoveObject(Transform transformToMove, AnimationCurve animCurve,
            Vector3 startPoint, Vector3 endPoint, Vector3 startControlPoint, Vector3 endControlPoint,
            float animationTime,
            Action callback = null)
        {
            var startTime = Time.time;
            var lerpDelta = 0f;
            // The parameter is reused as the reciprocal of the duration, so multiplying elapsed
            // seconds by it gives progress: 0.6 s into a 1.5 s move gives 0.4.
            animationTime = 1f/animationTime;

            var movementCurve = new BezierCurve();

            while (lerpDelta < 1)
            {
                lerpDelta = (Time.time - startTime)*(animationTime);
                // The easing curve remaps linear progress before it becomes the Bezier parameter,
                // so the curve shapes the speed along the path.
                var lerpData = animCurve.Evaluate(lerpDelta);
                transformToMove.position = movementCurve.GetsBezierPoint(startPoint, endPoint, startControlPoint,
                    endControlPoint, lerpData);
                yield return 0;
            }

            if (callback != null)
            {
                callback();
            }
        }

        protected IEnumerator ProcessScale(RectTransform scaledTransform, AnimationCurve curve, Vector3 scale,
            float animationTime, Action callback = null)
        {
            var startTime = Time.time;
            var lerpDelta = 0f;
            animationTime = 1f/animationTime;
            while (lerpDelta < 1)
            {
                lerpDelta = (Time.time - startTime)*(animationTime);
                // The target scale is multiplied by the curve value each frame, so the curve's
                // shape, including any overshoot above 1, appears directly in the scale.
                scaledTransform.localScale = curve.Evaluate(lerpDelta)*scale;
                yield return 0;
            }

            if (callback != null)
            {
                callback();
            }
        }

        protected IEnumerator ProcessScale(RectTransform scaledTransform, Vector3 scale, float animationTime,
            Action callback = null)
        {
            var startTime = Time.time;
            var lerpDelta = 0f;
            animationTime = 1f/animationTime;
            var startScale = scaledTransform.localScale;
            while (lerpDelta < 1)
            {
                lerpDelta = (Time.time - startTime)*(animationTime);
                scaledTransform.localScale = Vector3.Lerp(startScale, scale, lerpDelta);
                yield return 0;
            }

            if (callback != null)
            {
                callback();
            }
        }


        protected IEnumerator ProcessAnimateSprites(Image imageToAnimate, Sprite[] animationSprites,
            float animationTime, Action callback = null)
        {
            // Each array entry takes one animationTime wait whether or not it holds a sprite, and
            // a null entry leaves the previous sprite on screen. With 24 frames at 0.025 s the
            // sequence lasts at least 0.6 s.
            for (var i = 0; i < animationSprites.Length; i++)
            {
                if (animationSprites[i] != null)
                {
                    imageToAnimate.sprite = animationSprites[i];
                }

                yield return new WaitForSeconds(animationTime);
            }

            if (callback != null)
            {
                callback();
            }
        }

        protected IEnumerator ProcessRotation(RectTransform transformToRotate, Vector3 rotationAxis,
            float rotationSpeed,
            float animationTime, Action callback = null)
        {
            var startTime = Time.time;
            var lerpDelta = 0f;
            animationTime = 1f/animationTime;
            while (lerpDelta < 1)
            {
                lerpDelta = (Time.time - startTime)*(animationTime);
                // Rotation is applied incrementally, rotationSpeed degrees per second about the
                // axis, for as long as progress stays below 1.
                transformToRotate.Rotate(rotationAxis*rotationSpeed*Time.deltaTime);
                yield return 0;
            }
            if (callback != null)
            {
                callback();
            }
        }

        protected IEnumerator ProcessColorObject(Image imageToColorize, Color newColor, float animationTime,
            Action callback = null)
        {
            var startTime = Time.time;
            var lerpDelta = 0f;
            animationTime = 1f/animationTime;
            // The starting colour is read once so every frame interpolates from it; Color.Lerp
            // clamps, so the final frame lands on newColor.
            var imageColor = imageToColorize.color;

            while (lerpDelta < 1)
            {
                lerpDelta = (Time.time - startTime)*(animationTime);
                imageToColorize.color = Color.Lerp(imageColor, newColor, lerpDelta);
                yield return 0;
            }

            if (callback != null)
            {
                callback();
            }
        }

        protected IEnumerator GetLoadingImages()
        {
            // Resolved again on every call, and FxSprites is replaced by a fresh array each time.
            _resourcesManager = ResolveDependency<IResourcesManager>();

            FxSprites = new Sprite[cImagesCount];

            for (var i = 0; i < FxSprites.Length; i++)
            {
                var index = i;

                // Frame numbers are 1-based and zero-padded to four digits by the D4 format, so
                // slot 0 loads particle_black_0001.
                var assetName = string.Format(cParticleImageAssetName, (index + 1).ToString(cAchievementImageFormat));

                var fxTexture = _resourcesManager.LoadOperation<Texture2D>();
                yield return StartCoroutine(fxTexture.GetAsset(cTextureAchievementAssetsPath, assetName));

                if (fxTexture.LoadedAsset != null)
                {
                    FxSprites[index] = CreateSpriteFromTexture(fxTexture.LoadedAsset);
                }
            }
        }

        private Sprite CreateSpriteFromTexture(Texture2D texture)
        {
            var pivot = new Vector2(0.5f, 0.5f);
            var rect = new Rect(0, 0, texture.width, texture.height);
            var newSprite = Sprite.Create(texture, rect, pivot, 100);
            return newSprite;
        }

        protected void UnloadSprites(Sprite[] spritesToUnload)
        {
            spritesToUnload = null;
            // Assigning null changes only the local parameter; freeing assets is left to
            // Resources.UnloadUnusedAssets, which releases what nothing references any more.
            Resources.UnloadUnusedAssets();
        }
    }
}
