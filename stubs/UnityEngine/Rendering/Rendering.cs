// Stand-in for the Unity engine (UnityEngine.Rendering): only the members the project uses.
namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }

    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }

    // The ambient light probe: kept as a value, never evaluated.
    public struct SphericalHarmonicsL2 { }
}
