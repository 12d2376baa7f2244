/*
 * Adds writing and directory operations to UnityFolder, resolving every path through the inherited
 * GetFullPath so reads and writes share one base.
 */
using System.IO;
using System.Xml;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Represents the folder with both read/write files.
    /// </summary>
	internal class UnityMutableFolder : UnityFolder, IMutableFolder
	{
		public UnityMutableFolder(string basePath)
			: base(basePath)
		{
		}

        #region IMutableFolder Members

        /// <inheritdoc />
        public void WriteText(string filePath, string text)
		{
			// WriteAllText and WriteAllBytes create or overwrite the file but throw if its
			// directory is missing; create nested folders first with CreateFolder.
			File.WriteAllText(GetFullPath(filePath), text);
		}

        /// <inheritdoc />
        public void WriteBytes(string filePath, byte[] binaryData)
		{
			File.WriteAllBytes(GetFullPath(filePath), binaryData);
		}

        /// <inheritdoc />
        public void WriteXml(string filePath, XmlDocument xmlDocument)
		{
			xmlDocument.Save(GetFullPath(filePath));
		}
        
        /// <inheritdoc />
        public void CreateFolder(string path)
        {
            // CreateDirectory also creates missing parent folders and does nothing when the path
            // already exists.
            Directory.CreateDirectory(GetFullPath(path));
        }

        /// <inheritdoc />
        public bool FolderExists(string path)
        {
            return Directory.Exists(GetFullPath(path));
        }
        
        #endregion //IMutableFolder Members
    }
}
