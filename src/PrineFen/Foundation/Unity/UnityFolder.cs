/*
 * Reads files relative to a base path through System.IO. Every access builds its path by
 * concatenating the stored base and the caller's relative path. The constructor stores the base
 * with a trailing directory separator, or as an empty string, so GetFullPath never has to insert
 * one. ReadObject handles only XmlDocument and string, and Read<T> goes through it.
 */
using System;
using System.IO;
using System.Xml;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Represents the folder with read access to files.
    /// </summary>
	internal class UnityFolder : IDataFolder
	{
        public UnityFolder(string basePath)
		{
			_basePath = basePath;

			// A null or empty base becomes empty, so relative file paths then resolve against the
			// process working directory.
			if (string.IsNullOrEmpty(basePath))
			{
				_basePath = string.Empty;
				return;
			}

			// ensure path ends with the directory separator
			if (_basePath[_basePath.Length - 1] != Path.DirectorySeparatorChar)
			{
				_basePath += Path.DirectorySeparatorChar;
			}
		}

		#region Other Stuff

		/// <summary>
		/// Plain concatenation: base "/data/" with "a/b.txt" gives "/data/a/b.txt"; a leading
		/// separator in filePath would appear doubled.
		/// </summary>
		protected string GetFullPath(string filePath)
		{
			return _basePath + filePath;
		}

		#endregion //Other Stuff

		/// <inheritdoc />
		public string ReadText(string filePath)
		{
			return File.ReadAllText(GetFullPath(filePath));
		}

		/// <inheritdoc />
		public byte[] ReadBytes(string filePath)
		{
			return File.ReadAllBytes(GetFullPath(filePath));
		}

		/// <inheritdoc />
		public XmlDocument ReadXml(string filePath)
		{
			var document = new XmlDocument();
			document.LoadXml(File.ReadAllText(GetFullPath(filePath)));
			return document;
		}

		/// <inheritdoc />
		public object ReadObject(string filePath, Type objectType)
		{
			if (objectType == typeof (XmlDocument))
				return ReadXml(filePath);

			else if (objectType == typeof(string))
				return ReadText(filePath);

			// Any other requested type throws, so Read<T> with such a T fails here rather than
			// returning null.
			throw new NotImplementedException(string.Format("The type '{0}' cannot be loaded", objectType.Name));
		}

		/// <inheritdoc />
		public T Read<T>(string filePath) where T : class
		{
			return ReadObject(filePath, typeof (T)) as T;
		}

        /// <inheritdoc />
        public bool FileExists(string filePath)
        {
            return File.Exists(GetFullPath(filePath));
        }

		#region Variables

		private readonly string _basePath;

	    #endregion //Variables
	}
}
