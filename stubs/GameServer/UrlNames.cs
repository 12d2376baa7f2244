// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System.Text;

namespace GameServer
{
    /// <summary>
    /// The url rule: the client sends, for a reply type X nested in ServerApiData, the url made by
    /// kebab-casing the type name. A break goes before each upper-case letter that follows a
    /// lower-case letter or a digit; all is lower-cased and joined with "-"
    /// (GetClientVersion → get-client-version, AuthByEmailData → auth-by-email-data).
    /// </summary>
    public static class UrlNames
    {
        public static string FromTypeName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                return string.Empty;

            var url = new StringBuilder(typeName.Length + 8);
            for (int i = 0; i < typeName.Length; i++)
            {
                char c = typeName[i];
                if (i > 0 && char.IsUpper(c))
                {
                    char previous = typeName[i - 1];
                    if (char.IsLower(previous) || char.IsDigit(previous))
                        url.Append('-');
                }

                url.Append(char.ToLowerInvariant(c));
            }

            return url.ToString();
        }
    }
}
