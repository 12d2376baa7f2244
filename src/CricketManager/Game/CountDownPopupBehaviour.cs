/*
 * Runs a timed countdown that shows the remaining whole seconds as text or, for the last seconds,
 * as sprites, then closes itself. OnStart takes the length from float extra arguments and scales
 * the panel in. Update then decrements the time each frame and switches between the text and the
 * image. Once the time drops below zero, it asks the parent state to close with Cancel, just once.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class CountDownPopupBehaviour : CricketPopupLevel
    {
        private const float cAnimationTime = 0.3f;
        private const float cFadeLevel = 0.5f;

        [SerializeField]
        private GameObject _fadingPanel;
        [SerializeField]
        private GameObject _panel;
        [SerializeField]
        private Text _countdownText;
        [SerializeField]
        private Image _countdownImage;
        [SerializeField]
        private Sprite[] _countdownSprites;

        private IUiAnimation _uiAnimationController;
        private bool _isFinished;

        /// <summary>
        /// Default length in seconds; any float extra argument replaces it, and with several floats
        /// the last one wins.
        /// </summary>
        private float _waitTime = 3f;

        #region Scene Callbacks

        public override void OnStart()
        {
            base.OnStart();

            foreach (object arg in ParentState.AdditionalArguments)
            {
                if (arg is float)
                {
                    _waitTime = (float) arg;
                }
            }

            _uiAnimationController = ParentState.ResolveDependency<IUiAnimationAlternative>();

            _countdownText.gameObject.SetActive(false);
            _countdownImage.gameObject.SetActive(false);

            _countdownText.text = Convert.ToString(Mathf.CeilToInt(_waitTime));
            ShowInvitationWindow(true);
        }

        public override void FinishScene(Action callback)
        {
            ShowInvitationWindow(false, callback);
        }

        #endregion

        protected void Update()
        {
            if (_waitTime >= 0)
            {
                // Rounding up makes 2.1 s read as 3. With five sprites and 7.3 s, 8 exceeds five,
                // so the digit "8" shows; at 4.2 s the value is 5 and sprite index 4 is used.
                int second = Mathf.CeilToInt(_waitTime);
                if (second > _countdownSprites.Length)
                {
                    _countdownImage.gameObject.SetActive(false);
                    _countdownText.gameObject.SetActive(true);
                    _countdownText.text = Convert.ToString(second);
                }
                else
                {
                    _countdownImage.gameObject.SetActive(true);
                    _countdownText.gameObject.SetActive(false);

                    // At exactly zero the image stays visible with its previous sprite, because
                    // index -1 is skipped.
                    if (second <= _countdownSprites.Length && second > 0)
                    {
                        _countdownImage.sprite = _countdownSprites[second - 1];
                    }
                }
                _waitTime -= Time.deltaTime;
            }
            else if (!_isFinished)
            {
                _isFinished = true;

                ParentState.ClosePopup(ENotificationButtonType.Cancel);
            }
        }

        private void ShowInvitationWindow(bool show, Action callback = null)
        {
            float alpha = show ? cFadeLevel : 0f;

            _uiAnimationController.ScaleObject(_panel, cAnimationTime, show, true, callback);
            _uiAnimationController.FadeObject(_fadingPanel, cAnimationTime, alpha);
        }
    }
}
