/*
 * A Text that reruns extra layout steps each time its text is set. It can widen its RectTransform
 * to the preferred width. It can also recompute a Shadow's distance from the measured size of a
 * reference letter, and apply an ellipsis at the end of the frame. Each step has its own inspector
 * flag, and the steps run in the order width, shadow, ellipsis. Awake looks up the Shadow only
 * once, so shadow adjustment depends on a Shadow component being present at Awake.
 */
using System.Collections;
using CricketManager.Game;
using static CricketManager.Game.Helper;
using ICanvasElement = UnityEngine.UI.ICanvasElement;
using Rect = UnityEngine.Rect;
using RectOffset = UnityEngine.RectOffset;
using SerializeField = UnityEngine.SerializeField;
using TextAnchor = UnityEngine.TextAnchor;
using WaitForEndOfFrame = UnityEngine.WaitForEndOfFrame;


namespace UnityEngine.UI
{
    [System.Serializable]
    public class ModifiedText : Text
    {
        /// <summary>
        /// Offsets used in place of the inspector values when _useGlobalShadowSettings is on.
        /// </summary>
        private const float cGlobalShadowOffset = 0.239f;
        
        private const float cGlobalShadowVerticalOffset = 0.282f;

        /// <summary>
        /// Scale the chosen offsets into shadow distance: the horizontal one against letter width,
        /// the vertical one against letter height.
        /// </summary>
        private const float cHorizontalShadowModifier = 0.3f;

        private const float cVerticalShadowModifier = 0.03f;

        /// <summary>
        /// Width-to-height ratio of the reference letter at which the vertical distance equals the
        /// horizontal one, before yOffset is added.
        /// </summary>
        private const float cDefaultShadowRatio = 0.33f;

        /// <summary>
        /// Letter measured to size the shadow against the current font and size.
        /// </summary>
        private const string cReferenceLetter = "O"; 

        //-------------PrivateVariables-------------//
        [Header("Modified options")]
        [SerializeField]
        private bool _widthAutoExpand;

        [SerializeField]
        private bool _shadowAutoOffset;

        [SerializeField]
        private bool _useGlobalShadowSettings;
        
        [Range(0f, 1f)]
        [SerializeField]
        private float _shadowOffset;

        [Range(0f, 1f)]
        [SerializeField]
        private float _shadowVerticalOffset;

        [SerializeField]
        private bool _enableAutoEllipsis;

        [SerializeField]
        private bool _useWidthAsLimit;

        [SerializeField]
        private int _characterLimit;

        private Shadow _shadow;

        private bool _shadowPresent;

        //-------------Methods-------------//

        protected override void Awake()
        {
            base.Awake();
            _shadow = GetComponent<Shadow>();
            // Cached so ProcessTextModifications can skip the shadow step without looking the
            // component up on every text change.
            _shadowPresent = _shadow != null;
        }
        
        /// <summary>
        /// Called only from the text setter, so changing the font or size without setting text does
        /// not rerun these steps.
        /// </summary>
        private void ProcessTextModifications()
        {
            if (_widthAutoExpand)
            {
                ProcessAutoExpand();
            }

            if (_shadowPresent && _shadowAutoOffset)
            {
                ProcessShadowOffset();
            }

            // Unity cannot start a coroutine on an inactive object, so the ellipsis step is
            // skipped while this object is inactive.
            if (_enableAutoEllipsis && gameObject.activeInHierarchy)
            {
                StartCoroutine(EllipsisUpdater());
            }
        }

        /// <summary>
        /// Keeps the current height and sets the width to the preferred width of the new text.
        /// </summary>
        private void ProcessAutoExpand()
        {
            var height = rectTransform.sizeDelta.y;
            rectTransform.sizeDelta = new Vector2(preferredWidth, height);
        }

        private void ProcessShadowOffset()
        {
            if (_shadow != null)
            {
                var rect = _shadow.effectDistance;
                var rectGenerationSettings = GetGenerationSettings(Vector2.zero);
                var currentWidth = cachedTextGeneratorForLayout.GetPreferredWidth(cReferenceLetter,
                    rectGenerationSettings);

                var currentHeight = cachedTextGeneratorForLayout.GetPreferredHeight(cReferenceLetter,
                    rectGenerationSettings);

                var offset = _useGlobalShadowSettings ? cGlobalShadowOffset : _shadowOffset;
                var verticalOffset = _useGlobalShadowSettings ? cGlobalShadowVerticalOffset : _shadowVerticalOffset;

                // Example with global settings and an O measuring 20 by 30: x = 20 * 0.239 * 0.3 =
                // 1.434. The ratio is 20 / 30 / 0.33 ≈ 2.02, and yOffset = -30 * 0.282 * 0.03 ≈
                // -0.254, so y ≈ -1.434 * 2.02 - 0.254 ≈ -3.15.
                rect.x = currentWidth * offset * cHorizontalShadowModifier;

                var heightRatio = currentWidth / currentHeight;

                var ratioValue = heightRatio / cDefaultShadowRatio;

                var yOffset = -currentHeight * verticalOffset * cVerticalShadowModifier;
                rect.y = -rect.x * ratioValue + yOffset;
                _shadow.effectDistance = rect;
            }
        }

        /// <summary>
        /// Uses the width-based ellipsis when _useWidthAsLimit is on, and otherwise the
        /// _characterLimit character count.
        /// </summary>
        private void ProcessAutoEllipsis()
        {
            if (_useWidthAsLimit)
            {
                Gui.ApplyEllipsisByPreferredWith(this);
                return;
            }
            Gui.ApplyEllipsisByCharacterLimit(this, _characterLimit);
        }

        private IEnumerator EllipsisUpdater()
        {
            // Deferred to the end of the frame, after this frame's text and size changes.
            yield return new WaitForEndOfFrame();
            ProcessAutoEllipsis();
        }

        //-------------Properties-------------//

        public override string text
        {
            get { return base.text; }
            set
            {
                // The text is stored first, so every step works on the new value.
                base.text = value;
                ProcessTextModifications();
            }
        }
    }
}
