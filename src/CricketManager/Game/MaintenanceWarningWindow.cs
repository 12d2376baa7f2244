/*
 * Shows or hides a maintenance countdown with a fade, and while the maintenance data says
 * maintenance is pending, rewrites the countdown every frame. ShowWarning scales the canvas,
 * resolves its two services once and takes the maintenance data. It then activates the object and
 * fades the group, deactivating the object when a hide fade ends.
 */
using System;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class MaintenanceWarningWindow : UnityMonoBehaviour
    {
        private const float cAnimationTime = 0.3f;

        [SerializeField] private Canvas _canvas;
        [SerializeField] private CanvasGroup _messageGroup;
        [SerializeField] private Text _messageText;

        private IUserGameData _dataController;
        private IUiAnimation _uiAnimator;

        private MaintenanceData _data;

        private readonly Vector2 _referenceScreenSize = new Vector2(1536f, 2048f);

        public Canvas WindowCanvas
        {
            get { return _canvas; }
        }

        public void ShowWarning(bool show)
        {
            float x = Screen.width < Screen.height ? Screen.width : Screen.height;
            float y = Screen.width > Screen.height ? Screen.width : Screen.height;
            var heightRatio = x / _referenceScreenSize.x;
            var widthRatio = y / _referenceScreenSize.y;
            // The sides are sorted, so the portrait reference fits either orientation. For 1920 by
            // 1080, 1080/1536 = 0.70 and 1920/2048 = 0.94, and the larger value, 0.94, is used.
            var ratio = Mathf.Max(heightRatio, widthRatio);
            _canvas.scaleFactor = ratio;
            _dataController = _dataController ?? ResolveDependency<IUserGameData>();
            _uiAnimator = _uiAnimator ?? ResolveDependency<IUiAnimation>();
            _data = _dataController.Maintenance;
            gameObject.SetActive(true);
            _uiAnimator.FadeUiElement(_messageGroup, cAnimationTime, show ? 1 : 0,
                () => { gameObject.SetActive(show); });
        }

        private void Update()
        {
            if (_data != null && _data.IsWaitingForMaintenance)
            {
                _messageText.text = string.Format("The server will be under\nmaintenance in {0} minutes.",
                    GetRemainingTime());
            }
        }

        private string GetRemainingTime()
        {
            var remainingTime = _data.ClientMaintenanceTime - DateTime.UtcNow;
            remainingTime = remainingTime.TotalSeconds > 0 ? remainingTime : TimeSpan.Zero;
            // Past times clamp to 0:00. Minutes excludes hours, so 1 h 7 min 3 s left shows as
            // 7:03.
            return string.Format("{0:#0}:{1:00}", remainingTime.Minutes, remainingTime.Seconds);
        }
    }
}
