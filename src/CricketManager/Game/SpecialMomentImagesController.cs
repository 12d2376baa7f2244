/*
 * Shows two kinds of full-screen overlay from one lazily loaded UI prefab. The first is a special
 * moment: four panels slide in, a named image scales up, then everything slides back. The second
 * is a transition image that sweeps across the screen. Each animate call stores the step to run
 * and the caller's callback. SetupPopup then runs that step at once on the existing instance, or
 * loads the prefab first and runs it from OnPrefabLoaded. The special-moment path destroys the
 * instance when the panels have returned, while the transition path keeps it for reuse.
 */
using System;
using System.Collections;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class SpecialMomentImagesController : UnityServiceManager, ISpecialMomentImagesController
    {
        /// <summary>
        /// Target x for the transition image's move; it starts at x = -1, so it crosses the whole
        /// viewport and ends beyond the right edge.
        /// </summary>
        private const float cTopOutOfScreenPosition = 1.5f;
        private const string cPrefabBundlePath = "meshes/prefabs/game";
        private const string cPrefabName = "SpecialMomentImages";
        private const string cTransitionImageTransformName = "TransitionImage";
        private const string cVerticalPanelTransformName = "VerticalPanel";
        private const string cTopPanelTransformName = "TopPanel";
        private const string cBottomPanelTransformName = "BottomPanel";
        private const string cHorizontalPanelTransformName = "HorizontalPanel";
        /// <summary>
        /// A full special moment takes 0.3 slide-in + 1.5 hold + 0.2 scale-out + 0.3 slide-out =
        /// 2.3 s; the 0.2 s scale-in overlaps the hold.
        /// </summary>
        private const float cMoveTime = 0.3f;
        private const float cScaleTime = 0.2f;      
        private const float cSpecialMomentDuration = 1.5f;
        private const float cTransitionImageMoveTime = 1f;

        private readonly Vector2 _referenceScreenResolution = new Vector2(2048, 1536);

        private IUiAnimationAlternative _uiAnimation;       
        private IResourcesManager _resourcesManager;
        private GameObject _popup;
        private GameObject _topPanel;
        private GameObject _bottomPanel;
        private GameObject _verticalPanel;
        private GameObject _horizontalPanel;
        private GameObject _specialMomentImage;
        private Action _onSpecialMomentPlayed;
        private Vector3 _topPanelStartPosition;
        private Vector3 _bottomPanelStartPosition;
        private Vector3 _verticalPanelStartPosition;

        private EventHandler _onSpecialMomentShowed;
        private EventHandler _onSpecialMomentHided;
        /// <summary>
        /// Kept so HideSpecialImage can stop the show coroutine; it is never cleared, so non-null
        /// only means a special moment was started once.
        /// </summary>
        private IEnumerator _showSpecialImageEnumerator;
        /// <summary>
        /// Step to run once an instance is ready; each animate call overwrites it, so only the
        /// latest request runs.
        /// </summary>
        private Action _onPopupLoaded;
        private ESpecialMoments _specialMomentType;

        public event EventHandler OnSpecialMomentImageShowed
        {
            add { _onSpecialMomentShowed += value; }
            remove { _onSpecialMomentShowed -= value; }
        }

        public event EventHandler OnSpecialMomentImageHided
        {
            add { _onSpecialMomentHided += value; }
            remove { _onSpecialMomentHided -= value; }
        }

        /// <summary>
        /// While a popup instance exists, this stops running coroutines and invokes _onPopupLoaded
        /// on the existing instance. Otherwise the queued animation starts after the prefab load,
        /// from OnPrefabLoaded.
        /// </summary>
        public void SetupPopup()
        {
            if (_popup != null)
            {
                Debug.Log("StopAllCoroutines");
                StopAllCoroutines();
                Helper.Callback.Invoke(_onPopupLoaded);
                return;
            }

            _uiAnimation = ResolveDependency<IUiAnimationAlternative>();
            _resourcesManager = ResolveDependency<IResourcesManager>();
            StartCoroutine(LoadPopup());
        }
        public void Dispose()
        {
            // Destroy takes effect at the end of the frame; afterwards _popup compares equal to
            // null, so the next SetupPopup loads the prefab again.
            Destroy(_popup);
        }

        public void AnimateSpecialMoment(ESpecialMoments specialMomentType, Action callback = null)
        {
            // Set before SetupPopup, because with an existing instance the step runs synchronously
            // inside that call.
            _onPopupLoaded = StartAnimateSpecialMoment;
            _specialMomentType = specialMomentType;
            _onSpecialMomentPlayed = callback;
            SetupPopup();
        }
        public void AnimateTransitionImage(Action callback = null)
        {
            _onPopupLoaded = StartAnimateTransitionImage;
            _onSpecialMomentPlayed = callback;
            SetupPopup();
        }
        public void HideSpecialImage()
        {
            if (_showSpecialImageEnumerator != null)
            {
                StopCoroutine(_showSpecialImageEnumerator);
                // The slide-out lambda reads this field only when the move finishes, so clearing
                // it suppresses the caller's callback even if HideSpecialMoment has begun.
                _onSpecialMomentPlayed = null;
                Destroy(_popup);
            }
        }
      
        private IEnumerator LoadPopup()
        {
            IResourceLoadOperation<GameObject> loadOperation = _resourcesManager.LoadOperation<GameObject>();
            yield return loadOperation.GetAsset(cPrefabBundlePath, cPrefabName);
            OnPrefabLoaded(loadOperation.LoadedAsset);
        }

        private void StartAnimateSpecialMoment()
        {
            // Including inactive children finds images hidden in the prefab; Convert.ToString on
            // an enum gives the member name, so the child must carry exactly that name, and the
            // first match wins.
            RectTransform[] popupTransforms = _popup.GetComponentsInChildren<RectTransform>(true);
            string specialMomentName = Convert.ToString(_specialMomentType);
            
            foreach (RectTransform rectTransform in popupTransforms)
            {
                if (rectTransform.name.Equals(specialMomentName))
                {
                    _specialMomentImage = rectTransform.gameObject;
                    _specialMomentImage.SetActive(true);
                    break;                    
                }
            }

            _verticalPanel.gameObject.SetActive(true);
            _topPanel.gameObject.SetActive(true);
            _bottomPanel.gameObject.SetActive(true);
            _horizontalPanel.gameObject.SetActive(true);
            _showSpecialImageEnumerator = ShowSpecialMoment();
            StartCoroutine(_showSpecialImageEnumerator);
        }
        private void StartAnimateTransitionImage()
        {
            Transform[] popupTransforms = _popup.GetComponentsInChildren<Transform>(true);
            GameObject transitionImage = FindChildInTransform(popupTransforms, cTransitionImageTransformName);
            // Placed at x = -1, y = 0.5, left of view and vertically centred, before activation so
            // it never shows at its prefab position.
            _uiAnimation.SetObjectViewportPos(transitionImage, -1f, 0.5f);

            _onSpecialMomentShowed?.Invoke(this, EventArgs.Empty);
            transitionImage.SetActive(true);
            
            _uiAnimation.MoveObject(transitionImage, cTransitionImageMoveTime,
                                                    cTopOutOfScreenPosition, 0.5f, OnTransitionImageAnimated);
        }

        /// <summary>
        /// Finds the panels by name (null when a name is absent) and records their start positions
        /// before the pending step can move them.
        /// </summary>
        private void OnPrefabLoaded(GameObject prefab)
        {
            _popup = Instantiate(prefab);
            AdaptCanvas();

            Transform[] popupTransforms = _popup.GetComponentsInChildren<Transform>(true);
            _topPanel = FindChildInTransform(popupTransforms, cTopPanelTransformName);
            _bottomPanel = FindChildInTransform(popupTransforms, cBottomPanelTransformName);
            _verticalPanel = FindChildInTransform(popupTransforms, cVerticalPanelTransformName);
            _horizontalPanel =FindChildInTransform(popupTransforms, cHorizontalPanelTransformName);
            _topPanelStartPosition = (Vector3)_uiAnimation.GetObjectPosition(_topPanel);
            _bottomPanelStartPosition = (Vector3)_uiAnimation.GetObjectPosition(_bottomPanel);
            _verticalPanelStartPosition = (Vector3)_uiAnimation.GetObjectPosition(_verticalPanel);
            Helper.Callback.Invoke(_onPopupLoaded);
        }

        /// <summary>
        /// e.g. 1920×1080 gives 1080/1536 ≈ 0.70 and 1920/2048 ≈ 0.94; the smaller, 0.70, keeps the
        /// 2048×1536 layout inside both axes.
        /// </summary>
        private void AdaptCanvas()
        {
            CanvasScaler scaler = _popup.GetComponent<CanvasScaler>();
            float heightKoeff = Screen.height / _referenceScreenResolution.y;
            float widthKoeff = Screen.width / _referenceScreenResolution.x;
            float scaleFactor = Mathf.Min(heightKoeff, widthKoeff);
            scaler.scaleFactor = scaleFactor;
        }

        private IEnumerator ShowSpecialMoment()
        {
            _onSpecialMomentShowed?.Invoke(this, EventArgs.Empty);

            MoveElements(show: true);
            yield return new WaitForSeconds(cMoveTime);

            if (_specialMomentImage != null)
                _uiAnimation.ScaleObject(_specialMomentImage, cScaleTime, isShowObject: true, isPlaySound: false);
            
            yield return new WaitForSeconds(cSpecialMomentDuration);
            // The hide runs as a separate coroutine, so stopping _showSpecialImageEnumerator after
            // this point does not stop it.
            StartCoroutine(HideSpecialMoment());
        }
        private IEnumerator HideSpecialMoment()
        {
            if (_specialMomentImage != null)
                _uiAnimation.ScaleObject(_specialMomentImage.gameObject, cScaleTime, isShowObject: false, isPlaySound: false);

            yield return new WaitForSeconds(cScaleTime);
            // Destruction waits for the horizontal panel's move to complete; the lambda reads
            // _onSpecialMomentPlayed then, not now.
            MoveElements(show: false, callback: () => OnImagesAnimated(_onSpecialMomentPlayed));

            if (_specialMomentImage != null)
                _specialMomentImage.SetActive(false);

            // Raised as soon as the slide-out starts, about 0.3 s before the caller's callback and
            // destruction.
            _onSpecialMomentHided?.Invoke(this, EventArgs.Empty);
        }

        private void MoveElements(bool show, Action callback = null)
        {
            // Unity's bool conversion is false for a destroyed instance; then nothing moves and
            // the passed callback never runs.
            if (!_popup) return;

            Vector2 topPanelPosition = GetElementPosition(show, 0.55f, 1f, _topPanelStartPosition);
            Vector2 bottomPanelPosition = GetElementPosition(show, 0.45f, 0f, _bottomPanelStartPosition);
            Vector2 verticalPanelPosition = GetElementPosition(show, 0.5f, 0.5f, _verticalPanelStartPosition);
            Vector2 horizontalPanelPosition;
            // The horizontal panel has no recorded start; it enters to (0.5, 0.475) and leaves to
            // (-0.5, 0.45), off the left side.
            horizontalPanelPosition.x = show ? 0.5f : -0.5f;
            horizontalPanelPosition.y = show ? 0.475f : 0.45f;

            _uiAnimation.MoveObject(_topPanel, cMoveTime, topPanelPosition.x, topPanelPosition.y);
            _uiAnimation.MoveObject(_bottomPanel, cMoveTime, bottomPanelPosition.x, bottomPanelPosition.y);
            _uiAnimation.MoveObject(_verticalPanel, cMoveTime, verticalPanelPosition.x, verticalPanelPosition.y);
            // All four moves share cMoveTime, so only the last carries the callback and its
            // completion marks the end of the slide.
            _uiAnimation.MoveObject(_horizontalPanel, cMoveTime,horizontalPanelPosition.x, 
                horizontalPanelPosition.y, callback );
        }

        /// <summary>
        /// Show gives the fixed target, hide gives the recorded start; e.g. the top panel enters to
        /// (0.55, 1) and returns to _topPanelStartPosition.
        /// </summary>
        private Vector2 GetElementPosition(bool show, float panelPosX, float panelPosY, Vector2 originPos)
        {
            Vector2 position;
            position.x = show ? panelPosX : originPos.x;
            position.y = show ? panelPosY : originPos.y;
            return position;
        }

        private void OnImagesAnimated(Action callback)
        {
            callback?.Invoke();
            if (_popup != null)
                Destroy(_popup);
        }

        private GameObject FindChildInTransform(Transform[] popupTransforms, string childName)
        {
            foreach (Transform transform in popupTransforms)
            {
                if (transform.name == childName)
                    return transform.gameObject;
            }
            return null;
        }

        /// <summary>
        /// The instance is not destroyed here, so the next animate call reuses it without
        /// reloading.
        /// </summary>
        private void OnTransitionImageAnimated()
        {
            _onSpecialMomentHided?.Invoke(this, EventArgs.Empty);
            _onSpecialMomentPlayed?.Invoke();
        }
    }
}
