/*
 * Scrolling catalogue of player kit forms, drawn through per-item copies of a shader material that
 * take a mask texture plus primary and pattern colors. InstantiateFormsElements builds one item
 * per catalogue entry, and InstantiateForms then maps them into _marketForms, fetches the shared
 * template texture and loads the first visible window. OnLogoPanelDrag then loads items near the
 * scroll centre and releases those far from it. Clicking a form fills CurrentFormInfo, repaints
 * the user's preview and recomputes the price and the buy button state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class FormInfo
	{
		public RawImage FormImage;
		public PlayerFormInfo FormPlayerInfo;
		public int DownloaderId;
		public GameObject FormGameObject;
	}

	public class TeamFormScrollController : TeamScrollControllerBase
	{
		[SerializeField]
		private Material _formMaterial;

		[SerializeField]
		private Image _referenceForm;

		[SerializeField]
		private Transform _formsContainer;

		[SerializeField]
		private Text _formPriceText;

		[SerializeField]
		private Text _formColorText;

		[SerializeField]
		private Button _buyFormButton;

		private const string cFormTranformName = "Form";
		private const float cTimeLimitToUnloadTextures = 1f;

		private EElementColor _primaryFormColor;
		private EElementColor _patternFormColor;

		private RawImage _userFormPreviewImage;

		private readonly List<Material> _formPreviewMaterials = new List<Material>();
		/// <summary>
		/// Keyed by catalogue index, which is also each entry's DownloaderId.
		/// </summary>
		private readonly Dictionary<int, FormInfo> _marketForms = new Dictionary<int, FormInfo>();
		private readonly List<IEnumerator> _loadingOperations = new List<IEnumerator>();
		/// <summary>
		/// Indices whose load was started from a drag, so a later drag does not start the same load
		/// twice.
		/// </summary>
		private readonly List<int> _formsInDownloadProgress = new List<int>();

		private Texture2D _templateSprite;
		private float _lastUnloadTextureTime;

		private string _selectedUrl;

		public void InitializeScroll(IUserGameData userGameData, int scrollElements, RawImage userFormPreviewImage)
		{
			Initialize(userGameData, scrollElements);
			_userFormPreviewImage = userFormPreviewImage;

			_userFormPreviewImage.material = new Material(_formMaterial);
		}

		public void OnLogoPanelDrag(int itemIndex)
		{
			// Example: with 5 scroll elements and itemIndex 10, the centre is 10 + 2 = 12 and the
			// window starts at 7, so the loop visits indices 7 to 16. Near the start, negative
			// indices use up iterations but are skipped, so itemIndex 0 only reaches 0 to 6.
			var centerItemIndex = itemIndex + Mathf.FloorToInt(_scrollElementsCount / 2.0f);
			var firstForElementIndex = centerItemIndex - _scrollElementsCount;

			for (int i = _scrollElementsCount * 2; i > 0; i--)
			{
				if (firstForElementIndex < 0 )
				{
					firstForElementIndex++;
					continue;
				}

				if (_marketForms.ContainsKey(firstForElementIndex) && !_formsInDownloadProgress.Contains(firstForElementIndex))
				{
					var formInfo = _marketForms[firstForElementIndex];

					StartCoroutine(LoadFormElement(formInfo.FormImage, formInfo.FormPlayerInfo, formInfo.DownloaderId, formInfo.FormGameObject));
					_formsInDownloadProgress.Add(formInfo.DownloaderId);
				}

				firstForElementIndex++;
			}

			foreach (var pair in _marketForms)
			{
				var catalogIndexDifference = Mathf.Abs(centerItemIndex - pair.Key);

				// With the centre at 12 and 5 elements, this drops every index outside 7 to 17,
				// freeing its material link and cached texture.
				if (catalogIndexDifference > _scrollElementsCount)
				{
					DisableElement(pair.Value.FormImage);
					RemoveItemFromDownloading(pair.Value.DownloaderId, pair.Value.FormGameObject);

                    // The texture of the clicked form stays cached because the user's preview
                    // still shows it.
                    if (!string.Equals(_selectedUrl, pair.Value.FormPlayerInfo.Url))
					{
						_userGameData.UnloadSpriteFromMemory(pair.Value.FormPlayerInfo.Url);
					}
				}
			}

			// Unloading unused assets is slow, so it runs at most once per second of game time,
			// however often drags arrive.
			if (Time.time - _lastUnloadTextureTime > cTimeLimitToUnloadTextures)
			{
				Resources.UnloadUnusedAssets();
				_lastUnloadTextureTime = Time.time;
			}
		}

		private void DisableElement(RawImage formImage)
		{
			// Once removed from the list, this material is no longer destroyed by UnloadResources.
			if (_formPreviewMaterials.Contains(formImage.material))
			{
				_formPreviewMaterials.Remove(formImage.material);
			}

			formImage.texture = null;
			formImage.material.SetTexture(cSymbolShaderMaskTexture, null);
			formImage.material = null;
		}

		public GameObject[] InstantiateFormsElements()
		{
			ClearDownloaders();
			ClearElements(_formsContainer);

			var itemsHolders = new GameObject[_userGameData.PlayerForms.FormConstructorInfos.Count];

			for (var i = 0; i < itemsHolders.Length; i++)
			{
				itemsHolders[i] = Instantiate(_referenceForm.gameObject);
				itemsHolders[i].transform.SetParent(_formsContainer.transform);

				itemsHolders[i].transform.localScale = Vector3.one;

				// A per-iteration copy, so each click handler keeps its own index rather than the
				// shared loop variable.
				var downloaderId = i;

				itemsHolders[i].name = i.ToString();

				var button = itemsHolders[i].GetComponent<Button>();

				if (button != null)
				{
					button.onClick.AddListener(() => { OnFormClicked(_userGameData.PlayerForms.FormConstructorInfos[downloaderId]); });
				}
			}

			return itemsHolders;
		}

		public void UnloadResources()
		{
			ClearElements(_formsContainer.transform);

			foreach (var material in _formPreviewMaterials)
			{
				material.mainTexture = null;
				DestroyImmediate(material);
			}
			_formPreviewMaterials.Clear();
		}

		public void StopLoadImage()
		{
			foreach (var operation in _loadingOperations)
			{
				StopCoroutine(operation);
			}
			_loadingOperations.Clear();
		}
	
		/// <summary>
		/// Expects the array from InstantiateFormsElements, one element per catalogue entry. All
		/// entries are registered, but only the first _scrollElementsCount get loaded here; the
		/// rest wait for OnLogoPanelDrag.
		/// </summary>
		public IEnumerator InstantiateForms(GameObject[] elements)
		{
			_marketForms.Clear();

			for (var i = 0; i < _userGameData.PlayerForms.FormConstructorInfos.Count; i++)
			{
				var itemsHolder = elements[i];

				var formImage = GetLogoElementImage(itemsHolder, cFormTranformName);
				var formInfo = new FormInfo()
				{
					DownloaderId = i,
					FormImage = formImage,
					FormGameObject = itemsHolder,
					FormPlayerInfo = _userGameData.PlayerForms.FormConstructorInfos[i]
				};

				_marketForms.Add(i, formInfo);
			}

			var templateUrl = _userGameData.PlayerForms.UserFormConstructorInfo.TemplateUrl;
			// The template comes from the memory cache, and only on a miss is it downloaded and
			// read again.
			_templateSprite = _userGameData.LoadTextureFromMemory(templateUrl);
			if (_templateSprite == null)
			{
				yield return StartCoroutine(_userGameData.DownloadSpriteFromServer(templateUrl));
				_templateSprite = _userGameData.LoadTextureFromMemory(templateUrl);
			}

			for (var i = 0; i < _scrollElementsCount; i++)
			{
				var itemsHolder = elements[i];

				var formImage = GetLogoElementImage(itemsHolder, cFormTranformName);
				var formInfo = _userGameData.PlayerForms.FormConstructorInfos[i];
				StartCoroutine(LoadFormElement(formImage, formInfo, i, itemsHolder));
			}
		}

		private IEnumerator LoadFormElement(RawImage formImage, PlayerFormInfo formInfo, int downloaderId, GameObject formGameObject)
		{
			// Every element gets its own material so that its mask and colors do not change any
			// other element; the list lets UnloadResources destroy these copies later.
			formImage.material = new Material(_formMaterial);
			_formPreviewMaterials.Add(formImage.material);
			formImage.material.name = string.Format("mat {0}", downloaderId);
			
			// The price badge shows only for paid forms the user has not yet bought.
			var enableCostImage = formInfo.Cost != 0 && !formInfo.IsBought;
			SetElementCostVisibility(formGameObject.transform, enableCostImage, formInfo.Cost);

			formImage.texture = _templateSprite;
			CreateDownloader(downloaderId, formGameObject.transform);

			// The template is set as the texture, but the image stays hidden until its mask and
			// colors are applied.
			formImage.enabled = false;
			var loadOperation = SetFormViewer(formImage, formInfo);
			if (!_loadingOperations.Contains(loadOperation))
			{
				// Tracked so that StopLoadImage can stop the load.
				_loadingOperations.Add(loadOperation);
				yield return StartCoroutine(loadOperation);
			}

			formImage.enabled = true;
			RemoveItemFromDownloading(downloaderId, formGameObject);
		}

		private void RemoveItemFromDownloading(int downloaderId, GameObject formGameObject)
		{
			RemoveDownloader(downloaderId, formGameObject);
			if (_formsInDownloadProgress.Contains(downloaderId))
			{
				_formsInDownloadProgress.Remove(downloaderId);
			}
		}

		public void SetElementPrimaryColor(int colorIndex, RectTransform colorParent, RectTransform oppositeColorParent, RawImage imageToSetColor, EElementColor color, RectTransform highlighter)
		{
			// The stored color is also used by later SetFormViewer and CalculateFormPrice calls.
			_primaryFormColor = color;
			SetElementColor(colorIndex, colorParent, oppositeColorParent, imageToSetColor, cSymbolShaderPrimaryColor, color, highlighter);
		}

		public void SetElementPatternColor(int colorIndex, RectTransform colorParent, RectTransform oppositeColorParent, RawImage imageToSetColor, EElementColor color, RectTransform highlighter)
		{
			_patternFormColor = color;
			SetElementColor(colorIndex, colorParent, oppositeColorParent, imageToSetColor, cSymbolShaderPatternColor, color, highlighter);
		}

		public void OnFormClicked(PlayerFormInfo formInfo)
		{
			var patternColor = GetColorName(_patternFormColor);
			var primaryColor = GetColorName(_primaryFormColor);
			var templateUrl = _userGameData.PlayerForms.UserFormConstructorInfo.TemplateUrl;

			CurrentFormInfo = new PlayerFormConstructorInfo
			{
				PlayerFormInfo = formInfo,
				PatternColor = patternColor,
				PrimaryColor = primaryColor,
				TemplateUrl = templateUrl
			};

			// Remembering the URL keeps OnLogoPanelDrag from unloading the texture this preview
			// uses.
			_selectedUrl = formInfo.Url;
			StartCoroutine(SetFormViewer(_userFormPreviewImage, formInfo));
			CalculateFormPrice();
		}

		public IEnumerator SetFormViewer(RawImage formImage, PlayerFormInfo formInfo)
		{
			// Reads the cache, downloads only on a miss, then reads the cache again, so the
			// download is expected to place the texture there.
			var formTexture = _userGameData.LoadTextureFromMemory(formInfo.Url);

			if (formTexture == null)
			{
				yield return StartCoroutine(_userGameData.DownloadSpriteFromServer(formInfo.Url));
			}

			formTexture = _userGameData.LoadTextureFromMemory(formInfo.Url);
			formImage.material.SetTexture(cSymbolShaderMaskTexture, formTexture);

			var primaryColor = GetElementColor(_primaryFormColor);
			var patternColor = GetElementColor(_patternFormColor);

			formImage.material.SetColor(cSymbolShaderPatternColor, patternColor);
			formImage.material.SetColor(cSymbolShaderPrimaryColor, primaryColor);
		}

		public void CalculateFormPrice()
		{
			// No selection, or a form already bought, adds nothing for the form itself.
			var cost = CurrentFormInfo != null && !CurrentFormInfo.PlayerFormInfo.IsBought
				? CurrentFormInfo.PlayerFormInfo.Cost
				: 0;

			var colorCost = 0;

			var primaryColor = StringHelper.UppercaseFirstLetter(_userGameData.PlayerForms.UserFormConstructorInfo.PrimaryColor);
			var patternColor = StringHelper.UppercaseFirstLetter(_userGameData.PlayerForms.UserFormConstructorInfo.PatternColor);

			var userFormPrimaryColor = GetColorType(primaryColor);
			var userFormPatternColor = GetColorType(patternColor);

			// A color is charged only when it differs from the user's saved one. Example: form
			// cost 100 and unbought, saved primary "red" becomes "Red" for lookup, the chosen
			// primary is another color with ColorCost 20, and the pattern is unchanged; colorCost
			// is 20 and the total is 120. If both slots change to the same new color, its cost is
			// added twice.
			foreach (var elementType in _elementColorInfo.Keys)
			{
				if (_patternFormColor == elementType && userFormPatternColor != elementType)
				{
					colorCost += _elementColorInfo[elementType].ColorCost;
				}

				if (_primaryFormColor == elementType && userFormPrimaryColor != elementType)
				{
					colorCost += _elementColorInfo[elementType].ColorCost;
				}
			}

			cost += colorCost;

			_formPriceText.text = System.Convert.ToString(cost);
			_formColorText.text = System.Convert.ToString(colorCost);

			// With nothing selected this counts as new, so the button stays usable.
			var userFormIsNew = CurrentFormInfo == null 
				|| CurrentFormInfo.PlayerFormInfo.Id != _userGameData.PlayerForms.UserFormConstructorInfo.PlayerFormInfo.Id;

			_buyFormButton.interactable = colorCost != 0 || userFormIsNew;
		}

		public float ElementWidth { get { return _referenceForm.preferredWidth; } }
		public PlayerFormConstructorInfo CurrentFormInfo { get; set; }
	}
}
