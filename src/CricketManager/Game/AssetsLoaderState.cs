/*
 * Downloads the asset bundles whose id and version are not in a locally saved manifest, unpacks
 * each one into the app's data folder, then starts the app. OnPush takes the start callback and
 * the server's bundle manifest from the push arguments and reads the saved manifest. OnLevelLoaded
 * then runs StartLoading as a coroutine on the level's view. StartLoading fetches each unmatched
 * bundle in turn through DownloadAssets, which drives both progress bars and sets a shared failure
 * flag. The saved manifest is rewritten only when no download failed, and the app starter runs
 * either way.
 */
using System;
using System.Collections;
using System.IO;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
	public class AssetsLoaderState : UnityAppState
	{
		private const string cZipFileName = "ZipData.zip";
		private const string cCurrentAssetsBundlesVersion = "CurrentAssetsBundlesVersion.json";

		private AssetsLoaderBehaviour _view;
		private Action _appStarter;

		private ServerApiData.GetAssetBundleInfo _bundleInfo;
		private ServerApiData.GetAssetBundleInfo _savedBundleInfo;
		private ServerApiData.GetAssetBundleInfo _tempBundleInfo;

		private float _fullDownloadProgress;
		private bool _downloadFailed;

		protected override void OnLevelLoaded()
		{
			base.OnLevelLoaded();

			_view = GetLevelBehaviour<AssetsLoaderBehaviour>();

			_view.StartCoroutine(StartLoading());
		}

		/// <summary>
		/// Arguments may come in any order. An Action becomes the starter, and a bundle manifest
		/// triggers reading the saved one, so StartLoading depends on a manifest having been
		/// pushed.
		/// </summary>
		protected override void OnPush(object[] args)
		{
			base.OnPush(args);

			foreach (var arg in args)
			{
				if (arg is Action)
				{
					_appStarter = arg as Action;
				}

				if (arg is ServerApiData.GetAssetBundleInfo)
				{
					_bundleInfo = arg as ServerApiData.GetAssetBundleInfo;

					var bundleList = string.Empty;

					foreach (var assetBundleInfo in _bundleInfo.AssetBundles)
					{
						bundleList += assetBundleInfo.Id + " " + assetBundleInfo.AssetBundleTargetPlatform + "\n";
					}

					Debug.LogWarning(bundleList);

					var path = Application.persistentDataPath;

					// On Android the data root comes from Constants.GetAndroidPath. The same
					// choice is made wherever the manifest or the bundles are read or written, so
					// all paths agree.
					if (Application.platform == RuntimePlatform.Android)
					{
						path = Constants.GetAndroidPath();
					}

					path += "/" + cCurrentAssetsBundlesVersion;

					LoadJSONFile(path);
				}
			}
		}

		private IEnumerator StartLoading()
		{
			// count ends as the number of bundles to fetch. With 5 server bundles of which 3 match
			// the saved manifest it is 2, so each finished download adds 0.5 to the overall bar.
			var count = _bundleInfo.AssetBundles.Length;

			//	находим совпадения по айдишникам и версиям, сравнивая текущий JSON с тем, который записан в мобилке
			for (var i = 0; _savedBundleInfo != null && _savedBundleInfo.AssetBundles != null && i < _savedBundleInfo.AssetBundles.Length; i++)
			{
				for (var j = 0; j < _bundleInfo.AssetBundles.Length; j++)
				{
					if (_savedBundleInfo.AssetBundles[i].Id == _bundleInfo.AssetBundles[j].Id &&
						_savedBundleInfo.AssetBundles[i].Version == _bundleInfo.AssetBundles[j].Version)
					{
						_bundleInfo.AssetBundles[j].Check = true;
						count--;
						
						// Stopping at the first match means one saved entry marks and counts at
						// most one server bundle.
						break;
					}
				}
			}

			_fullDownloadProgress = 0;
			_downloadFailed = false;

			_view.CanvasScaler.gameObject.SetActive(true);
			
			for (var i = 0; i < _bundleInfo.AssetBundles.Length; i++)
			{
				if (!_bundleInfo.AssetBundles[i].Check)
				{
					_view.DownloadingAssetText.text = _bundleInfo.AssetBundles[i].Name;

					yield return StartCoroutine(DownloadAssets(_bundleInfo.AssetBundles[i].Url, count));

					_fullDownloadProgress += (1f / count);

					Resources.UnloadUnusedAssets();

					GC.Collect();
				}
			}

			// After a failure the old manifest stays on disk, so every bundle that was not already
			// matched is fetched again on the next run.
			if (!_downloadFailed)
			{
				SaveСhanges(_bundleInfo);
			}

			_view.CanvasScaler.gameObject.SetActive(false);

			Helper.Callback.Invoke(_appStarter);

			yield return null;
		}
		
		private IEnumerator DownloadAssets(string bundleUrl, int count)
		{
			var www = new WWW(bundleUrl);

			while (www.progress < 1)
			{
				// The overall bar is the finished share plus this bundle's share. With count 2,
				// one bundle done and 40% of the second loaded, it shows 0.5 + 0.2 = 0.7.
				_view.FullProgressBar.fillAmount = _fullDownloadProgress + (www.progress / count);
				_view.PartProgressBar.fillAmount = www.progress;
				
				yield return 0;
			}

			yield return www;

			if (string.IsNullOrEmpty(www.error))
			{
				// TIME FOR SAVE BYTES
				var fullFilePath = Application.temporaryCachePath + "/" + cZipFileName;

				// The archive is written to the temporary cache, replacing any earlier one,
				// extracted into the data root, and then deleted.
				if (File.Exists(fullFilePath))
				{
					File.Delete(fullFilePath);
				}

				File.WriteAllBytes(fullFilePath, www.bytes);
				var path = Application.persistentDataPath + "/";

				if (Application.platform == RuntimePlatform.Android)
				{
					path = Constants.GetAndroidPath() + "/";
				}

				ZipUtil.Unzip(fullFilePath, path);

				File.Delete(fullFilePath);
			}
			else
			{
				_downloadFailed = true;
				Debug.LogWarning(www.error);
			}
		}

		private void ClearBundleFolder()
		{
			var path = Application.persistentDataPath;

			if (Application.platform == RuntimePlatform.Android)
			{
				path = Constants.GetAndroidPath();
			}

			path += "/Bundles";

			if(Directory.Exists(path))
				Directory.Delete(path, true);
		}
		
		/// <summary>
		/// A missing or unreadable file leaves _savedBundleInfo null, so StartLoading treats every
		/// bundle as new.
		/// </summary>
		private void LoadJSONFile(string dir)
		{
			var jsonString = string.Empty;

			if (File.Exists(dir))
			{
				try
				{
					using (var reader = new StreamReader(dir))
					{
						jsonString = reader.ReadToEnd();
				
						_savedBundleInfo = new ServerApiData.GetAssetBundleInfo();
						_savedBundleInfo = CreateFromJSON(jsonString);
					}
				}
				catch (Exception e)
				{
					Debug.Log("<color=#470736> The file could not be read:\n = {</color>" + e.Message);
				}
			}
			else
			{
				Debug.Log("<color=#470736>File Not Exists\n = {</color>");
			}
		}

		private static ServerApiData.GetAssetBundleInfo CreateFromJSON(string jsonString)
		{
			return JsonUtility.FromJson<ServerApiData.GetAssetBundleInfo>(jsonString);
		}

		/// <summary>
		/// Writes the server manifest as indented JSON to the path LoadJSONFile reads, so the next
		/// run compares against it.
		/// </summary>
		private void SaveСhanges(ServerApiData.GetAssetBundleInfo responseBundleInfo)
		{
			var path = Application.persistentDataPath;

			if (Application.platform == RuntimePlatform.Android)
			{
				path = Constants.GetAndroidPath();
			}

			path += "/" + cCurrentAssetsBundlesVersion;

			var fileVersionInfo = string.Empty;

			fileVersionInfo = JsonUtility.ToJson(responseBundleInfo, true);

			File.WriteAllText(path, fileVersionInfo);
		}

		protected override string GetLevelName()
		{
			return "AssetsLoader";
		}

		public override UnityAppStateFlags GetFlags()
		{
			return UnityAppStateFlags.DontCacheState;
		}
	}
}
