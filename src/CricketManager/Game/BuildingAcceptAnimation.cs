/*
 * Plays a one-shot accept effect between two viewport points. After the shared flipbook loads and
 * the canvas is fitted, a star flipbook plays at the start while a particle flies a curved path to
 * the end. A second flipbook at the end finishes the sequence. The caller's callback then runs,
 * and two seconds later the sprites are released and the whole game object is destroyed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class BuildingAcceptAnimation : AchievementAnimationBase
    {
        #region Constants

        private const float cStarsAnimationTime = 0.025f;
        private const float cMovementCurveOffset = -75f;

        #endregion

        #region Editor data

        [SerializeField] private Canvas _mainCanvas;

        [Header("Accept animation")]
        [SerializeField] private RectTransform _particleTransform;
        [SerializeField] private Image _animatedStarsImage;
        [SerializeField] private ParticleSystem _particleSystem;

        #endregion

        #region Private fields

        private Vector3 _startPoint;
        private Vector3 _endPoint;

        private Action _onAnimationPlayedAction;

        #endregion

        public void PlayAnimation(Vector3 startPoint, Vector3 endPoint, Action callback = null)
        {
            FxHolder.transform.localScale = Vector3.zero;

            StartCoroutine(ProcessAnimation(startPoint, endPoint, callback));
        }

        private IEnumerator ProcessAnimation(Vector3 startPoint, Vector3 endPoint, Action callback = null)
        {
            yield return StartCoroutine(GetLoadingImages());

            // Viewport z is the distance from the camera in world units, so using the canvas plane
            // distance puts both converted points on the canvas plane.
            startPoint.z = _mainCanvas.planeDistance;
            endPoint.z = _mainCanvas.planeDistance;

            _startPoint = _mainCanvas.worldCamera.ViewportToWorldPoint(startPoint);
            _endPoint = _mainCanvas.worldCamera.ViewportToWorldPoint(endPoint);

            _onAnimationPlayedAction = callback;

            Vector3 canvasPos;
            // Screen centre in pixels, handed to AdaptCanvas as the holder position.
            canvasPos.x = (Screen.width / 2f);
            canvasPos.y = (Screen.height / 2f);
            canvasPos.z = 0f;

            _animatedStarsImage.rectTransform.position = _startPoint;

            // The method group resolves to the parameterless PlayAnimation overload, the one that
            // matches Action.
            StartCoroutine(AdaptCanvas(canvasPos, PlayAnimation));
        }

        private void PlayAnimation()
        {
            StartCoroutine(ProcessAnimateSprites(_animatedStarsImage, FxSprites, cStarsAnimationTime));
            StartCoroutine(ProcessAcceptButtonAnimation(_particleTransform, _startPoint, _endPoint,
                OnParticlesReachDestination));
        }

        private void OnParticlesReachDestination()
        {
            _animatedStarsImage.rectTransform.position = _endPoint;

            StartCoroutine(ProcessAnimateSprites(_animatedStarsImage, FxSprites, cStarsAnimationTime,
                OnAnimationPlayed));
        }

        private void OnAnimationPlayed()
        {
            if (_onAnimationPlayedAction != null)
            {
                _onAnimationPlayedAction();
            }

            StartCoroutine(DestroyParticle());
        }

        private IEnumerator DestroyParticle()
        {
            // The caller's callback has already run; the object stays for two more seconds before
            // teardown.
            yield return new WaitForSeconds(2f);

            UnloadSprites(FxSprites);

            Destroy(gameObject);
        }


        private IEnumerator ProcessAcceptButtonAnimation(Transform particle, Vector3 startPoint, Vector3 endPoint,
            Action callback = null)
        {
            particle.gameObject.SetActive(true);

            var curve = new BezierCurve();
            var startTime = Time.time;
            var lerpDelta = 0f;

            var moveDirection = endPoint - startPoint;
            // The control point starts at the midpoint and is pushed 75 units sideways,
            // perpendicular to the motion in the XY plane. For start (0,0,0) and end (100,0,0) the
            // cross product is (0,-100,0), giving control point (50,75,0).
            var controlPoint = startPoint + moveDirection.normalized*moveDirection.magnitude*.5f;
            var crossDirection = Vector3.Cross(moveDirection, Vector3.forward);
            controlPoint += crossDirection.normalized*cMovementCurveOffset;

            while (lerpDelta < 1)
            {
                // Progress is raw elapsed seconds, so the flight lasts about one second regardless
                // of any configured time.
                lerpDelta = (Time.time - startTime);
                var nextPosition = curve.GetsBezierPoint(startPoint, controlPoint, endPoint, lerpDelta);
                // The heading is taken from the current position toward the next one before
                // moving, so the particle faces its direction of travel.
                var lookDirection = nextPosition - particle.position;
                var rotation = Quaternion.LookRotation(lookDirection.normalized);
                particle.rotation = rotation;
                particle.position = nextPosition;
                yield return 0;
            }

            if (callback != null)
            {
                callback();
            }
        }
    }
}
