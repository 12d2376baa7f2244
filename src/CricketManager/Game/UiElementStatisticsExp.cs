namespace CricketManager.Game {
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Container for UI element transformed as <see cref="IUIScrollingElement"/>
    /// </summary>
    public class UiElementStatisticsExp : IUIScrollingElement {

        #region Accessors

        /// <summary>
        /// See <see cref="UiCanvasGroup"/>. Implements <see cref="IUIScrollingElement"/>
        /// </summary>
        public CanvasGroup UiCanvasGroup {
            get; 
            private set;
        }

        /// <summary>
        /// See <see cref="UiGameObject"/>. Implements <see cref="IUIScrollingElement"/>
        /// </summary>
        public GameObject UiGameObject {
            get; 
            private set;
        }

        /// <summary>
        /// See <see cref="UiTransform"/>. Implements <see cref="IUIScrollingElement"/>
        /// </summary>
        public Transform UiTransform {
            get; 
            private set;
        }

        /// <summary>
        /// See <see cref="PlayerAvatar"/>
        /// </summary>
        public Image PlayerAvatar {
            get; 
            private set;
        }

        /// <summary>
        /// See <see cref="PlayerName"/>
        /// </summary>
        public Text PlayerName {
            get; 
            private set;
        }

        /// <summary>
        /// See <see cref="CurrentLevel"/>
        /// </summary>
        public Text CurrentLevel {
            get; 
            private set;
        }

        /// <summary>
        /// See <see cref="NextLevel"/>
        /// </summary>
        public Text NextLevel {
            get; 
            private set;
        }

        /// <summary>
        /// See <see cref="CurrentProgress"/>
        /// </summary>
        public Image CurrentProgress {
            get; 
            private set;
        }

        /// <summary>
        /// See <see cref="ExpProgressLeft"/>
        /// </summary>
        public Image ExpProgressLeft {
            get; 
            private set;
        }

        /// <summary>
        /// See <see cref="ExpProgressRight"/>
        /// </summary>
        public Image ExpProgressRight {
            get; 
            private set;
        }

        public GameObject PointOne
        {
            get;
            private set;
        }

        public Image PointOneIcon
        {
            get;
            private set;
        }

        public Text PointOneText
        {
            get;
            private set;
        }

        public GameObject PointTwo
        {
            get;
            private set;
        }

        public Image PointTwoIcon
        {
            get;
            private set;
        }

        public Text PointTwoText
        {
            get;
            private set;
        }

        public float Offset
        {
            get;
            set;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor wraps the parameters to <see cref="IUIScrollingElement"/>
        /// </summary>
        public UiElementStatisticsExp(UiElemContainerStatisticsExp buttonObject) {

            UiGameObject = buttonObject.ElementGo;
            UiTransform = UiGameObject.transform;
            UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();
            PlayerAvatar = buttonObject.PlayerAvatar;
            PlayerName = buttonObject.PlayerName;
            CurrentLevel = buttonObject.CurrentLevel;
            NextLevel = buttonObject.NextLevel;
            CurrentProgress = buttonObject.CurrentProgress;
            ExpProgressLeft = buttonObject.ExpProgressLeft;
            ExpProgressRight = buttonObject.ExpProgressRight;
              
            // Each point entry is copied as a group: the root object, its icon and its text.
            PointOne = buttonObject.PointOne;
            PointOneIcon = buttonObject.PointOneIcon;
            PointOneText = buttonObject.PointOneText;

            PointTwo = buttonObject.PointTwo;
            PointTwoIcon = buttonObject.PointTwoIcon;
            PointTwoText = buttonObject.PointTwoText;
        }


        #endregion
    }
}
