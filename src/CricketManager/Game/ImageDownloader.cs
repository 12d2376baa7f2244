/*
 * Places a spinning placeholder over each image whose sprite is being fetched, and keeps the
 * fetched sprites by URL. DownloadSprite adds the placeholder and asks IUserGameData.GetSprite for
 * the URL only when no request for it is pending. OnSpriteDownloaded then caches the sprite,
 * clears the pending mark and raises ImageDownloadedEvent. Placeholders are not removed when a
 * sprite arrives: callers remove them with RemoveDownloader or ClearDownloaders, and call
 * UpdateDownloaders each frame to spin them. All three collections are keyed by the URL string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public struct ImageDownloaderHandlerData
    {
        public Sprite DownloaderSprite { get; set; }
        public IUserGameData UserGameData { get; set; }
    }

    public class ImageDownloaderHandler
    {
        private readonly Sprite _downloaderSprite;
        private readonly IUserGameData _userGameData;
        private readonly Dictionary<string, Sprite> _downloadedSprites = new Dictionary<string, Sprite>();
        /// <summary>
        /// One placeholder per URL: a second image that shares a URL gets none of its own, because
        /// AddDownloader returns early.
        /// </summary>
        private readonly Dictionary<string, UiDownloadingImage> _downloaders = new Dictionary<string, UiDownloadingImage>();

        /// <summary>
        /// Degrees per second around the z axis; the sign sets the turning direction.
        /// </summary>
        private const float cDownloaderSpinningSpeed = -270f;
        private const string cDownloaderImageName = "Downloader";
        private List<string> _spritesInProgress = new List<string>();

        public ImageDownloaderHandler(ImageDownloaderHandlerData data)
        {
            _downloaderSprite = data.DownloaderSprite;
            _userGameData = data.UserGameData;
        }

        public event Action<string, Sprite> ImageDownloadedEvent;

        /// <summary>
        /// Only pending requests are checked, so a URL whose sprite is already cached is requested
        /// again. The overwrite flag is passed through unchanged.
        /// </summary>
        public void DownloadSprite(string url, Transform imageTransform, bool overwrite = true)
        {
            if (_spritesInProgress.Contains(url))
            {
                AddDownloader(url, imageTransform);
                return;
            }

            AddDownloader(url, imageTransform);
            _spritesInProgress.Add(url);
            _userGameData.GetSprite(url, OnSpriteDownloaded, null, overwrite);
        }

        public void RemoveDownloader(string url)
        {
            if (_downloaders.ContainsKey(url))
            {
                UnityEngine.Object.Destroy(_downloaders[url].Downloader);
                _downloaders.Remove(url);
            }
        }

        public Sprite GetSprite(string url)
        {
            if (_downloadedSprites.ContainsKey(url))
                return _downloadedSprites[url];
            return null;
        }

        /// <summary>
        /// Uses Time.deltaTime, so the turn rate holds only when this is called once per frame.
        /// Entries whose image transform has been destroyed compare equal to null under Unity's
        /// rules; they are skipped but kept.
        /// </summary>
        public void UpdateDownloaders()
        {
            foreach (var downloader in _downloaders.Values)
            {
                if (downloader.ImageTransform != null)
                {
                    downloader.Downloader.transform.Rotate(Vector3.forward * Time.deltaTime *
                                                           cDownloaderSpinningSpeed);
                }
            }
        }

        public void ClearDownloaders()
        {
            foreach (var url in _downloaders.Keys)
                UnityEngine.Object.Destroy(_downloaders[url].Downloader);
            _downloaders.Clear();
        }

        /// <summary>
        /// The values are reassigned through a copied key list, so the collection being enumerated
        /// is not altered. Spinner objects in _downloaders are not destroyed here; only
        /// RemoveDownloader and ClearDownloaders destroy them.
        /// </summary>
        public void ClearDownloadedSprites()
        {
            var links = new List<string>();
            foreach (var url in _downloadedSprites.Keys)
                links.Add(url);

            foreach (string link in links)
                _downloadedSprites[link] = null;

            _downloaders.Clear();
            _downloadedSprites.Clear();
            links.Clear();
        }

        public void AddDownloader(string url, Transform imageTransform)
        {
            if (_downloaders.ContainsKey(url))
                return;

            var downloader = new GameObject(cDownloaderImageName);
            var image = downloader.AddComponent<Image>();
            image.sprite =  _downloaderSprite;
            var newDownloader = new UiDownloadingImage
            {
                Downloader = downloader,
                ImageTransform = imageTransform,
                IsDownloaded = false
            };
            _downloaders.Add(url, newDownloader);

            _downloaders[url].ImageTransform = imageTransform;
            _downloaders[url].Downloader.transform.SetParent(_downloaders[url].ImageTransform.parent);
            _downloaders[url].Downloader.transform.localPosition = _downloaders[url].ImageTransform.localPosition;
            // SetParent keeps world position and scale by default, so local position and scale are
            // set afterwards to lay the spinner over the image at unit scale. The image transform
            // must be non-null, because its parent is read.
            _downloaders[url].Downloader.transform.localScale = Vector3.one;
            _downloaders[url].Downloader.SetActive(true);
        }

        private void OnSpriteDownloaded(string downloadedUrl, Sprite sprite)
        {
            // The first sprite stored for a URL is kept. Later results for that URL are not cached
            // but still go to event listeners.
            if (!_downloadedSprites.ContainsKey(downloadedUrl))
                _downloadedSprites.Add(downloadedUrl, sprite);
            if (_spritesInProgress.Contains(downloadedUrl))
                _spritesInProgress.Remove(downloadedUrl);

            if (ImageDownloadedEvent != null)
                ImageDownloadedEvent.Invoke(downloadedUrl, sprite);
        }
    }
}
