/*
 * Shared base for scrollable team-customisation screens, holding helpers for element colours, cost
 * labels, logo images and spinning downloader placeholders. Initialize stores the game data and
 * element count, then SetColors fills the colour table from Unity colours and indexes the game
 * data's form colours by enum. Downloaders are cloned from a serialized reference, tracked by id,
 * rotated by UpdateDownloaders and destroyed by RemoveDownloader or ClearDownloaders. Subclasses
 * read the colour tables through SetElementColor, GetElementColor and GetColorType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CricketManager.Game;

public class TeamScrollControllerBase : MonoBehaviour
{
    #region fields

    protected const string cSymbolShaderPatternTexture          = "_MainTex";
    protected const string cSymbolShaderMaskTexture             = "_Mask";
    protected const string cSymbolShaderPrimaryColor            = "_PrimaryColor";
    protected const string cSymbolShaderPatternColor            = "_PatternColor";

    private   const string cCostTextTranformName                = "Cost";
    private   const string cCostImageTranformName               = "HC";

    private   const string cDownloaderTranformName              = "Downloader";
    private   const float  cDownloaderRotateSpeed               = 540;

    protected int        _scrollElementsCount                   = 0; 
    protected IUserGameData _userGameData;

    /// <summary>
    /// Keyed by a caller-supplied id; if an id is already present, a new downloader is created but
    /// not tracked here.
    /// </summary>
    private readonly Dictionary<int, GameObject> _downloaderObjects              = new Dictionary<int, GameObject>();

    [SerializeField] private GameObject _referenceDownloader;

    [Header("Colors")]
    [SerializeField]    private Color                       _orangeColor;
    /// <summary>
    /// Filled by SetColors; Black maps to Color.grey, not black.
    /// </summary>
    protected readonly Dictionary<EElementColor, Color>     _elementColors      = new Dictionary<EElementColor, Color>();
    /// <summary>
    /// Holds the first form colour seen for each enum value; names that match no enum value are
    /// stored under Black.
    /// </summary>
    protected readonly Dictionary<EElementColor, ColorInfo> _elementColorInfo   = new Dictionary<EElementColor, ColorInfo>();

    #endregion

    #region public methods

    public void Initialize(IUserGameData userGameData, int scrollElements)
    {
        _userGameData               = userGameData;
        _scrollElementsCount        = scrollElements;

        SetColors();
    }

    /// <summary>
    /// Both button searches include inactive children. Throws if colorIndex is past the buttons'
    /// end or if color has no entry in _elementColors.
    /// </summary>
    protected void SetElementColor(int colorIndex, RectTransform colorParent, RectTransform oppositeColorParent, RawImage imageToSetColor, string colorPropertyName, EElementColor color, RectTransform highlighter)
    {
        var colorButtons            = colorParent.GetComponentsInChildren<Button>(true);
        var oppositeColorButtons    = oppositeColorParent.GetComponentsInChildren<Button>(true);

        highlighter.transform.localPosition = colorButtons[colorIndex].transform.localPosition;
        // Disables the same index in the opposite set, so that colour cannot be picked there.
        EnableColorButton(colorIndex, oppositeColorButtons);
        imageToSetColor.material.SetColor(colorPropertyName, _elementColors[color]);
    }

    public string GetColorName(EElementColor colorType)
    {
        // Both branches yield the lowercased enum name, for example Orange gives "orange".
        var colorName = colorType.ToString().ToLower();

        if (_elementColors.ContainsKey(colorType))
            colorName = _elementColors.First(color => color.Key == colorType).Key.ToString().ToLower();

        return colorName;
    }

    /// <summary>
    /// Rotates 540 degrees per second about z, so at 60 fps each call turns about 9 degrees. The
    /// null check skips objects Unity has already destroyed.
    /// </summary>
    public void UpdateDownloaders()
    {
        foreach (var downloader in _downloaderObjects.Values)
        {
            if (downloader != null)
                downloader.transform.Rotate(Time.deltaTime * cDownloaderRotateSpeed * Vector3.forward);
        }
    }

    protected void ClearDownloaders()
    {
        foreach (var downloader in _downloaderObjects.Values)
        {
            UnityEngine.Object.Destroy(downloader);
        }

        _downloaderObjects.Clear();
    }

    #endregion

    #region private methods

    /// <summary>
    /// Re-enables every button first, so exactly one button, the one at colorIndex, ends up
    /// non-interactable.
    /// </summary>
    private void EnableColorButton(int colorIndex, Button[] colorButtons)
    {
        foreach (var button in colorButtons)
        {
            button.interactable = true;
        }

        colorButtons[colorIndex].interactable = false;
    }

    protected RawImage GetLogoElementImage(GameObject parent, string transformName)
    {
        // Without includeInactive, inactive images are not searched; the first exact,
        // case-sensitive name match wins, else null.
        var images = parent.GetComponentsInChildren<RawImage>();

        foreach (var image in images)
        {
            if (String.Equals(transformName, image.transform.name))
                return image;
        }

        return null;
    }

    protected void SetElementCostVisibility(Transform parent, bool enableCostVisibility, int cost)
    {
        // Both children must exist directly under parent, or the SetActive calls throw.
        var costImageHolder = parent.Find(cCostImageTranformName);
        var costTextHolder = parent.Find(cCostTextTranformName);

        costImageHolder.gameObject.SetActive(enableCostVisibility);
        costTextHolder.gameObject.SetActive(enableCostVisibility);

        var costText = costTextHolder.GetComponent<Text>();
        // A cost of 0 leaves the existing text unchanged; a cost of 250 shows "250".
        if (cost != 0 && costText != null)
            costText.text = System.Convert.ToString(cost);
    }

    protected Color GetElementColor(EElementColor colorType)
    {
        // Grey is returned for any colour type missing from the table.
        var fgColor = Color.grey;

        if (_elementColors.ContainsKey(colorType))
            fgColor = _elementColors.First(color => color.Key == colorType).Value;

        return fgColor;
    }

    protected GameObject CreateDownloader(int downloaderId, Transform parent)
    {
        var downloaderObject = UnityEngine.Object.Instantiate(_referenceDownloader);
        downloaderObject.transform.SetParent(parent);
        // Local position and scale are reset after SetParent, which keeps world values by default.
        downloaderObject.transform.localPosition = Vector3.zero;
        downloaderObject.transform.localScale = Vector3.one;
        // The fixed name is what RemoveDownloader searches for.
        downloaderObject.name = cDownloaderTranformName;

        if (!_downloaderObjects.ContainsKey(downloaderId))
        {
            _downloaderObjects.Add(downloaderId, downloaderObject);
        }

        return downloaderObject;
    }

    protected void RemoveDownloader(int downloaderId, GameObject previewObject)
    {
        // Tracking is dropped even if no child named Downloader is found.
        _downloaderObjects.Remove(downloaderId);

        // Finds only the first direct child with that name.
        var downloader = previewObject.transform.Find(cDownloaderTranformName);
        if (downloader != null)
            UnityEngine.Object.Destroy(downloader.gameObject);
    }

    protected void ClearElements(Transform elementsParent)
    {
        // The array includes elementsParent's own Transform at index 0, so the loop starts at 1 to
        // keep the parent. Inactive children are not returned.
        var elementsTransforms = elementsParent.GetComponentsInChildren<Transform>();

        if (elementsTransforms.Length > 0)
        {
            for (var i = 1; i < elementsTransforms.Length; i++)
            {
                UnityEngine.Object.Destroy(elementsTransforms[i].gameObject);
            }
        }
    }

    private void SetColors()
    {
        // Clearing lets Initialize run again without duplicate-key errors; _elementColorInfo is
        // not cleared, so earlier entries remain.
        _elementColors.Clear();

        _elementColors.Add(EElementColor.White, Color.white);
        _elementColors.Add(EElementColor.Yellow, Color.yellow);
        _elementColors.Add(EElementColor.Orange, _orangeColor);
        _elementColors.Add(EElementColor.Red, Color.red);
        _elementColors.Add(EElementColor.Green, Color.green);
        _elementColors.Add(EElementColor.Blue, Color.blue);
        _elementColors.Add(EElementColor.Black, Color.grey);

        var colorCount = _userGameData.PlayerForms.Colors.Length;
        for (var i = 0; i < colorCount; i++)
        {
            var colorName = StringHelper.UppercaseFirstLetter(_userGameData.PlayerForms.Colors[i].ColorName);
            // Matching against enum names is case-sensitive.
            var colorType = GetColorType(colorName);

            if (!_elementColorInfo.ContainsKey(colorType))
                _elementColorInfo.Add(colorType, _userGameData.PlayerForms.Colors[i]);
        }
    }

    protected EElementColor GetColorType(string colorName)
    {
        // An unmatched name such as "purple" falls back to Black.
        var colorType = EElementColor.Black;

        if (Enum.GetNames(typeof(EElementColor)).Contains(colorName))
            colorType = (EElementColor)Enum.Parse(typeof(EElementColor), colorName);

        return colorType;
    }

    #endregion
}
