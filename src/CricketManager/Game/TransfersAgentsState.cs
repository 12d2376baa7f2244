/*
 * A substate tied to TransfersAgentsBehaviour which, on each push, copies three optional caller
 * arguments into properties with private setters and resolves a share popup.
 */
using System;
using UnityEngine;


namespace CricketManager.Game
{
    public class TransfersAgentsState : CricketSubstate<TransfersAgentsBehaviour>
    {
        #region Constructor
        public TransfersAgentsState()
        {
        }
        #endregion

        #region Management
        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            // Only a non-empty array is checked, so callers must pass all three arguments in
            // order: an Action<int>, a bool, then an Action<bool>.
            if (StateArguments.Length > 0)
            {
                ChangeSprite = (Action<int>)StateArguments[0];
                IsOnTutorial = (bool)StateArguments[1];
                RootSceneFinisher = (Action<bool>)StateArguments[2];
            }

            // Runs on every push, with or without arguments.
            SharePopup = ResolveDependency<ISharePopup>();
        }
        #endregion

        #region Properties
        public Action<int> ChangeSprite
        {
            get; private set;
        }

        public bool IsOnTutorial
        {
            get; private set;
        }
        public Action<bool> RootSceneFinisher
        {
            get; private set;
        }
        public ISharePopup SharePopup
        {
            get;
            private set;
        }
        #endregion
    }
}
