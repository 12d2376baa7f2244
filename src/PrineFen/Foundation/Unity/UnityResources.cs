/*
 * Reads assets from Unity's Resources folders by resource path. Text reads load a TextAsset, copy
 * its text and unload the asset immediately. XML is parsed from that text. Any other type is
 * handed to Resources.Load with the requested type.
 */
using System;
using System.IO;
using System.Xml;
using Object = UnityEngine.Object;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Represents the Resources folder.
    /// </summary>
	internal class UnityResources : IDataFolder
	{
		#region IDataFolder Members

        /// <inheritdoc />
        public string ReadText(string filePath)
		{
			var asset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(filePath);
			if (asset != null)
			{
				var text = asset.text;
				// The text string is copied out before unloading, so it stays valid after the
				// asset is released.
				UnityEngine.Resources.UnloadAsset(asset);
				return text;
			}

			// A missing text asset throws IOException instead of returning null.
			throw new IOException(string.Format("Failed to load TextAsset by path '{0}'", filePath));
		}

        /// <inheritdoc />
        public byte[] ReadBytes(string filePath)
		{
			throw new NotImplementedException();
		}

        /// <inheritdoc />
        public XmlDocument ReadXml(string filePath)
		{
			var document = new XmlDocument();
			document.LoadXml(ReadText(filePath));
			return document;
		}

        /// <inheritdoc />
		public object ReadObject(string filePath, Type objectType)
		{
			if (objectType == typeof(XmlDocument))
				return ReadXml(filePath);
			if (objectType == typeof(string))
				return ReadText(filePath);

			// Unlike UnityFolder, other types do not throw: Resources.Load returns null when
			// nothing matches, and Read<T> then yields null.
			return UnityEngine.Resources.Load(filePath, objectType);
		}

        /// <inheritdoc />
        public T Read<T>(string filePath) where T : class
        {
            return ReadObject(filePath, typeof(T)) as T;
        }

        /// <inheritdoc />
        public bool FileExists(string filePath)
        {
            throw new NotImplementedException();
        }
		#endregion //IDataFolder Members
	}
}
