using System;
using System.Xml;

namespace PrineFen.Foundation
{
	/// <summary>
	/// Folders of the file system. Data is the application's own read-only data, which is the
	/// bundled data.
	/// </summary>
	public enum FolderId
	{
		PersistentData,
		TemporaryData,
		Bundle,
		Documents,
		Data = Bundle,
	}

	public interface IDataFolder
	{
		string ReadText(string filePath);
		byte[] ReadBytes(string filePath);
		XmlDocument ReadXml(string filePath);
		object ReadObject(string filePath, Type objectType);
		T Read<T>(string filePath) where T : class;
		bool FileExists(string filePath);
	}

	public interface IMutableFolder : IDataFolder
	{
		void WriteText(string filePath, string text);
		void WriteBytes(string filePath, byte[] binaryData);
		void WriteXml(string filePath, XmlDocument xmlDocument);
		void CreateFolder(string path);
		bool FolderExists(string path);
	}

	public interface IFileSystem
	{
		IDataFolder GetFolder(FolderId folderId);
		IMutableFolder GetMutableFolder(FolderId folderId);
	}
}
