/*
 * Binds a toggle tab to one aggression level and, optionally, to a player whose aggression it
 * edits. SetPlayer pushes the player's level into the tab. Clicks come in through the subscription
 * made in Start; each one writes the chosen index back to the field and to the player, then passes
 * this item to the processor given by SetAggressionProcessor.
 */
using System;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    public class SceneAggressionItem : UnityMonoBehaviour
    {
        [SerializeField]
        private ToggleTab _tab;
        [SerializeField]
        private EAggressionLevel _aggressionLevel;

        public ToggleTab AggressionTab { get { return _tab; } }

        public PlayerInfo SelectedPlayer { get; set; }

        public EAggressionLevel AggressionLevel { get { return _aggressionLevel; } }

        private Action<SceneAggressionItem> _toggleProcessor;

        public void SetAggression(EAggressionLevel level)
        {
            // The enum value doubles as the tab index, so the enum order must match the order of
            // the tab's toggles.
            _tab.SetToggleIndex((int)level);
            _aggressionLevel = level;
        }

        public void SetPlayer(PlayerInfo player)
        {
            SelectedPlayer = player;
            // player must be non-null, because its Aggression is read straight away.
            SetAggression(player.Aggression);
        }

        public void SetAggressionProcessor(Action<SceneAggressionItem> processor)
        {
            _toggleProcessor = processor;
        }

        private void Awake()
        {
            if (_tab == null)
            {
                _tab = GetComponent<ToggleTab>();
            }
        }

        private void Start()
        {
            _tab.SubscribeOnToggleClick(OnAggressionChanged);
        }        

        private void OnAggressionChanged(bool correct, int index)
        {
            if (correct)
            {
                _aggressionLevel = (EAggressionLevel)index;

                if (SelectedPlayer != null)
                {
                    SelectedPlayer.Aggression = _aggressionLevel;
                }

                Helper.Callback.Invoke(_toggleProcessor, this);
            }
        }
    }
}
