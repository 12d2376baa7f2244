/*
 * Localization service that loads text strings for a culture from an XML file in the data folder
 * and serves them by dotted id. Initialize must run before a culture is applied, because loading
 * logs through the cached console. Setting Culture or calling Reload clears the dictionary and
 * parses Localization/<culture name>/Text again, using the folder Invariant when the culture name
 * is empty. Nested StringGroup elements build keys joined by dots, and each String element stores
 * its inner text under the full key. A lookup for an id with no entry returns the id itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace PrineFen.Foundation.Unity
{
	internal class UnityLocalizationManager : UnityServiceManager, ILocalizationManager, ITextProvider
	{
		public override void Initialize()
		{
			base.Initialize();

			// Cache service(s)
			_console = ResolveDependency<IConsole>();
		}

		#region IUnityLocalizationManager

		public CultureInfo Culture
		{
			get { return _culture; }
			set
			{
				// Null maps to the invariant culture. Loading is skipped when the culture is
				// unchanged, so Reload is the way to parse the same culture again.
				if (value == null)
					value = CultureInfo.InvariantCulture;

				if (_culture != value)
				{                 
					ApplyCulture(value);

					_culture = value;
				}
			}
		}

		public void Reload()
		{
			ApplyCulture(_culture);
		}

		public void Clear()
		{
			_textData.Clear();
		}                                           

		#endregion
		#region ITextProvider implementation

		public string GetText(string textId)
		{
			if (string.IsNullOrEmpty(textId))
				return string.Empty;
			
			string text;

			// Lookup tries the id as given, then lowercased; stored keys keep their XML case.
			// Unknown ids return the id itself.
			if (_textData.TryGetValue(textId, out text) || _textData.TryGetValue(textId.ToLowerInvariant(), out text))
				return text;
			else
				return textId;
		}

		public string GetFormattedText(string formattedTextId, params object[] args)
		{
			if (string.IsNullOrEmpty(formattedTextId))
				return string.Empty;

			string text;

			// Unlike GetText, this matches only the exact id with no lowercase retry; a missing id
			// is returned without formatting.
			if (_textData.TryGetValue(formattedTextId, out text))
			{
				// Yeah, we do not care about performance here
				_tmpString.Length = 0;
				// ReSharper disable once CoVariantArrayConversion
				_tmpString.AppendFormat(text, args);

				return _tmpString.ToString();
			}

			return formattedTextId;
		}

		#endregion
		#region IServiceManager implementation

		public override string Name	{ get { return "LocalizationManager"; } }

		#endregion
		#region Privates

		private const string _nodata = "<nodata>";
		private const string _localizationFolderName = "Localization";
		private const string _localizationTextFileName = "Text";

		private const string _localizationXmlRootName = "Text";
		private const string _localizationXmlStringGroupName = "StringGroup";
		private const string _localizationXmlStringName = "String";
		private const string _localizationXmlStringIdName = "id";

		private CultureInfo _culture = CultureInfo.InvariantCulture;
		private IConsole _console;
		private readonly Dictionary<string,string> _textData = new Dictionary<string, string>(256);
		private readonly StringBuilder _tmpString = new StringBuilder(256);

		private void ApplyCulture(CultureInfo culture)
		{
			Clear();

			// A culture whose name is empty, such as the invariant culture, reads from the
			// Invariant folder in ReadTextData.
			if (ReadTextData(culture.Name))
			{
				_console.Log(this, "New culture set: {0} ({1})", culture.EnglishName, culture.Name);
			}
			else
			{
				_console.LogWarning(this, "Failed to read text data for culture: {0} ({1})", culture.EnglishName, culture.Name);
			}
		}

		private bool ReadTextData(string folderName)
		{
			if (string.IsNullOrEmpty(folderName))
				folderName = "Invariant";

			string fileName = _localizationFolderName + "/" + folderName + "/" + _localizationTextFileName;
			IDataFolder dataFolder = ResolveDependency<IFileSystem>().GetFolder(FolderId.Data);

			// Any exception while reading or parsing is logged and gives a false result; strings
			// added before the failure stay in the dictionary.
			try
			{
				// Get xml text data
				XmlDocument xml = dataFolder.ReadXml(fileName);

				// Start parsing data
				XmlNodeList nodes = xml.SelectNodes("/" + _localizationXmlRootName);

				foreach (XmlNode node in nodes)
				{
					ReadTextData(node, string.Empty);
				}
				
				return true;
			}
			catch (Exception e)
			{
				_console.LogException(this, e);
			}

			return false;
		}

		private void ReadTextData(XmlNode node, string keyAccum)
		{
			// Process groups (nested)
			foreach (XmlNode childNode in node.SelectNodes(_localizationXmlStringGroupName))
			{
				ReadTextData(childNode, GetKey(childNode, keyAccum));
			}

			// Process strings
			foreach (XmlNode childNode in node.SelectNodes(_localizationXmlStringName))
			{
				string fullStringKey = GetKey(childNode, keyAccum);

				if (!_textData.ContainsKey(fullStringKey))
				{
					_textData.Add(fullStringKey, childNode.InnerText);
				}
				else
				{
					_console.LogWarning(this, "The key '{0}' already present in dictionary, skipping", fullStringKey);
				}
			}
		}

		private string GetKey(XmlNode node, string key)
		{
			// Example: a group with id "menu" holding a string with id "start" gives the key
			// "menu.start". A node whose id is missing or empty takes the parent key unchanged, so
			// a group without an id adds no segment.
			XmlAttribute idAttribute = node.Attributes[_localizationXmlStringIdName];

			if (idAttribute != null && !string.IsNullOrEmpty(idAttribute.Value))
			{
				if (string.IsNullOrEmpty(key))
				{
					return idAttribute.Value;
				}
				else
				{
					return key + '.' + idAttribute.Value;
				}
			}

			return key;
		}

		#endregion
	}
}
