// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
// UI rendering is inert: canvases keep their values.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        // A screen-space canvas covers the screen, so its RectTransform takes the screen's size.
        internal override void OnAttached()
        {
            ((RectTransform)transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        }

        // A scene's canvas draws with the scene's camera: a blank canvas carries one.
        internal override void OnPlaceholder()
        {
            GameObject camera = new GameObject("Camera");
            camera.transform.SetParent(transform, false);
            worldCamera = camera.AddComponent<Camera>();
        }

        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
    }
}
