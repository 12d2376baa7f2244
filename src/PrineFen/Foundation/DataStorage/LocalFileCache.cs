using System.IO;

namespace PrineFen.Foundation.DataStorage
{
	/// <summary>
	/// Files kept by name in one folder of the persistent data, so that downloaded data survives a
	/// restart of the application.
	/// </summary>
	public class LocalFileCache
	{
		public LocalFileCache(IFileSystem fileSystem, string folderName)
		{
			_folder = fileSystem.GetMutableFolder(FolderId.PersistentData);
			_folderName = folderName;

			if (!_folder.FolderExists(_folderName))
			{
				_folder.CreateFolder(_folderName);
			}
		}

		public bool ContainsFile(string fileName)
		{
			return _folder.FileExists(GetFilePath(fileName));
		}

		/// <summary>
		/// The file's bytes, or null when the cache holds no such file.
		/// </summary>
		public byte[] Load(string fileName)
		{
			string filePath = GetFilePath(fileName);
			return _folder.FileExists(filePath) ? _folder.ReadBytes(filePath) : null;
		}

		/// <summary>
		/// Writes the file, replacing a file of the same name.
		/// </summary>
		public void Save(string fileName, byte[] data)
		{
			_folder.WriteBytes(GetFilePath(fileName), data);
		}

		#region Private members

		private readonly IMutableFolder _folder;
		private readonly string _folderName;

		private string GetFilePath(string fileName)
		{
			return _folderName + Path.DirectorySeparatorChar + fileName;
		}

		#endregion
	}
}
