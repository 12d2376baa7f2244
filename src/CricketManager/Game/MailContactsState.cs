
/*
 * Mail contacts substate that, when pushed, resolves the share popup and copies the display
 * callbacks and the root mail state out of its MailCallbackData argument, so that its behaviour
 * can read them later through the properties.
 */
namespace CricketManager.Game
{
    public class MailContactsState : CricketSubstate<MailContactsBehaviour>
    {
        public System.Action<bool> ShowNoMessageWindow { get; private set; }
        public System.Func<ELetterContentType, MailSectionImage> GetMailSectionImage { get; private set; }
        public ISharePopup SharePopup { get; private set; }
        public System.Action<bool, bool> ShowClearAllMailButton { get; private set; }
		public MailRootState MailRootState { get; private set; }

        public MailContactsState() : base()
        {
        }

        /// <summary>
        /// These properties are set only here, so they stay null until the state has been pushed.
        /// </summary>
        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            SharePopup = ResolveDependency<ISharePopup>();

            var data = GetArgumentOfType<MailCallbackData>();

            ShowNoMessageWindow = data.ShowNoMessageWindow;
            ShowClearAllMailButton = data.ShowClearAllMailButton;
            GetMailSectionImage = data.GetMailSectionImage;

			MailRootState = data.MailRootState;
        }
    }
}
