/*
 * Models browsable media locations. MediaItem stores a source type and folder name and declares
 * virtual accessors for name and path. LocalStorageItem answers those accessors from a Windows
 * storage item, and FolderItem carries a file and an image for display. Callers read GetFolderName
 * and GetFullPath through the base type, so each subclass decides where the values come from. The
 * base class also supplies the dispose pattern, whose finalizer subclasses reuse through
 * Dispose(bool).
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using CoreLib;

namespace CoreLib
{

	public class MediaItem : IDisposable
	{
		#region private member

		/// <summary>
		/// Set by Dispose(bool) on the first call and stays true. Nothing is released there, so a
		/// repeated call does nothing more.
		/// </summary>
		private bool IsDisposed = false;
		MediaLibraryDef.Source_Type _sourceType;
		string _folderName = "";
		string _fullPath = "";

		#endregion private member

		#region public method/property

		public MediaItem()
		{
		}

		public string folderName
		{
			get
			{
				return _folderName;
			}
			set
			{
				_folderName = value;
			}
		}

		/// <summary>
		/// The base version returns _fullPath, which no shown code assigns, so it is empty unless a
		/// subclass overrides this.
		/// </summary>
		public virtual string GetFullPath()
		{
			return _fullPath;
		}

		public MediaLibraryDef.Source_Type SourceType
		{
			get
			{
				return _sourceType;
			}
			set
			{
				_sourceType = value;
			}
		}

		public virtual string GetFolderName()
		{
			return folderName;
		}

		#endregion public method/property

		#region Virtual Dispose pattern implementation

		/// <summary>
		/// Suppressing finalization after the explicit call keeps the finalizer from running
		/// Dispose(false) again later.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing)
		{
			if (!IsDisposed)
			{
			}

			IsDisposed = true;
		}

		// use C# destructor syntax for finalization code.
		// this destructor will run only if the Dispose method does not get called.
		// it gives your base class the opportunity to finalize.
		// do not provide destructors in types derived from this class.
		~MediaItem()
		{
			// do not re-create Dispose clean-up code here.
			// calling Dispose(false) is optimal for readability and maintainability.
			Dispose(false);
		}

		#endregion Virtual Dispose pattern implementation
	}

	#region LocalStorageFolder

	public class LocalStorageItem : MediaItem
	{
		#region private member

		Windows.Storage.IStorageItem _localstorageFolder;

		#endregion private member

		#region public method/property

		public LocalStorageItem()
		{
			// Local_Media is also the enum's zero value, so the field already held it before this
			// assignment.
			SourceType = MediaLibraryDef.Source_Type.Local_Media;
		}

		public LocalStorageItem(MediaLibraryDef.Source_Type _soureType, Windows.Storage.IStorageItem _localstorageFolder)
		{
			SourceType = _soureType;
			LocalStorageFolder = _localstorageFolder;
		}

		public Windows.Storage.IStorageItem LocalStorageFolder
		{
			get
			{
				return _localstorageFolder;
			}
			set
			{
				_localstorageFolder = value;
			}
		}

		/// <summary>
		/// Returns an empty string instead of failing when no storage item is attached; otherwise
		/// it returns the item's own name.
		/// </summary>
		public override string GetFolderName()
		{
			string name = "";
			if (_localstorageFolder != null)
			{
				name = LocalStorageFolder.Name;
			}
			return name;
		}

		/// <summary>
		/// Follows the same null rule as GetFolderName: an empty string when no storage item is
		/// attached, else the item's Path.
		/// </summary>
		public override string GetFullPath()
		{
			if (_localstorageFolder == null)
			{
				return "";
			}
			return LocalStorageFolder.Path;
		}

		#endregion public method/property
	}

	#endregion LocalStorageFolder

	#region FolderItem

	/// <summary>
	/// Does not set SourceType, so it stays Local_Media, the enum's zero value.
	/// </summary>
	public class FolderItem : MediaItem
	{
		#region public method/property

		public Windows.Storage.StorageFile FileItem
		{
			get
			{
				return _fileItem;
			}
			set
			{
				_fileItem = value;
			}
		}
		public Windows.UI.Xaml.Media.ImageSource FolderImg
		{
			get
			{
				return _folderImg;
			}
			set
			{
				_folderImg = value;
			}
		}

		public void SetImage(Uri baseUri, string path)
		{
			_folderImg = new BitmapImage(new Uri(baseUri, path));
		}
        Windows.Storage.StorageFile _fileItem;
        Windows.UI.Xaml.Media.ImageSource _folderImg;
		#endregion public method/property
	}

	#endregion FolderItem
}
