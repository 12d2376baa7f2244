/*
 * Achievement notice that slides a panel up from below the screen over a dimmed background and
 * closes itself after seven seconds. OnStart takes the text from ParentState.Message, a star
 * sprite from an int argument and the score from a float argument. It then places the panel
 * off-screen and animates it in. FinishScene slides the panel back down before calling back.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class NewAchievementBehaviour : CricketPopupLevel
    {
        private const float cAchievementWindowTime = 7f;
        private const float cAnimationTime = 0.3f;
        private const float cFadeLevel = 0.5f;
        private const float cCenterPosition = 0.5f;
        private const float cOffscreenPositionY = -0.5f;

        private const string cAchievementTextFormat = "{0}/{1}";

        [SerializeField]
        private GameObject _fadingPanel;
        [SerializeField]
        private GameObject _invitationPanel;
        [SerializeField]
        private Sprite[] _starSprites;

        [SerializeField]
        private Image _achievementImage;
        [SerializeField]
        private Text _achievementText;
        [SerializeField] 
        private Text _achievementScoreText;

        private IUiAnimation _uiAnimationController;

        #region Scene Callbacks

        public override void OnStart()
        {
            base.OnStart();

            _uiAnimationController = ParentState.ResolveDependency<IUiAnimation>();

            // A null or empty message leaves the label's existing text.
            if (!String.IsNullOrEmpty(ParentState.Message))
            {
                _achievementText.text = ParentState.Message;
            }

            foreach (object arg in ParentState.AdditionalArguments)
            {
                if (arg is int)
                {
                    int number = (int)arg;
                    // Values at or past the sprite count are ignored: with three sprites, 2 picks
                    // the last one and 3 is skipped.
                    if (number < _starSprites.Length)
                    {
                        _achievementImage.sprite = _starSprites[number];
                    }
                }

                if (arg is float)
                {
                    var number = (float) arg;

                    _achievementScoreText.text = string.Format(cAchievementTextFormat, number, number);
                }
            }

            // Places the panel below the visible area first, so the move in ShowAchievementWindow
            // starts off-screen.
            _uiAnimationController.SetObjectViewportPos(_invitationPanel, cCenterPosition, cOffscreenPositionY);
            ShowAchievementWindow(true);

            StartCoroutine(HideWindow());            
        }

        public void OnOk()
        {
            ParentState.ClosePopup(ENotificationButtonType.Ok);
        }

        public void OnCancel()
        {
            ParentState.ClosePopup(ENotificationButtonType.Cancel);
        }

        public override void FinishScene(Action callback)
        {
            ShowAchievementWindow(false, callback);
        }

        #endregion

        private void ShowAchievementWindow(bool show, Action callback = null)
        {
            float alpha = show ? cFadeLevel : 0f;

            // Showing moves the panel to vertical 0 and hiding back to -0.5; the callback follows
            // the move, while the fade runs alongside.
            _uiAnimationController.MoveObject(_invitationPanel, cAnimationTime, cCenterPosition, show ? 0f : cOffscreenPositionY, callback);
            _uiAnimationController.FadeObject(_fadingPanel, cAnimationTime, alpha);
        }

        private IEnumerator HideWindow()
        {
            yield return new WaitForSeconds(cAchievementWindowTime);
            // When the timer runs out, the window closes as a Cancel.
            OnCancel();
        }
    }
}
