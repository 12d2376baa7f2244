/*
 * Drives two loading overlays on one canvas. The level splash has a background, a fading panel,
 * rotating hints and an animated loader. The scene splash has a half-transparent panel, text and
 * the loader. Initialize must run first: it stores the UI parts, sets the canvas scale and starts
 * loading the 30 loader frames one after another. The loader animation waits on _isSpritesLoaded
 * before cycling those frames. Each Show call enables the canvas, blocks raycasts and starts fade
 * coroutines. Each Hide call fades out, restores the defaults the next Show expects and runs the
 * callbacks.
 */
using System;
using System.Collections;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class SplashScreenController : UnityServiceManager, ISplashScreen
    {
        private const float cSplashFadeTime = 0.2f;
        private const float cSceneSplashScreenTransparency = 0.5f;
        /// <summary>
        /// WaitForSeconds resumes no earlier than the next frame, so at usual frame rates the
        /// loader advances one sprite per frame.
        /// </summary>
        private const float cTimeBetweenSprites = 0.01f;
        private const float cTimeToSwitchHintText = 7f;
        /// <summary>
        /// With cLoadingSpriteAssetName, index 7 gives the asset name "loading_0007".
        /// </summary>
        private const string cIndexFormat = "D4";
        private const string cLoadingTexturesBundlePath = "texture/loading";
        private const string cLoadingSpriteAssetName = "loading_{0}";
        private const int cLoadingSpritesSize = 30;

        /// <summary>
        /// Portrait design size; Initialize compares the shorter screen side with 1536 and the
        /// longer with 2048.
        /// </summary>
        private readonly Vector2 _referenceScreenSize = new Vector2(1536, 2048);

        private string[] _hints;

        private IEnumerator _showSceneScreenEnumerator;
        private IEnumerator _imageLoaderEnumerator;
        private IEnumerator _switchHintTextEnumerator;

        private IResourcesManager _resourcesManager;
        private GameObject _fadingPanel;

        private CanvasScaler _scaler;
        private Canvas _canvas;
        private CanvasGroup _canvasGroup;
        private Image _imageLoader;
        private RawImage _background;
        private Text _splashText;
        private Sprite[] _imageSprites;

        private Image _hintBackgroundImage;
        private Texture[] _bgTextures;
        private Text _hintText;
        /// <summary>
        /// Grows only while _isHintShow is true, so hiding the hint pauses the count rather than
        /// resetting it.
        /// </summary>
        private float _hintTextTimer;
        private bool _isHintShow;
        public bool IsSceneSplashScreenActive { get; private set; }
        public bool IsLevelSplashScreenActive { get; private set; }
        private bool _isSpritesLoaded = false;
        /// <summary>
        /// Remembers which layout the last level splash used so the hide fades the same element.
        /// </summary>
        private bool _showBg;

        public void Initialize(Canvas canvas, GameObject fadingPanel, Image image, RawImage background, Texture[] backgroundSprites,
            Text text, Image hintBg, Text hintText, IResourcesManager resourcesManager)
        {
            // As a child, the canvas is deactivated and destroyed along with this object.
            canvas.gameObject.transform.SetParent(gameObject.transform);
            _fadingPanel = fadingPanel;
            _imageLoader = image;
            _scaler = canvas.GetComponent<CanvasScaler>();
            _canvasGroup = canvas.GetComponent<CanvasGroup>();
            _canvas = canvas;
            _background = background;
            _splashText = text;
            _hintBackgroundImage = hintBg;
            _hintText = hintText;
            _bgTextures = backgroundSprites;
            // e.g. 1920×1080 in either orientation: 1080/1536 ≈ 0.70 and 1920/2048 ≈ 0.94; the
            // larger, 0.94, is used.
            float screenWidth = Screen.width < Screen.height ? Screen.width : Screen.height;
            float screenHeight = Screen.width > Screen.height ? Screen.width : Screen.height;
            float kWidth = screenWidth / _referenceScreenSize.x;
            float kHeight = screenHeight / _referenceScreenSize.y;
            float kScaler = Mathf.Max(kWidth, kHeight);
            _scaler.scaleFactor = kScaler;
            _resourcesManager = resourcesManager;

            StartCoroutine(LoadSprites());
        }

        public void ShowLevelSplashScreen(Action callback = null, bool showStadiumBg = false)
        {
            _showBg = showStadiumBg;
            // The stadium case needs at least two textures; index 0 is the default that hiding
            // restores.
            _background.texture = _bgTextures[showStadiumBg ? 1 : 0];
            _fadingPanel.GetComponent<Image>().enabled = !showStadiumBg;
            IsLevelSplashScreenActive = true;            
            _imageLoaderEnumerator = ProcessImageLoader();
            StartCoroutine(_imageLoaderEnumerator);
            _canvas.gameObject.SetActive(true);
            _canvasGroup.blocksRaycasts = true;
            // Stadium: the background fades in from transparent with the panel image disabled.
            // Otherwise the background is opaque and the fading panel fades to alpha 0. The
            // callback runs when the fade completes.
            if (showStadiumBg)
            {
                Color color = _background.color;
                color.a = 0f;
                _background.color = color;
                StartCoroutine(ProcessFadeObject(_background.gameObject, cSplashFadeTime, 1f, callback));
            }
            else
            {
                Color color = _background.color;
                color.a = 1f;
                _background.color = color;
                StartCoroutine(ProcessFadeObject(_fadingPanel, cSplashFadeTime, 0f, callback));
            }
            
            ShowHintScreen(true);
        }
        public void ShowHintScreen(bool enableBg)
        {
            _isHintShow = true;
            _canvas.gameObject.SetActive(true);
            _canvasGroup.blocksRaycasts = true;
            _background.gameObject.SetActive(enableBg);
            _fadingPanel.gameObject.SetActive(enableBg);
            _imageLoader.gameObject.SetActive(enableBg);

            // Started once and kept running for the object's lifetime; later calls only toggle
            // _isHintShow.
            if (_switchHintTextEnumerator == null)
            {
                _switchHintTextEnumerator = SwitchHintText();
                StartCoroutine(_switchHintTextEnumerator);
            }
        }

        /// <summary>
        /// callbackBeforeExecution runs while the canvas is still active; callbackAfterExecution
        /// runs after it is hidden and the loader stopped.
        /// </summary>
        private void OnLevelHidden(Action callbackBeforeExecution = null, Action callbackAfterExecution = null)
        {
            callbackBeforeExecution?.Invoke();
            _background.texture = _bgTextures[0];
            _fadingPanel.GetComponent<Image>().enabled = true;
            _canvasGroup.blocksRaycasts = false;
            _canvas.gameObject.SetActive(false);

            if (_imageLoaderEnumerator != null)
                StopCoroutine(_imageLoaderEnumerator);

            callbackAfterExecution?.Invoke();

            // After callbackAfterExecution, the stadium case repeats the default texture and panel
            // reset.
            if (_showBg)
            {
                _background.texture = _bgTextures[0];
                _fadingPanel.GetComponent<Image>().enabled = true;
            }
        }

        public void HideLevelSplashScreen(Action callbackBeforeExecution = null, Action callbackAfterExecution = null)
        {
            _isHintShow = false;
            IsLevelSplashScreenActive = false;
            // Reverses the element the show faded: the panel back to opaque, or the stadium
            // background to transparent.
            if (!_showBg)
                StartCoroutine(ProcessFadeObject(_fadingPanel, cSplashFadeTime, 1f, 
                    () => OnLevelHidden(callbackBeforeExecution, callbackAfterExecution)));
            else
                StartCoroutine(ProcessFadeObject(_background.gameObject, cSplashFadeTime, 0f,
                    () => OnLevelHidden(callbackBeforeExecution, callbackAfterExecution)));
        }

        public void ShowSceneSplashScreen(string text = "", Action callback = null)
        {            
            _hintBackgroundImage.gameObject.SetActive(false);
            IsSceneSplashScreenActive = true;
            _imageLoaderEnumerator = ProcessImageLoader();
            StartCoroutine(_imageLoaderEnumerator);
            // Drawn above its siblings during the scene splash; StartHideSceneSplash moves it back
            // to second-to-last.
            _imageLoader.transform.SetAsLastSibling();

            Color color = _imageLoader.color;
            color.a = 0f;
            _imageLoader.color = color;

            Color panelColor = _fadingPanel.GetComponent<MaskableGraphic>().color;
            panelColor.a = 0f;
            _fadingPanel.GetComponent<MaskableGraphic>().color = panelColor;

            _background.gameObject.SetActive(false);
            _splashText.gameObject.SetActive(true);
            _splashText.text = text;
            _canvas.gameObject.SetActive(true);
            _canvasGroup.blocksRaycasts = true;
            // Kept so a hide can stop the fade-in early; the show callback then never runs.
            _showSceneScreenEnumerator = ProcessShowSceneScreen(callback);
            StartCoroutine(_showSceneScreenEnumerator);
        }

        /// <summary>
        /// Both coroutines are stopped first so the fade-in and fade-out never write the same
        /// colours in one frame.
        /// </summary>
        public void HideSceneSplashScreen(Action callback = null)
        {
            IsSceneSplashScreenActive = false;
            if (_showSceneScreenEnumerator != null)
                StopCoroutine(_showSceneScreenEnumerator);

            if (_imageLoaderEnumerator != null)
                StopCoroutine(_imageLoaderEnumerator);

            StartCoroutine(StartHideSceneSplash(callback));
        }
        /// <summary>
        /// Resetting the timer gives the hint chosen here a full 7 s.
        /// </summary>
        public void InitializeHintText(string[] hints)
        {
            _hints = hints;
            _hintTextTimer = 0;
            SetRandomHintText();
        }

        private IEnumerator StartHideSceneSplash(Action callback)
        {           
            // After the 0.2 s fade-out, restores what the level splash expects: loader opaque,
            // panel transparent, background and hint backdrop shown, text hidden.
            yield return StartCoroutine(ProcessHideSceneScreen());
            _canvas.gameObject.SetActive(false);
            _canvasGroup.blocksRaycasts = false;

            Color imageColor = _imageLoader.color;
            imageColor.a = 1;
            _imageLoader.color = imageColor;
            Color panelColor = _fadingPanel.GetComponent<MaskableGraphic>().color;
            panelColor.a = 0;
            _fadingPanel.GetComponent<MaskableGraphic>().color = panelColor;

            // e.g. with 5 children the loader goes to index 3, just below the last child.
            int prelastSiblingIndex = _imageLoader.transform.parent.childCount - 2;
            _imageLoader.transform.SetSiblingIndex(prelastSiblingIndex);
            _background.gameObject.SetActive(true);
            _splashText.gameObject.SetActive(false);
            _hintBackgroundImage.gameObject.SetActive(true);
            Helper.Callback.Invoke(callback);
        }

        private IEnumerator ProcessFadeObject(GameObject obj, float time, float alpha, Action callback)
        {
            float timer = 0;
            MaskableGraphic element = obj.GetComponent<MaskableGraphic>();
            Color elementColor = element.color;
            // Rate per second; fading 1 to 0 over 0.2 s gives -5, so a 0.016 s frame lowers alpha
            // by 0.08. Unscaled time keeps it moving while Time.timeScale is 0.
            float alphaDelta = (alpha - elementColor.a) / time;
            while (timer < time)
            {
                elementColor.a += alphaDelta * Time.unscaledDeltaTime;
                element.color = elementColor;

                timer += Time.unscaledDeltaTime;
                yield return null;

            }
            // The loop exits only once timer reaches time, so this snaps alpha to the exact
            // target, removing the last frame's overshoot, then runs the callback; a time of 0
            // skips the loop.
            if (timer >= time)
            {
                elementColor.a = alpha;
                element.color = elementColor;
                callback?.Invoke();
            }
        }

        /// <summary>
        /// Uses scaled Time.deltaTime, unlike ProcessFadeObject, so this fade advances only while
        /// Time.timeScale is above 0.
        /// </summary>
        private IEnumerator ProcessShowSceneScreen(Action callback)
        {
            float timer = 0;
            MaskableGraphic panel = _fadingPanel.GetComponent<MaskableGraphic>();
            MaskableGraphic image = _imageLoader;
            Color panelColor = panel.color;
            Color imageColor = image.color;
            float panelAlphaDelta = (cSceneSplashScreenTransparency - panelColor.a) / cSplashFadeTime;
            float imageAlphadelta = (1 - imageColor.a) / cSplashFadeTime;
            while (timer < cSplashFadeTime)
            {
                panelColor.a += panelAlphaDelta * Time.deltaTime;
                imageColor.a += imageAlphadelta * Time.deltaTime;
                panel.color = panelColor;
                // Until the frames are loaded the loader stays at alpha 0; the final step below
                // sets it to 1 regardless.
                if (_isSpritesLoaded)
                {
                    image.color = imageColor;
                }               

                timer += Time.deltaTime;
                yield return null;

            }

            panelColor.a = cSceneSplashScreenTransparency;
            imageColor.a = 1;
            panel.color = panelColor;
            image.color = imageColor;

            if (callback != null)
                callback();
        }

        private IEnumerator ProcessHideSceneScreen()
        {
            float timer = 0;
            MaskableGraphic panel = _fadingPanel.GetComponent<MaskableGraphic>();
            MaskableGraphic image = _imageLoader;
            Color panelColor = panel.color;
            Color imageColor = image.color;
            float panelAlphaDelta = -panelColor.a / cSplashFadeTime;
            float imageAlphadelta = -imageColor.a / cSplashFadeTime;
            while (timer < cSplashFadeTime)
            {
                panelColor.a += panelAlphaDelta * Time.deltaTime;
                imageColor.a += imageAlphadelta * Time.deltaTime;
                panel.color = panelColor;
                image.color = imageColor;

                timer += Time.deltaTime;
                yield return null;
            }

            panelColor.a = 0;
            imageColor.a = 0;
            panel.color = panelColor;
            image.color = imageColor;
        }

        private IEnumerator ProcessImageLoader()
        {
            while (!_isSpritesLoaded)
            {
                yield return 0;
            }
            int spriteIndex = 0;
            while (true)
            {
                // The modulo wraps the index, so the 30 frames repeat in order until the coroutine
                // is stopped.
                _imageLoader.sprite = _imageSprites[spriteIndex % _imageSprites.Length];
                yield return new WaitForSeconds(cTimeBetweenSprites);
                spriteIndex++;
            }
        }
        private IEnumerator LoadSprites()
        {
            // Each frame waits for the previous load; the flag is set only after all 30 are in
            // place.
            _imageSprites = new Sprite[cLoadingSpritesSize];
            for (int i = 0; i < _imageSprites.Length; i++)
            {
                string assetName = string.Format(cLoadingSpriteAssetName, i.ToString(cIndexFormat));
                int index = i;
                IResourceLoadOperation<Texture2D> loadOperation = _resourcesManager.LoadOperation<Texture2D>();
                yield return StartCoroutine(loadOperation.GetAsset(cLoadingTexturesBundlePath, assetName));
                OnTextureLoaded(index, loadOperation.LoadedAsset);
            }
            _isSpritesLoaded = true;
        }
        private void OnTextureLoaded(int textureIndex, Texture2D texture)
        {
            Vector2 pivot = new Vector2(0.5f, 0.5f);
            Rect rect = new Rect(0, 0, texture.width, texture.height);
            Sprite sprite = Sprite.Create(texture, rect, pivot, 100);
            _imageSprites[textureIndex] = sprite;
        }

        private IEnumerator SwitchHintText()
        {
            SetRandomHintText();
            while (true)
            {
                if (_isHintShow)
                {
                    // Unscaled time, so hints keep rotating while the game is paused.
                    _hintTextTimer += Time.unscaledDeltaTime;
                    if (_hintTextTimer >= cTimeToSwitchHintText)
                    {
                        SetRandomHintText();
                        _hintTextTimer = 0;
                    }
                }
                yield return 0;
            }
        }
        private void SetRandomHintText()
        {
            // With no hints the text is cleared and the hint backdrop hidden.
            if (_hints == null || _hints.Length == 0)
            {
                _hintText.text = string.Empty;
                _hintBackgroundImage.gameObject.SetActive(false);
                return;
            }
            // The int overload excludes the upper bound, so the index is valid; the same hint can
            // come up twice in a row.
            int hintIndex = UnityEngine.Random.Range(0, _hints.Length);
            _hintText.text = _hints[hintIndex];
            _hintBackgroundImage.gameObject.SetActive(true);
        }
    }
}
