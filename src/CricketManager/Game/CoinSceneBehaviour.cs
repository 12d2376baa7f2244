/*
 * Drives the coin toss screen: the player picks heads or tails, a coin is moved to the centre and
 * animated frame by frame, win or loss tapes appear, and a second panel offers batting or bowling
 * before a result panel shows the chosen role. Button handlers only record the choice, lock the
 * buttons and pass it to ParentState, and ParentState calls the public Show methods and
 * MoveCoinForToss to advance the screen. LoadCoinSprites must finish before MoveCoinForToss,
 * because StartCoinSpin reads the frame arrays it fills. The spin keeps looping until
 * CanFinishCoinSpin is set. _spinningButton, picked in SetCoinChooserButtons or MoveCoinForToss,
 * is the coin image that every later animation step moves and repaints.
 */
using System;
using System.Collections;
using PrineFen.Foundation.Unity;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace CricketManager.Game
{
    /// <summary>
    /// Scene view for CoinSceneState; the animator, sound, resources and user data all come through
    /// ParentState.
    /// </summary>
    public class CoinSceneBehaviour : CricketLevelBehaviour<CoinSceneState>
    {
        /// <summary>
        /// Minutes and seconds, each padded to two digits and separated by two spaces: 1 min 5 s
        /// shows "01  05".
        /// </summary>
        const string cCoinTimerFormat = "{0:D2}  {1:D2}";
        const string cBattingTeam = "YOU ARE THE\nBATTING TEAM";
        const string cBowlingTeam = "YOU ARE THE\nBOWLING TEAM";
        /// <summary>
        /// Four-digit zero padding for frame asset names, so frame 19 becomes "Coins_0019".
        /// </summary>
        const string cDigitFormat = "D4";
        const float cScenePreloadingTime = 2f;
        const float cCoinAnimationWaitTime = 0.02f;
        const float cCenterPosition = 0.5f;
        const float cAnimationTime = 0.1f;
        const float cBackgroundTransparency = 0.51f;
        const float cPanelPositionX = 0.5f;
        const float cGlowRollTime = 3f;
        const float cUpperOutOfScreenPos = 2f;
        /// <summary>
        /// Last frame numbers ProcessCoinSpin counts up to from 0: 30 when the coin lands tails and
        /// 40 (cHeadEnd) when it lands heads, giving 31 or 41 frames.
        /// </summary>
        const int cTailEnd = 30;
        const int cHeadEnd = 40;

        bool _chooseStrategyType;
        bool _isHost;

        [SerializeField]
        Camera _camera = null;
        [SerializeField]
        CanvasScaler _canvasScaler = null;
        [SerializeField]
        GameObject _fadingPanel = null;

        [SerializeField]
        GameObject _coinSidePanel = null;
        [SerializeField]
        GameObject _teamRolePanel = null;
        [SerializeField]
        GameObject _resultPanel = null;

        [SerializeField]
        GameObject _tailHolder = null;
        [SerializeField]
        GameObject _tailButton = null;
        [SerializeField]
        GameObject _headHolder = null;
        [SerializeField]
        GameObject _headButton = null;

        [SerializeField]
        GameObject _battingHolder = null;
        [SerializeField]
        GameObject _battingButton = null;
        [SerializeField]
        GameObject _bowlingHolder = null;
        [SerializeField]
        GameObject _bowlingButton = null;

        [SerializeField]
        Sprite[] _coinHeadSprites = null;
        [SerializeField]
        Sprite[] _coinTailsSprites = null;
        [SerializeField]
        GameObject _upperTape = null;
        [SerializeField]
        GameObject _lowerTapeParent = null;
        [SerializeField]
        RawImage _lowerTapeLeftImage = null;
        [SerializeField]
        RawImage _lowerTapeRightImage = null;
        [SerializeField]
        GameObject _glowEffect = null;

        [SerializeField]
        GameObject _coinTossResultHolder = null;
        [SerializeField]
        Texture2D[] _tossResultUpperTapeSprite = null;
        [SerializeField]
        Texture2D[] _tossResultLowerTapeSprite = null;
        [SerializeField]
        AnimationCurve _movementCurve = null;

        [SerializeField]
        Text _resultOutputText = null;
        [SerializeField]
        Texture2D[] _resultPanelTapeSprite = null;
        [SerializeField]
        Texture2D[] _resultPanelGameSprite = null;
        [SerializeField]
        GameObject _resultTapeImage = null;
        [SerializeField]
        GameObject _resultGameImage = null;

        [SerializeField]
        Text _timerCoinSide = null;
        [SerializeField]
        Text _timerGameSide = null;
        [SerializeField]
        GameObject _waitingBg = null;
        [SerializeField]
        Text _waitingText = null;

        [SerializeField]
        GameObject _teamRoleTimer = null;
        [SerializeField]
        GameObject _coinSideTimer = null;

        /// <summary>
        /// One wait object serves every frame of StartCoinSpin, so each spin frame stays on screen
        /// for at least 0.05 s.
        /// </summary>
        WaitForSeconds _spinDelay = new WaitForSeconds(0.05f);

        bool _isHead;
        bool _isHeadChosen;
        bool _wonCoinToss;
        bool _wonCoinChoosing;

        int _rivalTeamId;

        /// <summary>
        /// Countdown started by ShowPanel, kept so that hiding a panel can stop it.
        /// </summary>
        Coroutine _timerCoroutine;

        /// <summary>
        /// The head or tail button that is moved under _coinTossResultHolder and animated as the
        /// tossed coin.
        /// </summary>
        GameObject _spinningButton;
        Sprite[] _headStart;
        Sprite[] _tailStart;
        Sprite[] _repeatingSprites;
        Sprite[] _headEnd;
        Sprite[] _tailEnd;

        /// <summary>
        /// Asset numbers of the looping mid-air frames; 16 appears twice, so one round shows 16,
        /// 17, 16, 18.
        /// </summary>
        int[] _repeatingSpritesIndex = new [] { 16, 17, 16, 18 };

        bool _coinClicked;

        public bool IsAnimating { get; private set; }

        /// <summary>
        /// Checked by StartCoinSpin at the end of each mid-air round; while it is false the coin
        /// keeps spinning in the middle phase.
        /// </summary>
        public bool CanFinishCoinSpin { get; set; }

        public override void StartScene(Action callback)
        {
            // Fades the background panel to 0.51 opacity over 0.1 s and runs callback after that.
            ParentState.UiAnimator.FadeObject(_fadingPanel, cAnimationTime, cBackgroundTransparency, callback);
        }

        public override void OnStart()
        {
            base.OnStart();

            // The canvas scale is the larger of the height and width ratios to the reference size,
            // so the axis that grew more sets the scale: a 3840x2160 screen against a 1920x1080
            // reference gives 2.
            var heightScale = Screen.height / ParentState.ReferenceScreenSize.y;
            var widthScale = Screen.width / ParentState.ReferenceScreenSize.x;
            var scale = Mathf.Max(heightScale, widthScale);
            _canvasScaler.scaleFactor = scale;

            // Cleared so ChooseCoinSideCallback treats the coin as not yet clicked locally.
            _coinClicked = false;
        }

        public void ChooseCoinSide(bool head)
        {
            // Stored for ProcessCoinSideChoose and SetCoinChooserButtons, which work out the
            // landed side and the coin to animate from it.
            _isHeadChosen = head;
            ParentState.SoundController.PlayChooseCoinSide();
            // Both sides are locked at once so a second tap cannot send another choice to
            // ParentState.
            DisableButtonInput(_headButton);
            DisableButtonInput(_tailButton);
            ParentState.OnCoinSideClicked(head);
        }

        public void ChooseTeamRole(bool batting)
        {
            ParentState.SoundController.PlayButtonClickSound();
            // Both roles are locked before the choice is forwarded, so only one role click reaches
            // ParentState.
            DisableButtonInput(_battingButton);
            DisableButtonInput(_bowlingButton);
            ParentState.OnTeamRoleClicked(batting);
        }

        public IEnumerator LoadCoinSprites()
        {
            // Frame counts are 16 start frames per side, 4 mid-air frames, 21 head-landing frames
            // and 12 tail-landing frames; StartCoinSpin plays them in that order.
            _headStart = new Sprite[16];
            _tailStart = new Sprite[16];
            _repeatingSprites = new Sprite[4];
            _headEnd = new Sprite[21];
            _tailEnd = new Sprite[12];

            // Each load finishes before the next one starts. Head start frames are Coins_0000 to
            // Coins_0015, head landing frames are Coins_0019 to Coins_0039, and tail landing
            // frames are Coins_0019 to Coins_0030, all from the head bundle.
            yield return StartCoroutine(LoadSpriteArray(0, "Coins_{0}", "texture/coin/head", _headStart));
            yield return StartCoroutine(LoadSpriteArray(19, "Coins_{0}", "texture/coin/head", _headEnd));
            yield return StartCoroutine(LoadSpriteArray(19, "Coins_{0}", "texture/coin/head", _tailEnd));

            // The first 11 tail start frames come from the tail bundle as Coins2_0000 to
            // Coins2_0010. The last 5 (slots 11 to 15) load head frames Coins_0011 to Coins_0015,
            // so both start sequences end on the same five frames.
            for (int i = 0; i < _tailStart.Length - 5; i++)
            {
                var index = i;
                var assetName = string.Format("Coins2_{0}", index.ToString(cDigitFormat));
                var loadOperation = ParentState.ResourcesManager.LoadOperation<Texture2D>();
                yield return StartCoroutine(loadOperation.GetAsset("texture/coin/tail", assetName));
                OnSpriteLoaded(loadOperation.LoadedAsset, index, _tailStart);
            }

            for (int i = _tailStart.Length - 5; i < _tailStart.Length; i++)
            {
                var index = i;
                var assetName = string.Format("Coins_{0}", index.ToString(cDigitFormat));
                var loadOperation = ParentState.ResourcesManager.LoadOperation<Texture2D>();
                yield return StartCoroutine(loadOperation.GetAsset("texture/coin/head", assetName));
                OnSpriteLoaded(loadOperation.LoadedAsset, index, _tailStart);
            }

            // Mid-air frames are looked up through _repeatingSpritesIndex, so slot i holds asset
            // number _repeatingSpritesIndex[i].
            for (int i = 0; i < _repeatingSprites.Length; i++)
            {
                var index = i;
                var assetName = string.Format("Coins_{0}", _repeatingSpritesIndex[index].ToString(cDigitFormat));
                var loadOperation = ParentState.ResourcesManager.LoadOperation<Texture2D>();
                yield return StartCoroutine(loadOperation.GetAsset("texture/coin/head", assetName));
                OnSpriteLoaded(loadOperation.LoadedAsset, index, _repeatingSprites);
            }

        }

        IEnumerator ProcessCoinSpin(GameObject obj, int startSprite, int endSprite, Action callback)
        {
            ParentState.SoundController.PlayCoinToss();
            var coin = obj.GetComponent<Image>();
            var waitTime = new WaitForSeconds(cCoinAnimationWaitTime);

            var start = (float)startSprite;
            var coinTransform = obj.GetComponent<RectTransform>();
            var startPos = coinTransform.anchoredPosition;
            // ProcessCoinSpin uses the serialized sprite arrays, not the frames loaded by
            // LoadCoinSprites, and _isHead picks which set.
            var cointSprites = _isHead ? _coinHeadSprites : _coinTailsSprites;
            while (startSprite <= endSprite)
            {
                // Progress runs from 0 to 1 across the frames: with start 0 and end 40 it steps by
                // 0.025. The curve value times 10 lifts the coin above its starting y.
                var time = (startSprite - start) / (endSprite - start);
                var lerpData = _movementCurve.Evaluate(time);

                var targetPosition = coinTransform.anchoredPosition;
                targetPosition.y = startPos.y + lerpData * 10;
                coinTransform.anchoredPosition = targetPosition;

                // The frame index wraps with modulo, so an end frame beyond the array length keeps
                // cycling through the array.
                var index = startSprite % cointSprites.Length;
                coin.sprite = cointSprites[index];

                ++startSprite;
                yield return waitTime;
            }

            if (_wonCoinToss)
            {
                ParentState.SoundController.PlayWinToss();
            }
            else
            {
                ParentState.SoundController.PlayLoseToss();
            }

            // The tapes scale in and the upper tape fades to full opacity, both over 0.1 s, while
            // the glow starts turning.
            ParentState.UiAnimator.ScaleObjectGroup(cAnimationTime, 0, true, _upperTape, _lowerTapeParent);
            ParentState.UiAnimator.FadeObject(_upperTape, cAnimationTime, 1, null);

            // The glow turns 1 degree per step and the timer adds 0.02 per step, so it runs 150
            // steps, about 150 degrees. Each wait lasts at least 0.02 s, so the real time is at
            // least 3 s.
            var timer = 0f;
            var rotationStep = Quaternion.Euler(new Vector3(0, 0, 1));
            while (timer < cGlowRollTime)
            {
                _glowEffect.transform.rotation *= rotationStep;
                timer += cCoinAnimationWaitTime;
                yield return waitTime;
            }

            // After the glow, the whole result holder scales out and callback runs; from
            // ProcessCoinSideChoose that callback is ProcessTossResult.
            ParentState.UiAnimator.ScaleObject(_coinTossResultHolder, cAnimationTime, false, false, callback);
        }

        void ProcessTossResult()
        {
            // Only the toss winner gets the team role panel. It is shown with default(DateTime),
            // so its countdown ends at once and leaves the timer text as it was.
            if (_wonCoinToss)
            {
                _chooseStrategyType = true;
                ShowPanel(true, false, default(DateTime));
            }
            else
            {
                _chooseStrategyType = false;
            }
        }

        void ShowResultPanel(bool show, Action callback)
        {
            ParentState.UiAnimator.ScaleObject(_resultPanel, cAnimationTime, show, true, callback);
        }

        static IEnumerator ProcessTimer(Text text, DateTime date)
        {
            // Writes the remaining time every frame until the end date passes; a date already past
            // writes nothing. Minutes ignore whole hours, so 1 h 2 min 5 s shows "02  05".
            var timer = date - DateTime.UtcNow;
            while (timer.TotalSeconds > 0)
            {
                text.text = string.Format(cCoinTimerFormat, timer.Minutes, timer.Seconds);
                timer = date - DateTime.UtcNow;
                yield return null;
            }
        }

        public void ShowPanel(bool show, bool coinSidePanel, DateTime timerEndDate, Action callback = null)
        {
            // Showing starts a countdown on that panel's own timer text. Hiding stops the most
            // recently started countdown, and the text keeps its last value.
            if (show)
            {
                var pers = coinSidePanel ? _timerCoinSide : _timerGameSide;
                _timerCoroutine = StartCoroutine(ProcessTimer(pers, timerEndDate));
            }
            else
            {
                if (_timerCoroutine != null)
                {
                    StopCoroutine(_timerCoroutine);
                }
            }

            // Shown panels move to y 1 and hidden ones to cUpperOutOfScreenPos (2), both at x 0.5.
            var panelPosY = show ? 1 : cUpperOutOfScreenPos;
            var panel = coinSidePanel ? _coinSidePanel : _teamRolePanel;
            var holders = new[]
            {
                coinSidePanel ? _headHolder : _battingHolder,
                coinSidePanel ? _tailHolder : _bowlingHolder
            };
            var buttons = new[]
            {
                coinSidePanel ? _headButton : _battingButton,
                coinSidePanel ? _tailButton : _bowlingButton
            };

            // On show, once the panel arrives the two holders scale and fade in, then the two
            // buttons fade in, and only then does callback run. On hide, callback runs as soon as
            // the move ends.
            Action<Action> holderAnimation = delegate (Action c)
            {
                ParentState.UiAnimator.ScaleObjectGroup(cAnimationTime, 0, true, holders);
                ParentState.UiAnimator.FadeObjectGroup(cAnimationTime, 0, 1, delegate
                {
                    ParentState.UiAnimator.FadeObjectGroup(cAnimationTime, 0, 1, c, buttons);
                }, holders);
            };

            ParentState.UiAnimator.MoveObject(panel, cAnimationTime, cPanelPositionX, panelPosY, delegate
            {
                if (show)
                {
                    holderAnimation(callback);
                }
                else if (callback != null)
                {
                    callback();
                }
            });
        }

        public void ShowWaitingPanel(bool show, Action callback = null)
        {
            ShowWaitingPanel(show, string.Empty, callback);
        }

        public void ShowWaitingPanel(bool show, string text, Action callback = null)
        {
            // Hiding keeps the old text, so the label does not change while the panel scales out.
            _waitingText.text = show ? text : _waitingText.text;
            ParentState.UiAnimator.ScaleObject(_waitingBg, cAnimationTime, show, true, callback);
        }

        IEnumerator SceneFinisher()
        {
            yield return new WaitForSeconds(cScenePreloadingTime);
        }

        void StartScene()
        {
            _teamRoleTimer.SetActive(true);
            _coinSideTimer.SetActive(true);

            // Multi-touch stays off for the scene and is turned back on in EndScene.
            Input.multiTouchEnabled = false;
        }

        void EndScene(Action callback)
        {
            Input.multiTouchEnabled = true;

            ShowResultPanel(false, callback);
        }

        void ChooseCoinSideCallback(JSONNode node)
        {
            DisableButtonInput(_headButton);
            DisableButtonInput(_tailButton);

            // When the local click flag is not set, the coin to spin is picked here from
            // _isHeadChosen and the coin side panel is hidden.
            if (!_coinClicked)
            {
                SetCoinChooserButtons();
            }
            _coinClicked = false;

            // When _wonCoinChoosing is false, the coin is placed in the result holder again at
            // unit scale and its alpha is set to 1.
            if (!_wonCoinChoosing)
            {
                _spinningButton.transform.SetParent(_coinTossResultHolder.transform);
                var index = _coinTossResultHolder.transform.childCount - 2;
                _spinningButton.transform.SetSiblingIndex(index);
                var image = _spinningButton.GetComponent<Image>();
                _spinningButton.transform.localScale = Vector3.one;
                var color = image.color;
                color.a = 1;
                image.color = color;
            }

            // A null node still leaves the coin placed in the holder, but no animation starts.
            if (node == null)
            {
                return;
            }

            // The waiting panel hides first, then the coin moves to the centre (0.5, 0.5), and
            // only then is the result processed.
            ShowWaitingPanel(false, delegate
            {
                ParentState.UiAnimator.MoveObject(_spinningButton, cAnimationTime, cPanelPositionX, cPanelPositionX,
                    delegate
                    {
                        ProcessCoinSideChoose(node);
                    });
            });
        }

        void ProcessCoinSideChoose(JSONNode node)
        {
            int teamId;
            // The deserialized flag belongs to teamId and is flipped when teamId is not the user's
            // team, so _wonCoinToss ends up describing the user. Example: the user chose heads and
            // the node gives the rival's id with true. The user lost, the coin lands tails, loss
            // tapes (index 1) are set and the spin runs frames 0 to 30.
            ParentState.DeserializeCoinSideChooseResult(node, out _wonCoinToss, out teamId);

            var wonChoose = ParentState.DataController.UserInfo.TeamInfo.TeamId == teamId;
            _wonCoinToss = wonChoose ? _wonCoinToss : !_wonCoinToss;
            _isHead = _wonCoinToss ? _isHeadChosen : !_isHeadChosen;
            // Index 0 selects the win tapes and index 1 the loss tapes; landing on the chosen side
            // is the same as winning.
            var spriteIndex = _isHead == _isHeadChosen ? 0 : 1;
            var startSprite = 0;
            var endSprite = _isHead ? cHeadEnd : cTailEnd;

            var image = _upperTape.GetComponent<RawImage>();
            image.texture = _tossResultUpperTapeSprite[spriteIndex];
            _lowerTapeLeftImage.texture = _tossResultLowerTapeSprite[spriteIndex];
            _lowerTapeRightImage.texture = _tossResultLowerTapeSprite[spriteIndex];

            StartCoroutine(ProcessCoinSpin(_spinningButton, startSprite, endSprite, ProcessTossResult));
        }

        void DisableButtonInput(GameObject button)
        {
            var buttonComponent = button.GetComponent<Button>();
            buttonComponent.enabled = false;
        }

        void SetCoinChooserButtons()
        {
            _spinningButton = _isHeadChosen ? _headButton : _tailButton;
            // SetParent keeps world scale, so local scale is reset to one afterwards. Sibling
            // index childCount - 2 puts the coin just below the holder's previously last child: 4
            // children after reparenting give index 2.
            _spinningButton.transform.SetParent(_coinTossResultHolder.transform);
            var index = _coinTossResultHolder.transform.childCount - 2;
            _spinningButton.transform.SetSiblingIndex(index);
            _spinningButton.transform.localScale = Vector3.one;

            ShowPanel(false, true, default(DateTime));
        }

        /// <summary>
        /// startWithHead picks the coin shown and its start frames, and finishWithHead picks the
        /// landing frames; the two are independent.
        /// </summary>
        public void MoveCoinForToss(bool startWithHead, bool finishWithHead, Action callback)
        {
            _spinningButton = startWithHead ? _headButton : _tailButton;
            _spinningButton.transform.SetParent(_coinTossResultHolder.transform);
            var index = _coinTossResultHolder.transform.childCount - 2;
            _spinningButton.transform.SetSiblingIndex(index);
            _spinningButton.transform.localScale = Vector3.one;

            ParentState.UiAnimator.MoveObject(_spinningButton, cAnimationTime, cPanelPositionX, cPanelPositionX, () => StartCoroutine(StartCoinSpin(startWithHead, finishWithHead, callback)));
        }

        IEnumerator StartCoinSpin(bool startWithHead, bool finishWithHead, Action callback)
        {
            ParentState.SoundController.PlayCoinToss();
            var img = _spinningButton.GetComponent<Image>();
            var startSprites = startWithHead ? _headStart : _tailStart;
            var endSprites = finishWithHead ? _headEnd : _tailEnd;

            for (int i = 0; i < startSprites.Length; i++)
            {
                img.sprite = startSprites[i];
                yield return _spinDelay;
            }

            for (int i = 0; i < _repeatingSprites.Length; i++)
            {
                img.sprite = _repeatingSprites[i];
                yield return _spinDelay;
                // On the last mid-air frame, i is reset to 0 unless CanFinishCoinSpin is true. The
                // loop's increment then makes the next index 1, so later rounds show slots 1 to 3.
                // The loop ends only at the end of a round after the flag is set.
                i = (i == _repeatingSprites.Length - 1) ? (CanFinishCoinSpin ? i : 0) : i;
            }

            for (int i = 0; i < endSprites.Length; i++)
            {
                img.sprite = endSprites[i];
                yield return _spinDelay;
            }

            // Runs after the last landing frame has been on screen for one delay.
            callback();
        }

        public void ShowTossResult(bool show, bool won, Action callback)
        {
            // Tape textures use index 0 for a win and 1 for a loss, and callback goes to the tape
            // scale animation. Hiding scales out the whole result holder instead.
            if (show)
            {
                var index = won ? 0 : 1;
                var image = _upperTape.GetComponent<RawImage>();
                image.texture = _tossResultUpperTapeSprite[index];

                _lowerTapeLeftImage.texture = _tossResultLowerTapeSprite[index];
                _lowerTapeRightImage.texture = _tossResultLowerTapeSprite[index];

                ParentState.UiAnimator.ScaleObjectGroup(cAnimationTime, 0, true, callback, _upperTape, _lowerTapeParent);
                ParentState.UiAnimator.FadeObject(_upperTape, cAnimationTime, 1, null);
            }
            else
            {
                ParentState.UiAnimator.ScaleObject(_coinTossResultHolder, cAnimationTime, false, false, callback);
            }
        }

        public void ShowTeamRoleResult(bool show, bool isBatting, Action callback)
        {
            if (show)
            {
                // Index 0 is batting and 1 is bowling for both result textures. The text changes
                // only when showing, but the panel scales in or out in both cases.
                var index = isBatting ? 0 : 1;
                var resultCoinImage = _resultGameImage.GetComponent<RawImage>();
                var resultTapeImage = _resultTapeImage.GetComponent<RawImage>();
                resultCoinImage.texture = _resultPanelGameSprite[index];
                resultTapeImage.texture = _resultPanelTapeSprite[index];

                _resultOutputText.text = isBatting ? cBattingTeam : cBowlingTeam;
            }
            ParentState.UiAnimator.ScaleObject(_resultPanel, cAnimationTime, show, false, callback);
        }

        /// <summary>
        /// Loads one frame per array slot, naming each frame from startIndex upward: start 19 with
        /// 21 slots loads Coins_0019 to Coins_0039. Each load completes before the next one starts.
        /// </summary>
        IEnumerator LoadSpriteArray(int startIndex, string assetFormatName, string bundleName, Sprite[] spriteArray)
        {
            for (int i = 0; i < spriteArray.Length; i++)
            {
                var index = i;
                var assetName = string.Format(assetFormatName, startIndex.ToString(cDigitFormat));
                var loadOperation = ParentState.ResourcesManager.LoadOperation<Texture2D>();
                yield return StartCoroutine(loadOperation.GetAsset(bundleName, assetName));
                OnSpriteLoaded(loadOperation.LoadedAsset, index, spriteArray);
                ++startIndex;
            }
        }

        void OnSpriteLoaded(Texture2D texture, int index, Sprite[] spriteArray)
        {
            // The sprite covers the whole texture with a centred pivot and 100 pixels per unit,
            // and it is stored in the slot it was requested for.
            Vector2 spritePivot = new Vector2(0.5f, 0.5f);
            Rect rect = new Rect(0,0, texture.width, texture.height);
            Sprite sprite = Sprite.Create(texture, rect, spritePivot, 100);

            spriteArray [index] = sprite;
        }
    }
}
