/*
 * Draws the depth-of-field result to the screen before this component's camera renders. It blits
 * MobileDoF's camera texture with pass 2 of its material to a null target, which is the screen. If
 * no MobileDoF is assigned, Start takes the one on the main camera.
 */
using UnityEngine;

public class MobileDofPostEffectsFinalBlit : MonoBehaviour 
{
    private const int cCameraPass = 2;

    [SerializeField]
    private MobileDoF _mobileDoF;

    private void Start() 
    {
        if (_mobileDoF == null)
        {
            _mobileDoF = Camera.main.GetComponent<MobileDoF>();
        }
    }

    private void OnPreRender()
    {
        Graphics.Blit(_mobileDoF.CameraRenderTexture, null, _mobileDoF.CameraBlitMat, cCameraPass);
    }
}
