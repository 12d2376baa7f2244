namespace CricketManager.Game
{
    /// <summary>
    /// Paging data of a paged server list.
    /// </summary>
    public class MetaInfo
    {
        #region Properties

        public int TotalCount { get; set; }
        public int PageCount { get; set; }
        public int CurrentPage { get; set; }
        public int PerPage { get; set; }

        #endregion Properties
    }
}
