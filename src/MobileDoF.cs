/*
 * A mobile depth-of-field effect. The camera renders into an offscreen texture at screen size, and
 * after each render that image is blurred in two passes into small 512×256 textures. The
 * camera-to-focus distance is published to shaders as a global. MobileDofPostEffectsFinalBlit
 * later draws the camera texture to the screen using the material's third pass. The textures are
 * created in OnEnable and destroyed in OnDisable, so any re-enable, including SetFocusTransform,
 * rebuilds them.
 */
using UnityEngine;

public class MobileDoF : MonoBehaviour 
{
    /// <summary>
    /// Only the full-size camera target gets a 24-bit depth buffer; the blur targets are created
    /// with none.
    /// </summary>
    private const int cCaptureTextureDepth = 24;
    private const float cBloomStrength = 0.2f;
    private const float cBloomCutoff = -0.5f;
    private const string cShaderParameterCaptureTexture = "_CaptureTex";
    private const string cShaderParameterBlurTextureA = "_BlurTexA";
    private const string cShaderParameterBlurTextureD = "_BlurTexD";
    private const string cShaderParameterBloomCutoff = "_BloomCutoff";
    private const string cShaderParameterBloomStrength = "_BloomStrength";
    private const string cShaderParameterDofApature = "_DOFApature";
    private const string cShaderParameterDepthFar = "_DepthFar";
    private const string cParameterVector = "_Parameter";
    private const int cHorizontalFilterPassIndex = 1;
    private const int cVerticalFilterPassIndex = 0;
    private const int cCaptureBufferWidth = 512;
    private const int cCaptureBufferHeight = 256;

    private RenderTexture _customGrabRenderTextureA;
    private RenderTexture _customGrabRenderTextureD;

    [SerializeField]
    private Material _cameraBlitMat;
    [SerializeField]
    private Transform _focusTransform;
    [SerializeField]
    private Camera _mainCamera;
    [SerializeField, Range(0, 3)]
    private int _downsample;
    [SerializeField, Range(0.0f, 10.0f)]
    private float _blurSize;

    public float BlurIntensity { get; set; }
    public RenderTexture CameraRenderTexture { get; private set; }
    public Material CameraBlitMat { get { return _cameraBlitMat; } }

    private int _cameraBufferWidth;
    private int _cameraBufferHeight;

    public void SetFocusTransform(Transform focusTransform)
    {
        _focusTransform = focusTransform;
        // Calling OnDisable and then OnEnable rebuilds the textures and pushes BlurIntensity to
        // the shaders again. A new BlurIntensity takes effect only this way or when the component
        // is enabled again.
        OnDisable();
        OnEnable();
    }

    private void Awake() 
    {
        if (_mainCamera == null)
        {
            _mainCamera = Camera.main;
        }

        // The buffer size is read once here. Unity runs Awake before OnEnable, so the first
        // texture creation already has it, and later enables reuse the same size.
        _cameraBufferWidth = Screen.width;
        _cameraBufferHeight = Screen.height;
    }

    private void OnEnable()
    {
        // The camera is re-read from this GameObject on every enable, replacing whatever Awake or
        // the inspector set.
        _mainCamera = GetComponent<Camera>();

        CameraRenderTexture = CreateRenderTexture(_cameraBufferWidth, _cameraBufferHeight, cCaptureTextureDepth);
        _customGrabRenderTextureA = CreateRenderTexture(cCaptureBufferWidth, cCaptureBufferHeight, 0);
        _customGrabRenderTextureD = CreateRenderTexture(cCaptureBufferWidth, cCaptureBufferHeight, 0);
        // The final horizontal-blur result is also exposed globally as _CaptureTex, so other
        // shaders can sample the blurred image.
        Shader.SetGlobalTexture(cShaderParameterCaptureTexture, _customGrabRenderTextureD);
        _cameraBlitMat.SetTexture(cShaderParameterBlurTextureD, _customGrabRenderTextureD);
        _cameraBlitMat.SetTexture(cShaderParameterBlurTextureA, _customGrabRenderTextureA);

        _mainCamera.targetTexture = CameraRenderTexture;
        _mainCamera.depthTextureMode = DepthTextureMode.None; 
        Shader.SetGlobalFloat(cShaderParameterBloomCutoff, cBloomCutoff);
        Shader.SetGlobalFloat(cShaderParameterBloomStrength, cBloomStrength);
        Shader.SetGlobalFloat(cShaderParameterDofApature, BlurIntensity);
    }

    private void OnDisable()
    {
        _mainCamera.targetTexture = null;        
        Destroy(_customGrabRenderTextureA);
        Destroy(_customGrabRenderTextureD);
        Destroy(CameraRenderTexture);
    }

    private RenderTexture CreateRenderTexture(int width, int height, int depth)
    {
        RenderTexture renderTexture = new RenderTexture(width, height, depth, RenderTextureFormat.ARGB32);
        renderTexture.wrapMode = TextureWrapMode.Clamp;
        renderTexture.useMipMap = false;
        renderTexture.isPowerOfTwo = false;
        renderTexture.filterMode = FilterMode.Bilinear;
        renderTexture.Create();
        return renderTexture;
    }

    private void OnPostRender()
    {
        // The blur step shrinks with downsampling: _downsample 2 gives a widthMod of 1/4, so a
        // _blurSize of 4 becomes a parameter of (1, -1, 0, 0).
        float widthMod = 1.0f / (1.0f * (1 << _downsample));
        Vector4 parameter = new Vector4(_blurSize * widthMod, -_blurSize * widthMod, 0.0f, 0.0f);
        _cameraBlitMat.SetVector(cParameterVector, parameter);

        // Without a focus transform the focus distance stays 0.
        float focusDistance = 0;
        if (_focusTransform != null)
        {
            focusDistance = Vector3.Distance(_mainCamera.transform.position, _focusTransform.position);
        }

        Shader.SetGlobalFloat(cShaderParameterDepthFar, focusDistance);

        // The vertical pass writes texture A, and the horizontal pass reads A and writes D. This
        // order is needed because pass 1 works on pass 0's output.
        Graphics.Blit(CameraRenderTexture, _customGrabRenderTextureA, _cameraBlitMat, cVerticalFilterPassIndex);
        Graphics.Blit(_customGrabRenderTextureA, _customGrabRenderTextureD, _cameraBlitMat, cHorizontalFilterPassIndex);
    }
}
