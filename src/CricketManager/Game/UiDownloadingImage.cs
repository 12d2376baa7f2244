/*
 * Mutable holder pairing a RawImage with its transform, a downloaded flag and a downloader object;
 * it has no logic.
 */
namespace CricketManager.Game {
    using UnityEngine;
    using UnityEngine.UI;

    public class UiDownloadingImage {     
        public RawImage Image { get; set; }
        public Transform ImageTransform { get; set; }
        public bool IsDownloaded { get; set; }
        public GameObject Downloader { get; set; }

    }
}
