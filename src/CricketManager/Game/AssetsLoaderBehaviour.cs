/*
 * Sizes the asset-loading screen's canvas to the device and exposes its progress bars, caption and
 * scaler to the state that drives the download.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class AssetsLoaderBehaviour : PrineFen.Foundation.Unity.UnityLevelBehaviour<AssetsLoaderState, AppRoot>
	{
		[SerializeField] private Image _fullProgressBar;
		[SerializeField] private Image _partProgressBar;
		[SerializeField] private CanvasScaler _canvasScaler;
		[SerializeField] private Text _downloadingAssetText;

		public override void OnStart()
		{
			base.OnStart();

			// The screen is scaled against a 2048x1536 reference, and the larger ratio is used so
			// the canvas covers the screen. At 2560x1080 the ratios are 0.70 and 1.25, so the
			// scale is 1.25.
			var heightModifier = Screen.height / 1536f;
			var widthModifier = Screen.width / 2048f;

			var maxModifier = Mathf.Max(heightModifier, widthModifier);

			_canvasScaler.scaleFactor = maxModifier;
		}

		public CanvasScaler CanvasScaler																					{ get { return _canvasScaler; } }
		public Image FullProgressBar																						{ get { return _fullProgressBar; } }
		public Image PartProgressBar																						{ get { return _partProgressBar; } }
		public Text DownloadingAssetText																					{ get { return _downloadingAssetText; } }
	}
}
