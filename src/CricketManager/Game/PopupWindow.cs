/*
 * Handle returned to popup callers. CricketPopupState supplies the close action through
 * Initialize, and ClosePopup runs it but does nothing before initialization.
 */
using System;

namespace CricketManager.Game
{
    public class PopupWindow : IPopupWindow
    {
        public PopupWindow()
        {
        }

        public void Initialize(Action closeProcessor)
        {
            _closeProcessor = closeProcessor;
            IsInitialized = true;
        }
        public void ClosePopup()
        {
            if (_closeProcessor != null)
            {
                _closeProcessor();
            }
        }

        #region PROPERTIES

        public bool IsInitialized { get; set; }

        #endregion

        Action _closeProcessor;
    }
}
