/*
 * Base for notification screens. On start it reveals the share button that matches the login
 * method, scales the background panel in and dims the screen. Any button closes it with the type
 * given by the click index, and FinishScene undims and scales the panel out before calling back.
 * Subclasses can use ProcessRotation to spin an object.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class NotificationBase : CricketPopupLevel
    {
        private const float cAnimationTime = 0.3f;
        private const float cRotationTime = 0.02f;
        private const float cFadingCoefficient = 0.7f;

        [SerializeField]
        private GameObject _backgroundPanel;
        [SerializeField]
        private GameObject _fadingPanel;
        
        [Header("Share buttons")] 
        [SerializeField] 
        private GameObject _shareFacebook;
        [SerializeField] 
        private GameObject _shareGoogle;
        [SerializeField]
        private GameObject _shareEmail;

        #region Buttons Click Handlers

        public void OnButtonClicked(int index)
        {
            ParentState.SoundController.PlayButtonClickSound();
            // The index is cast directly to ENotificationButtonType, so button indices set in the
            // scene must match the enum values.
            ParentState.ClosePopup((ENotificationButtonType)index);
        }

        #endregion

        #region SceneBehaviour

        public override void FinishScene(System.Action callback)
        {
            ParentState.AnimationController.FadeObject(_fadingPanel, cAnimationTime, 0f);
            ParentState.AnimationController.ScaleObject(_backgroundPanel, cAnimationTime, false, true, callback);
        }

        #endregion

        public override void OnStart()
        {
            base.OnStart();

            SetShareButtons();

            ParentState.AnimationController.ScaleObject(_backgroundPanel, cAnimationTime, true, true);
            ParentState.AnimationController.FadeObject(_fadingPanel, cAnimationTime, cFadingCoefficient);
        }

        protected IEnumerator ProcessRotation(GameObject gameObjectToRotate, float frameTime = cRotationTime)
        {
            // Each step turns one degree around the z axis; at the default 0.02 s per step that is
            // at most about 50 degrees per second.
            var rotationStep = Quaternion.Euler(new Vector3(0f, 0f, 1f));
            var waitTime = new WaitForSeconds(frameTime);

            // Never finishes by itself; the caller must stop the coroutine.
            while (true)
            {
                gameObjectToRotate.transform.rotation *= rotationStep;
                yield return waitTime;
            }
        }

        protected void SetShareButtons()
        {
            // Email is the fallback for any login method other than Facebook or Google; the other
            // share buttons are left unchanged.
            GameObject targetObject = _shareEmail;
            switch (ParentState.UserGameDataController.UserInfo.BaseInfo.LoginMethod)
            {
                case ELoginMethod.Facebook:
                    targetObject = _shareFacebook;
                    break;
                case ELoginMethod.Google:
                    targetObject = _shareGoogle;
                    break;
            }

            targetObject.SetActive(true);
        }
    }
}
