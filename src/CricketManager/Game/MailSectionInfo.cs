using System.Collections.Generic;

namespace CricketManager.Game
{
    /// <summary>
    /// The loaded letters of one mail section and the paging data of its last load.
    /// </summary>
    public class MailSectionInfo
    {
        #region Properties

        public List<LetterData> Messages { get; set; }
        public MetaInfo MailsMetaInfo { get; set; }

        #endregion Properties
    }
}
