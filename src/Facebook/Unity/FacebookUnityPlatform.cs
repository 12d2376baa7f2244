/*
 * Platforms the Facebook Unity code distinguishes, with Unknown as 0.
 */
namespace Facebook.Unity
{
    internal enum FacebookUnityPlatform
    {
        Unknown,
        Android,
        IOS,
        WebGL,
        WebPlayer
    }
}
