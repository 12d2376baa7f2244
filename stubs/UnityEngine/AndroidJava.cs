// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
// There is no Java runtime off Android: objects are inert and calls return defaults, except the
// static calls on the local-notification plug-in's Java class, which keep its schedule here
// (SetNotification / SetRepeatingNotification by id, CancelNotification, CancelAll), readable
// through the stand-in-only AndroidJavaClass.StandInNotifications.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : System.IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
        }

        internal string ClassName { get; private set; }

        public void Call(string methodName, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public virtual void CallStatic(string methodName, params object[] args) { }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public FieldType Get<FieldType>(string fieldName) { return default(FieldType); }
        public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        private const string cNotificationManager = "net.agasper.unitynotification.UnityNotificationManager";
        private static readonly Dictionary<int, string> sNotifications = new Dictionary<int, string>();

        public AndroidJavaClass(string className) : base(className) { }

        // Stand-in only: the scheduled local notifications by id, each "delay ms: title: message".
        public static Dictionary<int, string> StandInNotifications
        {
            get { lock (sNotifications) return new Dictionary<int, string>(sNotifications); }
        }

        public override void CallStatic(string methodName, params object[] args)
        {
            if (ClassName != cNotificationManager)
                return;

            lock (sNotifications)
            {
                switch (methodName)
                {
                    case "SetNotification":
                    case "SetRepeatingNotification":
                        sNotifications[(int)args[0]] = args[1] + " ms: " + args[2] + ": " + args[3];
                        break;
                    case "CancelNotification":
                        sNotifications.Remove((int)args[0]);
                        break;
                    case "CancelAll":
                        sNotifications.Clear();
                        break;
                }
            }
            Debug.Log("[Local notifications stand-in] " + methodName + (args.Length > 0 ? " " + args[0] : string.Empty));
        }
    }
}
