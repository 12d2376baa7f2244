using System.Collections.Generic;

namespace CricketManager.Game
{
    /// <summary>
    /// The player forms (kits) and colours on sale, and the user's current form.
    /// </summary>
    public class MarketPlayerForms
    {
        #region Properties

        public List<PlayerFormInfo> FormConstructorInfos { get; set; }
        public ColorInfo[] Colors { get; set; }
        public PlayerFormConstructorInfo UserFormConstructorInfo { get; set; }

        #endregion Properties
    }
}
