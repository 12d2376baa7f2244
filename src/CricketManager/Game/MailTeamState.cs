using System;

namespace CricketManager.Game
{
    /// <summary>
    /// Substate for the team mail tab (team, finance and stadium letters); it copies the callbacks
    /// and root state passed in MailCallbackData so its behaviour can reach them.
    /// </summary>
    public class MailTeamState : CricketSubstate<MailTeamBehaviour>
    {
        #region Properties

        public Action<bool> ShowNoMessageWindow { get; private set; }

        public Func<ELetterContentType, MailSectionImage> GetMailSectionImage { get; private set; }

        public Action<bool, bool> ShowClearAllMailButton { get; private set; }

        public MailRootState MailRootState { get; private set; }

        #endregion

        #region UnityAppSubstate impl

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            // MailRootState.AddSubstates registers a MailCallbackData after the root state, so it
            // is found among StateArguments.
            var data = GetArgumentOfType<MailCallbackData>();

            ShowNoMessageWindow = data.ShowNoMessageWindow;
            ShowClearAllMailButton = data.ShowClearAllMailButton;
            GetMailSectionImage = data.GetMailSectionImage;

            MailRootState = data.MailRootState;
        }

        #endregion
    }
}
