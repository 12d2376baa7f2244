/*
 * Fills a scroll view with skill icons cloned from a reference item, and turns scrolling off when
 * the items don't fill the view. Awake prepares the reference item, caches the scroll rect and its
 * original scroll axes, and makes sure the content has a layout group and a size fitter. Awake
 * must run before either GenerateSkills overload, since both read that cached state. The index
 * overload resolves skills through IUserGameData and hands them to the array overload, which
 * rebuilds the content.
 */
using System.Collections.Generic;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class SkillScrollRect : UnityMonoBehaviour
    {
        [SerializeField]
        private GameObject _referenceSkill;
        [SerializeField]
        private ScrollRect _scrollRect;

        [SerializeField]
        private List<SceneSkillItem> _skills;

        private RectTransform _scrollRectTransform;
        private IUserGameData _dataController;

        public GameObject ReferenceSkillItem { get { return _referenceSkill; } set { _referenceSkill = value; } }
        public RectTransform ScrollRectTransform { get { return _scrollRectTransform; } }

        private PlayerSkill[] _skillsData;

        private bool _isVerticalScroll;
        private bool _isHorizontalScroll;

        public void GenerateSkills(int[] skillIndexes)
        {
            if (_dataController == null)
            {
                // The data dependency is resolved lazily on first use and kept for later calls.
                _dataController = ResolveDependency<IUserGameData>();
            }

            PlayerSkill[] skills = new PlayerSkill[skillIndexes.Length];

            for (int i = 0; i < skillIndexes.Length; i++)
            {
                skills[i] = _dataController.GetSkillByIndex(skillIndexes[i]);
            }

            GenerateSkills(skills);
        }

        public void GenerateSkills(PlayerSkill[] skills)
        {
            _skillsData = skills;

            int childCount = _scrollRect.content.childCount;

            for (var i = 0; i < childCount; i++)
            {
                // DestroyImmediate takes each child out of the hierarchy at once, so index 0
                // always names the next remaining child. The count is read before the loop because
                // it shrinks as children are removed.
                DestroyImmediate(_scrollRect.content.GetChild(0).gameObject);
            }
            
            foreach (var skill in skills)
            {
                GameObject go = Instantiate(_referenceSkill);
                SceneSkillItem skillItem = go.GetComponent<SceneSkillItem>();
                skillItem.SetSkillData(skill);
                // SetParent keeps the world transform by default, so the local scale is reset to
                // one afterwards to keep cloned icons at their designed size.
                skillItem.transform.SetParent(_scrollRect.content);
                skillItem.transform.localScale = Vector3.one;
                _skills.Add(skillItem);
            }

            // The layout is rebuilt so the sizes read below include the new items.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollRect.content);
            bool contentWorse = _isVerticalScroll && _scrollRect.content.rect.height < _scrollRectTransform.rect.height;
            bool contentShorter = _isHorizontalScroll && _scrollRect.content.rect.width < _scrollRectTransform.rect.width;

            // Scrolling stays on only for axes that were enabled in Awake, and only while the
            // content is at least as large as the view; if either size check fails, both axes turn
            // off. For example, vertical scrolling with content 300 high in a 400-high view
            // disables scrolling.
            _scrollRect.vertical = contentWorse == false && contentShorter == false && _isVerticalScroll;
            _scrollRect.horizontal = contentWorse == false && contentShorter == false && _isHorizontalScroll;
        }
        
        private void Awake()
        {
            var referenceSkillItem = ReferenceSkillItem.GetComponent<SceneSkillItem>();

            if (referenceSkillItem == null)
            {
                referenceSkillItem = ReferenceSkillItem.AddComponent<SceneSkillItem>();
            }

            if (GetComponent<LayoutElement>() == null)
            {
                var lowPriority = ReferenceSkillItem.AddComponent<LayoutElement>();
                lowPriority.preferredHeight = referenceSkillItem.SkillImage.rectTransform.rect.height;
                lowPriority.preferredWidth = referenceSkillItem.SkillImage.rectTransform.rect.width;
            }

            if (_scrollRect == null)
            {
                _scrollRect = GetComponent<ScrollRect>();
            }

            // The designed axes are saved here because GenerateSkills overwrites the live flags.
            _isHorizontalScroll = _scrollRect.horizontal;
            _isVerticalScroll = _scrollRect.vertical;
            _scrollRectTransform = _scrollRect.GetComponent<RectTransform>();

            if (_scrollRect.content.GetComponent<ILayoutGroup>() == null)
            {
                _scrollRect.content.gameObject.AddComponent<GridLayoutGroup>();
            }

            if (_scrollRect.content.GetComponent<ContentSizeFitter>() == null)
            {
                var fitter = _scrollRect.content.gameObject.AddComponent<ContentSizeFitter>();
                fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            }
        }
    }
}
