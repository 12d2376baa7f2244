/*
 * Shared enums and a scene-list interface: combinable app state flags, app modes and UI layer ids.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrineFen.Foundation.Unity
{
	[Flags]
	public enum UnityAppStateFlags
	{
		Default = 0x0000,
		ForceZeroPosition = 0x0001,
		ForceUnloadUnusedAssets = 0x0002,
		DontCacheState = 0x0004,
		DontPauseProcessing = 0x0008,
	}

	public enum UnityAppModeId
	{
		Default = 0x0000,
		StandaloneLevel = 0x0001,
	}

	public interface ILevelRoot
	{
		string[] Scenes { get; }
	}

	/// <summary>
	/// UnityUiController.GetLayerRoot has no root for Default, so that layer reads as disabled and
	/// cannot be enabled.
	/// </summary>
	public enum UiLayerId
	{
		Default = 0x0000,
		Frames = 0x0001,
		Hud = 0x0002,
		Menu = 0x0003,
	}
}
