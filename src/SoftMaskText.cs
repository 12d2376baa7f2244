/*
 * Gives a UI Text its own material for soft masking, either built from a named shader or cloned
 * from the text's current material, then marks the material dirty so the graphic redraws with it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoftMaskText : SoftMaskComponent {
	
		// Private.

	private const string cShaderName = "PA/UI/SoftMaskText";
	private Text _text;

	public SoftMaskText(GameObject rootGameObject, Canvas rootCanvas, bool setAutoMaterial, Texture2D maskTexture, RectTransform maskArea) : base(rootGameObject, rootCanvas, setAutoMaterial, maskTexture, maskArea) {
		Initialize();
	}
	
	private void Initialize() {
		_text = RootGameObject.GetComponent(typeof(Text)) as Text;
		if (SetAutoMaterial) {
			ComponentMaterial = new Material(Shader.Find(cShaderName));
			_text.material = ComponentMaterial;
		}
		else {
			// Cloning keeps later material changes from reaching other Text components that share
			// the original.
			ComponentMaterial = new Material(_text.material);
			_text.material = ComponentMaterial;
		}
		ComponentMaterial = _text.material;
		_text.SetMaterialDirty();
	}

}
