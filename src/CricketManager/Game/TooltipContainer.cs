/*
 * Holds the inspector-set parts of the tooltip cloud that TooltipButton fills and moves: the cloud
 * image, a plain and a bold text layer, and two sprites for a cloud opening up or down. It has no
 * logic of its own. TooltipButton writes both texts, swaps and mirrors the image's sprite, and
 * sizes and places this object's RectTransform using these references.
 */
using GameObject = UnityEngine.GameObject;
using Image = UnityEngine.UI.Image;
using MonoBehaviour = UnityEngine.MonoBehaviour;
using SerializeField = UnityEngine.SerializeField;
using Sprite = UnityEngine.Sprite;
using Text = UnityEngine.UI.Text;

namespace CricketManager.Game
{
    public class TooltipContainer : MonoBehaviour, ITooltipContainer
    {
        //-------------Variables--------------//

        #region SerializeField
        [SerializeField]
        private Image _tooltipImage;

        [SerializeField]
        private Text _tooltipText;

        [SerializeField]
        private Text _tooltipTextBold;

        /// <summary>
        /// Shown when the cloud grows upward from the button.
        /// </summary>
        [SerializeField]
        private Sprite _upsideSprite;

        /// <summary>
        /// Shown when the cloud grows downward from the button.
        /// </summary>
        [SerializeField]
        private Sprite _downsideSprite;

        [SerializeField]
        private GameObject _container;
        #endregion SerializeField

        //-------------Properties--------------//
        public GameObject Container
        {
            get { return _container; }
        }
        public Sprite DownsideSprite
        {
            get { return _downsideSprite; }
        }

        public Sprite UpsideSprite
        {
            get { return _upsideSprite; }
        }

        public Text TooltipText
        {
            get { return _tooltipText; }
        }

        public Text TooltipTextBold
        {
            get { return _tooltipTextBold; }
        }

        public Image TooltipImage
        {
            get { return _tooltipImage; }
        }
    }
}
