/*
 * Carries the mail root state together with delegates that toggle mail UI parts and pick an image
 * for each letter content type.
 */
using System;

namespace CricketManager.Game
{
    public struct MailCallbackData
    {
        public Action<bool> ShowNoMessageWindow;
        public Func<ELetterContentType, MailSectionImage> GetMailSectionImage;
        public Action<bool, bool> ShowClearAllMailButton;
        public MailRootState MailRootState;
    }
}
