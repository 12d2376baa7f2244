using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	/// <summary>
	/// The logo constructor of the team info screen: the scroll of patterns, shapes or symbols,
	/// the preview of the logo being built, its price and the texture that is uploaded once it is
	/// bought. A logo is drawn in three layers: the pattern, coloured with the primary and pattern
	/// colours and cut to the shape's mask, then the shape's art, then the symbol's art.
	/// </summary>
	public class TeamLogoScrollController : TeamScrollControllerBase
	{
		/// <summary>
		/// One scroll element. The downloader id is also the element's index in the scroll.
		/// </summary>
		private class LogoElementInfo
		{
			public RawImage ElementImage;
			public LogoConstructorItemInfo ItemInfo;
			public EElementType ElementType;
			public int DownloaderId;
			public GameObject ElementGameObject;
		}

		#region fields

		private const string cLogoElementTranformName = "LogoElement";
		private const float cTimeLimitToUnloadTextures = 1f;

		// The id the deserializer gives a part the user has not chosen.
		private const int cEmptyElementId = -1;
		// The size of the uploaded logo when no layer has a texture to take the size from.
		private const int cDefaultLogoTextureSize = 256;

		// The logo's layers in drawing order, bottom first.
		private readonly EElementType[] _logoLayers = { EElementType.Pattern, EElementType.Shape, EElementType.Symbol };

		[SerializeField] private Material _logoMaterial;
		[SerializeField] private Image _referenceLogoElement;
		[SerializeField] private Transform _logoElementsContainer;

		[Header("Logo preview")]
		[SerializeField] private RawImage _patternPreviewImage;
		[SerializeField] private RawImage _shapePreviewImage;
		[SerializeField] private RawImage _symbolPreviewImage;
		[SerializeField] private Image _teamLogoImage;

		[Header("Price")]
		[SerializeField] private Text _logoPriceText;
		[SerializeField] private Button _buyLogoButton;

		private EElementColor _primaryLogoColor;
		private EElementColor _patternLogoColor;

		private readonly Dictionary<EElementType, LogoConstructorItemInfo> _selectedElements = new Dictionary<EElementType, LogoConstructorItemInfo>();

		private readonly List<Material> _logoElementMaterials = new List<Material>();
		private readonly Dictionary<int, LogoElementInfo> _marketElements = new Dictionary<int, LogoElementInfo>();
		private readonly List<IEnumerator> _loadingOperations = new List<IEnumerator>();
		private readonly List<int> _elementsInDownloadProgress = new List<int>();
		private readonly Dictionary<EElementType, IEnumerator> _previewLoadingOperations = new Dictionary<EElementType, IEnumerator>();

		private Texture2D _shapeMaskTexture;
		private string _shapeMaskUrl;
		private float _lastUnloadTextureTime;

		#endregion

		#region public methods

		/// <summary>
		/// LogoConstructorInfo and PlayerForms must be loaded: the colours come from PlayerForms and
		/// the first selection is the user's saved logo.
		/// </summary>
		public void InitializeScroll(IUserGameData userGameData, int scrollItemsCount)
		{
			Initialize(userGameData, scrollItemsCount);

			// Only the pattern layer is coloured, so it is the only preview image with its own copy
			// of the material.
			_patternPreviewImage.material = new Material(_logoMaterial);

			ResetLogoInfoToDefault();
		}

		/// <summary>
		/// The chosen parts go back to the user's saved logo. The colours are left as they are,
		/// because their highlighters belong to the view, which sets them through
		/// SetElementPrimaryColor and SetElementPatternColor.
		/// </summary>
		public void ResetLogoInfoToDefault()
		{
			foreach (var elementType in _logoLayers)
			{
				_selectedElements[elementType] = GetSavedElement(elementType);
			}
		}

		public void SetLogoView()
		{
			foreach (var elementType in _logoLayers)
			{
				LoadPreviewElement(elementType);
			}
		}

		public void SetTeamLogoSprite(Sprite teamLogoSprite)
		{
			_teamLogoImage.sprite = teamLogoSprite;
		}

		public void SetElementPrimaryColor(int colorIndex, RectTransform colorsParent, RectTransform oppositeColorsParent, EElementColor color, RectTransform highlighter)
		{
			_primaryLogoColor = color;
			SetElementColor(colorIndex, colorsParent, oppositeColorsParent, _patternPreviewImage, cSymbolShaderPrimaryColor, color, highlighter);
		}

		public void SetElementPatternColor(int colorIndex, RectTransform colorsParent, RectTransform oppositeColorsParent, EElementColor color, RectTransform highlighter)
		{
			_patternLogoColor = color;
			SetElementColor(colorIndex, colorsParent, oppositeColorsParent, _patternPreviewImage, cSymbolShaderPatternColor, color, highlighter);
		}

		/// <summary>
		/// Color has no elements, so it gives an empty array.
		/// </summary>
		public GameObject[] InstantiateLogoElements(EElementType elementType)
		{
			ClearDownloaders();
			ClearElements(_logoElementsContainer);

			var logoItems = GetLogoItems(elementType);
			var itemsHolders = new GameObject[logoItems.Length];

			for (var i = 0; i < itemsHolders.Length; i++)
			{
				itemsHolders[i] = Instantiate(_referenceLogoElement.gameObject);
				itemsHolders[i].transform.SetParent(_logoElementsContainer);

				itemsHolders[i].transform.localScale = Vector3.one;
				itemsHolders[i].name = i.ToString();

				// The item itself is captured rather than its index, since the catalogue arrays are
				// replaced by sorted copies after a purchase.
				var itemInfo = logoItems[i];

				var button = itemsHolders[i].GetComponent<Button>();

				if (button != null)
				{
					button.onClick.AddListener(() => { OnLogoElementClicked(elementType, itemInfo); });
				}
			}

			return itemsHolders;
		}

		public IEnumerator SetElementsSprite(EElementType elementType, GameObject[] elements)
		{
			// Every catalogue entry gets an info record, but only the first visible-count elements
			// start loading here. The rest load as OnLogoPanelDrag brings them near the centre.
			_marketElements.Clear();
			_elementsInDownloadProgress.Clear();

			var logoItems = GetLogoItems(elementType);
			var elementsCount = Mathf.Min(logoItems.Length, elements.Length);

			for (var i = 0; i < elementsCount; i++)
			{
				var elementInfo = new LogoElementInfo()
				{
					ElementImage = GetLogoElementImage(elements[i], cLogoElementTranformName),
					ItemInfo = logoItems[i],
					ElementType = elementType,
					DownloaderId = i,
					ElementGameObject = elements[i]
				};

				_marketElements.Add(i, elementInfo);
			}

			// Patterns are shown inside the selected shape, so its mask is loaded once here rather
			// than by each pattern element at the same time.
			if (elementType == EElementType.Pattern)
			{
				yield return StartCoroutine(LoadShapeMask());
			}

			var visibleCount = Mathf.Min(_scrollElementsCount, elementsCount);

			for (var i = 0; i < visibleCount; i++)
			{
				StartCoroutine(LoadLogoElement(_marketElements[i]));
				_elementsInDownloadProgress.Add(i);
			}
		}

		public void OnLogoPanelDrag(int itemIndex)
		{
			// Example: itemIndex 3 with 3 visible elements gives centre 3 + 1 = 4 and a first
			// candidate of 4 - 3 = 1.
			var centerItemIndex = itemIndex + Mathf.FloorToInt(_scrollElementsCount / 2.0f);
			var firstElementIndex = centerItemIndex - _scrollElementsCount;

			// Visits twice the visible count of catalogue indices starting one visible width
			// before the centre. Negative indices are skipped but still use up a step.
			for (var i = _scrollElementsCount * 2; i > 0; i--)
			{
				if (firstElementIndex < 0)
				{
					firstElementIndex++;
					continue;
				}

				if (_marketElements.ContainsKey(firstElementIndex) && !_elementsInDownloadProgress.Contains(firstElementIndex))
				{
					var elementInfo = _marketElements[firstElementIndex];

					StartCoroutine(LoadLogoElement(elementInfo));
					_elementsInDownloadProgress.Add(elementInfo.DownloaderId);
				}

				firstElementIndex++;
			}

			foreach (var pair in _marketElements)
			{
				var catalogIndexDifference = Mathf.Abs(centerItemIndex - pair.Key);

				// Elements more than one visible width from the centre lose their texture. It is
				// freed unless the preview shows it too.
				if (catalogIndexDifference > _scrollElementsCount)
				{
					DisableElement(pair.Value.ElementImage);
					RemoveItemFromDownloading(pair.Value.DownloaderId, pair.Value.ElementGameObject);

					if (!IsUsedByPreview(pair.Value.ItemInfo.ItemUrl))
					{
						_userGameData.UnloadSpriteFromMemory(pair.Value.ItemInfo.ItemUrl);
					}
				}
			}

			// The unused-asset sweep runs at most about once per second of drag, because it is
			// expensive to call on every drag event.
			if (Time.time - _lastUnloadTextureTime > cTimeLimitToUnloadTextures)
			{
				Resources.UnloadUnusedAssets();
				_lastUnloadTextureTime = Time.time;
			}
		}

		public void StopLoadImage()
		{
			foreach (var operation in _loadingOperations)
			{
				StopCoroutine(operation);
			}
			_loadingOperations.Clear();
			_elementsInDownloadProgress.Clear();
		}

		/// <summary>
		/// The scroll elements always go. The preview goes only with unloadLogoPreview, when the
		/// editor closes; switching filters keeps it.
		/// </summary>
		public void UnloadResources(bool unloadLogoPreview)
		{
			ClearDownloaders();
			ClearElements(_logoElementsContainer);
			_marketElements.Clear();
			_elementsInDownloadProgress.Clear();

			foreach (var material in _logoElementMaterials)
			{
				material.mainTexture = null;
				DestroyImmediate(material);
			}
			_logoElementMaterials.Clear();

			if (unloadLogoPreview)
			{
				ClearLogoPreview();
			}
		}

		/// <summary>
		/// A part costs nothing when it is the user's saved one or already bought, and a colour
		/// only when it differs from the saved logo's.
		/// </summary>
		public int GetProductCost()
		{
			return GetElementsCost() + GetColorsCost();
		}

		public void CalculateLogoPrice()
		{
			_logoPriceText.text = System.Convert.ToString(GetProductCost());

			// Buying stays disabled while the logo is still the user's saved one.
			_buyLogoButton.interactable = IsLogoChanged();
		}

		/// <summary>
		/// True when the logo has at least one pattern, shape or symbol.
		/// </summary>
		public bool IsAnyLogoElementSelected()
		{
			foreach (var elementType in _logoLayers)
			{
				if (IsElementSelected(GetSelectedElement(elementType)))
					return true;
			}

			return false;
		}

		/// <summary>
		/// A part that is not chosen is sent as null, which the data controller reads as
		/// unchanged. Colours go as lower-case names, as the server sends them.
		/// </summary>
		public UserLogoConstructorInfo GetLogoInfoForPurchase()
		{
			return new UserLogoConstructorInfo
			{
				Pattern = GetElementForPurchase(EElementType.Pattern),
				Shape = GetElementForPurchase(EElementType.Shape),
				Symbol = GetElementForPurchase(EElementType.Symbol),
				PrimaryColor = GetColorName(_primaryLogoColor),
				PatternColor = GetColorName(_patternLogoColor)
			};
		}

		/// <summary>
		/// Draws the preview's layers into a new readable texture, which the server upload encodes
		/// to PNG. It is as large as the largest layer texture. Must run while the preview is
		/// loaded, that is before UnloadResources(true).
		/// </summary>
		public Texture2D CreateLogoTexture()
		{
			var patternTexture = GetPreviewTexture(_patternPreviewImage);
			var shapeTexture = GetPreviewTexture(_shapePreviewImage);
			var symbolTexture = GetPreviewTexture(_symbolPreviewImage);

			var width = 0;
			var height = 0;

			foreach (var texture in new[] { patternTexture, shapeTexture, symbolTexture })
			{
				if (texture == null)
					continue;

				width = Mathf.Max(width, texture.width);
				height = Mathf.Max(height, texture.height);
			}

			if (width == 0 || height == 0)
			{
				width = cDefaultLogoTextureSize;
				height = cDefaultLogoTextureSize;
			}

			var primaryColor = GetElementColor(_primaryLogoColor);
			var patternColor = GetElementColor(_patternLogoColor);
			var pixels = new Color[width * height];

			for (var y = 0; y < height; y++)
			{
				for (var x = 0; x < width; x++)
				{
					// Layers are sampled at the pixel centre, so textures of other sizes are
					// stretched over the whole logo as the preview images do.
					var u = (x + 0.5f) / width;
					var v = (y + 0.5f) / height;
					var pixel = Color.clear;

					if (patternTexture != null)
						pixel = BlendOver(pixel, GetPatternPixel(patternTexture, u, v, primaryColor, patternColor));

					if (shapeTexture != null)
						pixel = BlendOver(pixel, shapeTexture.GetPixelBilinear(u, v));

					if (symbolTexture != null)
						pixel = BlendOver(pixel, symbolTexture.GetPixelBilinear(u, v));

					pixels[y * width + x] = pixel;
				}
			}

			var logoTexture = new Texture2D(width, height, TextureFormat.RGBA32, false);
			logoTexture.SetPixels(pixels);
			logoTexture.Apply();

			return logoTexture;
		}

		#endregion

		#region private methods

		private void OnLogoElementClicked(EElementType elementType, LogoConstructorItemInfo itemInfo)
		{
			_selectedElements[elementType] = itemInfo;

			LoadPreviewElement(elementType);

			// A new shape brings a new mask for the pattern.
			if (elementType == EElementType.Shape)
			{
				LoadPreviewElement(EElementType.Pattern);
			}

			CalculateLogoPrice();
		}

		private void LoadPreviewElement(EElementType elementType)
		{
			// A load still running for this layer is stopped, so a slow download of an earlier
			// choice cannot overwrite the later one.
			IEnumerator loadOperation;
			if (_previewLoadingOperations.TryGetValue(elementType, out loadOperation))
			{
				StopCoroutine(loadOperation);
			}

			var previewImage = GetPreviewImage(elementType);
			var itemInfo = GetSelectedElement(elementType);

			previewImage.enabled = IsElementSelected(itemInfo);

			loadOperation = elementType == EElementType.Pattern
				? SetPatternViewer(previewImage, itemInfo)
				: SetElementViewer(previewImage, itemInfo);

			_previewLoadingOperations[elementType] = loadOperation;
			StartCoroutine(loadOperation);
		}

		private void ClearLogoPreview()
		{
			foreach (var loadOperation in _previewLoadingOperations.Values)
			{
				StopCoroutine(loadOperation);
			}
			_previewLoadingOperations.Clear();

			foreach (var elementType in _logoLayers)
			{
				GetPreviewImage(elementType).texture = null;
			}

			if (_patternPreviewImage.material != null)
			{
				_patternPreviewImage.material.SetTexture(cSymbolShaderMaskTexture, null);
			}

			_shapeMaskTexture = null;
			_shapeMaskUrl = null;
		}

		private IEnumerator LoadLogoElement(LogoElementInfo elementInfo)
		{
			var elementImage = elementInfo.ElementImage;
			var itemInfo = elementInfo.ItemInfo;

			// Only patterns are coloured. Each pattern element gets its own material copy, so masks
			// do not bleed across elements. The copy is tracked for later destruction.
			if (elementInfo.ElementType == EElementType.Pattern)
			{
				elementImage.material = new Material(_logoMaterial);
				_logoElementMaterials.Add(elementImage.material);
				elementImage.material.name = string.Format("mat {0}", elementInfo.DownloaderId);
			}

			// A cost badge is shown only for priced parts the user has not already bought.
			var enableCostImage = itemInfo.Cost != 0 && !itemInfo.IsBought;
			SetElementCostVisibility(elementInfo.ElementGameObject.transform, enableCostImage, itemInfo.Cost);

			CreateDownloader(elementInfo.DownloaderId, elementInfo.ElementGameObject.transform);

			elementImage.enabled = false;
			var loadOperation = elementInfo.ElementType == EElementType.Pattern
				? SetPatternViewer(elementImage, itemInfo)
				: SetElementViewer(elementImage, itemInfo);

			// The list is what lets StopLoadImage stop the loads.
			_loadingOperations.Add(loadOperation);
			yield return StartCoroutine(loadOperation);

			elementImage.enabled = true;
			RemoveItemFromDownloading(elementInfo.DownloaderId, elementInfo.ElementGameObject);
		}

		private void DisableElement(RawImage elementImage)
		{
			elementImage.texture = null;

			// The material stops being tracked, so UnloadResources will not destroy it after it is
			// detached here. Shape and symbol elements have none of their own.
			if (elementImage.material != null && _logoElementMaterials.Contains(elementImage.material))
			{
				_logoElementMaterials.Remove(elementImage.material);
				elementImage.material.SetTexture(cSymbolShaderMaskTexture, null);
				elementImage.material = null;
			}
		}

		private void RemoveItemFromDownloading(int downloaderId, GameObject elementGameObject)
		{
			RemoveDownloader(downloaderId, elementGameObject);
			if (_elementsInDownloadProgress.Contains(downloaderId))
			{
				_elementsInDownloadProgress.Remove(downloaderId);
			}
		}

		/// <summary>
		/// Shape and symbol art is shown as it is. A part that is not chosen clears the image.
		/// </summary>
		private IEnumerator SetElementViewer(RawImage elementImage, LogoConstructorItemInfo itemInfo)
		{
			var itemUrl = IsElementSelected(itemInfo) ? itemInfo.ItemUrl : null;

			yield return StartCoroutine(DownloadTextureIfMissing(itemUrl));

			elementImage.texture = GetTextureFromMemory(itemUrl);
		}

		/// <summary>
		/// The pattern is the image's texture; the material cuts it to the selected shape's mask and
		/// paints it with the two logo colours.
		/// </summary>
		private IEnumerator SetPatternViewer(RawImage patternImage, LogoConstructorItemInfo patternInfo)
		{
			yield return StartCoroutine(LoadShapeMask());

			var patternUrl = IsElementSelected(patternInfo) ? patternInfo.ItemUrl : null;

			yield return StartCoroutine(DownloadTextureIfMissing(patternUrl));

			patternImage.texture = GetTextureFromMemory(patternUrl);

			// The material is gone when the element was scrolled away during the load.
			if (patternImage.material != null)
			{
				patternImage.material.SetTexture(cSymbolShaderMaskTexture, _shapeMaskTexture);
				patternImage.material.SetColor(cSymbolShaderPrimaryColor, GetElementColor(_primaryLogoColor));
				patternImage.material.SetColor(cSymbolShaderPatternColor, GetElementColor(_patternLogoColor));
			}
		}

		/// <summary>
		/// Loads the selected shape's mask, unless it is already the loaded one. With no shape, or
		/// a shape without a mask, the mask is null.
		/// </summary>
		private IEnumerator LoadShapeMask()
		{
			var maskUrl = GetSelectedShapeMaskUrl();

			if (_shapeMaskTexture != null && string.Equals(_shapeMaskUrl, maskUrl))
				yield break;

			yield return StartCoroutine(DownloadTextureIfMissing(maskUrl));

			// A shape chosen during the download has started its own load, which sets the mask.
			if (!string.Equals(maskUrl, GetSelectedShapeMaskUrl()))
				yield break;

			_shapeMaskUrl = maskUrl;
			_shapeMaskTexture = GetTextureFromMemory(maskUrl);
		}

		private string GetSelectedShapeMaskUrl()
		{
			var shapeInfo = GetSelectedElement(EElementType.Shape);
			return IsElementSelected(shapeInfo) ? shapeInfo.MaskUrl : null;
		}

		/// <summary>
		/// The texture is read from memory first and downloaded only when it is missing. Callers read
		/// it from memory again afterwards; after a failed download it stays null.
		/// </summary>
		private IEnumerator DownloadTextureIfMissing(string url)
		{
			if (string.IsNullOrEmpty(url) || _userGameData.LoadTextureFromMemory(url) != null)
				yield break;

			yield return StartCoroutine(_userGameData.DownloadSpriteFromServer(url));
		}

		private Texture2D GetTextureFromMemory(string url)
		{
			return string.IsNullOrEmpty(url) ? null : _userGameData.LoadTextureFromMemory(url);
		}

		/// <summary>
		/// Inside the shape's mask the primary colour shows where the pattern is transparent and the
		/// pattern colour where it is opaque. Without a mask the pattern fills the whole logo.
		/// </summary>
		private Color GetPatternPixel(Texture2D patternTexture, float u, float v, Color primaryColor, Color patternColor)
		{
			var patternAmount = patternTexture.GetPixelBilinear(u, v).a;
			var maskAmount = _shapeMaskTexture != null ? _shapeMaskTexture.GetPixelBilinear(u, v).a : 1f;

			var pixel = Color.Lerp(primaryColor, patternColor, patternAmount);
			pixel.a = maskAmount;

			return pixel;
		}

		/// <summary>
		/// Draws source over destination with straight (not premultiplied) alpha.
		/// </summary>
		private static Color BlendOver(Color destination, Color source)
		{
			var alpha = source.a + destination.a * (1f - source.a);

			if (alpha <= 0f)
				return Color.clear;

			var pixel = (source * source.a + destination * (destination.a * (1f - source.a))) / alpha;
			pixel.a = alpha;

			return pixel;
		}

		/// <summary>
		/// The texture a preview layer shows, or null when the layer is hidden or not loaded.
		/// </summary>
		private static Texture2D GetPreviewTexture(RawImage previewImage)
		{
			return previewImage.enabled ? previewImage.texture as Texture2D : null;
		}

		private RawImage GetPreviewImage(EElementType elementType)
		{
			switch (elementType)
			{
				case EElementType.Pattern:
					return _patternPreviewImage;
				case EElementType.Shape:
					return _shapePreviewImage;
				case EElementType.Symbol:
					return _symbolPreviewImage;
				default:
					return null;
			}
		}

		private bool IsUsedByPreview(string url)
		{
			if (string.IsNullOrEmpty(url))
				return false;

			if (string.Equals(url, _shapeMaskUrl))
				return true;

			foreach (var elementType in _logoLayers)
			{
				var itemInfo = GetSelectedElement(elementType);

				if (IsElementSelected(itemInfo) && string.Equals(url, itemInfo.ItemUrl))
					return true;
			}

			return false;
		}

		private LogoConstructorItemInfo[] GetLogoItems(EElementType elementType)
		{
			var logoConstructorInfo = _userGameData.LogoConstructorInfo;
			LogoConstructorItemInfo[] logoItems = null;

			switch (elementType)
			{
				case EElementType.Pattern:
					logoItems = logoConstructorInfo.Patterns;
					break;
				case EElementType.Shape:
					logoItems = logoConstructorInfo.Shapes;
					break;
				case EElementType.Symbol:
					logoItems = logoConstructorInfo.Symbols;
					break;
			}

			return logoItems ?? new LogoConstructorItemInfo[0];
		}

		private LogoConstructorItemInfo GetSelectedElement(EElementType elementType)
		{
			LogoConstructorItemInfo itemInfo;
			return _selectedElements.TryGetValue(elementType, out itemInfo) ? itemInfo : null;
		}

		private LogoConstructorItemInfo GetSavedElement(EElementType elementType)
		{
			var userLogoInfo = _userGameData.LogoConstructorInfo.UserConstructorInfo;

			if (userLogoInfo == null)
				return null;

			switch (elementType)
			{
				case EElementType.Pattern:
					return userLogoInfo.Pattern;
				case EElementType.Shape:
					return userLogoInfo.Shape;
				case EElementType.Symbol:
					return userLogoInfo.Symbol;
				default:
					return null;
			}
		}

		private LogoConstructorItemInfo GetElementForPurchase(EElementType elementType)
		{
			var itemInfo = GetSelectedElement(elementType);
			return IsElementSelected(itemInfo) ? itemInfo : null;
		}

		private static bool IsElementSelected(LogoConstructorItemInfo itemInfo)
		{
			return itemInfo != null && itemInfo.Id != cEmptyElementId;
		}

		/// <summary>
		/// Parts are compared by id, since the saved logo and the catalogue hold separate objects.
		/// </summary>
		private static bool IsSameElement(LogoConstructorItemInfo first, LogoConstructorItemInfo second)
		{
			var firstId = first != null ? first.Id : cEmptyElementId;
			var secondId = second != null ? second.Id : cEmptyElementId;

			return firstId == secondId;
		}

		private bool IsLogoChanged()
		{
			foreach (var elementType in _logoLayers)
			{
				if (!IsSameElement(GetSelectedElement(elementType), GetSavedElement(elementType)))
					return true;
			}

			return _primaryLogoColor != GetSavedPrimaryColor() || _patternLogoColor != GetSavedPatternColor();
		}

		private int GetElementsCost()
		{
			var cost = 0;

			foreach (var elementType in _logoLayers)
			{
				var itemInfo = GetSelectedElement(elementType);

				if (!IsElementSelected(itemInfo) || IsSameElement(itemInfo, GetSavedElement(elementType)))
					continue;

				// The catalogue entry is the one marked bought after a purchase, so it is
				// preferred over the object the selection holds.
				var catalogInfo = FindCatalogItem(elementType, itemInfo.Id) ?? itemInfo;

				if (!catalogInfo.IsBought)
					cost += catalogInfo.Cost;
			}

			return cost;
		}

		private LogoConstructorItemInfo FindCatalogItem(EElementType elementType, int itemId)
		{
			foreach (var itemInfo in GetLogoItems(elementType))
			{
				if (itemInfo != null && itemInfo.Id == itemId)
					return itemInfo;
			}

			return null;
		}

		private int GetColorsCost()
		{
			// Example: a new pattern colour costing 10 and the saved primary colour give 10.
			var colorCost = 0;

			if (_primaryLogoColor != GetSavedPrimaryColor())
				colorCost += GetLogoColorCost(_primaryLogoColor);

			if (_patternLogoColor != GetSavedPatternColor())
				colorCost += GetLogoColorCost(_patternLogoColor);

			return colorCost;
		}

		/// <summary>
		/// The logo colours have their own prices in the logo constructor info; a colour it does
		/// not list is free.
		/// </summary>
		private int GetLogoColorCost(EElementColor color)
		{
			var colors = _userGameData.LogoConstructorInfo.Colors;

			if (colors == null)
				return 0;

			foreach (var colorInfo in colors)
			{
				if (colorInfo != null && GetColorType(StringHelper.UppercaseFirstLetter(colorInfo.ColorName)) == color)
					return colorInfo.ColorCost;
			}

			return 0;
		}

		private EElementColor GetSavedPrimaryColor()
		{
			var userLogoInfo = _userGameData.LogoConstructorInfo.UserConstructorInfo;
			return GetColorType(StringHelper.UppercaseFirstLetter(userLogoInfo != null ? userLogoInfo.PrimaryColor : null));
		}

		private EElementColor GetSavedPatternColor()
		{
			var userLogoInfo = _userGameData.LogoConstructorInfo.UserConstructorInfo;
			return GetColorType(StringHelper.UppercaseFirstLetter(userLogoInfo != null ? userLogoInfo.PatternColor : null));
		}

		#endregion

		public float ElementWidth { get { return _referenceLogoElement.preferredWidth; } }
	}
}
