/*
 * Sets up the file-system service's folder tables once in Initialize and then returns folders by
 * FolderId. Two arrays indexed by the enum value are filled side by side. Persistent, temporary
 * and documents folders appear in both arrays. The bundle folder is backed by UnityResources and
 * appears only in the readable array. GetFolder and GetMutableFolder throw when the slot for the
 * id is null, which is also what happens for these ids before Initialize has run.
 */
using System;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Represents the <see cref="IFileSystem"/> implementaion for Unity.
    /// </summary>
    internal class UnityFileSystem : UnityServiceManager, IFileSystem
    {
        public override void Initialize()
        {
            base.Initialize();

			var persistentFolder = new UnityMutableFolder(UnityEngine.Application.persistentDataPath);
			var temporaryFolder = new UnityMutableFolder(UnityEngine.Application.temporaryCachePath);
			var documentsFolder = new UnityMutableFolder(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
			var bundleFolder = new UnityResources();

			_folders[(int)FolderId.PersistentData] = persistentFolder;
			_folders[(int)FolderId.TemporaryData] = temporaryFolder;
			_folders[(int)FolderId.Bundle] = bundleFolder;
			_folders[(int)FolderId.Documents] = documentsFolder;

			_mutableFolders[(int)FolderId.PersistentData] = persistentFolder;
			_mutableFolders[(int)FolderId.TemporaryData] = temporaryFolder;
			// Bundle is left null in the mutable table, so asking GetMutableFolder for it throws
			// instead of returning the read-only resources folder.
			_mutableFolders[(int)FolderId.Bundle] = null;
			_mutableFolders[(int)FolderId.Documents] = documentsFolder;
		}

		#region IFileSystem Members

		/// <inheritdoc />
		public IDataFolder GetFolder(FolderId folderId)
		{
			// The id is cast straight to an array index, so a value outside the enum range throws
			// IndexOutOfRangeException before the null check.
			var folder = _folders[(int) folderId];
			if (folder == null)
				throw new Exception(string.Format("No folder defined for {0}", folderId));

			return folder;
		}

		/// <inheritdoc />
		public IMutableFolder GetMutableFolder(FolderId folderId)
		{
			var folder = _mutableFolders[(int)folderId];
			if (folder == null)
				throw new Exception(string.Format("No mutable folder defined for {0}", folderId));

			return folder;
		}

		#endregion //IFileSystem Members

		#region INamedContext

		/// <inheritdoc />
		public override string Name
		{
			get { return "FileSystem"; }
		}

		#endregion //INamedContext

		#region Variables

		/// <summary>
		/// Both arrays are sized by the FolderId member count, so the direct int cast only lands in
		/// range when the enum values run from zero without gaps.
		/// </summary>
		private readonly IDataFolder[] _folders = new IDataFolder[Utility.GetEnumLength(typeof (FolderId))];
		private readonly IMutableFolder[] _mutableFolders = new IMutableFolder[Utility.GetEnumLength(typeof (FolderId))];
		
		#endregion //Variables
	}
}
