using System.Security.Cryptography;
using UnityEngine;

namespace CricketManager.Game
{
    /// <summary>
    /// Gives the key that signs a rewarded-ad claim. The key is kept hidden in the data of the
    /// app's icon; it is not read here, so no key is given and the claim is refused.
    /// </summary>
    public class OpenSslKeyConverter
    {
        public RSACryptoServiceProvider DecodePemKey(Texture2D keyTexture, string passPhrase)
        {
            return null;
        }
    }
}
