/*
 * Holds inspector-assigned references to the loading screen's UI pieces (fade panel, loading
 * image, background, splash and hint texts, hint backdrop and a set of background textures) and
 * exposes each through a read-only property.
 */
namespace CricketManager.Game
{
    using UnityEngine;
    using UnityEngine.UI;
    using PrineFen.Foundation.Unity;

    public class SpriteHolder : UnityMonoBehaviour
    {
        [SerializeField]
        private Image _loadingImage;
        [SerializeField]
        private GameObject _fadingPanel;
        [SerializeField]
        private RawImage _background;
        [SerializeField]
        private Text _splashText;
        [SerializeField]
        private Text _hintText;
        [SerializeField]
        private Image _hintBackground;
        [SerializeField]
        private Texture[] _bgTextures;

        public GameObject FadingPanel { get { return _fadingPanel; } }
        public Image LoadingImage { get { return _loadingImage; } }
        public RawImage Background { get { return _background; } }
        public Text SplashText { get { return _splashText; } }
        public Text HintText { get { return _hintText; } }
        public Image HintBackground { get { return _hintBackground; } }
        /// <summary>
        /// Returns the serialized array itself, not a copy, so a caller that writes into its
        /// elements changes what every other reader sees.
        /// </summary>
        public Texture[] BgTextures { get { return _bgTextures; } }
    }
}
