/*
 * Runs the on-screen controls for replaying recorded cricket deliveries. Each throw plays as a
 * sequence of game-play sub-states, and a time slider advances across their summed durations. The
 * user can jump between sub-states with moment icons or the forward button. When the scene resets,
 * StartScene picks a path by game type: highlight mode shows one key moment and restores the saved
 * pause state and position after a settings visit, while match mode walks through the current
 * over's throws via SetupOver, EndOver and CheckOverState. ProcessMomentIconClick, SetState and
 * SetNextState share _stateIndex, and each sub-state's end callback starts the next one until the
 * last sub-state shows the batting result or ends the over.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace CricketManager.Game
{
	/// <summary>
	/// Class provide replay service. Attached to GUI, works with ReplayUIState.
	/// </summary>
	public class ReplayUIBehaviour : CricketSceneBehaviour
	{
		#region Constants

		private const float cAnimationTime = 0.1f;
		private const float cLongAnimationTime = 0.3f;
		private const float cAnimationDelay = 0.05f;
		private const float cHorizontalCenter = 0.5f;
		private const float cTimeSliderAnimationTime = 0.5f;
		private const float cOffScreenPosition = -1.0f;
		/// <summary>
		/// Indices into _panelPosition: left x, right x and shared y viewport coordinates used by
		/// MovePanels.
		/// </summary>
		private const int cLeftPosX = 0;
		private const int cRightPosX = 1;
		private const int cPosY = 2;
		private const float cCountdownTIme = 3.0f;
		/// <summary>
		/// Divisor for both displayed rates, so a figure of 9 runs shows as 1.50.
		/// </summary>
		private const int cBallsInOverCount = 6;
		/// <summary>
		/// Prefix for renamed icon objects; the icon index is appended, giving names like
		/// "SpecialMoment 0".
		/// </summary>
		private const string cSpecialMomentIconName = "SpecialMoment ";
		private const string cRunRateText = "Run rate";
		private const string cEconomyRateText = "Economy rate";
		private const string cRunRateTextFormat = "0.00";

		#endregion

		#region Fields

		[Header("Sprites")]
		[SerializeField]
		private Sprite _playSprite;

		[SerializeField]
		private Sprite _pauseSprite;

		#endregion

		#region Casheed references

		/// <summary>
		/// Resolved in OnSceneEnabled; almost every method dereferences it, so they depend on that
		/// call having run first.
		/// </summary>
		private ReplayUIState _parentSubState;

		[SerializeField]
		private CanvasScaler _canvasScaler;

		[SerializeField]
		private GameObject _fadingPanel;

		[SerializeField]
		private GameObject _inputLocker;

		[SerializeField]
		private GameObject _trainingImage;

		[SerializeField]
		private Slider _timeSlider;

		[SerializeField]
		private Image _playButton;

		[SerializeField]
		private Button _autoButton;

		[SerializeField]
		private Image _forwardButton;

		[SerializeField]
		private GameObject _bottomPanelKeyMoments;

		[SerializeField]
		private GameObject _bottomPanelBatsmanResult;

		[SerializeField]
		private GameObject _settingsButton;

		[SerializeField]
		private Text _timerText;

		[SerializeField]
		private GameObject _endGamePanel;

		[SerializeField]
		private Image _stopPlayback;

		/// <summary>
		/// One container per special-moment type; SetupMomentIcons searches it by type and uses
		/// entry 0 as the fallback.
		/// </summary>
		[SerializeField]
		private SpecialMomentUiContainer[] _specialMoment;

		/// <summary>
		/// Reusable icon pool: SetupMomentIcons deactivates all of them, then reactivates one per
		/// sprite of the current moment.
		/// </summary>
		[SerializeField]
		private GameObject[] _specialMomentIcons;

		[SerializeField]
		private AnimationCurve _specialMomentAnimationCurve;

		[Header("Batsman result panel")]
		[SerializeField]
		private Text _strikerName;

		[SerializeField]
		private Text _strikerRunsCount;

		[SerializeField]
		private Text _strikerBallFacedCount;

		[SerializeField]
		private Text _striker4sCount;

		[SerializeField]
		private Text _striker6sCount;

		[SerializeField]
		private Text _strikerRunRateCount;

		[Header("Top panel")]
		[SerializeField]
		private Text _teamName;

		[SerializeField]
		private Text _teamScores;

		[SerializeField]
		private Text _oversCount;

		[SerializeField]
		private Text _runRateText;

		[SerializeField]
		private Text _runRateCount;

		[Header("Match result panel")]
		[SerializeField]
		private Text _matchTeamName;

		[SerializeField]
		private Text _rivalTeamName;

		[Header("User status panel")]
		[SerializeField]
		private GameObject _statusPanel;

		[SerializeField]
		private GameObject _opponentLeftPanel;

		[SerializeField]
		private GameObject _statusPanelInfo;

		[SerializeField]
		private Text _teamOne;

		[SerializeField]
		private Text _teamTwo;

		[SerializeField]
		private SpriteSwitchToggle _teamOneStatus;

		[SerializeField]
		private SpriteSwitchToggle _teamTwoStatus;

		#endregion

		#region Fields

		/// <summary>
		/// Buttons that are shown, hidden and made interactable together; rebuilt on every
		/// OnSceneEnabled.
		/// </summary>
		private GameObject[] _sceneObjects;
		private bool _isSceneStarted;
		/// <summary>
		/// Duration of each throw sub-state, filled by StartMoment. Starting empty makes
		/// GetStatesDuration return 0 before any moment has begun.
		/// </summary>
		private float[] _specialMomentDurations = new float[0];
		private bool _startScene;
		private bool _firstRun;
		private int _currentPanelIndex;
		private GameObject[] _panels;
		private float[] _panelPosition;
		/// <summary>
		/// Maps a highlight button to an index into MatchMoments; OnHighlightClicked reads it with
		/// the dictionary indexer, so an unregistered button throws KeyNotFoundException.
		/// </summary>
		private Dictionary<GameObject, int> _highlightButtons;
		private int _lastHighlightIndex;
		/// <summary>
		/// Index of the sub-state now playing within GamePlay.ThrowStates; reset to 0 at the start
		/// of each throw.
		/// </summary>
		private int _stateIndex;
		/// <summary>
		/// Set once the last sub-state is reached; it switches the forward button to end playback
		/// and chooses which bottom panel is hidden.
		/// </summary>
		private bool _battingResultShowed;
		private bool _canUpdateSlider;
		private bool _isPause;
		private float _previousTimeScale;
		/// <summary>
		/// Index into _specialMoment of the container matching the current moment; SetState reads
		/// its ReplayIndex.
		/// </summary>
		private int _gameStateIndex;
		/// <summary>
		/// Index of the next throw to play in the over; SetupOver increments it after starting a
		/// throw.
		/// </summary>
		private int _currentThrow;
		/// <summary>
		/// Snapshot taken before opening settings; StartScene or SetupOverByOverMatch consumes it
		/// and sets it back to null.
		/// </summary>
		private GamePlayData _gamePlayData;
		private bool _isInningStart;
		/// <summary>
		/// Last non-zero time scale, stored in the settings snapshot so a paused game can resume at
		/// its former speed.
		/// </summary>
		private float _timeScaleToSave;
		/// <summary>
		/// Set by EndScene; it stops Update's timer refresh and blocks further sub-state changes in
		/// ProcessMomentIconClick.
		/// </summary>
		private bool _isSceneFinished;

		#endregion

		#region Properties

		/// <summary>
		/// UI mapping for each special moment.
		/// </summary>
		public SpecialMomentUiContainer[] SpecialMoment
		{
			get
			{
				return _specialMoment;
			}
		}

		#endregion

		#region Implementation of ICricketSceneBehaviour

		/// <summary>
		/// Called when user wants to finish the scene.
		/// </summary>
		/// <param name="callback">Method, called after scene is finished.</param>
		public override void FinishScene(Action callback)
		{
			base.FinishScene(callback);
			// Passing true makes the fading panel fade to half opacity once the buttons are
			// hidden, before the callback runs.
			EndScene(true, callback);
		}

		#endregion

		#region Implementation of ICricketSceneBehaviour

		/// <summary>
		/// Invokes when instance of this class is created. Scene started.
		/// </summary>
		public override void OnStart()
		{
			base.OnStart();
			// Only matters outside match mode: OnSceneEnabled sets _firstRun to true for matches
			// before checking it.
			_firstRun = false;
			_highlightButtons = new Dictionary<GameObject, int>();
			_isSceneStarted = true;
			_isInningStart = true;
		}

		public void Update()
		{
			// GetStatesDuration(_stateIndex + 1) is the total time up to the end of the current
			// sub-state. With durations {2, 3, 1} and _stateIndex 1 the limit is 5, so the slider
			// stops there until the next sub-state begins. Time.deltaTime is scaled, so the slider
			// holds still while the time scale is 0.
			if (_canUpdateSlider && GetStatesDuration(_stateIndex + 1) > _timeSlider.value)
			{
				_timeSlider.value += Time.deltaTime;
			}

			// Timer and status panel are refreshed only while a live match is waiting for both
			// sides to be ready for the next over.
			if (_isSceneFinished
				|| _parentSubState.UserGameDataController.Match.CurrentMatchData == null
				|| _parentSubState.UserGameDataController.Match.CurrentMatchData.IsBothUsersLeft
				|| _parentSubState.UserGameDataController.Match.CurrentMatchData.IsMatchFinished
				|| _parentSubState.UserGameDataController.Match.CurrentMatchData.IsReadyForNextOver)
			{
				return;
			}

			// Seconds left until SettingsTimerEnd, measured in UTC. Only a positive value updates
			// the label, and the cast truncates it, so 4.7 shows as "4 sec"; after expiry the
			// label keeps its last text.
			double timerSeconds =
				(_parentSubState.UserGameDataController.Match.CurrentMatchData.SettingsTimerEnd - DateTime.UtcNow).
				TotalSeconds;
			if (timerSeconds > 0)
			{
				_timerText.text =
					string.Format(
						"{0} sec",
						Convert.ToString(
							(int)(timerSeconds)));
			}

			CheckStatusPanel();
		}

		/// <summary>
		/// Writes only when a value differs from match data, keeping both ready toggles in step
		/// each frame. The info panel and the opponent-left panel are always set to opposite
		/// states.
		/// </summary>
		private void CheckStatusPanel()
		{
			if (_teamOneStatus.IsOn != _parentSubState.UserGameDataController.Match.CurrentMatchData.IsHostReadyToNextOver)
			{
				_teamOneStatus.IsOn = _parentSubState.UserGameDataController.Match.CurrentMatchData.IsHostReadyToNextOver;
			}

			if (_teamTwoStatus.IsOn != _parentSubState.UserGameDataController.Match.CurrentMatchData.IsGuestReadyToNextOver)
			{
				_teamTwoStatus.IsOn = _parentSubState.UserGameDataController.Match.CurrentMatchData.IsGuestReadyToNextOver;
			}

			if (_parentSubState.UserGameDataController.Match.CurrentMatchData.IsOpponentLeft
				!= _opponentLeftPanel.activeSelf)
			{
				_statusPanelInfo.SetActive(
					!_parentSubState.UserGameDataController.Match.CurrentMatchData.IsOpponentLeft);
				_opponentLeftPanel.SetActive(
					_parentSubState.UserGameDataController.Match.CurrentMatchData.IsOpponentLeft);
			}
		}

		/// <summary>
		/// Back button is clicked.
		/// </summary>
		public void OnBackButtonClicked()
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			ShowReplayPanel(false);
			EnableInputLock(true);
			// Exit from playback waits until EndScene has hidden the buttons and faded the panel;
			// the time scale below is restored to 1 at once, before those animations end.
			EndScene(
				true,
				() =>
				{
					_parentSubState.ExitPlaybackMode(false);
				});
			Time.timeScale = 1;
		}

		/// <summary>
		/// Settings button is clicked.
		/// </summary>
		public void OnSettingsButtonClicked()
		{
			// IsGameOnPause must be read before the time scale is forced to 0 on the next line, or
			// every snapshot would record a pause.
			_gamePlayData = new GamePlayData
			{
				CurrentStateIndex = _stateIndex,
				CurrentThrowIndex = _currentThrow,
				PreviousTimeScale = _timeScaleToSave,
				IsGameOnPause = Time.timeScale == 0.0f
			};
			Time.timeScale = 0.0f;
			EnableInputLock(true);
			_parentSubState.SoundController.PlayButtonClickSound();
			// With false, EndScene skips the fade and calls ProcessSettingsClick as soon as the
			// buttons are hidden.
			EndScene(false, _parentSubState.ProcessSettingsClick);
		}

		/// <summary>
		/// Play button is clicked.
		/// </summary>
		public void OnPlayButtonClicked()
		{
			_parentSubState.SoundController.PlayButtonClickSound();

			// Trace from normal play at scale 1: the first click pauses (scale 0, pause sprite)
			// and remembers 1. The second click resumes at 1 and stores 0 in _previousTimeScale,
			// which is not copied to _timeScaleToSave.
			var currentTimeScale = Time.timeScale;
			_isPause = !_isPause;
			Time.timeScale = !_isPause ? _previousTimeScale : 0.0f;
			_playButton.sprite = _isPause ? _pauseSprite : _playSprite;
			_previousTimeScale = currentTimeScale;
			if (_previousTimeScale != 0.0f)
			{
				_timeScaleToSave = _previousTimeScale;
			}
		}

		/// <summary>
		/// Forward button is clicked.
		/// </summary>
		public void OnForwardButtonClicked()
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			// After the batting result is up, forward ends the playback; before that it advances
			// one sub-state with an Order transition, which jumps the slider.
			if (_battingResultShowed)
			{
				OnEndPlaybackClicked();
			}
			else
			{
				SetNextState(EStateTransitionType.Order);
			}
		}

		/// <summary>
		/// Auto click.
		/// </summary>
		public void OnAutoResolveClicked()
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			Time.timeScale = 1;
			// Disabling the button keeps a second press from quitting the match again.
			_autoButton.interactable = false;
			_parentSubState.UserGameDataController.Match.QuitFromMatch(null, null);
		}

		/// <summary>
		/// Highlight is clicked.
		/// </summary>
		/// <param name="button">Button.</param>
		public void OnHighlightClicked(GameObject button)
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			_playButton.sprite = _playSprite;
			// Slider and state index are cleared before the new moment loads, so Update cannot
			// advance the slider from the previous moment's position.
			_timeSlider.value = 0.0f;
			_battingResultShowed = false;
			_stateIndex = 0;
			ShowGamePanel(
				false,
				() =>
					{
						// The moment is fetched only after the end-game panel has left the screen;
						// OnHighlightUpdated later hides the splash shown here.
						_lastHighlightIndex = _highlightButtons[button];

						_parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);

						_parentSubState.UserGameDataController.Match.GetMatchKeyMoment(
							_parentSubState.UserGameDataController.MatchMoments[_lastHighlightIndex].MomentId,
							moment =>
								{
									OnHighlightUpdated(moment.ThrowBallResult.MatchKeyMomentType);
								});
					});
		}

		/// <summary>
		/// Close panel is clicked.
		/// </summary>
		public void OnClosePanelClicked()
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			ShowGamePanel(
				false,
				() =>
					{
						// Brings back the icons, buttons and replay panel only after the end-game
						// panel has moved away.
						ShowMatchMomentIcons(true, null);
						ShowObjects(true, _sceneObjects, cAnimationDelay);
						ShowReplayPanel(true);
					});
		}

		/// <summary>
		/// Toggle is clicked.
		/// </summary>
		/// <param name="index">Toggle index.</param>
		public void OnToggleClicked(int index)
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			SwitchPanel(index);
		}

		/// <summary>
		/// Ends the playback.
		/// </summary>
		public void OnEndPlaybackClicked()
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			// EndMoment is started with no completion callback; the scene exit comes from
			// FinishHighlight below.
			Time.timeScale = 1;
			_canUpdateSlider = false;
			var callbackObjects = new object[] { null, EStateTransitionType.Order };
			_parentSubState.GamePlay.SetSubState(EPlayGameSubStates.EndMoment, callbackObjects);
			_parentSubState.UiAnimationControllerBase.FadeObject(_fadingPanel, cLongAnimationTime, 0.5f);
			FinishHighlight();
		}

		/// <summary>
		/// Finishes the highlight.
		/// </summary>
		public void FinishHighlight()
		{
			// Hides whichever bottom panel is on screen, the batting result or the moment icons.
			if (_battingResultShowed)
			{
				ShowBattingResult(false);
			}
			else
			{
				ShowMatchMomentIcons(false);
			}

			ShowObjects(false, _sceneObjects, cAnimationDelay);
			ShowReplayPanel(false);

			// When EndScene has already run, _isSceneFinished is true and this skips a second exit
			// from playback.
			if (!_isSceneFinished)
			{
				OnBackButtonClicked();
			}
		}

		public override void OnSceneEnabled()
		{
			base.OnSceneEnabled();
			_parentSubState = this.GetParentState<ReplayUIState>();

			// Cleared on each enable so Update and state changes work again after a return from
			// settings.
			_isSceneFinished = false;

			if (_parentSubState.GameType == EGameType.Match)
			{
				_firstRun = true;
			}

			_sceneObjects = new GameObject[]
			{
				_settingsButton,
				_playButton.gameObject,
				_forwardButton.gameObject,
				_stopPlayback.gameObject,
				_autoButton.gameObject,
			};

			// First enable in highlight mode locks input and waits for the parent state. Later
			// enables, such as a return from settings, show the buttons and replay panel at once
			// and reopen the batting result if it was showing outside an in-game highlight.
			if (!_firstRun)
			{
				EnableInputLock(true);
				StartCoroutine(SceneStarter());
				_firstRun = true;
			}
			else
			{
				if (_battingResultShowed && !_parentSubState.IsInGameHighlight)
				{
					ShowBattingResult(true);
				}

				ShowObjects(true, _sceneObjects, cAnimationDelay);
				ShowReplayPanel(true);
				EnableInputLock(false);
			}

			_playButton.sprite = _playSprite;
			_autoButton.interactable = true;
		}

		#endregion

		/// <summary>
		/// Releases the sprite references.
		/// </summary>
		public void Dispose()
		{
			// Clears every sprite reference; afterwards SpecialMoment returns null.
			foreach (var container in SpecialMoment)
			{
				for (var i = 0; i < container.SpecialMomentsSprites.Length; i++)
				{
					container.SpecialMomentsSprites[i] = null;
				}
			}

			_specialMoment = null;
			_playSprite = null;
			_pauseSprite = null;
			_forwardButton.sprite = null;
			_autoButton.image.sprite = null;
			_playButton.sprite = null;
			_stopPlayback.sprite = null;
		}

		/// <summary>
		/// Involes on highlight change.
		/// </summary>
		/// <param name="specialMomentType">Highlight type.</param>
		private void OnHighlightUpdated(ESpecialMoments specialMomentType)
		{
			// Loads the sub-states for the moment type first, then the UI, then StartMoment and
			// icon setup; the splash screen is hidden last.
			_parentSubState.GamePlay.SetThrowStates(specialMomentType, true);
			_teamName.text = _parentSubState.UserGameDataController.UserInfo.TeamInfo.TeamName;
			ShowMatchMomentIcons(true);
			ShowObjects(true, _sceneObjects, cAnimationDelay);
			ShowReplayPanel(true);
			StartMoment();
			SetupMomentIcons();
			_parentSubState.SplashScreen.HideSceneSplashScreen();
		}

		private void SetupOverHighlightData()
		{
			var overData = _parentSubState.UserGameDataController.Match.CurrentMatchData.CurrentOverData;
			// currentFirst is true when InningsPlayed is 1 and IsFirstBatting is true, or when
			// neither holds.
			var firstInnings = overData.CommonInfo.InningsPlayed == 1;
			var currentFirst = firstInnings == _parentSubState.UserGameDataController.Match.CurrentMatchData.IsFirstBatting;
			var batsmenWicket = currentFirst ?
				_parentSubState.UserGameDataController.Match.CurrentMatchData.UserTeam.Runs :
				_parentSubState.UserGameDataController.Match.CurrentMatchData.UserTeam.Wickets;
			var bowlerrsWicket = currentFirst ?
				_parentSubState.UserGameDataController.Match.CurrentMatchData.OpponentTeam.Wickets :
				_parentSubState.UserGameDataController.Match.CurrentMatchData.OpponentTeam.Runs;

			// Adds the runs of every result in the current over data.
			var runsPerOver = 0;
			foreach (var overResult in _parentSubState.UserGameDataController.CurrentOverData.OverResults)
			{
				runsPerOver += overResult.Result.CommonResult.Runs;
			}

			SetTopPanelText(
				_parentSubState.MomentData,
				batsmenWicket,
				bowlerrsWicket,
				runsPerOver);
		}

		private void SetupStatisticHighlightData()
		{
			var keyMoment = _parentSubState.MomentData;
			var firstTeamWickets = 0;
			var firstTeamRuns = 0;
			// Walks highlights in order, adding wickets and runs of every entry before the one
			// whose key-moment id matches MomentData. That entry is excluded and becomes
			// keyMoment. If none matches, the totals cover all highlights and keyMoment stays
			// MomentData.
			foreach (var overResult in _parentSubState.MatchStats.Highlights)
			{
				if (keyMoment.KeyMoment.MatchKeyMomentId == overResult.KeyMoment.MatchKeyMomentId)
				{
					keyMoment = overResult;
					break;
				}
				firstTeamWickets += overResult.Result.CommonResult.CountOfHitWickets;
				firstTeamRuns += overResult.Result.CommonResult.Runs;
			}

			var runsPerOver = 0;
			// Adds runs of all highlights in keyMoment's over, including any that come after it.
			foreach (var overResult in _parentSubState.MatchStats.Highlights)
			{
				if (keyMoment.Log.Over == overResult.Log.Over)
				{
					runsPerOver += overResult.Result.CommonResult.Runs;
				}
			}

			// The user's team is batting in this moment when its id equals BattingTeamId; this
			// decides which total is written first in the score.
			var isUserFirstTeam = keyMoment.Result.CommonResult.BattingTeamId ==
					_parentSubState.UserGameDataController.UserInfo.TeamInfo.TeamId;
			var batsmenWicket = isUserFirstTeam ? firstTeamRuns : firstTeamWickets;
			var bowlerrsWicket = isUserFirstTeam ? firstTeamWickets : firstTeamRuns;

			SetTopPanelText(
				keyMoment,
				batsmenWicket,
				bowlerrsWicket,
				runsPerOver);
		}

		private void SetTopPanelText(LastOverItem overInfo, int firstNumber, int secondNumber, int runsPerOver)
		{
			// Stays false when the user's team is neither host nor guest in the match stats.
			bool isUserFirstBating = false;

			if (_parentSubState.MatchStats.HostTeam.TeamId ==
					_parentSubState.UserGameDataController.UserInfo.TeamInfo.TeamId)
			{
				isUserFirstBating = _parentSubState.MatchStats.HostTeam.FirstInningBatting;
			}
			else if (_parentSubState.MatchStats.GuestTeam.TeamId ==
					_parentSubState.UserGameDataController.UserInfo.TeamInfo.TeamId)
			{
				isUserFirstBating = _parentSubState.MatchStats.GuestTeam.FirstInningBatting;
			}

			// Score is shown as "first-second", for example "45-2".
			_teamScores.text = string.Format("{0}-{1}", firstNumber, secondNumber);
			if (overInfo != null)
			{
				// Over and ball joined with a dot, so over 3 ball 4 shows as "3.4".
				_oversCount.text = string.Format("{0}.{1}", overInfo.Log.Over, overInfo.Log.Ball);
			}

			// The label reads "Run rate" when the user bats in this innings (innings 1 and batting
			// first, or another innings and not batting first); otherwise it reads "Economy rate".
			if (overInfo.Log.Innings == 1)
			{
				_runRateText.text = isUserFirstBating ? cRunRateText : cEconomyRateText;
			}
			else
			{
				_runRateText.text = isUserFirstBating ? cEconomyRateText : cRunRateText;
			}

			// Runs are divided by the six balls of an over, so 9 runs show as "1.50".
			var runRate = (float)runsPerOver / cBallsInOverCount;
			
			_runRateCount.text = runRate.ToString(cRunRateTextFormat);
		}

		#region Panel controls

		/// <summary>
		/// Starts the moment.
		/// </summary>
		private void StartMoment()
		{
			// Fades the panel to transparent and starts the BeginMoment sub-state; when it ends,
			// SetNextState moves on from the current _stateIndex with a Direct transition.
			Time.timeScale = 1;
			_parentSubState.UiAnimationControllerBase.FadeObject(
				_fadingPanel,
				cLongAnimationTime,
				0.0f);
			var callback = (Action)(() => SetNextState(EStateTransitionType.Direct));
			var callbackObjects = new object[] { callback, EStateTransitionType.Order };

			_parentSubState.GamePlay.SetSubState(EPlayGameSubStates.BeginMoment, callbackObjects);

			// The slider maximum is the sum of all sub-state durations, and each duration is
			// cached for GetStatesDuration. Durations {2, 3, 1} give a maximum of 6.
			float duration = 0.0f;
			_specialMomentDurations = new float[_parentSubState.GamePlay.ThrowStates.Count];
			for (var index = 0; index < _parentSubState.GamePlay.ThrowStates.Count; index++)
			{
				var specialMomentDuration =
					_parentSubState.GamePlay.GetStateDuration(_parentSubState.GamePlay.ThrowStates[index]);
				duration += specialMomentDuration;
				_specialMomentDurations[index] = specialMomentDuration;
			}

			_timeSlider.maxValue = duration;
			_canUpdateSlider = true;

			// Unsubscribing first leaves exactly one handler of each after repeated StartMoment
			// calls; EndScene removes them at the end.
			_parentSubState.SpecialMomentImages.OnSpecialMomentImageShowed -= SpecialMomentShowed;
			_parentSubState.SpecialMomentImages.OnSpecialMomentImageHided -= SpecialMomentHided;
			_parentSubState.SpecialMomentImages.OnSpecialMomentImageShowed += SpecialMomentShowed;
			_parentSubState.SpecialMomentImages.OnSpecialMomentImageHided += SpecialMomentHided;
		}

		/// <summary>
		/// Every overlay control is hidden while a special-moment image is on screen and returns
		/// when it is hidden.
		/// </summary>
		private void SpecialMomentShowed(object sender, EventArgs args)
		{
			ShowUiElements(false);
		}

		private void SpecialMomentHided(object sender, EventArgs args)
		{
			ShowUiElements(true);
		}

		private void ShowUiElements(bool show)
		{
			ShowObjects(show, _sceneObjects, cAnimationDelay);
			ShowReplayPanel(show);
			ShowMatchMomentIcons(show);
		}

		/// <summary>
		/// Switchs the panel.
		/// </summary>
		/// <param name="panelIndex">Panel index.</param>
		/// <param name="callback">Panel is switched callback.</param>
		private void SwitchPanel(int panelIndex, Action callback = null)
		{
			// The click sound is skipped during scene start, and a repeat request for the current
			// panel is ignored unless the scene is starting.
			if (!_startScene)
			{
				_parentSubState.SoundController.PlayButtonClickSound();
			}

			if (_currentPanelIndex == panelIndex && !_startScene)
			{
				return;
			}

			_startScene = false;
			EnableInputLock(true);
			MovePanels(panelIndex, callback);
		}

		/// <summary>
		/// Moves the panels.
		/// </summary>
		/// <param name="panelIndex">Panel index.</param>
		/// <param name="callback">Panel is switched callback.</param>
		private void MovePanels(int panelIndex, Action callback)
		{
			// Moving to a higher index places the new panel at the right and slides the old one
			// left; a lower index does the reverse. The new panel then slides to centre, and only
			// on completion are the current index updated and input unlocked.
			var newSubStatusIndex = _currentPanelIndex < panelIndex ? cLeftPosX : cRightPosX;
			var positionType = _currentPanelIndex < panelIndex ? cRightPosX : cLeftPosX;
			_parentSubState.UiAnimationControllerBase.SetObjectViewportPos(
				_panels[panelIndex],
				_panelPosition[positionType],
				_panelPosition[cPosY]);

			_parentSubState.UiAnimationControllerBase.MoveObject(
				_panels[_currentPanelIndex],
				cAnimationTime,
				_panelPosition[newSubStatusIndex],
				_panelPosition[cPosY]);

			_parentSubState.UiAnimationControllerBase.MoveObject(
				_panels[panelIndex],
				cAnimationTime,
				cHorizontalCenter,
				_panelPosition[cPosY],
				() =>
				{
					_currentPanelIndex = panelIndex;
					EnableInputLock(false);
					ProcessCallback(callback);
				});
		}

		#endregion

		/// <summary>
		/// Resets the state of the scene.
		/// </summary>
		protected override void ResetSceneState()
		{
			base.ResetSceneState();
			// Rescales the canvas first, then runs StartScene.
			ResetScene(() => ProcessCallback(StartScene));
		}

		/// <summary>
		/// Waits the fot loaded scene.
		/// </summary>
		/// <returns>The fot loaded scene.</returns>
		private IEnumerator SceneStarter()
		{
			// Nothing is awaited unless OnStart has run; otherwise it checks once per frame until
			// the parent state is set.
			if (!_isSceneStarted)
			{
				yield break;
			}

			while (_parentSubState == null)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Processes the callback.
		/// </summary>
		/// <param name="callback">Callback.</param>
		private static void ProcessCallback(Action callback)
		{
			// Runs a callback only if one was given, so callers may pass null.
			if (callback != null)
			{
				callback();
			}
		}

		#region Scene controls

		/// <summary>
		/// Resets the scene.
		/// </summary>
		/// <param name="callback">Callback.</param>
		private void ResetScene(Action callback = null)
		{
			AdaptScaleCanvas();
			ProcessCallback(callback);
		}

		private void SetStatusPanel()
		{
			// Skipped when there is no current over data; otherwise it writes every field
			// unconditionally, unlike the per-frame CheckStatusPanel.
			if (_parentSubState.UserGameDataController.CurrentOverData == null)
			{
				return;
			}

			_teamOne.text = _parentSubState.UserGameDataController.Match.CurrentMatchData.HostTeam.TeamName;
			_teamTwo.text = _parentSubState.UserGameDataController.Match.CurrentMatchData.GuestTeam.TeamName;
			_teamOneStatus.IsOn = _parentSubState.UserGameDataController.Match.CurrentMatchData.IsHostReadyToNextOver;
			_teamTwoStatus.IsOn = _parentSubState.UserGameDataController.Match.CurrentMatchData.IsGuestReadyToNextOver;
			_statusPanelInfo.SetActive(
				!_parentSubState.UserGameDataController.Match.CurrentMatchData.IsOpponentLeft);
			_opponentLeftPanel.SetActive(
				_parentSubState.UserGameDataController.Match.CurrentMatchData.IsOpponentLeft);
		}

		/// <summary>
		/// Adapts the screen resolution.
		/// </summary>
		private void AdaptScaleCanvas()
		{
			// The smaller ratio keeps the reference layout inside both dimensions. With a 1920 by
			// 720 reference, a 3840 by 1440 screen gives x 2 and y 2, while 3840 by 2160 gives x 2
			// and y 3, so the factor is 2.
			var yScale = Screen.height / _parentSubState.ReferenceScreenResolution.y;
			var xScale = Screen.width / _parentSubState.ReferenceScreenResolution.x;
			var scaleFactor = Mathf.Min(yScale, xScale);
			_canvasScaler.scaleFactor = scaleFactor;
		}

		/// <summary>
		/// Starts the scene.
		/// </summary>
		private void StartScene()
		{
			// The training image is placed above the top edge by its own height, and the
			// key-moments bar below the bottom, so later moves animate them into view.
			var imageYPos = 1 + _parentSubState.UiAnimationControllerBase.GetObjectSize(_trainingImage).y;
			_parentSubState.UiAnimationControllerBase.SetObjectViewportPos(_trainingImage, cHorizontalCenter, imageYPos);
			_parentSubState.UiAnimationControllerBase.SetObjectViewportPos(
				_bottomPanelKeyMoments.gameObject,
				cHorizontalCenter,
				cOffScreenPosition);

			if (_parentSubState.GameType == EGameType.Highlight)
			{
				_stateIndex = 0;
				_matchTeamName.text = _parentSubState.MatchStats.HostTeam.TeamName;
				_rivalTeamName.text = _parentSubState.MatchStats.GuestTeam.TeamName;

				if (_parentSubState.IsInGameHighlight)
				{
					SetStatusPanel();
				}

				// A snapshot means the user is back from settings: fade, pause state, sprite,
				// throw and state index are restored instead of restarting the moment.
				if (_gamePlayData != null)
				{
					ShowFadingPanel(false, cLongAnimationTime);
					_currentThrow = _gamePlayData.CurrentThrowIndex;
					_previousTimeScale = _gamePlayData.PreviousTimeScale;
					_isPause = _gamePlayData.IsGameOnPause;
					_stateIndex = _gamePlayData.CurrentStateIndex;
					_gamePlayData = null;
					// Resumes at the saved speed, or stays at 0 if the game was paused when
					// settings opened.
					Time.timeScale = !_isPause ? _previousTimeScale : 0.0f;
					_playButton.sprite = _isPause ? _pauseSprite : _playSprite;

					if (!_battingResultShowed)
					{
						ShowMatchMomentIcons(true);
					}
				}
				else
				{
					// A zero time scale is not saved, so the resume speed is kept from an earlier
					// pause.
					if (Time.timeScale != 0.0f)
					{
						_timeScaleToSave = Time.timeScale;
					}

					if (_parentSubState.IsInGameHighlight)
					{
						_timeSlider.value = 0.0f;
					}

					OnHighlightUpdated(_parentSubState.UserGameDataController.ThrowBallResult.MatchKeyMomentType);
				}
			}
			else
			{
				SetupOverByOverMatch();
			}

			// In-game highlights fill the top panel from live over data; otherwise they use match
			// statistics.
			if (_parentSubState.IsInGameHighlight)
			{
				SetupOverHighlightData();
			}
			else
			{
				SetupStatisticHighlightData();
			}

			SetupHighlightStrikerPanel();

			//Reset level transition.
			_parentSubState.SplashScreen.HideLevelSplashScreen();
			ActivateGameUiButtons();
		}

		private void SetupOverByOverMatch()
		{
			// After a settings visit, only the throw index is restored. It already points past the
			// throw that was playing.
			Time.timeScale = 1;
			if (_gamePlayData != null)
			{
				_currentThrow = _gamePlayData.CurrentThrowIndex;
				_gamePlayData = null;
				return;
			}

			// At innings start, the panel fades out and EndMoment runs; its callback fades back in
			// and calls this method again. The flag is then false, so the second call sets
			// _currentThrow to 0 and starts the first throw through CheckOverState.
			if (_isInningStart)
			{
				ShowFadingPanel(false, 0.5f);
				var callback = (Action)(() => ShowFadingPanel(true, 0.5f, SetupOverByOverMatch));
				var callbackObjects = new object[] { callback, EStateTransitionType.Order, _isInningStart };
				_parentSubState.GamePlay.SetSubState(EPlayGameSubStates.EndMoment, callbackObjects);
				_isInningStart = false;
			}
			else
			{
				_currentThrow = 0;
				CheckOverState();
			}
		}

		private void ActivateGameUiButtons()
		{
			// Highlight mode shows the stop button and the key-moments bar, plus forward and play
			// only outside in-game highlights, and the status panel and timer only inside them.
			// Match mode shows the auto button instead.
			var isMomentList = _parentSubState.GameType == EGameType.Highlight;
			_stopPlayback.gameObject.SetActive(isMomentList);

			_forwardButton.gameObject.SetActive(isMomentList && !_parentSubState.IsInGameHighlight);
			_playButton.gameObject.SetActive(isMomentList && !_parentSubState.IsInGameHighlight);
			_bottomPanelKeyMoments.SetActive(isMomentList);
			_autoButton.gameObject.SetActive(!isMomentList);

			_statusPanel.SetActive(isMomentList && _parentSubState.IsInGameHighlight);
			_timerText.transform.parent.gameObject.SetActive(isMomentList && _parentSubState.IsInGameHighlight);
		}

		private void EndOver()
		{
			// Fades to opaque before CheckOverState moves on, so the next throw or the exit
			// happens behind the panel.
			ShowFadingPanel(true, cLongAnimationTime, CheckOverState);
		}

		private void CheckOverState()
		{
			if (_battingResultShowed)
			{
				ShowBattingResult(false);
			}

			// With six results, after the sixth throw _currentThrow is 6 and playback exits
			// instead of starting another throw.
			if (_currentThrow < _parentSubState.Over.OverResults.Length)
			{
				SetupOver(_currentThrow);
			}
			else
			{
				_parentSubState.ExitPlaybackMode(false);
			}
		}

		private void SetupOver(int throwIndex)
		{
			// Sub-states and ThrowBallResult are set before icons and StartMoment use them; the
			// increment at the end leaves _currentThrow on the next throw.
			ShowFadingPanel(false, cLongAnimationTime);
			_stateIndex = 0;
			_battingResultShowed = false;
			_parentSubState.GamePlay.SetThrowStates(_parentSubState.Over.OverResults[throwIndex].KeyMoment.MomentType, true);
			_parentSubState.UserGameDataController.ThrowBallResult =
				_parentSubState.SetThrowResultFromOverData(_parentSubState.Over, throwIndex);
			_timeSlider.value = 0.0f;
			SetupMomentIcons();
			StartMoment();
			ShowMatchMomentIcons(true);
			_currentThrow++;
		}

		private void ShowMatchMomentIcons(bool show, Action callback = null)
		{
			// The status panel scales with the bar. On show, the bar slides to y 0 and then the
			// icons scale in along the curve; on hide, it slides to -1 and the icons shrink. The
			// callback runs after the icon scaling.
			_parentSubState.UiAnimationControllerV2.ScaleObject(_statusPanel, cAnimationTime, show);
			if (show)
			{
				_parentSubState.UiAnimationControllerBase.MoveObject(
					_bottomPanelKeyMoments.gameObject,
					cAnimationTime,
					cHorizontalCenter,
					0.0f,
					() =>
						{
							_parentSubState.UiAnimationControllerBase.ScaleObjectGroupByCurve(
								cLongAnimationTime,
								cAnimationDelay,
								_specialMomentAnimationCurve,
								callback,
								_specialMomentIcons);
						});
			}
			else
			{
				_parentSubState.UiAnimationControllerBase.MoveObject(
					_bottomPanelKeyMoments.gameObject,
					cAnimationTime,
					cHorizontalCenter,
					cOffScreenPosition,
					() =>
						{
							_parentSubState.UiAnimationControllerBase.ScaleObjectGroup(
								cLongAnimationTime,
								cAnimationDelay,
								false,
								callback,
								_specialMomentIcons);
						});
			}
		}

		private void ShowBattingResult(bool show, Action callback = null)
		{
			// Slides the batting-result panel to y 0 on screen or to -1 below it; the callback
			// runs when the move ends.
			if (show)
			{
				_parentSubState.UiAnimationControllerBase.MoveObject(
					_bottomPanelBatsmanResult,
					cAnimationTime,
					cHorizontalCenter,
					0.0f,
					callback);
			}
			else
			{
				_parentSubState.UiAnimationControllerBase.MoveObject(
					_bottomPanelBatsmanResult,
					cAnimationTime,
					cHorizontalCenter,
					cOffScreenPosition,
					callback);
			}
		}

		private void ShowReplayPanel(bool show)
		{
			if (show)
			{
				// Shows the training image at the top edge, y 1, or moves it out of the screen
				// upward.
				_parentSubState.UiAnimationControllerBase.MoveObject(
					_trainingImage,
					cAnimationTime,
					cHorizontalCenter,
					1.0f);
			}
			else
			{
				_parentSubState.UiAnimationControllerBase.MoveObjectOutOfScreen(
					_trainingImage,
					cAnimationTime,
					UiAnimationController.EMoveDirection.Up);
			}
		}

		/// <summary>
		/// Ends the training scene.
		/// </summary>
		/// <param name="endPlayback">Is playback clicked.</param>
		/// <param name="callback">Callback.</param>
		private void EndScene(bool endPlayback, Action callback = null)
		{
			// Marking the scene finished here stops Update's timer work and blocks further
			// sub-state changes while the exit animations run.
			if (_battingResultShowed)
			{
				ShowBattingResult(false);
			}
			else
			{
				ShowMatchMomentIcons(false);
			}

			_isSceneFinished = true;

			if (_parentSubState.SpecialMomentImages != null)
			{
				_parentSubState.SpecialMomentImages.OnSpecialMomentImageShowed -= SpecialMomentShowed;
				_parentSubState.SpecialMomentImages.OnSpecialMomentImageHided -= SpecialMomentHided;
			}

			// The end actions wait until the buttons have faded out.
			ShowObjects(
				false,
				_sceneObjects,
				cAnimationDelay,
				() =>
				{
					EndSceneActions(endPlayback, callback);
				});
		}

		private void EndSceneActions(bool endPlayback, Action callback)
		{
			// Unlocks input; with endPlayback, the panel fades to half opacity before the callback
			// runs, otherwise the callback runs at once.
			EnableInputLock(false);
			if (endPlayback)
			{
				_parentSubState.UiAnimationControllerV2.FadeObject(
					_fadingPanel,
					cLongAnimationTime,
					0.5f,
					callback);
			}
			else
			{
				ProcessCallback(callback);
			}
		}

		/// <summary>
		/// Shows or hides the fading panel.
		/// </summary>
		/// <param name="show">If set to <c>true</c> show.</param>
		/// <param name="animTime">Animation time.</param>
		/// <param name="callback">Callback.</param>
		private void ShowFadingPanel(bool show, float animTime, Action callback = null)
		{
			// Activated first so a fade-in is visible. On hide, deactivation is added after the
			// caller's callback and runs once opacity reaches 0; += also works when callback is
			// null.
			_fadingPanel.SetActive(true);
			if (!show)
			{
				callback += () => _fadingPanel.SetActive(false);
			}
			_parentSubState.UiAnimationControllerV2.FadeObject(_fadingPanel, animTime, show ? 1.0f : 0.0f, callback);
		}

		/// <summary>
		/// Enables the input lock.
		/// </summary>
		/// <param name="enable">If set to <c>true</c> enable.</param>
		private void EnableInputLock(bool enable)
		{
			if (enable)
			{
				// Placing the locker last among its siblings draws it above them; making it the
				// first sibling puts it beneath them.
				var lastSiblingIndex = _inputLocker.transform.parent.childCount - 1;
				_inputLocker.transform.SetSiblingIndex(lastSiblingIndex);
			}
			else
			{
				_inputLocker.transform.SetAsFirstSibling();
			}
		}

		/// <summary>
		/// Shows the objects.
		/// </summary>
		/// <param name="show">If set to <c>true</c> show.</param>
		/// <param name="objs">Objects.</param>
		/// <param name="callback">Callback.</param>
		public void ShowObjects(bool show, GameObject[] objs, float customDelay = cAnimationDelay, Action callback = null)
		{
			// act sets interactable on every Button in objs. When hiding, it runs at once, so
			// buttons stop responding before they shrink. When showing, it runs only as the scale
			// animation's completion, so they respond after growing.
			Action act = () =>
			{
				foreach (var obj in objs)
				{
					var button = obj.GetComponent<Button>();
					if (button != null)
					{
						button.interactable = show;
					}
				}
			};

			if (!show)
			{
				act();
			}

			var endScale = show ? 1.0f : 0.0f;
			// Scale and fade run in parallel over the same objects; the caller's callback is
			// attached to the fade.
			_parentSubState.UiAnimationControllerBase.ScaleObjectGroup(cAnimationTime, customDelay, show, act, objs);
			_parentSubState.UiAnimationControllerBase.FadeObjectGroup(cAnimationTime, customDelay, endScale, callback, objs);
		}

		/// <summary>
		/// Shows the game panel.
		/// </summary>
		/// <param name="show">If set to <c>true</c> show.</param>
		/// <param name="callback">Callback.</param>
		private void ShowGamePanel(bool show, Action callback = null)
		{
			if (show)
			{
				// Slides the end-game panel to y 1, or moves it off screen upward; the callback
				// runs when the move ends.
				_parentSubState.UiAnimationControllerBase.MoveObject(
					_endGamePanel,
					cAnimationTime,
					cHorizontalCenter,
					1.0f,
					callback);
			}
			else
			{
				_parentSubState.UiAnimationControllerBase.MoveObjectOutOfScreen(
					_endGamePanel,
					cAnimationTime,
					UiAnimationController.EMoveDirection.Up,
					callback);
			}
		}

		#endregion

		private void SetupMomentIcons()
		{
			// Entry 0 is the fallback container, but specialMoments stays empty when no type
			// matches, so no icon is shown.
			var gameState = SpecialMoment[0];

			foreach (var icon in _specialMomentIcons)
			{
				icon.SetActive(false);
			}

			var specialMoments = new Sprite[0];
			for (var i = 0; i < SpecialMoment.Length; i++)
			{
				if (SpecialMoment[i].SpecialMoment == _parentSubState.GamePlay.SpecialMoment)
				{
					specialMoments = SpecialMoment[i].SpecialMomentsSprites;
					_gameStateIndex = i;
					gameState = SpecialMoment[i];
					break;
				}
			}

			// In match mode the sprite at ReplayIndex is skipped, so icon slots lag behind sprite
			// indices. With 5 sprites and ReplayIndex 2, sprites 0, 1, 3 and 4 fill icons 0 to 3.
			var counter = 0;
			for (var i = 0; i < specialMoments.Length; i++)
			{
				if (gameState.ReplayIndex == i && _parentSubState.GameType == EGameType.Match)
				{
					continue;
				}

				SetIconPosition(_specialMomentIcons[counter], counter, specialMoments[i]);
				counter++;
			}
		}

		private void SetIconPosition(GameObject icon, int iconIndex, Sprite iconSprite)
		{
			icon.SetActive(true);
			icon.GetComponent<Image>().sprite = iconSprite;
			icon.name = cSpecialMomentIconName + iconIndex;
			_specialMomentIcons[iconIndex] = icon;

			// A click jumps to this icon's slot index with an Order transition.
			icon.GetComponent<Button>().onClick.AddListener(() =>
				ProcessMomentIconClick(iconIndex, EStateTransitionType.Order));
		}

		private void ProcessMomentIconClick(int momentIndex, EStateTransitionType stateTransitionType)
		{
			// A click on the sub-state already playing is ignored.
			if (momentIndex == _stateIndex)
			{
				return;
			}

			_stateIndex = momentIndex;

			// Order: the slider jumps to the start of the chosen sub-state. Direct: Update stops
			// advancing the slider while it glides to that start plus 0.5 s over 0.5 s. With
			// durations {2, 3, 1} and index 2, the jump lands on 5 and the glide on 5.5.
			if (stateTransitionType == EStateTransitionType.Order)
			{
				_parentSubState.SoundController.PlayButtonClickSound();
				_timeSlider.value = GetStatesDuration(momentIndex);
			}
			else
			{
				_canUpdateSlider = false;
				var valueToSet = GetStatesDuration(momentIndex) + cTimeSliderAnimationTime;

				StartCoroutine(ProcessSliderLerp(valueToSet, cTimeSliderAnimationTime, () => _canUpdateSlider = true));
			}

			if (!_isSceneFinished)
			{
				SetState(momentIndex, stateTransitionType);
			}
		}

		private void SetState(int specialMomentIndex, EStateTransitionType stateTransitionType)
		{
			Action endAction;

			// Every sub-state but the last chains to the next through SetNextState; the one at
			// ReplayIndex uses the Special transition.
			if (specialMomentIndex != _parentSubState.GamePlay.ThrowStates.Count - 1)
			{
				endAction = () => SetNextState(EStateTransitionType.Direct);

				var isSpecialMoment =
					specialMomentIndex == SpecialMoment[_gameStateIndex].ReplayIndex;
				stateTransitionType = isSpecialMoment ?
					EStateTransitionType.Special : stateTransitionType;
				var callbackObjects = new object[] { endAction, stateTransitionType };
				_parentSubState.GamePlay.SetSubState(specialMomentIndex, callbackObjects);
			}
			else
			{
				// Last sub-state: input is locked and the icons hidden before it plays. Dot,
				// Boundary4, Boundary6 and HitWicket unlock at once, while other moments unlock
				// after the batting result slides in. The end action is EndOver in match mode and
				// OnEndPlaybackClicked otherwise.
				_battingResultShowed = true;
				EnableInputLock(true);
				ShowMatchMomentIcons(
					false,
					() =>
					{
						Action animationEnd = () => EnableInputLock(false);
						switch (_parentSubState.GamePlay.SpecialMoment)
						{
							case ESpecialMoments.Dot:
							case ESpecialMoments.Boundary4:
							case ESpecialMoments.Boundary6:
							case ESpecialMoments.HitWicket:
								EnableInputLock(false);
								break;
							default:
								ShowBattingResult(true, animationEnd);
								break;
						}

						endAction = OnEndPlaybackClicked;
						switch (_parentSubState.GameType)
						{
							case EGameType.Match:
								endAction = EndOver;
								break;
						}

						var callbackObjects = new object[] { endAction, stateTransitionType };
						_parentSubState.GamePlay.SetSubState(specialMomentIndex, callbackObjects);
					});
			}
		}

		private void SetNextState(EStateTransitionType stateTransitionType)
		{
			ProcessMomentIconClick(_stateIndex + 1, stateTransitionType);
		}

		private float GetStatesDuration(int index)
		{
			// Sums durations of the sub-states before index, clamped to the last index. With {2,
			// 3, 1}, index 0 gives 0 and index 2 gives 5. Any index of 3 or more is clamped to 2
			// and also gives 5. An empty array clamps to -1 and gives 0.
			float duration = 0.0f;
			if (index >= _specialMomentDurations.Length)
			{
				index = _specialMomentDurations.Length - 1;
			}

			for (var i = 0; i < index; i++)
			{
				duration += _specialMomentDurations[i];
			}

			return duration;
		}

		private IEnumerator ProcessSliderLerp(float endValue, float animationTime, Action callback = null)
		{
			float lerpDelta = 0.0f;
			float startTime = Time.time;
			var startValue = _timeSlider.value;

			// Rate taken as the reciprocal, so elapsed time times rate reaches 1 at animationTime.
			// Time.time is scaled, so the glide halts while the game is paused.
			animationTime = 1 / animationTime;
			while (lerpDelta < 1.0f)
			{
				lerpDelta = (Time.time - startTime) * animationTime;
				// Mathf.Lerp clamps its factor to 1, so the last frame lands exactly on endValue
				// before the callback runs.
				_timeSlider.value = Mathf.Lerp(startValue, endValue, lerpDelta);
				yield return 0;
			}

			if (callback != null)
			{
				callback();
			}
		}

		private void SetupHighlightStrikerPanel()
		{
			var overs = new List<LastOverItem>();

			// In-game highlights gather every over result from the sync list, skipping entries
			// without over data; otherwise the match highlights are used.
			if (_parentSubState.IsInGameHighlight)
			{
				var syncData = _parentSubState.UserGameDataController.Match.CurrentMatchData;
				foreach (var item in syncData.SyncList)
				{
					if (item.OverData != null && item.OverData.OverResults != null)
					{
						overs.AddRange(item.OverData.OverResults);
					}
				}
			}
			else
			{
				overs.AddRange(_parentSubState.MatchStats.Highlights);
			}

			var keyMoment = _parentSubState.MomentData;
			var name = keyMoment.Result.BattingResult.StrikerPlayerName;
			var strikerId = keyMoment.Result.BattingResult.StrikerPlayerId;
			var strikerBallFaced = 0;
			var strikerRuns = 0;
			var boundary4S = 0;
			var boundary6S = 0;
			var strikerRate = 0;

			// Adds all runs in the key moment's over, whoever the batsman; the sum feeds the
			// striker rate.
			foreach (var lastOver in overs)
			{
				if (keyMoment.Log.Over == lastOver.Log.Over)
				{
					strikerRate += lastOver.Result.CommonResult.Runs;
				}
			}

			// Counts the striker's balls, runs, fours and sixes in list order up to and including
			// the ball matching the key moment's over and ball. If no ball matches, the whole list
			// is counted.
			foreach (var lastOver in overs)
			{
				if (lastOver.Result.BattingResult.StrikerPlayerId == strikerId)
				{
					if (lastOver.KeyMoment.MomentType == ESpecialMoments.Boundary4)
					{
						boundary4S++;
					}
					else if (lastOver.KeyMoment.MomentType == ESpecialMoments.Boundary6)
					{
						boundary6S++;
					}

					strikerBallFaced++;
					strikerRuns += lastOver.Result.BattingResult.Runs;
				}

				if (lastOver.Log.Over == keyMoment.Log.Over && lastOver.Log.Ball == keyMoment.Log.Ball)
				{
					break;
				}
			}

			SetTextForStrikerPanel(name, strikerBallFaced, strikerRuns, strikerRate, boundary4S, boundary6S);
		}

		private void SetTextForStrikerPanel(string playerName, int ballFacedCount, int runsCount, float strikerRate, int boundary4SCount, int boundary6SCount)
		{
			// The rate is the over's runs divided by six balls, so 9 runs show as "1.50".
			var runRate = strikerRate / cBallsInOverCount;
			_strikerName.text = playerName;
			_strikerBallFacedCount.text = System.Convert.ToString(ballFacedCount);
			_strikerRunsCount.text = System.Convert.ToString(runsCount);
			_strikerRunRateCount.text = runRate.ToString(cRunRateTextFormat);
			_striker4sCount.text = System.Convert.ToString(boundary4SCount);
			_striker6sCount.text = System.Convert.ToString(boundary6SCount);
		}
	}
}
