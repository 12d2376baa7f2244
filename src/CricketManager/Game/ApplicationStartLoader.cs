/*
 * Drives a start-up loading bar. Each frame Update moves the filler toward full. Once CanFinish
 * supplies a callback, the fill speeds up until it nearly reaches 1. Closing then runs two chained
 * animations through the IUiAnimation passed to Initialize, so Initialize must be called first.
 * Finally it invokes the callback and destroys the root object.
 */
using System;

using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class ApplicationStartLoader : UnityMonoBehaviour
    {
        private const float cIncrementModifier = 0.1f;
        private const float cProgressTolerance = 0.01f;
        private const float cAnimationTime = 0.3f;

        [SerializeField] private GameObject _rootObject;
        [SerializeField] private GameObject _fadingPanel;
        [SerializeField] private Image _filler;

        private float _increment;
        private bool _canFinish;
        private Action _callback;

        private IUiAnimation _animationController;

        public void Initialize(IUiAnimation animationController)
        {
            _animationController = animationController;
        }

        public void Update()
        {
            // Before CanFinish, each step is scaled by the remaining gap, so the fill slows as it
            // nears 1 and never quite gets there. For example, at fill 0.8 with deltaTime 0.02 the
            // step is 0.02*0.1*0.2 = 0.0004.
            float fillCoef = _canFinish ? 1f : 1f - _filler.fillAmount;

            _filler.fillAmount += _increment * cIncrementModifier * fillCoef;
            // After CanFinish, the increment keeps adding deltaTime instead of being reset, so the
            // step grows every frame until the bar completes.
            _increment = _canFinish ? _increment + Time.deltaTime : Time.deltaTime;

            if (_canFinish && Math.Abs(_filler.fillAmount - 1f) < cProgressTolerance)
            {
                CloseApplicationLoader();
            }
        }

        public void CanFinish(Action callback)
        {
            _callback = callback;
            _canFinish = true;
        }

        private void CloseApplicationLoader()
        {
            // Clearing the flag first stops Update from calling this method again while the
            // animations run.
            _canFinish = false;

            _animationController.ScaleObject(_filler.transform.parent.gameObject, cAnimationTime, false, false, () =>
            {
                _animationController.FadeObject(_fadingPanel, cAnimationTime, 0f, () =>
                {
                    _callback?.Invoke();
                    Destroy(_rootObject);
                });
            });
        }
    }
}
