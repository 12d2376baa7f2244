// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
// There is no on-screen keyboard: it is never visible and covers no area.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5,
        NamePhonePad = 6, EmailAddress = 7, NintendoNetworkAccount = 8, Social = 9, Search = 10
    }

    public class TouchScreenKeyboard
    {
        private TouchScreenKeyboard(string text) { this.text = text; }

        public static bool isSupported { get { return false; } }
        public static bool visible { get { return false; } }
        public static Rect area { get { return new Rect(0f, 0f, 0f, 0f); } }
        public static bool hideInput { get; set; }

        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get { return true; } }
        public bool wasCanceled { get { return true; } }

        public static TouchScreenKeyboard Open(string text) { return new TouchScreenKeyboard(text); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { return new TouchScreenKeyboard(text); }
    }
}
