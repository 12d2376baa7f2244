using System;
using System.Collections.Generic;

namespace CricketManager.Game
{
    /// <summary>
    /// A mail letter as the server sends it. ContentParams holds the extra objects of its content
    /// type, e.g. the two MatchTeamInfo of a match report.
    /// </summary>
    public class LetterData
    {
        #region Properties

        public ELetterCategory Type { get; set; }
        public int MessageId { get; set; }
        public int SenderId { get; set; }
        public int RecipientUserId { get; set; }
        public string MessageTitle { get; set; }
        public string MessageText { get; set; }
        public string SenderName { get; set; }
        public string IconUrl { get; set; }
        public bool IsRead { get; set; }
        public DateTime CreatedAt { get; set; }
        public ELetterContentType ContentType { get; set; }
        public Dictionary<ELetterParamType, object> ContentParams { get; set; }

        #endregion Properties
    }
}
