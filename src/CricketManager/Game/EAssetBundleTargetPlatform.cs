/*
 * Lists the two platforms asset bundles target: Android and iOS.
 */
namespace CricketManager.Game {
	public enum EAssetBundleTargetPlatform {
		Android,
		Ios
	}
}
