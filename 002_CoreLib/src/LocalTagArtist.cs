/*
 * Builds the artist-grouped music view. EnumMediaFiles runs a folder query grouped by artist,
 * sorts the resulting folders and adds each one as an AudioGroupInformation. It then fills each
 * group's album sub-list through LoadChildItems. GroupMediaFiles instead regroups the flat music
 * list held by the media-view service. Change reports from the query watcher registered during
 * enumeration are moved onto the UI dispatcher before the group collection is updated.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Search;

namespace CoreLib
{
	public class LocalTagArtist : LocalMusicMgr
	{
		static LocalTagArtist 		tagArtist;
		/// <summary>
		/// Sort type handed to each artist's album sub-list in LoadChildItems.
		/// </summary>
		eSortType					_subSortType;

		public static LocalTagArtist TagArtist
		{
			get
			{
				if (tagArtist == null)
				{
					tagArtist = new LocalTagArtist();
				}

				return tagArtist;
			}
		}

		public LocalTagArtist()
		{
			ViewType = MediaLibraryDef.eViewType.TYPE_AUDIOARTIST_VIEW;
		}

		public override void MediaViewWatcher_ContentsChanged(Windows.Storage.Search.IStorageQueryResultBase sender, ContentsChangedEventArgs args)
		{
			// With no dispatcher, the change report is dropped.
			if (UIWraper.Dispatcher != null)
			{
				UIWraper.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
				{
					// The check runs on the dispatcher, so a change queued before the watcher was
					// disabled is still ignored.
					if (!IsMediaViewWatcherEnabled())
					{
						return;
					}
					this.GroupItemsChanged<AudioGroupInformation>(args, MediaLibraryDef.eViewType.TYPE_AUDIOARTIST_VIEW);

				});
			}
		}

		private async void ArtistGroupItemsChanged(ContentsChangedEventArgs args)
		{
			var dataMgr = this;

			var collection = dataMgr.MediaDataContainer.dataList;

			// An event with no added or removed items only refreshes each group's file count from
			// its folder.
			if ((args.AddedItems.Count == 0) && (args.RemovedItems.Count == 0))
			{
				
				foreach (AudioGroupInformation item in collection)
				{
					var stockFilesCountTemp = await ((item.MediaStorageItem as LocalStorageItem).LocalStorageFolder as StorageFolder).GetFilesAsync();
					item.Count = stockFilesCountTemp.Count;
					item.CountString = stockFilesCountTemp.Count.ToString();
				}

			}
			else
			{
				foreach (IStorageItem item in args.RemovedItems)
				{
					if (item.IsOfType(Windows.Storage.StorageItemTypes.Folder))
					{
						
						// Matching is by name, so if no entry matches, Remove receives null.
						MediaCommonInformation removeItem = null;
						foreach (MediaCommonInformation item1 in collection)
						{
							if (item1.Name.Equals(item.Name))
							{
								removeItem = item1;
								break;
							}
						}
						collection.Remove(removeItem);
					}
				}
				
				foreach (var item in args.AddedItems)
				{
					var audioItem = await Music2UI.SetMusicGroupItem(item as StorageFolder);
					AudioGroupInformation newitem = audioItem as AudioGroupInformation;
					if (newitem != null)
					{
						// An equal entry is removed first, so a re-reported folder replaces its
						// old entry instead of being duplicated.
						if (collection.Contains(newitem, new CommomInforEqualityComparer(ComparerType.MediaCommonCompare)))
						{
							Utils.RemovemediaItemInVector(collection, newitem);
						}

						collection.Add(newitem);
					}
				}

				//By observable vector it did not sort operation yet, so we need to do it again
				if (args.AddedItems.Count > 0)
				{
					SortTools<object>.SortEx(collection, collection.CurSortType, false, true);
				}
			}
		}

		public override async Task<bool> EnumMediaFiles(StorageFolder storageFolder, bool bGetAyncInfo = true)
		{
			// A second call while data is loaded or loading returns false and leaves the container
			// untouched.
			if (MediaDataContainer.HasDataLoadOrLoading())
			{
				return false;
			}
			// AddOneItemToContainer checks new items against this ID; when it returns false,
			// enumeration stops and the method returns false.
			int addItemIn_ID = MediaDataContainer.ApplyforEnterID();
			MediaDataContainer.PrepareForRead();

			try
			{
				QueryOptions QueryOption = new QueryOptions(Windows.Storage.Search.CommonFolderQuery.GroupByArtist);
				MediaFileFilter.FilterMusic(ref QueryOption);
				var childFolders = await storageFolder.CreateFolderQueryWithOptions(QueryOption).GetFoldersAsync();
				// Folders are sorted before they are added, so the container's order matches
				// dataSortType without sorting again.
				childFolders = SortTools<object>.StorageSortEx(childFolders.ToList(), MediaDataContainer.dataSortType).ToList();
				MediaDataContainer.dataList.CurSortType = MediaDataContainer.dataSortType;
				AddMediaViewWatcher(storageFolder, QueryOption);
                MediaDataContainer.CheckItemsAfterReadData(childFolders.Count);
				foreach (var item in childFolders)
				{
					AudioGroupInformation tempItem = await Music2UI.SetMusicGroupItem(item, true) as AudioGroupInformation;
					if (tempItem == null)
					{
						continue;
					}
					if(await AddOneItemToContainer(addItemIn_ID, tempItem) == false)
					{
						return false;
					}
					await LoadChildItems(tempItem);
				}

			}
			catch (System.Exception ex)
			{
				CoreLib.Common.EventLogger.Log("LocalTagArtist class GetMediaFiles function got an exception = " + ex.Message);
			}
			finally
			{
				// Runs after success, early return or a logged exception, so the data is always
				// marked loaded; exceptions still return true.
				SetDataLoaded(true, true);
			}

			return true;
		}


		public override async Task<bool> GroupMediaFiles(bool FirstGetAllData = true)
		{
			// Old groups are cleared before the full list is regrouped.
			mediaDataContainer.Clear();

			if (FirstGetAllData)
			{
				await LocalMediaService.GetMusicMediaService(MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).GetMediaFiles(null, 0);
			}

			var dataContainer = GetMediaDataContainer();
			GroupData.GroupsByArtist(LocalMediaService.GetMusicMediaService(MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).MediaDataContainer, dataContainer);

			return true;
		}


		public eSortType	subSortType
		{
			get
			{
				return _subSortType;
			}
			set
			{
				_subSortType = value;
			}
		}

		public override async Task<bool> LoadChildItems(MediaCommonInformation item)
		{
			if ((item.MediaStorageItem != null) && (item is AudioGroupInformation))
			{
				var subContainer = item as AudioGroupInformation;
				subContainer.SubDataContainer.Clear();
				MediaDataMgr dataMgr = new LocalTagAlbum();
				subContainer.SubDataContainer.dataList.curDefaultSortType = eSortType.SORT_NAME_ASC;
				subContainer.SubDataContainer.dataList.curDefaultSortType = this.subSortType;
				// The temporary album manager gets the group's own list, so its enumeration fills
				// the group's sub-container directly.
				dataMgr.MediaDataContainer.dataList = subContainer.SubDataContainer.dataList;
				return await dataMgr.EnumMediaFiles(item.MediaStorageItem);
			}
			return false;
		}
	}

}
