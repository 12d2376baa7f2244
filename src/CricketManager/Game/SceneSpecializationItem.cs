/*
 * Shows a specialization icon taken from a SkillsData asset. SetSpecialization looks up the sprite
 * by type and gets null if no entry matches. Dispose clears and destroys the image, then strips
 * the sprite from every entry of the asset's lists.
 */
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class SceneSpecializationItem : UnityMonoBehaviour
    {
        [SerializeField]
        private Image _specImage;      

        [SerializeField]
        private SkillsData _skillsData;
       
        public void SetSpecialization(ESpecializationType spec)
        {
            _specImage.sprite = _skillsData.GetSpecializationSprite(spec);
        }
       
        
        public void Dispose()
        {
            // Unlike SceneSkillItem.Dispose, this method has no null check, so _skillsData must be
            // assigned or the first loop throws a NullReferenceException.
            _specImage.sprite = null;
            _specImage.overrideSprite = null;
            Destroy(_specImage);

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
            if (_specImage == null)
            {
                // When no Image is wired in the inspector, the one on this GameObject is used;
                // SetSpecialization and Dispose both rely on it being present.
                _specImage = GetComponent<Image>();
            }
        }
    }
}
