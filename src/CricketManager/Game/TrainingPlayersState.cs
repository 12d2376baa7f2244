using System.Collections.Generic;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using static CricketManager.Game.ServerApiData;
using UnityEngine.UI;

#pragma warning disable 0649

namespace CricketManager.Game
{
    /// <summary>
    /// TrainingPlayersState provides methods processing actions on TrainingPlayersBehaviour.
    /// </summary>
    public class TrainingPlayersState : CricketSubstate<TrainingPlayersBehaviour>
    {
        #region Constructors

        /// <summary>
        /// An empty constructor.
        /// </summary>
        public TrainingPlayersState()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The selected slot index.
        /// </summary>
        public int SelectedSlotIndex { get; private set; }

        /// <summary>
        /// Are we on tutorial?
        /// </summary>
        public bool IsOnTutorial { get { return !UserGameDataController.User.TutorialStates[ETutorialState.TrainingScene].IsTutorialPlayed; } }

        #endregion

        #region Public Methods

        /// <summary>
        /// An override of State method, called when behaviour is loaded.
        /// </summary>
        /// <param name="args">Args to be passed to the state.</param>
        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            // The first state argument is the slot index; it is unboxed with a cast, so the pusher
            // must pass an int in position zero.
            SelectedSlotIndex = (int)StateArguments[0];
        }

        /// <summary>
        /// Called to switch to previous scene - TrainingSlots.
        /// </summary>
        public void ProcessBackClick()
        {
            // The root state ignores a switch to the scene already shown, so a second back click
            // does nothing.
            SubSceneSwitcher.SwitchToScene("TrainingSlots");
        }

        /// <summary>
        /// Shows a speciffic bowling icon for the speciffic skill.
        /// </summary>
        /// <param name="skill">The skill.</param>
        /// <param name="imageSkill">The image showing the skill icon.</param>
        /// <param name="playerBowlingSkills">The available bowling skill icons.</param>
        public void ShowBowlingSkillIcon(PlayerSkill skill, Image imageSkill, List<BowlingSkillIcon> playerBowlingSkills)
        {
            foreach (var playerBowlingSkill in playerBowlingSkills)
            {
                // Icons are matched by the integer value of their enum name against the server
                // skill id, so enum values must stay aligned with those ids.
                if ((int)playerBowlingSkill.SkillName == skill.SkillId)
                {
                    // Only the first matching icon is used; if none matches, the image keeps
                    // whatever sprite it had before.
                    imageSkill.sprite = playerBowlingSkill.SkillSprite;
                    break;
                }
            }            
        }

        /// <summary>
        /// Shows a speciffic batting icon for the speciffic skill.
        /// </summary>
        /// <param name="skill">The skill.</param>
        /// <param name="imageSkill">The image showing the skill icon.</param>
        /// <param name="playerBattingSkills">The available batting skill icons.</param>
        public void ShowBattingSkillIcon(PlayerSkill skill, Image imageSkill, List<BattingSkillsIcon> playerBattingSkills)
        {
            foreach (var playerBattingSkill in playerBattingSkills)
            {                
                // Same rule as the bowling icons: the enum value must equal the skill id, and an
                // unmatched skill leaves the old sprite.
                if ((int)playerBattingSkill.SkillName == skill.SkillId)
                {
                    imageSkill.sprite = playerBattingSkill.SkillSprite;
                    break;
                }
            }
        }

        /// <summary>
        /// Shows a speciffic fielding icon for the speciffic skill.
        /// </summary>
        /// <param name="skill">The skill.</param>
        /// <param name="imageSkill">The image showing the skill icon.</param>
        /// <param name="playerFieldingSkills">The available fielding skill icons.</param>
        public void ShowFieldingSkillIcon(PlayerSkill skill, Image imageSkill, List<FieldingSkillsIcon> playerFieldingSkills)
        {
            foreach (var playerFieldingSkill in playerFieldingSkills)
            {
                // Same rule as the bowling icons: the enum value must equal the skill id, and an
                // unmatched skill leaves the old sprite.
                if ((int)playerFieldingSkill.SkillName == skill.SkillId)
                {
                    imageSkill.sprite = playerFieldingSkill.SkillSprite;
                    break;
                }
            }
        }

        /// <summary>
        /// Shows a speciffic keeping icon for the speciffic skill.
        /// </summary>
        /// <param name="skill">The skill.</param>
        /// <param name="imageSkill">The image showing the skill icon.</param>
        /// <param name="playerKeepingSkills">The available keeping skill icons.</param>
        public void ShowKeepingSkillIcon(PlayerSkill skill, Image imageSkill, List<KeepingSkillsIcon> playerKeepingSkills)
        {
            foreach (var playerKeepingSkill in playerKeepingSkills)
            {
                // Same rule as the bowling icons: the enum value must equal the skill id, and an
                // unmatched skill leaves the old sprite.
                if ((int)playerKeepingSkill.SkillName == skill.SkillId)
                {
                    imageSkill.sprite = playerKeepingSkill.SkillSprite;
                    break;
                }
            }
        }

        /// <summary>
        /// Gives ellipsis name for players who have long player names.
        /// </summary>
        /// <param name="playerName">The full name of the player.</param>
        /// <param name="characterLimit">The maximum number of characters.</param>
        /// <returns>The ellipsis name for the speciffic player name.</returns>
        public string GetEllipsisName(string playerName, int characterLimit)
        {
            // A name exactly at the limit is returned whole, with no ellipsis.
            if (playerName.Length <= characterLimit)
            {
                return playerName;
            }

            // The ellipsis counts toward the limit. With a limit of 10, seven characters are kept
            // plus "...", ten in all. A limit below 3 gives a negative length and Substring
            // throws.
            var ellipsisCharacterLimit = characterLimit - "...".Length;
            return playerName.Substring(0, ellipsisCharacterLimit) + "...";
        }

        #endregion
    }
}
