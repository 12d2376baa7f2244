/*
 * Applies a texture-based soft mask to UI Images and Texts. SoftMask walks its hierarchy and
 * builds a SoftMaskImage or SoftMaskText wrapper for each graphic. Each wrapper gives its graphic
 * a material, either a new one from a mask shader or a copy of the current one.
 * SoftMaskComponent.SetMask then loads the mask texture, and the mask area's placement relative to
 * the canvas, into that material.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SoftMask : MonoBehaviour
{
    [SerializeField]
    private bool _addSoftMaskToThisObject;
    [SerializeField]
    private Texture2D _maskTexture; //mask texture
    [SerializeField]
    private RectTransform _maskArea; // rect transform of the mask area
    [SerializeField]
    private Canvas _mainCanvas;
    [SerializeField]
    private string[] _ignoreList;

    public void SetMaskComponents()
    {
        List<SoftMaskComponent> maskComponents = new List<SoftMaskComponent>();

        // Passing true includes inactive children, so hidden graphics are masked too.
        Transform[] allTranforms = GetComponentsInChildren<Transform>(true);

        foreach (Transform tr in allTranforms)
        {
            if (tr == transform && _addSoftMaskToThisObject == false)
            {
                continue;
            }

            Image attachedImage = tr.GetComponent<Image>(); //check if the transfrm has image component
            Text attachedText = tr.GetComponent<Text>();    //check if the transfrom has text component

            // Objects whose name is in _ignoreList keep a copy of their own material instead of
            // getting a new mask-shader material; matching is by exact name.
            bool setAutoMaterial = !_ignoreList.Contains(tr.name);

            if (attachedImage != null)
            {
                SoftMaskImage softMask = new SoftMaskImage(tr.gameObject, _mainCanvas, setAutoMaterial,
                    _maskTexture, _maskArea);
                maskComponents.Add(softMask);
            }

            // An object with both an Image and a Text gets one wrapper per graphic.
            if (attachedText != null)
            {
                SoftMaskText softMask = new SoftMaskText(tr.gameObject, _mainCanvas, setAutoMaterial,
                    _maskTexture, _maskArea);
                maskComponents.Add(softMask);
            }
        }

        // Every material is created and assigned before any mask parameters are set.
        foreach (SoftMaskComponent component in maskComponents)
        {
            component.SetMask();
        }
    }

    /// <summary>
    /// Masks one object right away. Unlike SetMaskComponents, it does not consult _ignoreList, and
    /// setAutoMaterial defaults to true.
    /// </summary>
    public void SetMaskComponentForObject(GameObject obj, bool setAutoMaterial = true)
    {
        Image attachedImage = obj.GetComponent<Image>(); //check if the transfrm has image component
        Text attachedText = obj.GetComponent<Text>();    //check if the transfrom has text component

        if (attachedImage != null)
        {
            SoftMaskImage softMask = new SoftMaskImage(obj, _mainCanvas, setAutoMaterial,
                _maskTexture, _maskArea);
            softMask.SetMask();
        }

        if (attachedText != null)
        {
            SoftMaskText softMask = new SoftMaskText(obj, _mainCanvas, setAutoMaterial,
                _maskTexture, _maskArea);
            softMask.SetMask();
        }
    }
}

public class SoftMaskComponent
{
    private const string cShaderRectangleOffsetParameterName = "_RectCenterOffset";
    private const string cShaderRectangleSizeParameterName = "_RectSize";
    private const string cShaderMaskTextureParameterName = "_MaskTex";

    /// <summary>
    /// SoftMaskImage fills this in its constructor; SetMask dereferences it.
    /// </summary>
    protected Material ComponentMaterial { get; set; }
    protected GameObject RootGameObject { get; private set; }
    protected bool SetAutoMaterial { get; set; }

    private readonly Canvas _canvas;
    private readonly Texture2D _maskTexture;
    private readonly RectTransform _maskArea;

    public SoftMaskComponent(GameObject rootGameObject, Canvas rootCanvas, bool setAutoMaterial, Texture2D maskTexture, RectTransform maskArea)
    {
        RootGameObject = rootGameObject;
        _canvas = rootCanvas;
        SetAutoMaterial = setAutoMaterial;
        _maskTexture = maskTexture;
        _maskArea = maskArea;
    }

    public void SetMask()
    {
        ComponentMaterial.SetTexture(cShaderMaskTextureParameterName, _maskTexture);

        float canvasWidth = _canvas.GetComponent<RectTransform>().rect.width;
        float canvasHeight = _canvas.GetComponent<RectTransform>().rect.height;

        Vector2 maskRectangleSize;
        // Size is how many mask areas span the canvas on each axis: a 1920x1080 canvas with a
        // 960x540 area gives (2, 2).
        maskRectangleSize.x = canvasWidth / _maskArea.rect.width;
        maskRectangleSize.y = canvasHeight / _maskArea.rect.height;

        Vector3 realCanvasPosition = _canvas.transform.position;
        realCanvasPosition.x -= canvasWidth * _canvas.scaleFactor;
        realCanvasPosition.y -= canvasHeight * _canvas.scaleFactor;

        Vector2 maskRectangleOffset;
        // The offset combines a centring term, size/2 - 0.5, with the area's world position as a
        // fraction of the scaled canvas, re-centred and multiplied by size. With size.x 2, scale
        // factor 1 and a 1920-wide canvas, an area at x 960 gives 0.5 + 0 = 0.5, and one at x 1440
        // gives 0.5 + 0.5 = 1.0.
        maskRectangleOffset.x = maskRectangleSize.x / 2.0f - 0.5f;
        maskRectangleOffset.x += (_maskArea.transform.position.x / (canvasWidth * _canvas.scaleFactor) - 0.5f) * maskRectangleSize.x;

        maskRectangleOffset.y = maskRectangleSize.y / 2.0f - 0.5f;
        maskRectangleOffset.y += (_maskArea.transform.position.y / (canvasHeight * _canvas.scaleFactor) - 0.5f) * maskRectangleSize.y;

        ComponentMaterial.SetVector(cShaderRectangleOffsetParameterName, maskRectangleOffset);
        ComponentMaterial.SetVector(cShaderRectangleSizeParameterName, maskRectangleSize);
    }
}

public class SoftMaskImage : SoftMaskComponent
{
    private const string cShaderName = "PA/UI/SoftMaskImage";
    private const string cResizableImageShaderName = "PA/UI/Composite Image_SoftMask";

    private Image _image;

    public SoftMaskImage(GameObject rootGameObject, Canvas rootCanvas, bool setAutoMaterial,
        Texture2D maskTexture, RectTransform maskArea) :
        base(rootGameObject, rootCanvas, setAutoMaterial, maskTexture, maskArea)
    {
        Initialize();
    }

    private void Initialize()
    {
        _image = RootGameObject.GetComponent(typeof(Image)) as Image;

        ResizableImage resizableImageComponent = RootGameObject.GetComponent(typeof(ResizableImage)) as ResizableImage;
        // A ResizableImage on the same object selects the alternative shader name; otherwise the
        // plain soft-mask shader name is used.
        string shaderName = resizableImageComponent != null ? cResizableImageShaderName : cShaderName;

        if (SetAutoMaterial)
        {
            ComponentMaterial = new Material(Shader.Find(shaderName));
        }
        else
        {
            // Copying the image's material keeps its current shader while giving this object a
            // material of its own.
            ComponentMaterial = new Material(_image.material);
        }

        _image.material = ComponentMaterial;
        // Marking the material dirty makes the Graphic pick up the new material on its next
        // rebuild.
        _image.SetMaterialDirty();
    }
}
