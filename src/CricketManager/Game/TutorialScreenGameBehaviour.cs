/*
 * Runs a scripted cricket tutorial as one coroutine, TrainingTutorial, which plays three canned
 * throw sequences and, between them, walks the player through changing tactics and swapping the
 * batting order. Each stage waits by polling a bool flag once per frame. Button handlers set those
 * flags, either directly or through the _onNextClicked and _onPlayClicked delegates, which each
 * stage reassigns before it waits. ProcessMatch steps through the gameplay's throw states by
 * passing itself as the completion callback, then runs _gamePlayed to release the waiting stage.
 * All animation goes through the parent state's animation controller, and ShowButton,
 * ShowArrowAndCloud and ShowArrow chain callbacks so that elements appear and disappear in a fixed
 * order.
 */
namespace CricketManager.Game
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Behavior of handling player's tactics
    /// </summary>
    public class TutorialScreenGameBehaviour : CricketSceneBehaviour {
        private const string cNameButton = "CHANGE TACTIC";
        /// <summary>
        /// cTopPosition and cBottomPosition are the y targets used by ShowUiElements and ShowPanel;
        /// cFadeAmount is the alpha the fade panel reaches behind the skip dialog.
        /// </summary>
        private const float cMovementTime = 0.5f, cDelayTime = 0.1f, cAnimationTime = 0.3f,
            cTopPosition = 0.88f, cBottomPosition = 0.8f, cFadeAmount = 0.3f;

        [SerializeField]
        private GameObject[] _scrollElements, _arrowButtons, _toggles;
        [SerializeField]
        private Text[] _texts;
        [SerializeField]
        private Transform _upperSwitchingElement, _bottomSwitchingElement;
        [SerializeField]
        private Button _upperButton, _bottomButton;
        [SerializeField]
        private Text _upperText, _bottomText;
        [SerializeField]
        private CanvasGroup _battingOrderGroup;
        [SerializeField]
        private GameObject _rightPanel;
        [SerializeField]
        private CanvasGroup _playerInfo, _fieldInfo;
        [SerializeField]
        private Image _playerImage;
        [SerializeField]
        private Text[] _stats;
        [SerializeField]
        private GameObject[] _skills;
        [SerializeField]
        private Transform[] _tacticPositionsOne, _tacticPositionsTwo;
        [SerializeField]
        private Transform[] _redDots;
        [SerializeField]
        private Text[] _positionNames;
        [SerializeField]
        private GameObject _uiElementArrow, _cloudStrategy, _cloudBatsmen, _playArrow, _lestGoCloud,
            _continueTrainingCloud, _skipButton, _nextButton, _nextArrow, _batsmanInStrongCloud,
            _letsChooseBatsmanCloud, _playButton;
        [SerializeField]
        private Text _playerName;
        [SerializeField]
        private GameObject _perfectPanel, _skipPanel;
        [SerializeField]
        private SpriteLoopAnimator _effect, _effect2, _effect3;
        [SerializeField]
        private Sprite[] _fxSprites;
        /// <summary>
        /// Assigned in OnSceneEnabled; every handler and helper reads it, so none may run before
        /// the scene is enabled.
        /// </summary>
        private TutorialScreenGameState _parentSubState;
        /// <summary>
        /// Index of the next throw state for ProcessMatch; it must be reset to 0 before each new
        /// sequence is started.
        /// </summary>
        private int _currentStateIndex;
        /// <summary>
        /// Holds only the most recently started arrow loop, so each arrow show must be followed by
        /// a hide before the next show, or the earlier loop keeps running.
        /// </summary>
        private Coroutine _arrowCoroutine;
        [SerializeField]
        private GameObject _fadePanel;
        /// <summary>
        /// Stage gates awaited in order by TrainingTutorial; nothing in this class clears them once
        /// they are set.
        /// </summary>
        private bool _boundary4Played, _changeTacticsClicked, _newTacticsClicked, _playAfterTacticsClicked, _caughtPlayed,
            _chooseBatsmanClicked, _batsmanMoved, _playAfterBatsmanClicked, _boundary6Played;
        /// <summary>
        /// Per-stage hooks: the two click delegates are reassigned by each stage, and ProcessMatch
        /// invokes _gamePlayed when a throw sequence ends.
        /// </summary>
        private Action _onPlayClicked, _onNextClicked, _gamePlayed;
        private readonly string[] _names = new string[]{ "D. Singh", "R. Lamar", "C. Oliver", "L. Waters" };

        public void OnSwapBatsmanClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            // Releases the TrainingTutorial stage waiting after the batsmen list is shown.
            _batsmanMoved = true;
        }

        public void OnStrategyClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            // Moves the red dots to the second tactic layout before releasing the stage that waits
            // on _newTacticsClicked.
            SetStrategyPoints(_tacticPositionsTwo);
            _newTacticsClicked = true;
        }

        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();

            _parentSubState = GetParentState<TutorialScreenGameState>();
        }

        /// <summary>
        /// Handler for clicking Next button
        /// </summary>
        public void OnNextButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            if (_onNextClicked != null)
                _onNextClicked();
        }

        /// <summary>
        /// Handler for clicking play button
        /// </summary>
        public void OnPlayButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            if (_onPlayClicked != null)
                _onPlayClicked();
        }

        /// <summary>
        /// Handler for clicking skip button
        /// </summary>
        /// <param name="show"> Flag to show skipping panel or not </param>
        public void OnSkipClicked(bool show)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            _fadePanel.SetActive(true);
            // The panel is activated first so that the fade is visible; on hide it fades to alpha
            // 0 and is deactivated only in the completion callback, so it stays visible until the
            // fade ends.
            _parentSubState.UiAnimationControllerV2.FadeObject(_fadePanel, cAnimationTime, show ? cFadeAmount : 0, () => _fadePanel.SetActive(show));
            _parentSubState.UiAnimationControllerV2.ScaleObject(_skipPanel, cAnimationTime, show);
        }

        /// <summary>
        /// Handler for skipping scene
        /// </summary>
        public void SkipTutorial()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            _parentSubState.SplashScreen.ShowLevelSplashScreen(
                () => _parentSubState.SubSceneSwitcher.ParentStateSwitcher.SetState<SplashScreenState>());
            // Marks the tutorial as finished, so the same state is saved whether the player skips
            // or completes it.
            _parentSubState.UserGameDataController.User.SaveTutorialState(ETutorialState.boot);
        }

        /// <summary>
        /// Handler for clicking next button
        /// </summary>
        public void OnNextClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            _parentSubState.UserGameDataController.User.SaveTutorialState(ETutorialState.boot);
            // Unlike SkipTutorial, this saves first and fades the screen out before showing the
            // splash screen.
            _parentSubState.StartFadeScreen(false, () => _parentSubState.SplashScreen.ShowLevelSplashScreen(
                () => _parentSubState.SubSceneSwitcher.ParentStateSwitcher.SetState<SplashScreenState>()));
        }

        /// <summary>
        /// Reset the state
        /// </summary>
        protected override void ResetSceneState()
        {
            base.ResetSceneState();
            // Starting layout: tactic toggles visible and batting-order arrow buttons hidden; the
            // caught stage later swaps the two.
            SetTogglesState(true);
            SetButtonsState(false);
        }

        protected override void ProcessSceneStart(Action callback)
        {
            base.ProcessSceneStart(callback);
            // Replaces the shared throw result with fresh, empty sub-results so that the canned
            // throws start from a clean record.
            _parentSubState.UserGameDataController.ThrowBallResult = new ThrowBallResult { BattingResult = new BattingResult(), BowlingThrowResult = new BowlingResult(), CommonResult = new CommonResults(), FieldingResult = new FieldingResult() };
            _parentSubState.UiAnimationControllerV2.SetObjectViewportPos(_battingOrderGroup.gameObject, .455f, cTopPosition);
            _fieldInfo.alpha = 1;
            _playerInfo.alpha = 0;
            _currentStateIndex = 0;
            // The coroutine starts before the fade-in; its first step hides the level splash
            // screen.
            StartCoroutine(TrainingTutorial());
            _parentSubState.StartFadeScreen(true);
        }

        /// <summary>
        /// Shows the next button
        /// </summary>
        /// <param name="cloud"> Target cloud </param>
        /// <param name="show"> Flag to show next button or not </param>
        private void ShowNextButton(GameObject cloud, bool show, string text = "", Action callback = null)
        {
            // The label is written only when showing, so hiding leaves the previous text in place
            // while the button shrinks.
            if (show)
                _nextButton.GetComponentInChildren<Text>().text = text;
            ShowButton(_nextButton, _nextArrow, cloud, show, 0, cDelayTime, callback);
        }

        /// <summary>
        /// Shows the arrow
        /// </summary>
        /// <param name="arrow"> Target arrow </param>
        /// <param name="show"> Flag to show arrow or not </param>
        /// <param name="x"> Arrow's x offset </param>
        /// <param name="y"> Arrow's y offset </param>
        private void ShowArrow(GameObject arrow, bool show, float x, float y, Action callback = null)
        {
            if (show)
            {
                // The loop starts before the fade-in completes, so the arrow is already bobbing
                // while it appears.
                _arrowCoroutine = StartCoroutine(LoopArrow(arrow, x, y));
                _parentSubState.UiAnimationControllerV2.FadeObject(arrow, cAnimationTime, 1, callback);
            }
            else
                _parentSubState.UiAnimationControllerV2.FadeObject(arrow, cAnimationTime, 0, () =>
                    {
                        // The loop stops only after the fade to 0, so the arrow keeps moving until
                        // it is invisible.
                        StopCoroutine(_arrowCoroutine);
                        if (callback != null)
                            callback();
                    });
        }

        /// <summary>
        /// Shows the arrow and the cloud
        /// </summary>
        /// <param name="arrow"> Target arrow </param>
        /// <param name="cloud"> Target cloud </param>
        /// <param name="show"> Flag to show arrow and clouds or not </param>
        /// <param name="x"> Arrow's x offset </param>
        /// <param name="y"> Arrow's y offset </param>
        private void ShowArrowAndCloud(GameObject arrow, GameObject cloud, bool show, float x, float y, Action callback = null)
        {
            ShowCloud(cloud, show);
            ShowArrow(arrow, show, x, y, callback);
        }

        /// <summary>
        /// Shows the button
        /// </summary>
        /// <param name="button"> Target button </param>
        /// <param name="arrow"> Target arrow </param>
        /// <param name="cloud"> Target cloud </param>
        /// <param name="show"> Flag to show button or not </param>
        /// <param name="x"> Arrow's x offset </param>
        /// <param name="y"> Arrow's y offset </param>
        private void ShowButton(GameObject button, GameObject arrow, GameObject cloud, bool show, float x, float y, Action callback = null)
        {
            // Interactivity changes at once rather than after the animation, so a button that is
            // hiding cannot be clicked again.
            button.GetComponent<Button>().interactable = show;
            // Showing grows the button first and then brings in the arrow and cloud; hiding runs
            // the reverse order, and the caller's callback fires only after the last animation.
            if (show)
                _parentSubState.UiAnimationControllerV2.ScaleObject(button, cAnimationTime, show, callback: () => ShowArrowAndCloud(arrow, cloud, show, x, y, callback));
            else
                ShowArrowAndCloud(arrow, cloud, show, x, y, () => _parentSubState.UiAnimationControllerV2.ScaleObject(button, cAnimationTime, show, callback: callback));
        }

        /// <summary>
        /// Shows the cloud
        /// </summary>
        /// <param name="cloud"> Target cloud </param>
        /// <param name="show"> Flag to show object or not </param>
        private void ShowCloud(GameObject cloud, bool show)
        {
            _parentSubState.UiAnimationControllerV2.ScaleObject(cloud, cAnimationTime, show);
        }

        /// <summary>
        /// Tutorial for training mode
        /// </summary>
        /// <returns> A handler </returns>
        private IEnumerator TrainingTutorial()
        {
            _parentSubState.SplashScreen.HideLevelSplashScreen();
            _parentSubState.GamePlay.SetThrowStates(ESpecialMoments.Boundary4, false);
            // ProcessMatch calls this once every throw state has been played, which ends the wait
            // below.
            _gamePlayed = () => _boundary4Played = true;
            ProcessMatch();
            while (!_boundary4Played)
                yield return null;

            SetStrategyPoints(_tacticPositionsOne);
            ShowNextButton(_batsmanInStrongCloud, true, cNameButton);
            _onNextClicked = () => _changeTacticsClicked = true;
            // Polled once per frame; the Next button's delegate sets the flag.
            while (!_changeTacticsClicked)
                yield return null;

            ShowNextButton(_batsmanInStrongCloud, false, cNameButton, () =>
                    {
                        // Five scroll elements slide in at the top height; the arrow and the
                        // strategy cloud appear only after the group has arrived.
                        ShowUiElements(true, true, 5, () => ShowArrowAndCloud(_uiElementArrow, _cloudStrategy, true, .05f, 0f));
                        ShowPanel(true);
                        _parentSubState.UiAnimationControllerV2.ScaleObject(_playButton, cAnimationTime, true);
                        // The play button is shown but stays disabled until a new tactic is
                        // chosen, so the player must click the strategy first.
                        _playButton.GetComponent<Button>().interactable = false;
                    });

            while (!_newTacticsClicked)
                yield return null;

            // The strategy hint is removed first; only then is the play button enabled and pointed
            // at, with its own cloud.
            ShowArrowAndCloud(_uiElementArrow, _cloudStrategy, false, .05f, 0f, () =>
                ShowButton(_playButton, _playArrow, _lestGoCloud, true, 0f, cDelayTime));
            _onPlayClicked = () => _playAfterTacticsClicked = true;
            while (!_playAfterTacticsClicked)
                yield return null;

            ShowButton(_playButton, _playArrow, _lestGoCloud, false, 0f, cDelayTime, () =>
                    {
                        ShowUiElements(false, true, 5, () =>
                        {
                            // Rewinds the throw index so the caught sequence starts from its first
                            // throw state.
                            _currentStateIndex = 0;
                            _parentSubState.GamePlay.SetThrowStates(ESpecialMoments.Caught, false);
                            _gamePlayed = () => _caughtPlayed = true;
                            ProcessMatch();
                        });
                        ShowPanel(false);
                    });

            while (!_caughtPlayed)
                yield return null;

            // Sorting items for next scene
            Vector2 pos = _scrollElements[0].transform.localPosition;
            // Stacks the elements 255 units apart downward from the first one; for example,
            // element 2 lands at the first element's position plus (0, -510).
            for(int i = 0; i < _scrollElements.Length; i++)
                _scrollElements[i].transform.localPosition = pos + new Vector2(0, -255) * i;

            ShowNextButton(_letsChooseBatsmanCloud, true, "LIST OF BATSMEN");
            _onNextClicked = () => _chooseBatsmanClicked = true;
            // From this stage on, the arrow buttons that reorder batsmen replace the tactic
            // toggles.
            SetTogglesState(false);
            SetButtonsState(true);
            while (!_chooseBatsmanClicked)
                yield return null;

            SetPlayerInfo(_parentSubState.FirstAvatar, _names[0], new int[] { 13, 17, 10, 21 }, 4);
            _fieldInfo.alpha = 0;
            // The right panel switches from field details to the details of the first batsman.
            _playerInfo.alpha = 1;
            SetUiElementsNames(_names);
            ShowNextButton(_letsChooseBatsmanCloud, false, "LIST OF BATSMEN", () =>
            {
                _parentSubState.UiAnimationControllerV2.FadeUiElement(_battingOrderGroup, cAnimationTime, 1);
                // Four elements are used here at the lower height, and the batsmen cloud waits for
                // them to arrive.
                ShowUiElements(true, false, 4, () => ShowArrowAndCloud(_uiElementArrow, _cloudBatsmen, true, .05f, 0));
                ShowPanel(true);
                _parentSubState.UiAnimationControllerV2.ScaleObject(_playButton, cAnimationTime, true);
                _playButton.GetComponent<Button>().interactable = false;
            });

            // second bastman 
            while (!_batsmanMoved)
                yield return null;

            SetPlayerInfo(_parentSubState.SecondAvatar, _names[1], new int[] { 44, 37, 51, 50 }, 10);
            ShowArrowAndCloud(_uiElementArrow, _cloudBatsmen, false, .05f, 0);
            // Swapping the array entries keeps the hide at the end of this stage in step with the
            // new batting order.
            GameObject temp = _scrollElements[0];
            _scrollElements[0] = _scrollElements[1];
            _scrollElements[1] = temp;
            // Both positions are read before either move starts, so each element travels to the
            // other's original spot.
            Vector2 upperPos = _parentSubState.UiAnimationControllerV2.GetObjectPosition(_upperSwitchingElement.gameObject);
            Vector2 bottomPos = _parentSubState.UiAnimationControllerV2.GetObjectPosition(_bottomSwitchingElement.gameObject);
            _parentSubState.UiAnimationControllerV2.MoveObject(_upperSwitchingElement.gameObject, cAnimationTime, bottomPos.x, bottomPos.y);
            _parentSubState.UiAnimationControllerV2.MoveObject(_bottomSwitchingElement.gameObject, cAnimationTime, upperPos.x, upperPos.y, () =>
            {
                _bottomButton.interactable = false;
                _upperButton.interactable = true;
                // The element that moved down becomes number 2 and only its button stays active;
                // the one that moved up becomes number 1.
                _upperText.text = "2.";
                _bottomText.text = "1.";
                ShowButton(_playButton, _playArrow, _continueTrainingCloud, true, 0f, cDelayTime);
                _onPlayClicked = () => _playAfterBatsmanClicked = true;
            });

            while (!_playAfterBatsmanClicked)
                yield return null;

            ShowButton(_playButton, _playArrow, _continueTrainingCloud, false, 0f, cDelayTime, () =>
                    {
                        _parentSubState.UiAnimationControllerV2.FadeUiElement(_battingOrderGroup, cAnimationTime, 0);
                        ShowUiElements(false, false, 4, () =>
                        {
                            _currentStateIndex = 0;
                            _parentSubState.GamePlay.SetThrowStates(ESpecialMoments.Boundary6, false);
                            _gamePlayed = () => _boundary6Played = true;
                            ProcessMatch();
                        });
                        ShowPanel(false);
                    });

            while (!_boundary6Played)
                yield return null;

            // final
            _parentSubState.UiAnimationControllerV2.ScaleObject(_skipButton, cAnimationTime, false);
            // The three effects start 0.5 s apart, and the result panel appears with the second
            // one.
            _effect.StartAnimation(_fxSprites);
            yield return new WaitForSeconds(.5f);
            _effect2.StartAnimation(_fxSprites);
            _parentSubState.UiAnimationControllerV2.ScaleObject(_perfectPanel, cAnimationTime, true);
            yield return new WaitForSeconds(.5f);
            _effect3.StartAnimation(_fxSprites);
        }

        /// <summary>
        /// Looper for up-down arrow movement
        /// </summary>
        /// <param name="arrow"> Target arrow </param>
        /// <param name="x"> Arrow's x offset </param>
        /// <param name="y"> Arrow's y offset </param>
        /// <returns> A handler </returns>
        private IEnumerator LoopArrow(GameObject arrow, float x = 0, float y = 0)
        {
            // The base position is read once, so every cycle returns to the same spot; a cycle
            // moves out by (x, y) and back, each leg taking cMovementTime, for 1 s in total.
            Vector2 arrowPos = _parentSubState.UiAnimationControllerV2.GetObjectPosition(arrow);
            while (true)
            {
                _parentSubState.UiAnimationControllerV2.MoveObject(arrow, cMovementTime, arrowPos.x + x, arrowPos.y + y, () => _parentSubState.UiAnimationControllerV2.MoveObject(arrow, cMovementTime, arrowPos.x, arrowPos.y));
                // The wait matches the two legs of the motion, so a new cycle starts only after
                // the previous one has finished.
                yield return new WaitForSeconds(cMovementTime * 2);
            }
        }

        /// <summary>
        /// Processor for tutorial throws
        /// </summary>
        private void ProcessMatch()
        {
            // go back to Play 
            if (_currentStateIndex >= _parentSubState.GamePlay.ThrowStates.Count)
            {
                if (_gamePlayed != null)
                    _gamePlayed();
                _parentSubState.GamePlay.SetSubState(EPlayGameSubStates.tutorialEpoch, null, EStateTransitionType.FADE);
                return;
            }

            // Passing this method as the callback makes each finished throw state start the next
            // one.
            _parentSubState.GamePlay.SetSubState(_currentStateIndex, new Action(ProcessMatch), EStateTransitionType.INSTANT);
            _currentStateIndex++;
        }

        private void SetButtonsState(bool enable)
        {
            foreach (GameObject arrowButton in _arrowButtons)
                arrowButton.SetActive(enable);
        }

        private void SetTogglesState(bool enable)
        {
            foreach (GameObject toggle in _toggles)
                toggle.SetActive(enable);
        }

        private void SetStrategyPoints(Transform[] positions)
        {
            // _redDots and _positionNames must have at least as many entries as positions; each
            // position's object name becomes the label.
            for (int i = 0; i < positions.Length; i++)
            {
                _redDots[i].transform.position = positions[i].position;
                _positionNames[i].text = positions[i].name;
            }
        }

        private void SetUiElementsNames(string[] names)
        {
            for (int i = 0; i < names.Length; i++)
            {
                // _texts must have at least as many entries as names.
                _texts[i].text = names[i];
            }
        }

        /// <summary>
        /// Fill the PlayerInfo with needed data
        /// </summary>
        /// <param name="avatar"> New avatar for player </param>
        /// <param name="playerName"> New name </param>
        /// <param name="stats"> New stats values </param>
        private void SetPlayerInfo(Sprite avatar, string playerName, int[] stats, int skillCount)
        {
            _playerImage.sprite = avatar;
            _playerName.text = playerName;
            for (int i = 0; i < _stats.Length; i++)
                _stats[i].text = stats[i].ToString();
            for (int i = 0; i < _skills.Length; i++)
                _skills[i].SetActive(i < skillCount);
        }

        /// <summary>
        /// Shows the panel
        /// </summary>
        /// <param name="show"> Flag to show panel or not </param>
        /// <param name="callback"> On finish callback </param>
        private void ShowPanel(bool show, Action callback = null)
        {
            // Showing places the panel at x 2 and moves it to 0.5; hiding reverses the two, both
            // at the top height.
            float from = show ? 2f : .5f;
            float to = show ? .5f : 2f;
            _parentSubState.UiAnimationControllerV2.SetObjectViewportPos(_rightPanel, from, cTopPosition);
            _parentSubState.UiAnimationControllerV2.MoveObject(_rightPanel, cMovementTime, to, cTopPosition, callback);
        }

        /// <summary>
        /// Shows the scene
        /// </summary>
        /// <param name="show"> Flag to show scene or not </param>
        /// <param name="topPosition"> Flag to show ui elements on top position or bottom position </param>
        /// <param name="elementCount"> Amount of ui elements </param>
        /// <param name="callback"> On finish callback </param>
        private void ShowUiElements(bool show, bool topPosition = true, int elementCount = 0, Action callback = null)
        {
            List<GameObject> elements = new List<GameObject>();
            for (int i = 0; i < elementCount; i++)
                elements.Add(_scrollElements[i]);
            if (!show)
                elements.Reverse();

            float position = topPosition ? cTopPosition : cBottomPosition;
            _parentSubState.UiAnimationControllerV2.MoveObjectGroup(
                cMovementTime, cDelayTime, 0f, show ? position : -position, callback, elements.ToArray());
        }
    }
}
