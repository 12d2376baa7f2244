using System;

using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    /// <summary>
    /// Shown while the server plays the next over; optionally counts down first. Reports itself
    /// shown through the Action argument and is closed by the game scene.
    /// </summary>
    public class CalculatingMatchPopupBehaviour : CricketPopupLevel
    {
        private const float cAnimationTime = 0.3f;
        private const float cFadeLevel = 0.5f;
        private const float cCountDownTime = 3f;

        [SerializeField]
        private GameObject _fadingPanel;
        [SerializeField]
        private GameObject _panel;
        [SerializeField]
        private Text _countdownText;

        private IUiAnimation _uiAnimationController;
        private Action _onPopupShown;
        private float _waitTime;

        #region Scene Callbacks

        public override void OnStart()
        {
            base.OnStart();

            // Arguments are matched by type: the action to call once the popup is shown, and
            // true to count down first.
            foreach (object arg in ParentState.AdditionalArguments)
            {
                if (arg is Action)
                {
                    _onPopupShown = (Action) arg;
                }

                if (arg is bool && (bool) arg)
                {
                    _waitTime = cCountDownTime;
                }
            }

            _uiAnimationController = ParentState.ResolveDependency<IUiAnimationAlternative>();

            _countdownText.gameObject.SetActive(_waitTime > 0);
            _countdownText.text = Convert.ToString(Mathf.CeilToInt(_waitTime));
            // With a countdown the popup counts as shown when the countdown ends.
            ShowWindow(true, _waitTime > 0 ? null : (Action) OnPopupShown);
        }

        public override void FinishScene(Action callback)
        {
            ShowWindow(false, callback);
        }

        #endregion

        protected void Update()
        {
            if (_waitTime <= 0)
            {
                return;
            }

            _waitTime -= Time.deltaTime;
            _countdownText.text = Convert.ToString(Mathf.CeilToInt(_waitTime));
            if (_waitTime <= 0)
            {
                _countdownText.gameObject.SetActive(false);
                OnPopupShown();
            }
        }

        private void OnPopupShown()
        {
            if (_onPopupShown != null)
            {
                _onPopupShown();
            }
        }

        private void ShowWindow(bool show, Action callback = null)
        {
            float alpha = show ? cFadeLevel : 0f;

            _uiAnimationController.ScaleObject(_panel, cAnimationTime, show, true, callback);
            _uiAnimationController.FadeObject(_fadingPanel, cAnimationTime, alpha);
        }
    }
}
