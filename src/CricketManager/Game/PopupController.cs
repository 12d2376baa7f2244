/*
 * Opens popups by pushing a CricketPopupState whose level scene name comes from the behaviour type
 * registered for a notification type. Initialize creates the controller on a new child GameObject
 * of the given root and gives it the state switcher used for pushes. ShowMessageBox returns a
 * PopupWindow at once while the push is queued to run on the main thread. The window is therefore
 * initialized only when the popup state is pushed. RegisterPopupLevel adds entries to the built-in
 * table.
 */
using System;
using System.Collections.Generic;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
	public class PopupController : UnityMonoBehaviour, IPopup
	{
		const string cBehaviourPrefix = "Behaviour";
		const string cControllerName = "PopupController";
	    const string cErrorFormat = "Notification of type \"{0}\" has no attached behaviour. Please, register necessary behaviour in AppRoot first.";

	    readonly Dictionary<ENotificationType, Type> _notificationPool;

		#region PUBLIC

		public PopupController() : base()
		{
			_notificationPool = new Dictionary<ENotificationType, Type>()
			{
				{ ENotificationType.NewInvite, typeof(NewInviteBehaviour) },
				{ ENotificationType.OpponentLeft, typeof(OpponentLeftBehaviour) },
				{ ENotificationType.ExitPopup, typeof(ExitPopupBehaviour) },
				{ ENotificationType.NotificationPopup, typeof(NotificationPopupBehaviour) },
				{ ENotificationType.ConnectionLostPopup, typeof(ConnectionLostPopupBehaviour) },
				{ ENotificationType.TutorialPopup, typeof(TutorialPopupBehaviour) },
				{ ENotificationType.CountDownPopup, typeof(CountDownPopupBehaviour) },
				{ ENotificationType.MaintenancePopup, typeof(MaintenancePopupBehaviour) },
				{ ENotificationType.CalculatingMatchPopup, typeof(CalculatingMatchPopupBehaviour) },
				{ ENotificationType.NewAchievementPopup, typeof(NewAchievementBehaviour) },
				{ ENotificationType.MatchFinishedNotification, typeof(MatchFinishedNotificationBehaviour) },
				{ ENotificationType.LoginPopup, typeof(LoginPopupBehaviour) },
			};
		}

        public static IPopup Initialize(GameObject rootObject, IPdaStateSwitcher stateSwitcher)
        {
            GameObject controller = new GameObject(cControllerName, typeof(PopupController));
			controller.transform.SetParent(rootObject.transform);

            PopupController result = controller.GetComponent<PopupController>();
            result.StateSwitcher = stateSwitcher;

            return result;
        }

        /// <summary>
        /// Convenience overload that ignores button presses and leaves the message and title empty.
        /// </summary>
        public IPopupWindow ShowMessageBox(ENotificationType type, params object[] args)
	    {
	        return ShowMessageBox(type, btn => { }, string.Empty, string.Empty, args);
	    }

        public IPopupWindow ShowMessageBox(ENotificationType type, Action<ENotificationButtonType> buttonProcessor, string message = "", string title = "", params object[] args)
        {
            // An unregistered type logs an error and returns null without pushing anything.
            if (!_notificationPool.ContainsKey(type))
            {
                Debug.LogErrorFormat(cErrorFormat, type);
                return null;
            }

            IPopupWindow result = new PopupWindow();

            // Every occurrence of Behaviour is removed. For example, NewInviteBehaviour gives the
            // scene name NewInvite.
            string sceneName = _notificationPool[type].Name.Replace(cBehaviourPrefix, string.Empty);

            IMainThreadOperationController mainThreadController = ResolveDependency<IMainThreadOperationController>();
            mainThreadController.RunOnMainThread(() =>
			{
                // CricketPopupState.OnPush reads these arguments by position in this order.
                StateSwitcher.PushState<CricketPopupState>(
                    sceneName, 
                    buttonProcessor, 
                    result,
                    message,
                    title,
					args);
			});
			
            // Returned before the push runs, so IsInitialized may still be false at this point.
            return result;
        }

	    /// <summary>
	    /// The first registration wins: an existing entry, whether built in or added later, is
	    /// never replaced.
	    /// </summary>
	    public void RegisterPopupLevel(ENotificationType notificationType, Type popupLevel)
	    {
	        if (!_notificationPool.ContainsKey(notificationType))
	        {
	            _notificationPool.Add(notificationType, popupLevel);
	        }
	    }

        #endregion

        #region PROPERTIES

        public IPdaStateSwitcher StateSwitcher { get; set; }

        #endregion

		
	}
}
