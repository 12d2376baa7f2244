/*
 * Runs the summary screen shown between overs of a match. When the scene is reset it fills the
 * top, middle and bottom panels from the parent OverSummaryState's over data and current match
 * data. When the scene starts it slides the panels in, scales the buttons in, and draws the shot
 * lines and fielder dots. While the scene runs, Update refreshes the countdown, the ready
 * checkboxes and a lock that blocks the ready request near the timer's end. Button handlers send
 * the ready request, open replays or the strategy sub-scene, or quit the match. Everything reads
 * _parentSubState, so OnSceneEnabled must run before any other member.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Cricket.Messaging;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class OverSummaryBehaviour : CricketSceneBehaviour
    {
        /// <summary>
        /// Compared with InningsPlayed to detect the first innings; also used as the background
        /// slot index, the same slot ProcessToggleClick picks for tab 0.
        /// </summary>
        private const int cFirstInningIndex = 1;
        /// <summary>
        /// Anchored x that the last-over panel moves to when ShowSidePanels hides it; 0 is its
        /// shown position.
        /// </summary>
        private const int cSidePanelPosRight = -550;
        /// <summary>
        /// Anchored x that the batting/bowling panel moves to when hidden; it also returns to 0
        /// when shown.
        /// </summary>
        private const int cSidePanelPosLeft = 650;
        /// <summary>
        /// Anchored y of the change button when hidden; 0 when shown.
        /// </summary>
        private const int cChangeButtonPosY = 200;
        /// <summary>
        /// Fade and scale duration passed to UiAnimationControllerV2, for both the tab fades and
        /// the button scaling.
        /// </summary>
        private const float cAnimationTime = 0.1f;
        /// <summary>
        /// Stagger between the buttons scaled as a group in ShowButtons.
        /// </summary>
        private const float cAnimationDelay = 0.05f;
        /// <summary>
        /// Duration of every slide, both through the local MoveObject coroutine and through
        /// UiAnimationControllerV2.MoveObject.
        /// </summary>
        private const float cMoveTime = 0.3f;
        /// <summary>
        /// Passed as a coordinate to UiAnimationControllerV2.MoveObject together with values such
        /// as -1, 1 and 2, and also as the x target of the change button.
        /// </summary>
        private const float cCenterPosition = 0.5f;
        /// <summary>
        /// Once fewer seconds than this remain on the settings timer, Update sets _lockOverEnd and
        /// OnReadyClicked ignores clicks; the lock also holds after the timer has passed.
        /// </summary>
        private const float cLockTime = 7f;
        /// <summary>
        /// Numbered line, for example index 2 with description "Four" gives "3. Four".
        /// </summary>
        private const string cLineFormat = "{0}. {1}";
        /// <summary>
        /// A hit direction with this text has no shot line.
        /// </summary>
        private const string cNoneDirection = "None";
        private const string cHighlightNumberTransformName = "Number text";
        /// <summary>
        /// Name of the child text in the highlight prefab that receives the numbered key-moment
        /// description.
        /// </summary>
        private const string cHighlightResultTransformName = "Result text";
        /// <summary>
        /// Prefix and suffix wrapping the extras breakdown, giving for example "Extras: (wd 2, nb
        /// 1)".
        /// </summary>
        private const string cExtrasTextFormat = "Extras: (";
        private const string cClosingBracket = ")";

        [SerializeField] private Text _timerText;
        [SerializeField] private GameObject _playButton;
        [SerializeField] private GameObject _autoButton;
        [SerializeField] private GameObject _timerBg;
        [SerializeField] private GameObject _settingsButton;

        [SerializeField, Header("User status panel")] private GameObject _statusPanel;
        [SerializeField] private GameObject _opponentLeftPanel;
        [SerializeField] private GameObject _statusPanelInfo;
        [SerializeField] private Text _teamOne;
        [SerializeField] private Text _teamTwo;
        [SerializeField] private SpriteSwitchToggle _teamOneStatus;
        [SerializeField] private SpriteSwitchToggle _teamTwoStatus;

        [SerializeField, Header("Middle summary panel")] private GameObject _middleSummaryPanel;
        [SerializeField] private Image _overBgImage;
        [SerializeField] private CanvasGroup _midLeftPanel;
        [SerializeField] private CanvasGroup _midRightPanel;
        [SerializeField] private GameObject _midScoreCardText;
        [SerializeField] private GameObject _midBowlingGrid;

        [SerializeField] private ScrollRect _midScrollRect;
        [SerializeField] private GameObject _midField;
        [SerializeField] private RectTransform[] _redDots;
        [SerializeField] private RectTransform[] _shots;
        [SerializeField] private FieldPositionsContainer _fieldPoints;
        [SerializeField] private GameObject _midChangeTactics;
        [SerializeField] private Button _midLeftChange;
        [SerializeField] private ToggleTab _midToggleTab;
        [SerializeField] private Text _leftToggleText;
        [SerializeField] private GameObject _midBattingBowlingPanel;

        [SerializeField, Header("Middle last over panel")] private GameObject _midLastOverPanel;
        [SerializeField] private GameObject _highlightButtonPrefab;
        [SerializeField] private RectTransform _highlightButtonsParent;
        [SerializeField] private Text _extrasText;
        [SerializeField] private Text _extrasCommonText;

        [SerializeField, Header("Middle batting panel")] private GameObject _midBattingPanel;
        [SerializeField] private Text _strikerName;
        [SerializeField] private Text _nonStrikerName;
        [SerializeField] private SceneAggressionItem _strikerAggression;
        [SerializeField] private SceneAggressionItem _nonStrikerAggression;

        [SerializeField] private SkillScrollRect _midBatStrikerScroll;
        [SerializeField] private SkillScrollRect _midBatNonStrikerScroll;

        [SerializeField, Header("Middle bowling panel")] private GameObject _midBowlingPanel;
        [SerializeField] private Text _midBowlName;
        [SerializeField] private Text _midBowlStatsText;
        [SerializeField] private SkillScrollRect _midBowlScroll;

        [SerializeField, Header("Bottom summary panel")] private GameObject _bottomSummaryPanel;
        [SerializeField] private Text _botFirstTeamName;
        [SerializeField] private Text _botSecondTeamName;
        [SerializeField] private Text _botFirstTeamScore;
        [SerializeField] private Text _botSecondTeamScore;

        [SerializeField, Header("Top summary panel")] private GameObject _topSummaryPanel;
        [SerializeField] private Text _topTeamName;
        [SerializeField] private Text _topTeamScore;
        [SerializeField] private Text _topTeamOvers;

        [SerializeField, Header("Reference items")] private GameObject _referenceBatsman;
        [SerializeField] private Text _referenceBatsmanName;
        [SerializeField] private Text _referenceBatsmanScore;
        [SerializeField] private GameObject _referenceBowler;
        [SerializeField] private Text _referenceOvers;
        [SerializeField] private Text _referenceMaidens;
        [SerializeField] private Text _referenceRuns;
        [SerializeField] private Text _referenceWickets;
        [SerializeField] private Text _referenceRunRate;
        [SerializeField] private Text _referenceBowlerName;

        [SerializeField] private Sprite[] _bgSprites;
        [SerializeField] private Material[] _bgMaterials;
        [SerializeField] private Transform _changeButtonMask;

        [SerializeField] private Sprite _lineSprite;

        /// <summary>
        /// Field scale picked by the integer value of InningType, so the array needs an entry for
        /// each innings value in use; the Vector3 values are converted implicitly to Vector2.
        /// </summary>
        private readonly Vector2[] _fieldScales = { new Vector3(1.19f, 1.19f, 1.19f), new Vector3(0.97f, 0.97f, 0.97f) };

        /// <summary>
        /// Z rotation in degrees for each shot line, keyed by the hit direction's string form; a
        /// direction missing from this table hides its line.
        /// </summary>
        private readonly Dictionary<string, float> _shotDirections 
            =new Dictionary<string, float>()
             {
                 { "Glance", -27f },
                 { "Hook", -72f },
                 { "Pull", -112f },
                 { "OnDrive", -150f },
                 { "StraightDrive", 180f },
                 { "OffDrive", 152f },
                 { "CoverDrive", 120f },
                 { "SquareCut", 78f },
                 { "LateCut", 26f },
                 { "ByeArea", 0f }
             };

        /// <summary>
        /// Set in OnSceneEnabled and read by every handler, panel filler and Update.
        /// </summary>
        private OverSummaryState _parentSubState;
        private GameObject _currentActivePanel;
        /// <summary>
        /// Allows one ready request per scene enable; only OnSceneEnabled clears it, so repeated
        /// clicks after the first do nothing even if the request fails.
        /// </summary>
        private bool _readyClicked;
        /// <summary>
        /// Set by FinishScene so that Update stops touching the timer and status panel during the
        /// exit animation.
        /// </summary>
        private bool _sceneFinished;
        /// <summary>
        /// Recomputed every frame by Update from the remaining timer seconds.
        /// </summary>
        private bool _lockOverEnd;

        /// <summary>
        /// Also reached from the maintenance popup. It only asks for confirmation; the quit itself
        /// happens in ProcessOpponentLeftClick, and only for the OnContinuePlaying button.
        /// </summary>
        public void OnAutoResolveClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            if (_parentSubState.UserGameDataController.Match.CurrentMatchData.IsMatchFinished)
            {
                return;
            }

            _parentSubState.PopupController.ShowMessageBox(
                ENotificationType.OpponentLeft,
                ProcessOpponentLeftClick,
                string.Empty,
                string.Empty,
                false);
        }

        public void OnSettingsButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            _parentSubState.ProcessSettingsClick();
        }

        /// <summary>
        /// Opens OverStrategy with the fixed argument 2, whereas OnChangePlayersClicked passes the
        /// integer value of the innings type.
        /// </summary>
        public void OnChangeFieldClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            if (_parentSubState.UserGameDataController.Match.CurrentMatchData.IsMatchFinished)
            {
                return;
            }

            _parentSubState.SubSceneSwitcher.SwitchToScene("OverStrategy",
                2);
        }

        /// <summary>
        /// Once the over data reports the match finished, this button leads to statistics and skips
        /// both the single-click guard and the timer lock.
        /// </summary>
        public void OnReadyClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            if (_parentSubState.UserGameDataController.CurrentOverData.CommonInfo.IsMatchFinished)
            {
                ProcessSwitchingToStatistics();
                return;
            }

            // Ignored after the first click, or when the timer is within cLockTime of its end.
            if (_readyClicked || _lockOverEnd)
            {
                return;
            }

            _readyClicked = true;

            // The match id is sent as a string JSON node under "matchId".
            var request = new Dictionary<string, JSONNode>
            {
                {
                    "matchId",
                    _parentSubState.OverData.CommonInfo.MatchId.ToString()
                }
            };
            _parentSubState.WebSocketConnection.SendRequest(
                "game-setup/set-ready-to-match",
                request
            );
        }

        public void OnChangePlayersClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            if (_parentSubState.UserGameDataController.Match.CurrentMatchData.IsMatchFinished)
            {
                return;
            }

            _parentSubState.SubSceneSwitcher.SwitchToScene("OverStrategy",
                (int)_parentSubState.OverData.InningType);
        }

        /// <summary>
        /// Only plays the click sound; the slider value is not used.
        /// </summary>
        public void OnStrikerValueChanged(float value)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
        }

        /// <summary>
        /// Clears both flags before anything else, so that a re-enabled scene accepts a new ready
        /// click and Update runs again.
        /// </summary>
        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();

            _readyClicked = false;
            _sceneFinished = false;

            _parentSubState = GetParentState<OverSummaryState>();
            _midToggleTab.SubscribeOnToggleClick(ProcessToggleClick);
        }

        /// <summary>
        /// Hides the buttons and stops Update, then runs the chained panel hide; callback runs only
        /// after the last slide of that chain ends.
        /// </summary>
        public override void FinishScene(Action callback)
        {
            ShowButtons(false);
            _sceneFinished = true;
            ShowPanels(false, callback);
        }

        /// <summary>
        /// Only plays the click sound; the value is not used.
        /// </summary>
        public void OnNonStrikerValueChanged(float value)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
        }

        /// <summary>
        /// The index comes from a highlight button closure; an index past the over's results is
        /// ignored.
        /// </summary>
        public void OnHighlightClicked(int index)
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            if (index >= _parentSubState.OverData.OverResults.Length)
            {
                return;
            }

            // Stores the chosen ball's result on the shared controller before ReplayUI opens with
            // the over data and that ball's entry.
            _parentSubState.UserGameDataController.ThrowBallResult = _parentSubState.OverData.OverResults[index].Result;
            _parentSubState.SubSceneSwitcher.SwitchToScene("ReplayUI",
                _parentSubState.OverData,
                _parentSubState.OverData.OverResults[index]);
        }

        /// <summary>
        /// Slides obj's anchored position to (x, y) over time seconds on a coroutine of this
        /// behaviour, then calls callback.
        /// </summary>
        public void MoveObject(GameObject obj, float time, float x, float y, Action callback = null)
        {
            StartCoroutine(ProcessMoveObject(obj, time, x, y, callback));
        }

        /// <summary>
        /// Refills the top, middle and bottom panels from the current data; the middle panel also
        /// rebuilds its lists and highlight buttons.
        /// </summary>
        protected override void ResetSceneState()
        {
            base.ResetSceneState();

            SetTopPanelData();
            SetMiddlePanelData();
            SetBottomPanelData();
        }

        protected override void ProcessSceneStart(Action callback)
        {
            base.ProcessSceneStart(callback);

            ShowPanels(true);
            ShowButtons(true);
            SetShotDirections();

            // When strategies are not loaded yet, they are fetched first and the dots are placed
            // in the callback, so the dots can appear after the panels have started moving.
            if (_parentSubState.UserGameDataController.FieldingStrategies == null)
            {
                _parentSubState.UserGameDataController.Game.UpdateFieldingStrategies(strategie =>
                {
                    SetStrategyPoints();
                });
            }
            else
            {
                SetStrategyPoints();
            }

            // When maintenance is pending, shows the warning popup; only its auto-resolve button
            // leads into the OnAutoResolveClicked confirmation.
            MaintenanceData data = _parentSubState.UserGameDataController.Maintenance;
            if (data != null && data.IsWaitingForMaintenance)
            {
                _parentSubState.PopupController.ShowMessageBox(
                   ENotificationType.MaintenancePopup,
                   (type) =>
                   {
                       if (type == ENotificationButtonType.OnAutoResolveClicked)
                       {
                            OnAutoResolveClicked();
                       }
                   },
                   string.Empty,
                   string.Empty,
                   EMaintenanceScreenType.InGameWarning
               );
            }

            SetExtrasText();
        }

        /// <summary>
        /// Skips all work once the scene is finishing, when there is no match data, or when the
        /// match is already ready for the next over.
        /// </summary>
        protected void Update()
        {
            if (_sceneFinished ||
                _parentSubState.UserGameDataController.Match.CurrentMatchData == null ||
                _parentSubState.UserGameDataController.Match.CurrentMatchData.IsReadyForNextOver)
            {
                return;
            }

            // Seconds left until the settings timer ends, measured against UTC; for example 12.7
            // shows "12 sec".
            double seconds = (_parentSubState.UserGameDataController.Match.CurrentMatchData.SettingsTimerEnd -
                        DateTime.UtcNow).TotalSeconds;
            // At zero or below, the text keeps its last shown value.
            if (seconds > 0)
            {
                _timerText.text = $"{Convert.ToString((int)seconds)} sec";
            }

            // For example 6.9 seconds left gives a lock, because 6.9 < 7.
            _lockOverEnd = seconds < cLockTime;

            CheckStatusPanel();
        }

        /// <summary>
        /// Keeps the ready checkboxes and the opponent-left panel in step with the match data on
        /// each frame.
        /// </summary>
        private void CheckStatusPanel()
        {
            CheckStatusCheckboxState(_teamOneStatus, _parentSubState.UserGameDataController.Match.CurrentMatchData.IsHostReadyToNextOver);
            CheckStatusCheckboxState(_teamTwoStatus, _parentSubState.UserGameDataController.Match.CurrentMatchData.IsGuestReadyToNextOver);

            // Swaps the info panel and the opponent-left panel only when the opponent-left state
            // differs from what is shown.
            if (_parentSubState.UserGameDataController.Match.CurrentMatchData.IsOpponentLeft != _opponentLeftPanel.activeSelf)
            {
                _statusPanelInfo.SetActive(!_parentSubState.UserGameDataController.Match.CurrentMatchData.IsOpponentLeft);
                _opponentLeftPanel.SetActive(_parentSubState.UserGameDataController.Match.CurrentMatchData.IsOpponentLeft);
            }
        }

        /// <summary>
        /// Writes IsOn only when the state changed, so the toggle is not set again on every frame.
        /// </summary>
        private void CheckStatusCheckboxState(SpriteSwitchToggle checkBox, bool state)
        {
            if (checkBox.IsOn != state)
            {
                checkBox.IsOn = state;
            }
        }

        /// <summary>
        /// Shows the user team's name with the score of the side chosen below and the current over
        /// number.
        /// </summary>
        private void SetTopPanelData()
        {
            InitializedMatchData data = _parentSubState.UserGameDataController.Match.CurrentMatchData;
            bool isFirstInning = data.CurrentOverData.CommonInfo.InningsPlayed == cFirstInningIndex;

            // The two booleans match when the user batted first and this is the first innings, or
            // bowled first and this is a later innings; then the user's score is used. For
            // example, a user batting second in the first innings gets the opponent's score.
            int teamRuns = isFirstInning == data.IsFirstBatting
                ? data.UserTeam.Runs
                : data.OpponentTeam.Runs;
            int teamWickets = isFirstInning == data.IsFirstBatting
                ? data.UserTeam.Wickets
                : data.OpponentTeam.Wickets;

            _topTeamName.text = data.UserTeam.TeamName;
            _topTeamScore.text = $"{teamRuns}-{teamWickets}";
            // The over number is formatted in the current culture.
            _topTeamOvers.text = Convert.ToString(_parentSubState.OverData.CommonInfo.Over,
                CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The first-batting team goes on the first line and the other team on the second.
        /// </summary>
        private void SetBottomPanelData()
        {
            InitializedMatchData data = _parentSubState.UserGameDataController.Match.CurrentMatchData;
            MatchTeamInfo firstTeamData = data.IsFirstBatting
                ? data.UserTeam
                : data.OpponentTeam;
            MatchTeamInfo secondTeamData = data.IsFirstBatting
                ? data.OpponentTeam
                : data.UserTeam;

            _botFirstTeamName.text = firstTeamData.TeamName;
            _botSecondTeamName.text = secondTeamData.TeamName;
            _botFirstTeamScore.text = $"{firstTeamData.Runs}-{firstTeamData.Wickets}";

            // While the first innings is on, the second team has no score yet, so the line shows
            // "N/A".
            if (_parentSubState.OverData.CommonInfo.InningsPlayed == cFirstInningIndex)
            {
                _botSecondTeamScore.text = "N/A";
            }
            else
            {
                _botSecondTeamScore.text = $"{secondTeamData.Wickets}-{secondTeamData.Runs}";
            }
        }

        private void SetTeamScoreText(Text scoreText, bool isHostTeam, bool isBatting, bool runsFirst)
        {
            int runs;
            int wickets;

            if (isHostTeam)
            {
                runs = isBatting
                    ? _parentSubState.OverData.HostTeam.Runs
                    : _parentSubState.OverData.GuestTeam.Runs;
                wickets = isBatting
                    ? _parentSubState.OverData.HostTeam.Wickets
                    : _parentSubState.OverData.GuestTeam.Wickets;
            }
            else
            {
                runs = !isBatting
                    ? _parentSubState.OverData.HostTeam.Runs
                    : _parentSubState.OverData.GuestTeam.Runs;
                wickets = !isBatting
                    ? _parentSubState.OverData.HostTeam.Wickets
                    : _parentSubState.OverData.GuestTeam.Wickets;
            }

            scoreText.text = runsFirst
                ? $"{runs}-{wickets}"
                : $"{wickets}-{runs}";
        }

        /// <summary>
        /// Returns the tab to index 0 with the left panel visible and clickable and the right panel
        /// transparent and not clickable.
        /// </summary>
        private void SetMiddlePanelData()
        {
            _midToggleTab.ResetTab(0);
            _midToggleTab.SubscribeOnToggleClick(ProcessToggleClick);
            _midLeftPanel.alpha = 1;
            _midRightPanel.alpha = 0;
            _midLeftPanel.blocksRaycasts = true;
            _midRightPanel.blocksRaycasts = false;

            // Inning1 shows the bowling panel, grid and change-tactics widgets; Inning0 shows the
            // batting panel and the score card text.
            _midBowlingPanel.SetActive(_parentSubState.OverData.InningType == EInningType.Inning1);
            _midBattingPanel.SetActive(_parentSubState.OverData.InningType == EInningType.Inning0);
            _midScoreCardText.SetActive(_parentSubState.OverData.InningType == EInningType.Inning0);
            _midBowlingGrid.SetActive(_parentSubState.OverData.InningType == EInningType.Inning1);
            _midChangeTactics.SetActive(_parentSubState.OverData.InningType == EInningType.Inning1);
            // Any innings type other than Inning1 uses the batting panel here.
            _currentActivePanel = _parentSubState.OverData.InningType == EInningType.Inning1
                    ? _midBowlingPanel
                    : _midBattingPanel;
            // Reparents the change-button mask into the active panel so that it moves with that
            // panel.
            _changeButtonMask.SetParent(_currentActivePanel.transform);
            _leftToggleText.text = _parentSubState.OverData.InningType == EInningType.Inning0
                    ? "Batting"
                    : "Bowling";

            // Starts on background slot 1, the slot ProcessToggleClick picks for tab 0.
            _overBgImage.sprite = _bgSprites[cFirstInningIndex];
            _overBgImage.material = _bgMaterials[cFirstInningIndex];
            foreach (RectTransform shot in _shots)
            {
                shot.GetComponent<Image>().sprite = _lineSprite;
            }

            _midField.transform.localScale = _fieldScales[(int)_parentSubState.OverData.InningType];

            // Inning0 fills the batting list and striker panels; every other value takes the
            // bowling branch.
            if (_parentSubState.OverData.InningType == EInningType.Inning0)
            {
                GenerateBattingData(_parentSubState.OverData.BatsmenData);
                SetBatsmenPanelsData();
            }
            else
            {
                GenerateBowlingData(_parentSubState.OverData.BowlersData);
                SetBowlerPanelData();
            }

            SetLastOverPanelData();
            SetStatusPanel();
        }

        /// <summary>
        /// Sets the status widgets directly, unlike CheckStatusPanel, which writes only on change.
        /// </summary>
        private void SetStatusPanel()
        {
            _teamOneStatus.IsOn = _parentSubState.UserGameDataController.Match.CurrentMatchData.IsHostReadyToNextOver;
            _teamTwoStatus.IsOn = _parentSubState.UserGameDataController.Match.CurrentMatchData.IsGuestReadyToNextOver;
            _teamOne.text = _parentSubState.UserGameDataController.Match.CurrentMatchData.HostTeam.TeamName;
            _teamTwo.text = _parentSubState.UserGameDataController.Match.CurrentMatchData.GuestTeam.TeamName;
            _statusPanelInfo.SetActive(!_parentSubState.UserGameDataController.Match.CurrentMatchData.IsOpponentLeft);
            _opponentLeftPanel.SetActive(_parentSubState.UserGameDataController.Match.CurrentMatchData.IsOpponentLeft);
        }

        /// <summary>
        /// Places one red dot per strategy position and labels it with its field number. Dot i
        /// shows position entry i + 1, so dot 0 is labelled "1". Dots at or past the position count
        /// are left as they were. A position name that the field container does not find hides its
        /// dot.
        /// </summary>
        private void SetStrategyPoints()
        {
            FieldingStrategyInfo strategyData = GetStrategyById(_parentSubState.OverData.StrategyId);

            for (int i = 0; i < _redDots.Length; i++)
            {
                if (i < strategyData.Positions.Count)
                {
                    int fieldNumber = i + 1;

                    Transform position = _fieldPoints.GetPositionByName(strategyData.Positions[fieldNumber]);
                    _redDots[i].gameObject.SetActive(position != null);

                    if (position != null)
                    {
                        _redDots[i].transform.position = position.position;
                        _redDots[i].GetComponentInChildren<Text>().text = Convert.ToString(fieldNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Matches shot line i with hit direction i. Lines without a direction, with the none
        /// value, or with a direction not in the table are hidden. For example "Pull" rotates its
        /// line to -112 degrees.
        /// </summary>
        private void SetShotDirections()
        {
            for (int i = 0; i < _shots.Length; i++)
            {
                bool isActive = false;
                if (i < _parentSubState.OverData.HitDirections.Length)
                {
                    // The direction's string form is the key into _shotDirections.
                    string dictItem = _parentSubState.OverData.HitDirections[i].ToString();
                    isActive = !string.IsNullOrEmpty(dictItem)
                        && dictItem != cNoneDirection
                        && _shotDirections.ContainsKey(dictItem);

                    if (isActive)
                    {
                        _shots[i].transform.localRotation = Quaternion.Euler(
                            0,
                            0,
                            _shotDirections[dictItem]);
                    }
                }

                _shots[i].gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// Lists the bowler's body skills one per line, in the order agility, power, speed, health,
        /// morale.
        /// </summary>
        private void SetBowlerPanelData()
        {
            _midBowlName.text = _parentSubState.OverData.Bowler.FullName;
            PlayerBodySkills bodyskills = _parentSubState.OverData.Bowler.BodySkills;
            _midBowlStatsText.text = GenerateTextRows(
                bodyskills.Agility,
                bodyskills.Power,
                bodyskills.Speed,
                bodyskills.Health,
                bodyskills.Morale
            );

            _midBowlScroll.GenerateSkills(_parentSubState.OverData.Bowler.TrainedSkillIndexes);
        }

        /// <summary>
        /// Names are truncated with an ellipsis to fit their text fields; both aggression widgets
        /// report changes to OnAggressionChanged.
        /// </summary>
        private void SetBatsmenPanelsData()
        {
            Helper.Gui.SetTextWithEllipsisByPreferredWith(_strikerName, _parentSubState.OverData.Striker.ShortName);
            Helper.Gui.SetTextWithEllipsisByPreferredWith(_nonStrikerName, _parentSubState.OverData.NonStriker.ShortName);
            _midBatStrikerScroll.GenerateSkills(_parentSubState.OverData.Striker.TrainedSkillIndexes);
            _midBatNonStrikerScroll.GenerateSkills(_parentSubState.OverData.NonStriker.TrainedSkillIndexes);
            _strikerAggression.SetPlayer(_parentSubState.OverData.Striker);
            _strikerAggression.SetAggressionProcessor(OnAggressionChanged);
            _nonStrikerAggression.SetPlayer(_parentSubState.OverData.NonStriker);
            _nonStrikerAggression.SetAggressionProcessor(OnAggressionChanged);
        }

        /// <summary>
        /// Writes the new aggression into the matching batsman entry of BatsmenOrder and saves the
        /// whole order. The widget's tab stays locked until the save succeeds or fails. A player
        /// missing from the order causes no save and no lock; the method also does nothing once the
        /// match is finished.
        /// </summary>
        private void OnAggressionChanged(SceneAggressionItem item)
        {
            if (_parentSubState.UserGameDataController.Match.CurrentMatchData.IsMatchFinished)
            {
                return;
            }

            TacticsItem[] tactics = _parentSubState.UserGameDataController.Match.CurrentMatchData.BatsmenOrder;
            bool found = false;

            foreach (TacticsItem tactic in tactics)
            {
                if (tactic.PlayerId == item.SelectedPlayer.PlayerId)
                {
                    tactic.PlayerAggression = item.AggressionLevel;
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                return;
            }
            item.AggressionTab.LockToggleTab(true);

            _parentSubState.UserGameDataController.Game.SaveMatchBatsmenOrder(tactics,
                () =>
                {
                    item.AggressionTab.LockToggleTab(false);
                },
                (data) =>
                {
                    item.AggressionTab.LockToggleTab(false);
                });
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, so childCount stays fixed during the loop
        /// and GetChild(i) reaches each old button.
        /// </summary>
        private void SetLastOverPanelData()
        {
            for (int i = 0; i < _highlightButtonsParent.childCount; i++)
            {
                Destroy(_highlightButtonsParent.GetChild(i).gameObject);
            }

            // Sized to the number of ball results, and its length sets how many buttons are built.
            string[] summary = new string[_parentSubState.OverData.OverResults.Length];

            for (int i = 0; i < summary.Length; i++)
            {
                var highlightItem = Instantiate(_highlightButtonPrefab);
                // SetParent keeps the world scale by default, so the scale is reset to one after
                // parenting.
                highlightItem.transform.SetParent(_highlightButtonsParent);
                Transform resultTransform = highlightItem.transform.Find(cHighlightResultTransformName);

                if (resultTransform != null)
                {
                    Text resultText = resultTransform.GetComponent<Text>();
                    resultText.text = string.Format(
                        cLineFormat,
                        i + 1,
                        _parentSubState.OverData.OverResults[i].KeyMoment.Description);
                }

                highlightItem.transform.localScale = Vector3.one;
                highlightItem.SetActive(true);

                var button = highlightItem.GetComponent<Button>();
                if (button != null)
                {
                    // Copies the loop index so that each listener keeps its own value instead of
                    // sharing the loop variable.
                    int highlightIndex = i;
                    button.onClick.AddListener(() => { OnHighlightClicked(highlightIndex); });
                }
            }
        }

        /// <summary>
        /// Puts each value on its own line with a trailing newline, for example (5, 7) gives "5",
        /// newline, "7", newline.
        /// </summary>
        private string GenerateTextRows(params int[] data)
        {
            string returnValue = string.Empty;

            for (int i = 0; i < data.Length; i++)
            {
                returnValue += Convert.ToString(data[i]) + Environment.NewLine;
            }

            return returnValue;
        }

        /// <summary>
        /// Acts only when the toggle reports correct; index 0 means the left panel. Raycasts switch
        /// at once, then the hidden panel fades out and the shown panel fades in after it.
        /// </summary>
        private void ProcessToggleClick(bool correct, int index)
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            if (correct)
            {
                CanvasGroup hide = index == 0 ? _midRightPanel : _midLeftPanel;
                CanvasGroup show = index == 0 ? _midLeftPanel : _midRightPanel;

                // for Batting we change image
                if (_parentSubState.OverData.InningType == EInningType.Inning0)
                {
                    // Only in the batting innings: tab 0 uses background slot 1, any other tab
                    // uses slot 0.
                    _overBgImage.sprite = (index == 0) ? _bgSprites[1] : _bgSprites[0];
                    _overBgImage.material = (index == 0) ? _bgMaterials[1] : _bgMaterials[0];
                }

                hide.blocksRaycasts = false;
                show.blocksRaycasts = true;
                _parentSubState.UiAnimationControllerV2.FadeUiElement(hide,
                    cAnimationTime,
                    0f,
                    () =>
                    {
                        _parentSubState.UiAnimationControllerV2.FadeUiElement(show, cAnimationTime, 1f);
                    });
            }
        }

        /// <summary>
        /// Scales the four buttons in or out as one group, staggered by cAnimationDelay.
        /// </summary>
        private void ShowButtons(bool show)
        {
            _parentSubState.UiAnimationControllerV2.ScaleObjectGroup(
                    cAnimationTime,
                    cAnimationDelay,
                    show,
                    _autoButton, _playButton, _timerBg, _settingsButton);
        }

        /// <summary>
        /// Showing moves the middle panel to the centre first and then the side panels, which carry
        /// callback. Hiding reverses the order, with the side panels first and the middle panel
        /// last, which carries callback. The top and bottom panels move in parallel and do not
        /// wait.
        /// </summary>
        private void ShowPanels(bool show, Action callback = null)
        {
            float topShiftY = show ? 0 : -1f;
            float bottomShiftY = show ? 1 : 2;

            // The bottom panel goes to y 0 when shown and -1 when hidden; the top panel goes to 1
            // and 2.
            _parentSubState.UiAnimationControllerV2.MoveObject(_bottomSummaryPanel,
                cMoveTime,
                cCenterPosition, topShiftY, null);
            _parentSubState.UiAnimationControllerV2.MoveObject(_topSummaryPanel,
                cMoveTime,
                cCenterPosition, bottomShiftY, null);

            if (show)
            {
                _parentSubState.UiAnimationControllerV2.MoveObject(_middleSummaryPanel,
                    cMoveTime,
                    cCenterPosition, cCenterPosition, () =>
                    {
                        ShowSidePanels(true, callback);
                    });
            }
            else
            {
                ShowSidePanels(false, () =>
                {
                    _parentSubState.UiAnimationControllerV2.MoveObject(_middleSummaryPanel,
                        cMoveTime,
                        -1f, cCenterPosition, callback);
                });
            }
        }

        /// <summary>
        /// The last-over panel slides on its own. The batting/bowling panel and the change button
        /// are chained: on show the panel comes first, then the button; on hide the button comes
        /// first, then the panel, and callback runs after the panel.
        /// </summary>
        private void ShowSidePanels(bool show, Action callback = null)
        {
            float shiftX = show ? 0 : cSidePanelPosRight;

            MoveObject(_midLastOverPanel, cMoveTime, shiftX, 0, null);

            if (show)
            {
                MoveObject(_midBattingBowlingPanel, cMoveTime, 0, 0, () =>
                {
                    ShowSideChangeButton(true, callback);
                });
            }
            else
            {
                ShowSideChangeButton(false, () =>
                {
                    MoveObject(_midBattingBowlingPanel, cMoveTime, cSidePanelPosLeft, 0, callback);
                });
            }
        }

        /// <summary>
        /// Resets the mask to the anchored origin each time, so the status panel alignment and the
        /// button move start from the same place.
        /// </summary>
        private void ShowSideChangeButton(bool show, Action callback = null)
        {
            _changeButtonMask.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

            if (show)
            {
                // move Status panel at the same x position with mask
                RectTransform _statusPanelTransform = _statusPanel.GetComponent<RectTransform>();
                _statusPanelTransform.transform.position = new Vector3(_changeButtonMask.transform.position.x,
                                                            _statusPanelTransform.transform.position.y);
            }

            _parentSubState.UiAnimationControllerV2.ScaleObject(_statusPanel, cAnimationTime, show);

            // The button moves to anchored y 0 when shown or cChangeButtonPosY when hidden, then
            // callback runs.
            float shiftY = show ? 0 : cChangeButtonPosY;

            MoveObject(_midLeftChange.gameObject, cMoveTime, cCenterPosition, shiftY, callback);
        }

        /// <summary>
        /// Uses the reference batsman as a template: its texts are set for each player and then
        /// cloned, so each clone keeps that player's texts. Rows are numbered from 1, and the list
        /// scrolls back to the top afterwards.
        /// </summary>
        private void GenerateBattingData(StatisticsBattingItem[] playersData)
        {
            ClearScrollRect(_midScrollRect);

            for (int i = 0; i < playersData.Length; i++)
            {
                PlayerInfo player = _parentSubState.UserGameDataController.GetPlayerById(playersData[i].PlayerId);

                _referenceBatsmanName.text = string.Format(cLineFormat,
                    (i + 1),
                    player.DynamicName);
                _referenceBatsmanScore.text = Convert.ToString(playersData[i].Runs);

                InstantiateReferenceitem(_referenceBatsman, _midScrollRect);
            }

            ResetScrollRect(_midScrollRect, false);
        }

        /// <summary>
        /// Linear search by id; returns null when no strategy matches.
        /// </summary>
        private FieldingStrategyInfo GetStrategyById(int id)
        {
            foreach (FieldingStrategyInfo info in _parentSubState.UserGameDataController.FieldingStrategies)
            {
                if (info.StrategyId == id)
                {
                    return info;
                }
            }

            return null;
        }

        /// <summary>
        /// Same template pattern as the batting list, with five figures per bowler; the run rate is
        /// formatted in the current culture.
        /// </summary>
        private void GenerateBowlingData(StatisticsBowlingItem[] playersData)
        {
            ClearScrollRect(_midScrollRect);

            for (int i = 0; i < playersData.Length; i++)
            {
                PlayerInfo player = _parentSubState.UserGameDataController.GetPlayerById(playersData[i].PlayerId);

                _referenceBowlerName.text = player.DynamicName;
                _referenceOvers.text = Convert.ToString(playersData[i].Overs);
                _referenceMaidens.text = Convert.ToString(playersData[i].Maidens);
                _referenceRuns.text = Convert.ToString(playersData[i].Runs);
                _referenceWickets.text = Convert.ToString(playersData[i].Wickets);
                _referenceRunRate.text = Convert.ToString(playersData[i].RunRate, CultureInfo.CurrentCulture);

                InstantiateReferenceitem(_referenceBowler, _midScrollRect);
            }

            ResetScrollRect(_midScrollRect, false);
        }

        /// <summary>
        /// true zeroes only the content's local x, false only its local y; the other axis keeps its
        /// value.
        /// </summary>
        private void ResetScrollRect(ScrollRect rect, bool xDirection)
        {
            Vector3 localPos = rect.content.transform.localPosition;
            localPos.x = xDirection ? 0 : localPos.x;
            localPos.y = !xDirection ? 0 : localPos.y;
            rect.content.transform.localPosition = localPos;
        }

        /// <summary>
        /// Blocks the share popup and shows the splash before asking for the last match's
        /// statistics. On success the statistics state opens, carrying the GameMenuState type; on
        /// error the game menu opens.
        /// </summary>
        private void ProcessSwitchingToStatistics()
        {
            _parentSubState.ShareController.CanShowPopup = false;
            _parentSubState.SplashScreen.ShowLevelSplashScreen(null, false);

            _parentSubState.UserGameDataController.Statistics.GetMatchStatistics(
                _parentSubState.UserGameDataController.Match.LastMatchId,
                OnMatchStatisticUpdated,
                OnMatchStatisticUpdateError);
        }

        private void OnMatchStatisticUpdated(MatchStatisticsData statisticsData)
        {
            _parentSubState.SubSceneSwitcher.ParentStateSwitcher.SetState<GameStatisticsRootState>(statisticsData, typeof(GameMenuState));
        }

        private void OnMatchStatisticUpdateError(RequestErrorData errorData)
        {
            _parentSubState.SubSceneSwitcher.ParentStateSwitcher.SetState<GameMenuState>();
        }

        /// <summary>
        /// Only the OnContinuePlaying button marks the user as having left and quits the match;
        /// other buttons close the box without effect.
        /// </summary>
        private void ProcessOpponentLeftClick(ENotificationButtonType type)
        {
            if (type == ENotificationButtonType.OnContinuePlaying)
            {
                _parentSubState.UserGameDataController.Match.CurrentMatchData.IsUserLeftMatch = true;
                _parentSubState.UserGameDataController.Match.QuitFromMatch();
            }
        }

        /// <summary>
        /// Parents the clone under the scroll content and resets its scale, since SetParent keeps
        /// world scale by default.
        /// </summary>
        private void InstantiateReferenceitem(GameObject reference, ScrollRect scrollRect)
        {
            GameObject obj = Instantiate(reference);
            obj.transform.SetParent(scrollRect.content);
            obj.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// DestroyImmediate removes each child at once, so index 0 is always the next remaining
        /// child and the loop runs childCount times.
        /// </summary>
        private void ClearScrollRect(ScrollRect rect)
        {
            int childCount = rect.content.transform.childCount;

            for (int i = 0; i < childCount; i++)
            {
                DestroyImmediate(_midScrollRect.content.GetChild(0).gameObject);
            }
        }

        /// <summary>
        /// Waits one frame before reading the layout, then eases from the start to the target. The
        /// timer advances by unscaledDeltaTime / time, so Time.timeScale does not change the
        /// duration. The ease (1 - cos(pi t)) / 2 gives 0 at t 0, 0.5 at t 0.5 and 1 at t 1. If the
        /// last step overshoots, for example t 1.05 gives about 0.994, the snap after the loop
        /// lands the object exactly on the target before callback runs.
        /// </summary>
        private IEnumerator ProcessMoveObject(GameObject obj, float time, float x, float y, Action callback)
        {
            float timer = 0f;
            RectTransform objTransform = obj.GetComponent<RectTransform>();
            Vector2 originPosition = objTransform.anchoredPosition;

            var targetPosition = new Vector2(x, y);

            yield return null; // wait one frame to obtain actual width of some panels

            while (timer <= 1f)
            {
                timer += Time.unscaledDeltaTime / time;
                float value = Mathf.Abs(Mathf.Cos(timer * Mathf.PI) - 1) * 0.5f;

                objTransform.anchoredPosition = Vector2.Lerp(
                    originPosition,
                    targetPosition,
                    value
                );

                yield return null;
            }

            if (timer >= 1f)
            {
                objTransform.anchoredPosition = targetPosition;

                if (callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// Extras show only in the Inning0 innings. Wides and no balls are counted from the key
        /// moments; for example 2 wides and 1 no ball give "Extras: (wd 2, nb 1)" and a total of
        /// "3", while a single no ball gives "Extras: (nb 1)".
        /// </summary>
        private void SetExtrasText()
        {
            _extrasText.gameObject.SetActive(_parentSubState.OverData.InningType == EInningType.Inning0);
            _extrasCommonText.gameObject.SetActive(_parentSubState.OverData.InningType == EInningType.Inning0);

            int wides = 0;
            int noBalls = 0;

            foreach (var result in _parentSubState.OverData.OverResults)
            {
                switch (result.KeyMoment.MomentType)
                {
                    case ESpecialMoments.WideBall:
                        wides++;
                        break;
                    case ESpecialMoments.NoBall:
                        noBalls++;
                        break;
                }
            }

            int commonCount = wides + noBalls;

            // With no extras, both texts are cleared or hidden even in the Inning0 innings.
            if (commonCount != 0)
            {
                string text = cExtrasTextFormat;

                if (wides != 0)
                {
                    text += $"wd {wides}";
                }

                if (noBalls != 0)
                {
                    // The comma is added only when a wides part comes before it.
                    if (wides != 0)
                    {
                        text += ", ";
                    }

                    text += $"nb {noBalls}";
                }

                text += cClosingBracket;

                _extrasText.text = text;
                _extrasCommonText.text = Convert.ToString(commonCount);
            }
            else
            {
                _extrasText.text = string.Empty;
                _extrasText.gameObject.SetActive(false);
                _extrasCommonText.gameObject.SetActive(false);
            }
        }
    }
}
