/*
 * Shows a fielding strategy or one player's details in a single panel and switches between those
 * views with a fade. SetPanelState fades the visible section out, swaps which section is active,
 * moves and resizes the skill list for the chosen state, then fades the new section in.
 * SetPlayerInfo and SetStrategyInfo only fill the sections with data and do not change which one
 * is visible. The IUiAnimationAlternative and IUserGameData services are resolved in Awake, so
 * those calls need the component to have woken first. ResetPanel returns everything to a hidden,
 * stateless start.
 */
using System;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class SceneStrategyPanel : UnityMonoBehaviour
    {
        #region static fields

        /// <summary>
        /// Duration passed to each fade; a switch runs two of them back to back, first out and then
        /// in.
        /// </summary>
        private const float cAnimationTime = 0.1f;
        private const float cSkillSectionHeightBatting = -75.2f;
        private const float cSkillSectionHeightBowling = 71.3f;
        private const float cMaskHeightBowling = 463f;
        private const float cMaskHeightBatting = 315f;

        #endregion

        #region fields

        /// <summary>
        /// Index 0 is the batsman layout and index 1 the bowler layout, applied as the local y of
        /// _skillSection; because the field is serialized, values stored in the scene replace these
        /// initializers.
        /// </summary>
        [SerializeField]
        private float[] _skillSectionPos = new[] { -75.2f, 71.3f };
        /// <summary>
        /// Same indexing as _skillSectionPos; the chosen value becomes the height (sizeDelta.y) of
        /// the skill scroll rect.
        /// </summary>
        [SerializeField]
        private float[] _skillSectionHeight = new[] { 315f, 463f };
        [SerializeField]
        private CanvasGroup _strategySection;

        [SerializeField]
        private CanvasGroup _playerSection;

        [SerializeField]
        private Image _playerAvatar;

        [SerializeField]
        private SceneLevelItem _playerLevel;

        [SerializeField]
        private SceneSpecializationItem _playerSpec;

        [SerializeField]
        private Text _playerName;

        [SerializeField]
        private Text _strength;

        [SerializeField]
        private Text _agility;

        [SerializeField]
        private Text _speed;

        [SerializeField]
        private Text _stamina;

        [SerializeField]
        private SceneAggressionItem _batsmanAggression;

        [SerializeField]
        private SkillScrollRect _skillRect;

        [SerializeField]
        private FieldPositionsContainer _fieldPoints;
        /// <summary>
        /// Field markers; marker i is placed at strategy position i + 1 and labelled with that
        /// number.
        /// </summary>
        [SerializeField]
        private GameObject[] _playerRedSprites;
        [SerializeField]
        private Transform _fieldContentForText;
        [SerializeField]
        private GameObject _referenceText;
        [SerializeField]
        private RectTransform _skillSection;
        /// <summary>
        /// Starts at None so the first SetPanelState call never hits the same-state early return.
        /// </summary>
        private EStrategyPanelState _currentState = EStrategyPanelState.None;
        private IUiAnimationAlternative _animation;
        private IUserGameData _userData;

        #endregion

        #region methods

        /// <summary>
        /// Does nothing when asked for the state already set; otherwise onElementsHidden runs once
        /// the old section is fully faded out, and callback is handed to the fade-in.
        /// </summary>
        public void SetPanelState (EStrategyPanelState state, Action onElementsHidden = null, Action callback = null)
        {
            if (_currentState == state)
                return;

            // Every state other than StrategyInfo maps to the player section, None included, so
            // going from BatsmanInfo to BowlerInfo fades the same panel out and back in with a new
            // layout.
            var currentPanel = _currentState == EStrategyPanelState.StrategyInfo ? _strategySection : _playerSection;
            var nextPanel = state == EStrategyPanelState.StrategyInfo ? _strategySection : _playerSection;

            // The state is stored before the fade starts, so a repeated request during the
            // animation returns early instead of starting a second fade.
            _currentState = state;

            _animation.FadeUiElement (currentPanel, cAnimationTime, 0f, () =>
            {
                if (onElementsHidden != null)
                {
                    onElementsHidden ();
                }
                currentPanel.gameObject.SetActive (false);
                nextPanel.gameObject.SetActive (true);
                // The layout changes while both sections are hidden, so the skill list's jump in
                // position and size is never seen.
                ProcessPanelObjectSwitching (state);
                _animation.FadeUiElement (nextPanel, cAnimationTime, 1f, callback);
            });
        }

        /// <summary>
        /// Fills the player section from one player; it needs at least one entry in
        /// Specializations, because index 0 is read without a check.
        /// </summary>
        public void SetPlayerInfo (PlayerInfo player)
        {

            _playerName.text = player.DynamicName;
            // The avatar comes back later through OnPlayerAvatarDownloaded; until then the
            // previous player's sprite stays on screen.
            _userData.GetSprite (player.AvatarPath, OnPlayerAvatarDownloaded, null, false);
            _playerLevel.SetLevel (player.ExperienceInfo.CurrentLevel, player.ExperienceInfo.CurrentExperiencePercent);
            _playerSpec.SetSpecialization (player.Specializations[0]);

            _strength.text = Convert.ToString(player.BodySkills.Power);
            _agility.text = Convert.ToString(player.BodySkills.Agility);
            _speed.text = Convert.ToString(player.BodySkills.Speed);
            _stamina.text = Convert.ToString(player.BodySkills.Stamina);

            _batsmanAggression.SetAggression(player.Aggression);
            // The aggression widget keeps the player as well as the level, so a later change made
            // through that widget can refer to this player.
            _batsmanAggression.SelectedPlayer = player;

            _skillRect.GenerateSkills (player.TrainedSkillIndexes);
        }

        /// <summary>
        /// Hides both sections at zero alpha and clears the state to None, so the next
        /// SetPanelState call runs its full fade even for a state shown before.
        /// </summary>
        public void ResetPanel ()
        {
            _playerSection.alpha = 0f;
            _strategySection.alpha = 0f;
            _playerSection.gameObject.SetActive (false);
            _strategySection.gameObject.SetActive (false);
            _currentState = EStrategyPanelState.None;
            _batsmanAggression.SetAggression (EAggressionLevel.Normal);
        }

        public void SetStrategyInfo (FieldingStrategyInfo strategy)
        {
            // Child 0 is destroyed childCount times; DestroyImmediate removes it at once, so the
            // next child moves to index 0, whereas a deferred Destroy would leave the same child
            // in place until the frame ends.
            for (int i = _fieldContentForText.transform.childCount; i > 0; i--)
            {
                DestroyImmediate (_fieldContentForText.transform.GetChild (0).gameObject);
            }
            // Positions is keyed by field number from 1, so marker i shows Positions[i + 1].
            for (var i = 0; i < _playerRedSprites.Length; i++)
            {
                // Markers at or beyond Positions.Count are not touched by this loop.
                if (i < strategy.Positions.Count)
                {
                    var position = i + 1;
                    var transform = _fieldPoints.GetPositionByName (strategy.Positions[position]);
                    // A marker is shown only when the position name matches a point in
                    // _fieldPoints; an unknown name hides that marker and adds no text line.
                    _playerRedSprites[i].SetActive (transform != null);
                    if (transform != null)
                    {
                        var textObject = Instantiate (_referenceText).gameObject;
                        var text = textObject.GetComponent<Text>();
                        text.text = strategy.Positions[position];
                        textObject.transform.SetParent(_fieldContentForText);
                        // SetParent keeps the world scale by default, which can change the local
                        // scale; resetting it to one gives each label the size it has in the
                        // template.
                        textObject.transform.localScale = Vector3.one;
                        _playerRedSprites[i].transform.position = transform.position;
                        _playerRedSprites[i].GetComponentInChildren<Text>().text = Convert.ToString(position);
                    }
                }
            }
        }

        #endregion

        #region private methods

        private void OnPlayerAvatarDownloaded (string url, Sprite sprite)
        {
            _playerAvatar.sprite = sprite;
        }

        /// <summary>
        /// BatsmanInfo shows the aggression control and uses layout index 0; BowlerInfo hides it
        /// and uses index 1. For example, with the default arrays BowlerInfo puts the skill section
        /// at y 71.3 with a list height of 463.
        /// </summary>
        void ProcessPanelObjectSwitching(EStrategyPanelState state)
        {
            Vector2 pos = _skillSection.localPosition;
            var newSize = _skillRect.ScrollRectTransform.sizeDelta;
            switch (state)
            {
                case EStrategyPanelState.BatsmanInfo:
                    _batsmanAggression.gameObject.SetActive(true);
                    pos.y = _skillSectionPos[0];
                    newSize.y = _skillSectionHeight[0];
                    break;
                case EStrategyPanelState.BowlerInfo:
                    _batsmanAggression.gameObject.SetActive(false);
                    pos.y = _skillSectionPos[1];
                    newSize.y = _skillSectionHeight[1];
                    break;
                // StrategyInfo writes back the values just read, so the skill section keeps
                // whatever layout the last player state left.
                case EStrategyPanelState.StrategyInfo:
                    break;
            }
            _skillSection.localPosition = pos;
            _skillRect.ScrollRectTransform.sizeDelta = newSize;
        }

        /// <summary>
        /// The services must be in place before SetPanelState or SetPlayerInfo is called, since
        /// both use them without a null check.
        /// </summary>
        private void Awake ()
        {
            _animation = ResolveDependency<IUiAnimationAlternative> ();
            _userData = ResolveDependency<IUserGameData> ();
        }

        #endregion
    }
}
