/*
 * Loads the listing of one DLNA media server into this manager's data container for the current
 * task type and view, one page at a time. EnumMediaFiles is the entry point: it refuses to start
 * when the container is already loaded or loading, takes a new enter ID under lock_enter, and then
 * goes through EnumOneDeviceMediaFilesRoot and EnumOneDeviceMediaFiles. Those call Prepare, which
 * checks the network and resolves the root item, and then DirectGetMediaFiles. DirectGetMediaFiles
 * first replays a per-container cache, then pages the rest from the server, passing every item
 * through AddOneItemToContainer. A rejected add sets the static LoadCanceled flag, which stops
 * every loop that sees it.
 */
using AirGetConfigure;
using Gallaria.DLNAWinRT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using static CoreLib.DlnaData;

namespace CoreLib
{
	/// <summary>
	/// Subclasses supply the task type and view type; the base constructor starts every instance in
	/// the media view with the DLNA source type.
	/// </summary>
	public abstract class DlnaData : MediaDataMgr
	{
		public delegate void SetLastScrollingPosition();
		/// <summary>
		/// Static, so one rejected add stops loaders on every instance; EnumMediaFiles clears it
		/// before each new load.
		/// </summary>
		public static bool LoadCanceled = false;

		/// <summary>
		/// Result of the last Prepare call; EnumOneDeviceMediaFiles reuses it when the caller
		/// passes no item.
		/// </summary>
		private DlnaMediaItem dlnaMediaItem;

		/// <summary>
		/// Static event, raised by DirectGetMediaFiles when the container already holds items, so
		/// the view can restore its previous scroll offset before new pages arrive.
		/// </summary>
		public static event SetLastScrollingPosition SetLastScrollingPositionEvent;
		/// <summary>
		/// DirectGetMediaFiles overwrites this with the container it browses; IsFolderViewRootPath
		/// compares it with the root ID.
		/// </summary>
		public string curContainerStrID = dlnaContainerIDConstants.getMetroLinkFolderRootID();
		/// <summary>
		/// Page size for server requests. DirectGetMediaFiles lowers it to 50 for video in the
		/// media view, and the lower value stays for later loads on this instance.
		/// </summary>
		public int RequestCn = 100;
		/// <summary>
		/// When set, the next DirectGetMediaFiles clears the cache before loading and then resets
		/// this flag.
		/// </summary>
		protected bool bIsDirty;
		/// <summary>
		/// Static lock shared by all instances around enter-ID allocation, so concurrent loads
		/// never receive the same ID.
		/// </summary>
		protected static object lock_enter = new object();
		/// <summary>
		/// Holds the image, music, video and TV managers; it is filled once by
		/// InitDMSdlnaDataMgrList.
		/// </summary>
		private List<IMediaDataMgr> OneDMSdlnaDataMgrList = new List<IMediaDataMgr>();
		private bool initDMSdlnaDataMgrList;

		public DlnaData()
		{
			ViewType = MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW;
			SourceType = MediaLibraryDef.Source_Type.Dlna_Media;
		}

		public DlnaEngine CurDevice { get; set; }

		/// <summary>
		/// Returns true only while the app shows DLNA media and the selected device's name differs
		/// from dlnaDev's; the recursive walk uses this to abandon a device the user has left.
		/// </summary>
		private bool IsChangeDevice(DlnaEngine dlnaDev)
		{
			var bRet = false;
			if (StatesMgr.TheOnly.CurSourceType == MediaLibraryDef.Source_Type.Dlna_Media && DlnaEngine.SelectedDevice.CurDMSDeviceName != dlnaDev.CurDMSDeviceName) // mobile and device switch
			{
				bRet = true;
			}
			return bRet;
		}

		/// <summary>
		/// The container rejects an item when getEnterID is no longer the active load; both cancel
		/// flags are then raised so that every loop checking them stops.
		/// </summary>
		public virtual bool AddItemtoList(MediaCommonInformation item, int getEnterID)
		{
			if (MediaDataContainer.AddItemtoList(getEnterID, item) == false)
			{
				LoadCanceled = true;
				MediaDataContainer.AddDataIsCancel = true;
				item = null;
				return false;
			}
			return true;
		}

		public virtual async Task<bool> AddOneItemToContainer(DlnaEngine dlnaDev, int getEnterID, IDlnaMediaItemRT dlnaitem)
		{
			Common.EventLogger.FunctionLog("DlnaData", "AddOneItemToContainer", true);

			// TaskType is captured before the await, so an item created under one task is not
			// added after the view has switched to another, unless the device supports search.
			var currentaskType = TaskType;

			var item = await Dlna2UI.CreateMediaItem(dlnaDev, dlnaitem, currentaskType, false);
			// An item that cannot be converted is skipped; returning true lets the caller keep
			// loading.
			if (item == null)
			{
				return true;
			}

			// Devices that report search support add every item; other devices add the items of
			// this task.
			if (dlnaDev.IsSupportSearch())
			{
				if (!AddItemtoList(item, getEnterID))
				{
					return false;
				}
			}
			else if (currentaskType == TaskType)
			{
				if (!AddItemtoList(item, getEnterID))
				{
					return false;
				}
			}
			Common.EventLogger.FunctionLog("DlnaData", "AddOneItemToContainer", false);

			return true;
		}

		/// <summary>
		/// Regroups the container from scratch. A UPnP failure is turned into errorString using the
		/// device name from mediaItem, and that is the only use of mediaItem. The data is always
		/// marked loaded and the method always returns true.
		/// </summary>
		public async Task<bool> EnumMediaFilesByGroup(MediaItem mediaItem)
		{
			try
			{
				MediaDataContainer.Clear();
				await GroupMediaFiles(true);
			}
			catch (DlnaUPnPInvokeException upnpExcep)
			{
				errorString = DlnaUtils.ExceptionError(upnpExcep.UPnPErrorCode, (mediaItem as DlnaMediaItem).DlnaDev.GetCurDMSDeviceName());
			}
			catch (Exception exception)
			{
				Common.EventLogger.Log(exception, exception.Message);
			}
			finally
			{
				SetDataLoaded(true);
			}

			return true;
		}


		public async Task<int> GetMediaFilesFromDB(DlnaEngine dlnaDev, int getEnterID, MediaItem mediaItem)
		{
			return 0;
		}

		/// <summary>
		/// Walks a container tree breadth first, with lstAllPhotoItem as a FIFO queue. Containers
		/// are queued and leaf items are added. Items carrying a RefID reference another item, so
		/// they are skipped. A device switch or a rejected add ends the walk.
		/// </summary>
		private async Task GetAllMediasAsync(DlnaEngine dlnaDev, int getEnterID, string strId)
		{
			var lstAllPhotoItem = new List<IDlnaMediaItemRT>();
			foreach (var _itemRT in await dlnaDev.m_curDevbrowser.GetMediaItemsAsync(strId, 0, 0, null, "*", "", false))
			{
				if (IsChangeDevice(dlnaDev))
				{
					return;
				}
				if (_itemRT.BasicProperties.isContainer)
				{
					lstAllPhotoItem.Add(_itemRT);
					continue;
				}
				if (string.IsNullOrEmpty(_itemRT.BasicProperties.RefID))
				{
					if (!(await AddOneItemToContainer(dlnaDev, getEnterID, _itemRT)))
					{
						return;
					}
				}
			}

			// Example: the root holds folder A with two photos, plus photo p. The first pass adds
			// p and queues A. The loop then browses A, appends its two photos and removes A, then
			// adds and removes each photo.
			while (lstAllPhotoItem.Count() > 0)
			{
				if (IsChangeDevice(dlnaDev))
				{
					break;
				}
				var item = lstAllPhotoItem.ElementAt(0);

				if (item.BasicProperties.isContainer)
				{
					foreach (var _itemRT in await dlnaDev.m_curDevbrowser.GetMediaItemsAsync(item.BasicProperties.ID, 0, 0, null, "*", "", false))
					{
						lstAllPhotoItem.Add(_itemRT);
					}
				}
				else
				{
					if (string.IsNullOrEmpty(item.BasicProperties.RefID))
					{
						if (!(await AddOneItemToContainer(dlnaDev, getEnterID, item)))
						{
							break;
						}
					}
				}
				// The head is removed only after it has been handled, so ElementAt(0) always reads
				// the item being processed.
				lstAllPhotoItem.RemoveAt(0);
			}
		}

		/// <summary>
		/// Forwards the container ID and search string to the device's search-capable query;
		/// strSort is not passed on.
		/// </summary>
		private IAsyncOperation<IList<IDlnaMediaItemRT>> GetMediaItemsAsync(DlnaEngine dlnaDev, string strId, string strSort = null, string strSearch = null)
		{
			return dlnaDev.GetMediaItemSupportSearchsAsync(strId, null, strSearch);
		}

		/// <summary>
		/// Only music is grouped: the item is filed under its album in the album-view manager's
		/// container, unless that container already holds all of its data.
		/// </summary>
		protected void AddToGroupList(MediaLibraryDef.eTaskType taskType, MediaCommonInformation item)
		{
			DataContainer dataList = MediaDataContainer;
			if (taskType == MediaLibraryDef.eTaskType.TYPE_MUSIC)
			{
				dataList = DlnaSingleFactory.GetMediaService(taskType, MediaLibraryDef.eViewType.TYPE_AUDIOABLUM_VIEW).MediaDataContainer;
				if (!dataList.HasLoadedALLData())
				{
					GroupData.SetAlbumGroupItem((item as AudioInformation).Album, dataList, item as AudioInformation);
				}
			}
		}

		/// <summary>
		/// Outside the search view every item passes. In the search view the match is a
		/// case-insensitive substring test on the title, and for UPnP audio items also on album or
		/// artist. Example: with query "blue", an audio item titled "Song" by artist "Blue Band"
		/// passes on the artist.
		/// </summary>
		protected bool CheckSearchFilter(IDlnaMediaItemRT item)
		{
			if (ViewType != MediaLibraryDef.eViewType.TYPE_Search_View)
			{
				return true;
			}

			var mediaProperties = item.GetMediaItemProperties();
			if (item.BasicProperties.Title.ToLowerInvariant().Contains(SearchUtil.QueryStr.ToLowerInvariant()))
			{
				return true;
			}

			if (item.GetMediaItemBasicProperties().MediaClassString.ToLowerInvariant().Contains("object.item.audioitem"))
			{ //audio check Album && Artist 
				if (
					(!string.IsNullOrEmpty(mediaProperties.Album) && mediaProperties.Album.ToLowerInvariant().Contains(SearchUtil.QueryStr.ToLowerInvariant()))
					|| (!string.IsNullOrEmpty(mediaProperties.Artist) && mediaProperties.Artist.ToLowerInvariant().Contains(SearchUtil.QueryStr.ToLowerInvariant())))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Title-only version of the filter above, with the same pass-everything rule outside the
		/// search view.
		/// </summary>
		private bool CheckSearchFilter(string title)
		{
			if (ViewType != MediaLibraryDef.eViewType.TYPE_Search_View)
			{
				return true;
			}

			if (!title.ToLowerInvariant().Contains(SearchUtil.QueryStr.ToLowerInvariant()))
				return false;

			return true;
		}

		public virtual string GetCurContainerStrID()
		{
			return curContainerStrID;
		}

		public bool IsFolderViewRootPath()
		{
			return GetCurContainerStrID() == dlnaContainerIDConstants.getMetroLinkFolderRootID();
		}

		//趁着单设备不会被切换，采用单线程加载数据 
		public virtual async Task<bool> DirectGetMediaFiles(DlnaEngine dlnaDev, int getEnterID, MediaItem mediaItem)
		{
			// Chooses the container to browse, sets the page size, replays any cached items and
			// then pages the remainder from the server. It returns false when a fetch fails or the
			// container rejects an item.
			Common.EventLogger.FunctionLog("DlnaData", "DirectGetMediaFiles", true);

			StorageFolder = mediaItem;
			string strId = "0";

			// Search starts from the task's media-view container on devices that report search
			// support; other devices fall back to the root ID.
			if (ViewType == MediaLibraryDef.eViewType.TYPE_Search_View)
			{
				strId = dlnaDev.getDMSContainerID(TaskType, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW);
                //2017-2-27 修改连接到媒体库搜索目录搜索报 缺少请求参数的异常情况
                if (!dlnaDev.IsSupportSearch())
                {
                    strId = dlnaContainerIDConstants.getMetroLinkFolderRootID();
                }
			}
			else
			{
				//2015-11-11 修改连接到媒体库不播放  当服务器 没有目录节点的情况下需要 开始浏览的目录Id替换成0
				strId = dlnaContainerIDConstants.getMetroLinkDefaultID(TaskType);

				// The task's default container is used unless the passed folder has a real ID
				// other than "0".
				var dlnaStorageFolder = (mediaItem as DlnaMediaItem).DlnaStorageFolder;

				if (dlnaStorageFolder != null
					&& dlnaStorageFolder.GetMediaItemBasicProperties().ID != "0")
				{
					strId = dlnaStorageFolder.GetMediaItemBasicProperties().ID;
				}
			}

			string searchConstants = DlnaUtils.GetSearchString(TaskType);

			// Set before loading, so IsFolderViewRootPath already reflects the container being
			// read.
			curContainerStrID = strId;

			if(ViewType == MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW)
                if (TaskType == MediaLibraryDef.eTaskType.TYPE_VIDEO)
				{
					this.RequestCn = 50;
				}
			//新增批量采集机制
			var requestCn = RequestCn;
			// When re-entering or going back, TopCount asks for exactly the number already shown.
			// A value below RequestCn takes the one-shot request path further down.
			if (mediaDataContainer.TopCount > 0)		//进入下级或返回时 重新请求数据的情况
				requestCn = mediaDataContainer.TopCount;


			IList<IDlnaMediaItemRT> itemList = null;

			var startIndex = 0;

			bool bRetAddAll = false;
			bool bRet = true;
			bool ret = true;
			//优先使用DlnaDataCache缓存机制
			DlnaDataCache dlnaDataCache = null;

			// Media and album-songs views use a cache keyed by the container ID. The three album
			// views share one AlbumCache that is re-pointed at strId. Any other view, such as
			// search, runs without a cache.
			if (ViewType == MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW
				|| ViewType == MediaLibraryDef.eViewType.TYPE_ABLUMSONGS_VIEW)
			{
				dlnaDataCache = DlnaDataCacheMgr.GetDataCacheList(TaskType).GetCacheInstance(strId);
			}
			else if (ViewType == MediaLibraryDef.eViewType.TYPE_PHOTO_ALBUM_VIEW
				|| ViewType == MediaLibraryDef.eViewType.TYPE_AUDIOABLUM_VIEW
				|| ViewType == MediaLibraryDef.eViewType.TYPE_VIDEO_ALBUM_VIEW)
			{
				dlnaDataCache = DlnaDataCacheMgr.GetDataCacheList(TaskType).AlbumCache;
				dlnaDataCache.strParentId = strId;
			}

			if (dlnaDataCache != null)
			{
				// ret is true when the cache is empty and everything has to come from the server.
				ret = dlnaDataCache.CacheCn == 0 ? true : false;
				if (dlnaDataCache.IsDirty || bIsDirty)
				{
					dlnaDataCache.ClearDataCache();
					ret = true;
					bIsDirty = false;
				}
				else
				{
					//Cache length > 0  add data to Container list
					if (ret == false)
					{
						// Cached items go through AddOneItemToContainer like fresh ones. Every 200
						// items Task.Delay(1) yields, so a large replay does not hold the caller's
						// context.
						var enumerable = dlnaDataCache.Cache.CachePublic.GetEnumerator();
						var i = 0;
						while (enumerable.MoveNext())
						{
							var curElement = enumerable.Current;
							var item = curElement.Value as IDlnaMediaItemRT;

							if (!(await AddOneItemToContainer(dlnaDev, getEnterID, item)))
							{
								Common.EventLogger.Log((object)("DlnaData::DirectGetMediaFiles => (DlnaDataCache segment) AddOneItemToContainer return false"));
								return false;
							}
							if (++i % 200 == 0)
							{
								await Task.Delay(1);
							}
						}

						if (mediaItem != null && mediaItem is DlnaMediaItem)
						{//如果缓存的数据与item 统计数目一致，则取消继续往下 往server端查询
							// When the cache holds at least the folder's ChildCount, the server is
							// not queried. Otherwise paging resumes after the cached items.
							// Example: cache 120 and ChildCount 300 gives startIndex 120.
							if (dlnaDataCache.CacheCn >= (mediaItem as DlnaMediaItem).DlnaStorageFolder.BasicProperties.ChildCount)
							{
							Common.EventLogger.Log((object)("DlnaData::DirectGetMediaFiles => (DlnaDataCache segment)  dp.CacheCn >= (mediaItem as DlnaMediaItem).DlnaStorageFolder.BasicProperties.ChildCount return true"));
							return true;
							}
						}
						startIndex = dlnaDataCache.CacheCn;
						enumerable = null;
					}
				}
			}
			//重新调整roll回上次滑动坐标值
			if (mediaDataContainer.dataList.Count > 0)
			{
				SetLastScrollingPositionEvent?.Invoke();
			}

			//从服务器端接收数据
			while (true)
			{
				// This inner loop runs at most once. For a requestCn from 1 to RequestCn minus 1,
				// it fetches one page with up to three attempts. bRetAddAll then ends the outer
				// loop after that page. Example: TopCount 30 with RequestCn 100 makes a single
				// request for 30 items.
				while (requestCn > 0 && requestCn < RequestCn)
				{
					int retry = 3;
					while (retry > 0)
					{
						try
						{
							itemList = await dlnaDev.GetMediaAllItemsAsync(null, strId, startIndex, requestCn, "+dc:title", searchConstants);
							bRet = true;
						}
						catch (Exception exception)
						{
							Common.EventLogger.Log((object)("DlnaData photo need to retry and exception  =" + exception.Message));
							bRet = false;
						}

						if (bRet || (itemList != null && itemList.Count > 0))
						{
							break;
						}
						Common.EventLogger.Log((object)("DlnaData photo need to retry and retry cn = " + retry));
						retry--;
					}
					bRetAddAll = true;
					break;
				}
				// The normal paging path makes one attempt per page; an exception leaves itemList
				// null, and the load ends.
				if (bRetAddAll == false)
				{
					try
					{
						itemList = await dlnaDev.GetMediaAllItemsAsync(null, strId, startIndex, requestCn, "+dc:title", searchConstants);

					}
					catch (Exception exception)
					{
						Common.EventLogger.Log((object)("DlnaData photo need to retry and exception...  =" + exception.Message));
						itemList = null;

					}
				}

				// Items added before the failure remain in the container.
				if (itemList == null)
				{
					return false;
				}

				// Each item is filtered, added and then cached under its ID. An exception inside
				// one item is logged, and that item alone is skipped.
				foreach (var dlnaitem in itemList)
				{
					try
					{
						if (!CheckSearchFilter(dlnaitem))
						{
							continue;
						}

						if (!(await AddOneItemToContainer(dlnaDev, getEnterID, dlnaitem)))
						{
							Common.EventLogger.Log((object)("DlnaData::DirectGetMediaFiles => AddOneItemToContainer(dlnaDev, getEnterID, dlnaitem) return false"));
							return false;
						}
						//将item加入缓存
						if (dlnaDataCache != null)
						{
							dlnaDataCache.Cache.CacheThis(dlnaitem.BasicProperties.ID, dlnaitem);
						}

					}
					catch (Exception exception)
					{
						Common.EventLogger.Log((object)("DlnaData::foreach (IDlnaMediaItemRT dlnaitem in itemList) get an excetion =" + exception.Message));
						continue;
					}
				}

				//遍历分页查询
				if (itemList.Count < requestCn || bRetAddAll)
				{
					break;
				}
				startIndex += requestCn;
			}

			Common.EventLogger.FunctionLog("DlnaData", "DirectGetMediaFiles", false);
			return true;
		}

		/// <summary>
		/// True when any of the four per-task managers has loaded or is loading data.
		/// </summary>
		private bool HasDataLoadOrLoadingforNosupportSearch()
		{
			bool ret = false;
			foreach (DlnaData item in OneDMSdlnaDataMgrList)
			{
				if (item != null && item.MediaDataContainer.HasDataLoadOrLoading())
				{
					ret = true;
					break;
				}
			}
			return ret;
		}

		/// <summary>
		/// The flag is set before the adds, so repeated calls from EnumMediaFiles and Prepare fill
		/// the list only once.
		/// </summary>
		protected void InitDMSdlnaDataMgrList()
		{
			if (initDMSdlnaDataMgrList)
			{
				return;
			}

			initDMSdlnaDataMgrList = true;

			OneDMSdlnaDataMgrList.Add(DlnaSingleFactory.GetMediaService(MediaLibraryDef.eTaskType.TYPE_IMAGE, MediaLibraryDef.eViewType.TYPE_NO));
			OneDMSdlnaDataMgrList.Add(DlnaSingleFactory.GetMediaService(MediaLibraryDef.eTaskType.TYPE_MUSIC, MediaLibraryDef.eViewType.TYPE_NO));
			OneDMSdlnaDataMgrList.Add(DlnaSingleFactory.GetMediaService(MediaLibraryDef.eTaskType.TYPE_VIDEO, MediaLibraryDef.eViewType.TYPE_NO));
			OneDMSdlnaDataMgrList.Add(DlnaSingleFactory.GetMediaService(MediaLibraryDef.eTaskType.TYPE_TV, MediaLibraryDef.eViewType.TYPE_NO));
		}

		/// <summary>
		/// Prepare runs again when nothing is cached, when the caller passes an item, or when this
		/// is the DlnaFileExplore.Theonly instance. Exceptions are only logged, with UPnP errors
		/// also stored in errorString, so an exception still returns true.
		/// </summary>
		protected async Task<bool> EnumOneDeviceMediaFiles(DlnaEngine dlnaDev, int getEnterID, MediaItem mediaItem)
		{
			Common.EventLogger.FunctionLog("DlnaData", "EnumOneDeviceMediaFiles", true);


			var ret = true;
			try
			{
				if (dlnaMediaItem == null || mediaItem != null || this == DlnaFileExplore.Theonly)
				{
					dlnaMediaItem = await Prepare(dlnaDev, mediaItem, ViewType);
				}

				if (dlnaMediaItem == null)
				{
					Common.EventLogger.Log((object)("DlnaData::EnumOneDeviceMediaFiles  => dlnaMediaItem == null  return false"));
					return false;
				}

				ret = await DirectGetMediaFiles(dlnaDev, getEnterID, dlnaMediaItem);
			}
			catch (DlnaUPnPInvokeException upnpExcep)
			{
				errorString = DlnaUtils.ExceptionError(upnpExcep.UPnPErrorCode, dlnaDev.GetCurDMSDeviceName());
				Common.EventLogger.Log(upnpExcep, upnpExcep.Message);
			}
			catch (Exception exception)
			{
				Common.EventLogger.Log(exception, exception.Message);
			}

			Common.EventLogger.FunctionLog("DlnaData", "EnumOneDeviceMediaFiles", false);
			return ret;
		}

		public async Task<int> DeleteMidaiDataLoadStates(DlnaEngine dlnaDev)
		{
			return 0;
		}

		private async Task<bool> DataHasInDB(DlnaEngine dlnaDev)
		{
			return false;
		}

		/// <summary>
		/// Succeeds only when the database query yields a positive count; failures leave count at 0
		/// and return false.
		/// </summary>
		private async Task<bool> EnumOneDeviceMediaFilesFromDB(DlnaEngine dlnaDev, int getEnterID, MediaItem mediaItem)
		{
			var count = 0;
			try
			{
				var dlnaMediaItem = await Prepare(dlnaDev, mediaItem, ViewType);
				if (dlnaMediaItem == null)
				{
					return false;
				}
				count = await GetMediaFilesFromDB(dlnaDev, getEnterID, dlnaMediaItem);
			}
			catch (DlnaUPnPInvokeException upnpExcep)
			{
				errorString = DlnaUtils.ExceptionError(upnpExcep.UPnPErrorCode, dlnaDev.GetCurDMSDeviceName());
			}
			catch (Exception exception)
			{
				Common.EventLogger.Log(exception, exception.Message);
			}
			return (count > 0);
		}

		public int PrepareForRead()
		{
			return MediaDataContainer.PrepareForRead();
		}

		/// <summary>
		/// Uses the currently selected device rather than CurDevice. The database branch returns
		/// true whatever it loaded, and it does not mark the data loaded. On the device path the
		/// finally block marks data loaded for this enter ID and clears the device's loading flag,
		/// even after an exception.
		/// </summary>
		protected async Task<bool> EnumOneDeviceMediaFilesRoot(int getEnterID, MediaItem mediaItem, DeviceInformation devInfo)
		{
			Common.EventLogger.FunctionLog("DlnaData", "EnumOneDeviceMediaFilesRoot", true);

			var curDMS = DlnaEngine.SelectedDevice;
			var ret = true;
			
			if (ConfigureDef.SupportDB)
			{
				if (await DataHasInDB(curDMS))
				{
					var cur = DateTime.Now;
					ret = await EnumOneDeviceMediaFilesFromDB(curDMS, getEnterID, mediaItem);
					TimeSpan time2 = DateTime.Now - cur;
					Common.EventLogger.Log((object)("EnumOneDeviceMediaFilesRoot from DB time = " + time2.TotalMilliseconds + " & curDevice name = " + curDMS.CurDMSDeviceName + "& TaskType =" + TaskType.ToString() + "&Medias Count =" + MediaDataContainer.dataList.Count));

					return true;
				}
			}
			
			try
			{
				lock (lock_enter)
				{
				}
				// Timing and the item count are only logged, for diagnosing slow servers.
				var cur = DateTime.Now;
				ret = await EnumOneDeviceMediaFiles(curDMS, getEnterID, mediaItem);
				TimeSpan time = DateTime.Now - cur;

				Common.EventLogger.Log((object)("EnumOneDeviceMediaFilesRoot from Device time = " + time.TotalMilliseconds + " & curDevice name = " + curDMS.CurDMSDeviceName + "& TaskType =" + TaskType.ToString()+"&Medias Count =" + MediaDataContainer.dataList.Count));
			}
			catch (Exception)
			{
			}
			finally
			{
				SetDataLoaded(true, true, getEnterID);
				curDMS.IsLoadingData = false;
			}

			Common.EventLogger.FunctionLog("DlnaData", "EnumOneDeviceMediaFilesRoot", false);
			return ret;
		}

		protected async Task DeleteDBData(DlnaEngine curDMS, bool bForce = false)
		{
		}

		/// <summary>
		/// Returns false without loading when the container already has data or a load in progress.
		/// The search view always forces a refresh first.
		/// </summary>
		public override async Task<bool> EnumMediaFiles(MediaItem mediaItem)
		{
			Common.EventLogger.FunctionLog("DlnaData", "EnumMediaFiles", true);
			
			InitDMSdlnaDataMgrList();

			var getEnterID = -1;

			if (ViewType == MediaLibraryDef.eViewType.TYPE_Search_View)
			{
				MediaDataContainer.IsRefresh = true;
			}

			if (MediaDataContainer.HasDataLoadOrLoading())
			{
				Common.EventLogger.Log((object)("DlnaData::EnumMediaFiles => MediaDataContainer.HasDataLoadOrLoading() returen false"));

				return false;
			}

			var curDMS = DlnaEngine.SelectedDevice;
			CurDevice = curDMS;

			if (MediaDataContainer.IsRefresh)
			{
				await DeleteDBData(curDMS);
			}

			lock (lock_enter)
			{
				// The new enter ID makes items from any older, still-running load for this
				// container be rejected by AddItemtoList.
				getEnterID = EnterID = MediaDataContainer.ApplyforEnterID();
				MediaDataContainer.PrepareForRead();
			}

          

            // Cleared just before loading, so a cancel from an earlier load does not stop this
            // one.
            LoadCanceled = false;
			var ret = await EnumOneDeviceMediaFilesRoot(getEnterID, mediaItem, curDMS.CurDev);
			// Receives the final item count once loading has ended.
			MediaDataContainer.CheckItemsAfterReadData(MediaDataContainer.dataList.Count);

            Common.EventLogger.FunctionLog("DlnaData", "EnumMediaFiles", false);
            return ret;
		}

		/// <summary>
		/// Shows a group's children by taking the group's own dataList, with no server request. A
		/// non-group item returns false, but the finally block still marks the data loaded; IsLoad
		/// is set only on the group path.
		/// </summary>
		protected async Task<bool> GetGroupChildren(MediaCommonInformation mediaItemInfo, ObservableVector subDateImageList = null)
		{
			MediaDataContainer.TopCount = 0;
			MediaDataContainer.IsRefresh = false;

			try
			{
				var mediaGroup = mediaItemInfo as IMediaGroupInfo;
				if (mediaGroup == null)
				{
					return false;
				}

				MediaDataContainer.dataList = mediaGroup.SubDataContainer.dataList;
			}
			catch (Exception exception)
			{
				Common.EventLogger.Log(exception, exception.Message);
			}
			finally
			{
				SetDataLoaded(true);
			}

			MediaDataContainer.IsLoad = true;
			return true;
		}

		public override Task<bool> GetMediaFiles(MediaCommonInformation mediaItemInfo, ObservableVector subDateImageList = null)
		{
			return base.GetMediaFiles(mediaItemInfo, subDateImageList);
		}

		/// <summary>
		/// Returns null when the network check fails, when the root item cannot be fetched, or when
		/// InitForRead reports an error; errorString then holds the reason.
		/// </summary>
		protected async Task<DlnaMediaItem> Prepare(DlnaEngine dlnaDev, MediaItem mediaItem, MediaLibraryDef.eViewType eViewType)
		{
			Common.EventLogger.FunctionLog("DlnaData", "Prepare", true);

			InitDMSdlnaDataMgrList();

			//check Network status
			errorString = "";
			errorString = DlnaUtils.CheckNetworkAvailable(true);
			if (!string.IsNullOrEmpty(errorString))
			{
				Common.EventLogger.Log((object)("DlnaData::Prepare() =>> errorString = DlnaUtils.CheckNetworkAvailable(true) return null"));
				return null;
			}
			// Yields once before the device calls start.
			await Task.Delay(1);

			DlnaMediaItem dlnaMediaItem = null;

			if (mediaItem == null)
			{
				// Up to three attempts. UPnP errors are recorded and retried; other exceptions
				// propagate to the caller.
				int retry = 3;
				IDlnaMediaItemRT dlnaItem = null;
				while (retry > 0)
				{
					try
					{
						dlnaItem = await dlnaDev.GetMediaRootItemAsync(TaskType, eViewType);

						//临时解决down5上面的upload和Unpload路径顺序不正确的问题，需改善  for V2.0.8.6 WIN10 2014-7-28 
						if (TaskType == MediaLibraryDef.eTaskType.TYPE_ALL)
						{
							// For the all-media task the root item also receives its upload URI,
							// looked up by the root's ID.
							var basicProperties = dlnaItem.GetMediaItemBasicProperties();

							basicProperties.UploadUri = await dlnaDev.GetUploadUri(null, basicProperties.ID);

						}
					}
					catch (DlnaUPnPInvokeException upnpExcep)
					{
						errorString = DlnaUtils.ExceptionError(upnpExcep.UPnPErrorCode, dlnaDev.GetCurDMSDeviceName());
					}
					retry--;
					if (dlnaItem != null)
					{
						break;
					}
				}
				if (dlnaItem == null)
				{
					Common.EventLogger.Log((object)("DlnaData::Prepare() dlnaItem = await dlnaDev.GetMediaRootItemAsync(TaskType, eViewType); return dlnaItem == null"));
					return null;
				}
				dlnaMediaItem = new DlnaMediaItem();
				dlnaMediaItem.DlnaStorageFolder = dlnaItem;
				mediaItem = dlnaMediaItem;

			}
			else
			{
				dlnaMediaItem = mediaItem as DlnaMediaItem;
			}

			errorString = DlnaUtils.InitForRead(dlnaMediaItem.DlnaStorageFolder);
			if (!string.IsNullOrEmpty(errorString))
			{
				Common.EventLogger.Log((object)("DlnaData::Prepare() errorString =  DlnaUtils.InitForRead(dlnaMediaItem.DlnaStorageFolder); return null"));

				return null;
			}
			// Binds the item to this device so later error messages and calls can reach it from
			// the item alone.
			dlnaMediaItem.DlnaDev = dlnaDev;

			Common.EventLogger.FunctionLog("DlnaData", "Prepare", false);
			return dlnaMediaItem;
		}

		/// <summary>
		/// Forwards to the base clear, with DLNA media as the default source.
		/// </summary>
		public static void ClearAllData(MediaLibraryDef.Source_Type sourceType = MediaLibraryDef.Source_Type.Dlna_Media)
		{
			MediaDataMgr.ClearAllData(sourceType);
		}

		/// <summary>
		/// Image calendar-day views map to the photo calendar and music artist-songs views map to
		/// the artist tag; every other combination returns null.
		/// </summary>
		protected IMediaDataMgr GetParentMediaDataMgr()
		{
			IMediaDataMgr parentMediaDataMgr = null;
			if (TaskType == MediaLibraryDef.eTaskType.TYPE_IMAGE
				&& ViewType == MediaLibraryDef.eViewType.TYPE_CALENDAR_DAY_VIEW)
			{
				parentMediaDataMgr = DlnaCalendar.dlnaPhotoCalendar;
			}

			if (TaskType == MediaLibraryDef.eTaskType.TYPE_MUSIC
				&& ViewType == MediaLibraryDef.eViewType.TYPE_ARTIST_SONGS_VIEW)
			{
				parentMediaDataMgr = DlnaTagArtist.Tag;
			}

			return parentMediaDataMgr;
		}
	}
}
