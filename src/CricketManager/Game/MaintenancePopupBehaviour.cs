/*
 * Maintenance notice with two modes, chosen by the first extra argument. In MaintenanceMode it
 * shows a fixed message, hides the continue and auto-resolve buttons, and fades in an opaque
 * backdrop. Otherwise it shows a live countdown to the maintenance time and offers both buttons,
 * each closing with its own button type. The panel scales in on start and out in FinishScene.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class MaintenancePopupBehaviour : CricketPopupLevel
    {
        private const float cAnimationTime = 0.3f;

        [SerializeField] 
        private RawImage _fadingPanel;
        [SerializeField]
        private GameObject _mainPanel;
        [SerializeField]
        private GameObject _continueButton;
        [SerializeField]
        private GameObject _autoButton;            
        [SerializeField] 
        private Text _messageText;
        [SerializeField] 
        private Canvas _mainCanvas;
        [SerializeField] 
        private CanvasScaler _mainCanvasScaler;

        private IUiAnimation _uiAnimationController;
        private IUserGameData _dataController;

        /// <summary>
        /// Keeps the enum's default value when no EMaintenanceScreenType argument is passed.
        /// </summary>
        private EMaintenanceScreenType _type;

        #region Scene Callbacks

        public override void OnStart()
        {
            base.OnStart();

            _uiAnimationController = ParentState.ResolveDependency<IUiAnimation>();
            _dataController = ResolveDependency<IUserGameData>();

            if (ParentState.AdditionalArguments.Length > 0 && ParentState.AdditionalArguments[0] is EMaintenanceScreenType)
            {
                _type = (EMaintenanceScreenType)ParentState.AdditionalArguments[0];
            }

            // True only in MaintenanceMode, where both buttons are hidden.
            bool inGame = _type == EMaintenanceScreenType.MaintenanceMode;

            _messageText.text = _type == EMaintenanceScreenType.MaintenanceMode
                ? "The server is being under\nmaintenance.\nWe are making the game\nbetter!"
                : $"The server will be under\nmaintenance in {GetRemainingTime()} minutes.";

            _continueButton.SetActive(!inGame);
            _autoButton.SetActive(!inGame);

            // HACK: Resizing the fading image to prevent black stripes on top and bottom
            Vector2 size = default(Vector2);
            // Makes the backdrop a square whose side is the canvas width in canvas units; a
            // 1080-pixel canvas at scale factor 0.5 gives 2160 by 2160.
            size.x = _mainCanvas.pixelRect.width / _mainCanvasScaler.scaleFactor;
            size.y = size.x;
            _fadingPanel.rectTransform.sizeDelta = size;
            
            ShowPopup(true);
        }

        public void OnContinueClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
            ParentState.ClosePopup(ENotificationButtonType.OnContinuePlaying);
        }

        public void OnAutoResolveClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
            ParentState.ClosePopup(ENotificationButtonType.OnAutoResolveClicked);
        }

        public override void FinishScene(Action callback)
        {
            ShowPopup(false, callback);
        }

        #endregion

        protected void Update()
        {
            // Rewritten every frame so the countdown stays current.
            if (_type == EMaintenanceScreenType.InGameWarning)
            {
                _messageText.text = $"The server will be under\nmaintenance in {GetRemainingTime()} minutes.";
            }
        }

        private string GetRemainingTime()
        {
            var remainingTime = _dataController.Maintenance.ClientMaintenanceTime - DateTime.UtcNow;
            // Clamped so that a maintenance time already in the past shows 0:00.
            remainingTime = remainingTime.TotalSeconds > 0 ? remainingTime : TimeSpan.Zero;
            // Only the minutes and seconds components are printed, so 4 min 7 s gives "4:07" and 1
            // h 5 min 30 s reads "5:30".
            return $"{remainingTime.Minutes:#0}:{remainingTime.Seconds:00}";
        }

        private void ShowPopup(bool show, Action callback = null)
        {
            // The backdrop fades only in MaintenanceMode; the warning mode animates the panel
            // alone.
            if (_type == EMaintenanceScreenType.MaintenanceMode)
            {
                _uiAnimationController.FadeObject(_fadingPanel.gameObject, cAnimationTime, show ? 1f : 0f);
            }

            _uiAnimationController.ScaleObject(_mainPanel, cAnimationTime, show, true, callback);
        }
    }
}
