/*
 * Groups the GameObjects and settings of a tutorial display, filled in through the Unity inspector
 * via serialized private fields and exposed read-only. Alongside the root, helper, cloud and
 * tap-to-continue objects, it holds left-orientation and static flags and the helper character
 * asset name.
 */
using UnityEngine;

[System.Serializable]
public class TutorialContainer {

	[SerializeField]
	private GameObject _root;

	[SerializeField]
	private GameObject _helper;

	[SerializeField]
	private GameObject _cloud;

	[SerializeField]
	private GameObject _tapToContinue;

	#region Attributes

	[SerializeField]
	private bool _isLeftOriented;

	[SerializeField]
	private bool _isStatic;

	[SerializeField]
	private string _helperCharacterAssetName = "img_ch_01";

	#endregion

	#region Public getters

	public GameObject Root
	{
		get { return _root; }
	}
	public GameObject Helper
	{
		get { return _helper; }
	}
	public GameObject Cloud
	{
		get { return _cloud; }
	}
	public GameObject TapToContinue
	{
		get { return _tapToContinue; }
	}
	public bool IsLeftOriented
	{
		get { return _isLeftOriented; }
	}
	public bool IsStatic
	{
		get { return _isStatic; }
	}
	public string HelperCharacterAssetName
	{
		get { return _helperCharacterAssetName; }
	}

	#endregion

}
