/*
 * Shows popups by notification type, optionally with a handler that receives the pressed button,
 * plus a message, a title and extra arguments. It also maps each notification type to a popup
 * level type.
 */
using System;

namespace CricketManager.Game
{
    public interface IPopup
    {
        IPopupWindow ShowMessageBox(ENotificationType type,
            Action<ENotificationButtonType> buttonProcessor,
            string message = "", string title = "", params object[] args);

        IPopupWindow ShowMessageBox(ENotificationType type, params object[] args);

        void RegisterPopupLevel(ENotificationType notificationType, Type popupLevel);
    }
}
