// Plain stand-in for the native alert plug-in (NativeAlert): only the members the project uses.
// There is no native dialog: ShowAlert logs the alert and nothing is raised on its own. The
// listener's OnFinish/OnCancel methods (which the plug-in's native side would call on the
// listener object) raise the events; a test may call them.
using System;
using UnityEngine;

namespace NativeAlert
{
    public static class AndroidNativeAlert
    {
        public static void ShowAlert(string title, string message, string yes, string no)
        {
            Debug.Log(string.Format("[NativeAlert stand-in] Alert \"{0}\": {1} [{2}] [{3}] (no native dialog)", title, message, yes, no));
        }
    }

    public class NativeAlertListener : MonoBehaviour
    {
        public static event Action<string> onFinish;
        public static event Action onCancel;

        public void OnFinish(string clickedButton)
        {
            Action<string> handler = onFinish;
            if (handler != null) handler(clickedButton);
        }

        public void OnCancel(string unused)
        {
            Action handler = onCancel;
            if (handler != null) handler();
        }
    }
}
