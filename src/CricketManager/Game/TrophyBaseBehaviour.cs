/*
 * Builds a scrollable wall of trophy shelves from profile trophy data, loads each trophy's texture
 * asynchronously and animates the cups in and out. SetTrophiesData clones a reference shelf as
 * holders fill up. It fills lists of holder canvas groups, cup objects and images, which the
 * show/hide animation and asset unloading later walk. FinishScene reverses this: it locks input,
 * fades the holders out and moves the cups, slides the content off screen, unloads sprites, then
 * destroys the shelves and clears the lists. Fades run as staggered coroutines, and moves go
 * through the UI animation service.
 */
using PrineFen.Foundation.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class TrophyBaseBehaviour : CricketSceneBehaviour
    {
        /// <summary>
        /// Trophy numbers 1 through this value use numbered league asset names; higher numbers use
        /// the country name instead.
        /// </summary>
        private const int cTrophiesContinentalIndex = 23;
        private const string cLeagueTrophyFormat = "{0}_League";
        /// <summary>
        /// Completed and not-completed textures share the same asset name, so only these bundle
        /// paths tell the two apart.
        /// </summary>
        private const string cActiveTrophyBundlePath = "texture/trophies/active";
        private const string cDisabledTrophyBundlePath = "texture/trophies/disable";

        protected const float cAnimationTime = .1f;
        protected const float cFadingTime = .7f;
        protected const float cMovementTime = .3f;
        protected const float cAnimationDelay = .1f;

        [SerializeField] private GameObject _fadingPanel;
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private GameObject _content;
        [SerializeField] private TrophyShelf _referenceTrophyShelf;

        /// <summary>
        /// Local position the cups are placed at before they slide down into their shelf positions
        /// on show.
        /// </summary>
        protected readonly Vector3 _topTrophyPosition = new Vector3(0, 125, 0);

        /// <summary>
        /// Screen Y of the first cup, recorded when the show animation finishes and used as the
        /// move target when hiding.
        /// </summary>
        private float _upperTrophyPositionY;

        protected IUiAnimationAlternative UiAnimation;
        protected ISplashScreen SplashScreen;
        protected ISoundsController SoundsController;
        protected IResourcesManager ResourcesManager;

        private readonly List<TrophyShelf> _shelves = new List<TrophyShelf>();
        private readonly List<CanvasGroup> _trophyPostments = new List<CanvasGroup>();
        private readonly List<GameObject> _trophyCups = new List<GameObject>();
        private List<Image> _trophyImages = new List<Image>();

        public override void FinishScene(System.Action callback)
        {
            EndScene(() =>
            {
                // The count is read once because DestroyImmediate removes each child at once, so
                // index 0 is always the next remaining child.
                int lastChild = _scrollRect.content.childCount;
                for (int i = 0; i < lastChild; i++)
                {
                    DestroyImmediate(_scrollRect.content.GetChild(0).gameObject);
                }
                
                _shelves.Clear();
                _trophyCups.Clear();
                _trophyPostments.Clear();
                
                // The scroll offset is reset so the next fill starts at the top of the content.
                _scrollRect.content.anchoredPosition = Vector2.zero;
                callback();
            });
        }

        protected void SetTrophiesData(ProfileTrophyData[] trophies, ECountryName countryName)
        {
            SplashScreen.HideSceneSplashScreen(null);

            _trophyImages.Clear();
            TrophyShelf currentShelf = null;
            for (int i = 0; i < trophies.Length; i++)
            {
                // A new shelf is cloned once every holder on the existing shelves is used; with
                // four holders per shelf, i = 0 and i = 4 each create a shelf.
                if (i >= _referenceTrophyShelf.Holders.Length * _shelves.Count)
                {
                    currentShelf = Instantiate(_referenceTrophyShelf.gameObject).GetComponent<TrophyShelf>();
                    currentShelf.transform.SetParent(_scrollRect.content);
                    currentShelf.transform.localScale = Vector3.one;
                    _shelves.Add(currentShelf);
                }

                if (currentShelf == null)
                    continue;

                // Holders wrap per shelf, so with four holders, trophy i = 5 lands in holder 1 of
                // the second shelf.
                int holderIndex = i % _referenceTrophyShelf.Holders.Length;
                
                // Trophy numbers are 1-based: i = 0 asks for league asset 1, and i = 23 (number
                // 24) switches to the country asset.
                var assetName = GetTrophieImagePath(countryName, i + 1);
                var path = trophies[i].IsCompleted ? cActiveTrophyBundlePath : cDisabledTrophyBundlePath;

                // currentShelf is reassigned on later iterations, so the shelf and holder are
                // copied for the asynchronous load callback.
                int trophieIndex = holderIndex;
                TrophyShelf shelf = currentShelf;
                ResourcesManager.GetAsset<Texture2D>(path, assetName, texture =>
                {
                    OnTrophieLoaded(texture, shelf, trophieIndex); 
                });
                // The holder is set up right away, before the texture arrives; OnTrophieLoaded
                // fills in the sprite later.
                currentShelf.Holders[holderIndex].gameObject.SetActive(true);
                _trophyImages.Add(currentShelf.EnabledTrophyImages[holderIndex]);
                currentShelf.Texts[holderIndex].text = trophies[i].TrophyName;
                _trophyPostments.Add(currentShelf.Holders[holderIndex]);
                _trophyCups.Add(currentShelf.EnabledTrophyImages[holderIndex].gameObject);
                TooltipButton tooltip = currentShelf.Holders[holderIndex].GetComponentInChildren<TooltipButton>();
                if (tooltip != null)
                {
                    string tooltipText = string.Format("Win the {0} to get the Cup", trophies[i].TrophyName);
                    tooltip.TooltipText = tooltipText;
                    // The tooltip sound is suppressed for trophies not yet completed.
                    tooltip.DisablePlaySound = !trophies[i].IsCompleted;
                }
            }

            _scrollRect.vertical = false;
            _scrollRect.verticalNormalizedPosition = 2;
            // Input stays locked until the show animation completes; its callback then records the
            // first cup's position for the later hide.
            ShowTrophies(true, () =>
            {
                _upperTrophyPositionY = UiAnimation.GetObjectPosition(_shelves[0].
                    EnabledTrophyImages[0].gameObject).y;
                EnableInputLock(false);
            });
            SoundsController.PlayWindowAppearSound();
            _scrollRect.vertical = true;
        }

        private void OnTrophieLoaded(Texture2D texture, TrophyShelf currentShelf, int index)
        {
            // Builds a sprite over the whole texture with a centred pivot and 100 pixels per unit,
            // then animates the cup image to half scale.
            Vector2 pivot = new Vector2(0.5f, 0.5f);
            Rect rect = new Rect(0, 0, texture.width, texture.height);
            Sprite sprite = Sprite.Create(texture, rect, pivot, 100);

            currentShelf.EnabledTrophyImages[index].sprite = sprite;
            UiAnimation.ScaleObject(currentShelf.EnabledTrophyImages[index].gameObject, cAnimationTime, Vector3.one * 0.5f);
        }

        private string GetTrophieImagePath(ECountryName countryName, int trophyIndex)
        {
            // Example: trophy 23 gives "23_League"; trophy 24 gives the enum name of countryName.
            if (trophyIndex <= cTrophiesContinentalIndex)
            {
                return string.Format(cLeagueTrophyFormat, trophyIndex);
            }
            else
            {
                return System.Convert.ToString(countryName);
            }
        }

        /// <summary>
        /// Needs at least one shelf, since it reads the first cup's position. Showing fades the
        /// holders to full alpha and drops the cups from the top position to their laid-out Y.
        /// Hiding fades them out and moves the cups to the recorded upper Y.
        /// </summary>
        private void ShowTrophies(bool show, System.Action callback = null)
        {
            // animate trophies and parts up and down
            float trophyYPosition = UiAnimation.GetObjectPosition(_shelves[0]. EnabledTrophyImages[0].gameObject).y;

            // The layout Y is read before the cups are moved to the top position, so it is the
            // target they return to.
            if (show)
            {
                foreach (GameObject currentTrophy in _trophyCups)
                {
                    currentTrophy.transform.localPosition = _topTrophyPosition;
                }
            }

            float yPos = show ? trophyYPosition : _upperTrophyPositionY;
            float targetAlpha = show ? 1 : 0;
            FadeUiElementGroup(cFadingTime, cAnimationDelay, targetAlpha, null, _trophyPostments.ToArray());
            UiAnimation.MoveObjectGroup(cMovementTime, cAnimationDelay, UiAnimationController.EMoveAxis.Vertical, yPos, callback, _trophyCups.ToArray());
        }

        private void EndScene(System.Action callback = null)
        {
            // Input is locked first so nothing can be pressed while the trophies leave. The
            // content slide and unloading start only after the hide animation ends.
            EnableInputLock(true);
            ShowTrophies(false, () =>
            {
                _scrollRect.vertical = false;
                UiAnimation.MoveObjectOutOfScreen(_content, cAnimationTime, UiAnimationController.EMoveDirection.Down, true, callback);
                UnloadAssets();
            });
        }

        private void UnloadAssets()
        {
            for (int i = 0; i < _trophyImages.Count; i++)
            {
                _trophyImages[i].sprite = null;
                _trophyImages[i] = null;
                Destroy(_trophyImages[i]);
            }
            _trophyImages.Clear();
            // Asks Unity to free assets that are no longer referenced now that the trophy sprites
            // have been released.
            Resources.UnloadUnusedAssets();
        }

        private void EnableInputLock(bool enable)
        {
            // The panel drawn last sits above its siblings and blocks input; when unlocking, it is
            // hidden and moved to the back.
            _fadingPanel.SetActive(enable);
            if (enable)
            {
                _fadingPanel.transform.SetAsLastSibling();
            }
            else
            {
                _fadingPanel.transform.SetAsFirstSibling();
            }
        }

        private void FadeUiElementGroup(float time, float delay, float targetAlphaLevel, System.Action callback, params CanvasGroup[] uiElements)
        {
            StartCoroutine(ProcessUiElementGroupFade(time, delay, targetAlphaLevel, callback, uiElements));
        }

        /// <summary>
        /// Starts each element's fade in turn, a delay apart, then waits delay plus fade time
        /// before the callback. For 3 holders with delay 0.1 and time 0.7, the callback runs after
        /// about 1.1 seconds.
        /// </summary>
        private IEnumerator ProcessUiElementGroupFade(float time, float delay, float targetAlphaLevel, System.Action callback, params CanvasGroup[] uiElements)
        {
            foreach (CanvasGroup element in uiElements)
            {
                FadeUiElement(element, time, targetAlphaLevel);
                yield return new WaitForSeconds(delay);
            }

            yield return new WaitForSeconds(delay + time);

            if (callback != null)
            {
                callback();
            }
        }

        private void FadeUiElement(CanvasGroup uiElement, float time, float targetAlphaLevel, System.Action callback = null)
        {
            StartCoroutine(ProcessUiElementFade(uiElement, time, targetAlphaLevel, callback));
        }
        
        private static IEnumerator ProcessUiElementFade(CanvasGroup uiElement, float time, float targetAlphaLevel, System.Action callback)
        {
            float timer = 0;
            // Alpha moves linearly at a fixed rate per second; fading from 0 to 1 over 0.7 seconds
            // adds about 1.43 per second of frame time.
            float alphaStep = (targetAlphaLevel - uiElement.alpha) / time;
            float alphaLevel = uiElement.alpha;

            while (timer < time)
            {
                alphaLevel += alphaStep * Time.deltaTime;
                uiElement.alpha = alphaLevel;
                timer += Time.deltaTime;
                yield return null;
            }

            if (timer >= time)
            {
                // The final value is snapped to the target, since the summed frame steps usually
                // overshoot or fall short of it.
                uiElement.alpha = targetAlphaLevel;

                if (callback != null)
                {
                    callback();
                }
            }
        }
    }
}
