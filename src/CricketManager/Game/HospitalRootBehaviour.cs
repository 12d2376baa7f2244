/*
 * Runs the hospital root screen: it scales the canvases to the screen, wires the tab toggle and
 * money panel, registers substates, and routes tab clicks. Tabs 1 and 2 open the slots scene for
 * fitness or morale, and any other tab switches scenes by its index. StartScene slides the panel
 * in and shows the back button. EndScene reverses both and moves to the main menu once the slide
 * ends.
 */
using System;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class HospitalRootBehaviour : UnityLevelBehaviour<HospitalRootState, AppRoot>
    {
        #region Fields
        private const float cAnimationTime = 0.4f;

        private const float cCenterPosition = 0.5f;
        
        [SerializeField] private CanvasScaler _canvasScaler;
        [SerializeField] private CanvasScaler _backgroundCanvasScaler;
        [SerializeField] private GameObject   _backButton;
        [SerializeField] private GameObject   _panel;
        [SerializeField] private MoneyPanel   _moneyPanel;
        [SerializeField] private ToggleTab    _toggleTab;
        [SerializeField] private RectTransform _healingPoint;
        [SerializeField] private RectTransform _moralePoint;

        private Camera _camera;
        private int _currentSceneIndex;
        private bool _settingsOpened;
        private Action _updateUserCurrency;
        #endregion
        
        #region SceneControl
        public override string[] Scenes { get { return ParentState.StateUiScenes; } }

        public override void OnStart()
        {
            base.OnStart();
            
            // The foreground canvas takes the smaller ratio so that the whole reference layout
            // fits on screen; the background takes the larger so that it covers the screen.
            var resY = Screen.height / ParentState.ReferenceScreenSize.y;
            var resX = Screen.width / ParentState.ReferenceScreenSize.x;

            _canvasScaler.scaleFactor = Mathf.Min(resY, resX);
            _backgroundCanvasScaler.scaleFactor = Mathf.Max(resY, resX);
            _camera = GetComponentInChildren<Camera>();
            
            _toggleTab.SubscribeOnToggleClick(OnToggleClicked);
            _toggleTab.ResetTab();

            _moneyPanel.AssignCurrencyClickProcessor(OnAddButtonClick);
            _moneyPanel.transform.SetAsLastSibling();
           
            // Substate changes report their index back to the toggle tab, keeping the selected tab
            // in step.
            ParentState.AddSubstates(index => _toggleTab.SetToggleIndex(index),_toggleTab);
            ParentState.OnSceneStarted();
            
            ParentState.LevelOverlayCamera = _camera;
        }
        
        #endregion
        
        #region Buttons
        public Transform HealingPoint
        {
            get { return _healingPoint; }
        }

        public Transform MoralePoint
        {
            get { return _moralePoint; }
        }
        
        public void OnAddButtonClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
        }

        /// <summary>
        /// The parent receives the flag before it is flipped, so it sees whether settings were
        /// open; all tabs are then deselected.
        /// </summary>
        public void OnSettingsButtonClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();

            ParentState.ProcessSettingsClick(_settingsOpened);

            _settingsOpened = !_settingsOpened;
            
            _toggleTab.SetAllTogglesOff();
        }

        /// <summary>
        /// Returns early only when correct is false and the tab is neither 1 nor 2, so the fitness
        /// and morale tabs proceed regardless of correct. For those two, the switch happens only if
        /// the parent allows it, and the toggle state is otherwise left as it is. Any other index
        /// switches scenes by index. The settings flag is cleared in every case that proceeds.
        /// </summary>
        public void OnToggleClicked(bool correct, int index)
        {
            if (!correct && index != 1 && index != 2) return;

            var healingType =
                index == 1 ? EHealingType.HEALING_FITNESS
                    : index == 2 ? EHealingType.HEALING_MORALE
                        : EHealingType.HEALING_NONE;
            _currentSceneIndex = index;
            ParentState.SoundController.PlayButtonClickSound();
            if (index == 1 || index == 2)
            {
                if (ParentState.CanSwitchToScene($"{EStableScenes.HospitalSlots}", healingType))
                {
                    ParentState.HealingType = healingType;
                    ParentState.SwitchToScene($"{EStableScenes.HospitalSlots}",true, healingType,_updateUserCurrency); 
                }
                _settingsOpened = false;
                return;
            }

            ParentState.SwitchToScene(_currentSceneIndex);
            _settingsOpened = false;
        }
        public void OnBackButtonClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
            _settingsOpened = false;

            EndScene();
        }

        public void OnAddCurrencyClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
        }
        #endregion
       
        /// <summary>
        /// Centres the panel and shows the money panel and back button. The healing type, cast to
        /// int, becomes the selected tab; none leaves the tabs untouched.
        /// </summary>
        public void StartScene(EHealingType healingType)
        {
            ParentState.UiAnimationController.MoveObject
                (_panel, cAnimationTime, 0f, cCenterPosition, null);
           
            _moneyPanel.ShowMoneyPanel(true);
            
            ParentState.UiAnimationController.ScaleObjectGroup
                (cAnimationTime, cAnimationTime, true, _backButton);

            if (healingType != EHealingType.HEALING_NONE)
            {
                _toggleTab.SetToggleIndex((int) healingType);
            }
        }

        /// <summary>
        /// The main menu switch runs as the callback once the panel has left to the right.
        /// </summary>
        private void EndScene()
        {
            ParentState.UiAnimationController.MoveObjectOutOfScreen
                (_panel, cAnimationTime, UiAnimationController.EMoveDirection.RIGHT, 
                    ParentState.SwitchToMainMenu);
              
          _moneyPanel.ShowMoneyPanel(false);
            ParentState.UiAnimationController.ScaleObjectGroup
                (cAnimationTime, cAnimationTime, false, _backButton);
        }

        /// <summary>
        /// Opens the shop state for the clicked currency type, passing the root state type along.
        /// </summary>
        private void OnAddButtonClick(ECurrencyType type)
        {
            ParentState.SoundController.PlayButtonClickSound();
            ParentState.SwitchToState(typeof(ShopState),typeof(HospitalRootState), type);
        }
    }
}
