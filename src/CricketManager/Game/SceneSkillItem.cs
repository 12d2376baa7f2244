/*
 * Displays one player skill as an icon with a tooltip. SetSkillData fetches the sprite from the
 * SkillsData asset by specialization and skill id, and writes the name and description into the
 * tooltip. Dispose releases the icon and clears the sprite references held by that asset.
 */
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class SceneSkillItem : UnityMonoBehaviour
    {
        [SerializeField]
        private Image _skillImage;
        [SerializeField]
        private TooltipButton _tooltip;

        [SerializeField]
        private SkillsData _skillsData;

        public Image SkillImage { get { return _skillImage; } }
        public TooltipButton Tooltip { get { return _tooltip; } }

        public void SetSkillData(PlayerSkill skill)
        {
            // For the four named specializations, only that specialization's list is searched; a
            // missing id leaves the image with a null sprite.
            _skillImage.sprite = _skillsData.GetSkillSprite(skill.SkillSpecializationType, skill.SkillId); ;

            if (_tooltip != null)
            {
                // The tooltip text is the name, a blank line, then the description.
                _tooltip.TooltipText = string.Format("{0}\n\n{1}", skill.Name, skill.Description);
            }
        }      
        
        public void Dispose()
        {
            // Both sprite slots are cleared before the Image component is destroyed, so the
            // component keeps no sprite reference.
            _skillImage.sprite = null;
            _skillImage.overrideSprite = null;
            Destroy(_skillImage);

            if (_skillsData == null)
                return;

            // Every icon entry in all five lists of the shared asset loses its sprite, not only
            // the one this item showed.
            for (int i = 0; i < _skillsData.PlayerBattingSkills.Count; i++)
            {
                _skillsData.PlayerBattingSkills[i].SkillSprite = null;
            }

            for (int i = 0; i < _skillsData.PlayerBowlingSkills.Count; i++)
            {
                _skillsData.PlayerBowlingSkills[i].SkillSprite = null;
            }

            for (int i = 0; i < _skillsData.PlayerFieldingSkills.Count; i++)
            {
                _skillsData.PlayerFieldingSkills[i].SkillSprite = null;
            }

            for (int i = 0; i < _skillsData.PlayerKeepingSkills.Count; i++)
            {
                _skillsData.PlayerKeepingSkills[i].SkillSprite = null;
            }

            for (int i = 0; i < _skillsData.Specializations.Count; i++)
            {
                _skillsData.Specializations[i].SpecScrite = null;
            }

            _skillsData = null;
            Destroy(_skillsData);
        }
        private void Awake()
        {
            if (_skillImage == null)
            {
                _skillImage = GetComponent<Image>();
            }

            if (_tooltip == null)
            {
                _tooltip = GetComponent<TooltipButton>();
            }
        }
    }
}
