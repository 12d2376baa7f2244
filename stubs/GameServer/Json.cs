// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>Small System.Text.Json helpers: reading loose values and writing frames.</summary>
    internal static class Json
    {
        /// <summary>The date format the client reads (UTC).</summary>
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        private static readonly JsonSerializerOptions sWriteOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            WriteIndented = false,
        };

        private static readonly JsonSerializerOptions sFileOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            WriteIndented = true,
        };

        public static string Write(JsonNode node)
        {
            return node == null ? "null" : node.ToJsonString(sWriteOptions);
        }

        public static string WriteIndented(JsonNode node)
        {
            return node == null ? "null" : node.ToJsonString(sFileOptions);
        }

        public static JsonNode Clone(JsonNode node)
        {
            return node == null ? null : node.DeepClone();
        }

        /// <summary>
        /// The value as text: a JSON string as it is, a number or boolean as its JSON text, an
        /// object or array as its JSON text; null for null or a missing value.
        /// </summary>
        public static string Text(JsonNode node)
        {
            if (node == null)
                return null;

            var value = node as JsonValue;
            if (value != null)
            {
                string text;
                if (value.TryGetValue(out text))
                    return text;
                JsonElement element;
                if (value.TryGetValue(out element) && element.ValueKind == JsonValueKind.String)
                    return element.GetString();
            }

            return Write(node);
        }

        public static int Int(JsonNode node, int defaultValue)
        {
            string text = Text(node);
            int result;
            if (text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return result;

            double number;
            if (text != null && double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                && number >= int.MinValue && number <= int.MaxValue)
                return (int)number;

            return defaultValue;
        }

        public static bool Bool(JsonNode node, bool defaultValue)
        {
            string text = Text(node);
            if (text == null)
                return defaultValue;

            text = text.Trim();
            if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || text == "1")
                return true;
            if (string.Equals(text, "false", StringComparison.OrdinalIgnoreCase) || text == "0")
                return false;
            return defaultValue;
        }

        /// <summary>
        /// A value that may be nested JSON or JSON text inside a string (the client sends both):
        /// the parsed node, or null when it is neither.
        /// </summary>
        public static JsonNode Nested(JsonNode node)
        {
            if (node == null)
                return null;
            if (node is JsonObject || node is JsonArray)
                return node;

            string text = Text(node);
            if (string.IsNullOrWhiteSpace(text))
                return null;

            try
            {
                return JsonNode.Parse(text);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string Date(DateTime utc)
        {
            return utc.ToUniversalTime().ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>A "yyyy-MM-dd HH:mm:ss" or "yyyy-MM-dd" UTC text; the default when empty or unreadable.</summary>
        public static DateTime ParseDate(string text, DateTime defaultValue)
        {
            DateTime result;
            if (!string.IsNullOrWhiteSpace(text) && DateTime.TryParseExact(text.Trim(), new[] { DateTimeFormat, "yyyy-MM-dd" },
                CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out result))
                return result;
            return defaultValue;
        }
    }
}
