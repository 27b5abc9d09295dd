using System;
using System.Threading.Tasks;
using Windows.Storage;

namespace CoreLib
{
	/// <summary>
	///     Data source for both LocalMediaLibrary and Media storageFile list(LocalPhotoMgr class)
	///     This data source is to get picture files in pictures library by second group the files by different categories, 
	///     Like date/time, name, etc.
	/// </summary>
	public class LocalPhotoGroupsubDate : LocalPhotoMgr
	{
		static LocalPhotoGroupsubDate 	tag;
		
		/// <summary>
		/// Lazily created shared instance with no locking.
		/// </summary>
		public static LocalPhotoGroupsubDate Tag
		{
			get
			{
				if (tag == null)
				{
					tag = new LocalPhotoGroupsubDate();
				}

				return tag;
			}
		}

		/// <summary>
		/// Passing false makes this a pictures-library source, not the camera roll.
		/// </summary>
		public LocalPhotoGroupsubDate() : base(false)
		{
		}
	}

	/// <summary>
	///     Data source for both LocalMediaLibrary and Media storageFile list(LocalPhotoMgr class)
	///     This data source is to get picture files in pictures library by second group the files by different categories, 
	///     Like date/time, name, etc.
	/// </summary>

	public class LocalPhotoGroupDate : LocalPhotoMgr
	{
		static LocalPhotoGroupDate		tag;

		public static LocalPhotoGroupDate Tag
		{
			get
			{
				if (tag == null)
				{
					tag = new LocalPhotoGroupDate();
				}

				return tag;
			}
		}

		protected LocalPhotoGroupDate() : base(false)
		{
			ViewType = MediaLibraryDef.eViewType.TYPE_GROUPBYDATE_VIEW;
		}
		public override async Task<bool> GetMediaFiles(MediaCommonInformation mediaItemInfo, ObservableVector subDateImageList = null)
		{
			// A TopCount of zero is passed before enumerating a group's files.
			this.MediaDataContainer.TopCount = 0;
			return await this.EnumMediaFiles(mediaItemInfo == null ? null : mediaItemInfo.MediaStorageItem);
		}

		public override async Task<bool> GroupMediaFiles()
		{
			// Polls every 100 ms until the shared picture list finishes loading, so grouping never
			// reads a half-filled list; if loading never ends, neither does this loop.
			while ((LocalPhotoMgr.Local.MediaDataContainer.IsLoading))
			{
				await Task.Delay(100);
			}
			await LocalPhotoMgr.Local.EnumMediaFiles((StorageFolder)null, 0);
			var dataContainer = GetMediaDataContainer();
			// Date groups are built from the shared Local picture list, not from a query of their
			// own.
			GroupData.GroupsByDate<ImageInformation, ImageGroupInformation>(LocalPhotoMgr.Local.MediaDataContainer, dataContainer);
			return true;
		}


		public override async Task<bool> EnumMediaFiles(MediaItem mediaItem)
		{
			return await EnumMediaFilesByGroup(mediaItem);
		}
	}
}

namespace CoreLib
{
	/// <summary>
	///		Data source for both LocalMediaLibrary and Media storageFile list(LocalPhotoMgr class)
	///		This data source is to get picture files in pictures library which have not be sorted any categories, 
	///		without show this item in pictures library, it's impossible to get a full picture files list,
	///		So no sub category is designed for this data source
	/// </summary>
	public class LocalPhotoMgr : LocalData
	{

		/// <summary>
		/// Both shared instances are created when the type initialises; only the camera flag tells
		/// them apart.
		/// </summary>
		static readonly LocalPhotoMgr local = new LocalPhotoMgr(false);
		static readonly LocalPhotoMgr camera = new LocalPhotoMgr(true);

		public static LocalPhotoMgr Local
		{
			get
			{
				return local;
			}
		}

		public static LocalPhotoMgr Camera
		{
			get
			{
				return camera;
			}
		}

		public LocalPhotoMgr(Boolean _cameraRollData = false)
		{
			// Set both before and after the other settings; the semantic view and the flat list
			// share one source.
			MediaDataContainer.IsSemanticAndDatalistUseTheSameSource = true;
			TaskType = MediaLibraryDef.eTaskType.TYPE_IMAGE;
			ViewType = MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW;
			DefaultstorageFolder = Windows.Storage.KnownFolders.PicturesLibrary;
			MediaDataContainer.dataList.curDefaultSortType = eSortType.SORT_DATE_DESC;
			bCameraRollData = _cameraRollData;
			MediaDataContainer.IsSemanticAndDatalistUseTheSameSource = true;
		}

		public override async Task<bool> EnumMediaFiles(MediaItem rootMediaItem)
		{
			LocalStorageItem item = await GetRootFolder(rootMediaItem, MediaLibraryDef.eTaskType.TYPE_IMAGE);

			return await EnumMediaFiles(item.LocalStorageFolder as StorageFolder, SettingConfigure.SettingConf.LoadAllInfo);
		}

		public async Task<bool> EnumMediaFiles(Windows.Storage.StorageFolder storageFolder, int topCount, bool bGetAsyncInfo = true)
		{
			// The top count is stored on the container before enumeration so it takes effect for
			// this load.
			MediaDataContainer.TopCount = topCount;
			return await EnumMediaFiles(storageFolder);
		}

		public override Windows.Storage.Search.QueryOptions CreateQueryOptions()
		{
			// Sort options are applied before the photo filter is added to the same options.
			Windows.Storage.Search.QueryOptions optionsLoadPhotos = this.ApplySort();
			MediaFileFilter.FilterPhoto(ref optionsLoadPhotos);
			return optionsLoadPhotos;
		}

		public override async Task<bool> EnumMediaFiles(StorageFolder storageFolder, bool bGetAsyncInfo = true)
		{
			return await EnumItemsMediaFiles(storageFolder, bGetAsyncInfo);
		}

		public override ObservableVector GetSemanticDataVector()
		{
			return MediaDataContainer.dataList;
		}

	}
}
