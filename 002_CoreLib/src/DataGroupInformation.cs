/*
 * Keeps, for each group of media items shown in the UI, a capped list of top items that mirrors
 * the start of the full item list, plus a placeholder message when the group is empty. Change
 * events from the full list drive Items_VectorChanged or Items_CollectionChanged, which replay
 * each insert, remove, replace or reset onto TopItems within MaxItems. MaxItems is the column
 * count times the number of rows that fit the current window height. ReadFinally is called once
 * loading ends: it clears the service's loading flag and puts a no-item warning in the first slot.
 * GroupedDataSource holds one shared list of all groups.
 */
using AppResouceLibrary;
using CoreLib.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace CoreLib
{
    /// <summary>
    /// Shared settings and change notification for both group kinds; subclasses supply Items,
    /// TopItems and the sizing overrides.
    /// </summary>
    public class DataGroupInforBase : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument the compiler fills in the calling member's name. The handler is read
        /// into a local first, so a handler removed between the null check and the call does not
        /// lead to a call on null.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var eventHandler = this.PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public string GroupTitle 
        {
            get => _GroupTitle;
            set
            {
                if (_GroupTitle != value)
                {
                    _GroupTitle = value;
                    OnPropertyChanged("GroupTitle");
                }
            }
        }
        /// <summary>
        /// Changing this raises no notification; it picks the item sizes and the row rounding in
        /// MaxRowPerColumn.
        /// </summary>
        public BindableBase.eDisplayUIType GroupDisplayUIType
        {
            get => _GroupDisplayUIType;
            set
            {
                if (_GroupDisplayUIType != value)
                {
                    _GroupDisplayUIType = value;
                }
            }
        }
        public bool ForceHeaderClickEnabled { get; set; }
        /// <summary>
        /// Negative, the default -1, means no cap: TopItems is then the same collection as Items,
        /// and the change handlers skip the windowing logic.
        /// </summary>
        public int MaxColumnNumber
        {
            get => _MaxColumnNumber;
            set
            {
                if (_MaxColumnNumber != value)
                {
                    _MaxColumnNumber = value;
                }
            }
        }
        /// <summary>
        /// Counts the rows that fit: the window height minus a fixed 277, integer-divided by
        /// ItemHeight. For example, height 917 with ItemHeight 160 gives 640/160 = 4. For
        /// Messages_type an odd count is rounded down, so 720/80 = 9 becomes 8. It reads
        /// Window.Current, so it must run on a thread that has a current window.
        /// </summary>
        protected int MaxRowPerColumn
        {
            get
            {
                int n = (int)(Window.Current.CoreWindow.Bounds.Height - 277) / (int)ItemHeight;
                if (_GroupDisplayUIType == BindableBase.eDisplayUIType.Messages_type && (n % 2 == 1))
                {
                    n--;
                }
                return n;
            }
        }
        /// <summary>
        /// An explicit positive value wins; otherwise the cap is columns times rows, for example 3
        /// × 4 = 12. With MaxColumnNumber at -1 the product is negative, which UISizeChanged treats
        /// as no cap.
        /// </summary>
        public int MaxItems
        {
            get
            {
                if (_MaxItems > 0)
                {
                    return _MaxItems;
                }

                return MaxColumnNumber * MaxRowPerColumn;
            }
            set
            {
                _MaxItems = value;
            }
        }

        public bool ShowMsgIfNoItem
        {
            get => _ShowMsgIfNoItem;
            set => _ShowMsgIfNoItem = value;
        }

        public object MessageItem
        {
            get => _MessageItem;
            set => _MessageItem = value;
        }

        public object FinallyItem
        {
            get => _FinallyItem;
            set => _FinallyItem = value;
        }

        /// <summary>
        /// Shows the default background only until Image holds a BitmapImage with a nonzero pixel
        /// height. Assigning any value just raises the change notification, so bindings read the
        /// getter again.
        /// </summary>
        public Windows.UI.Xaml.Visibility BackgroundDefaultImageVisibility
        {
            get
            {
                if (Image is BitmapImage && (Image as BitmapImage).PixelHeight > 0)
                {
                    return Visibility.Collapsed;
                }
                
                return Visibility.Visible;
            }
            set
            {
                OnPropertyChanged("BackgroundDefaultImageVisibility");
            }
        }
        public MediaLibraryDef.eTaskType TaskType { get; set; }
        public MediaLibraryDef.eViewType ViewType { get; set; }
        public virtual bool IsHeaderClickEnabled { get; set; }

        private string _GroupTitle = string.Empty;
        private BindableBase.eDisplayUIType _GroupDisplayUIType = BindableBase.eDisplayUIType.Unknown_type;
        private int _MaxColumnNumber = -1;
        private int _MaxItems = -1;
        private bool _ShowMsgIfNoItem = false;
        private object _MessageItem = null;
        private object _FinallyItem = null;
        /// <summary>
        /// Null means no explicit choice; the subclasses then derive header clickability from item
        /// counts.
        /// </summary>
        protected bool? _IsHeaderClickEnabled = null;
        /// <summary>
        /// Backing field for the Image overrides, shared so both subclasses cache the image the
        /// same way.
        /// </summary>
        protected ImageSource _Image = null;
        public virtual ImageSource Image { get; set; }
        public virtual double ItemWidth { get; set; }
        public virtual double ItemHeight { get; set; }
        public virtual void UISizeChanged()
        { }
    }

    /// <summary>
    /// Non-generic group over an ObservableVector.
    /// </summary>
    public class DataGroupInformation : DataGroupInforBase
    {
        private ObservableVector _items = new ObservableVector();
        public ObservableVector Items
        {
            get => _items;
            set
            {
                if (_items != value)
                {
                    _items = value;
                }
            }
        }
        
        private ObservableVector _TopItems = new ObservableVector();
        public ObservableVector TopItems
        {
            get 
            {
                if (_TopItems.Count == 0)
                {
                    InitTopItems();
                }
                return _TopItems; 
            }
            set
            {
            }
        }
        /// <summary>
        /// Keeps TopItems in step with a change to Items. First it drops the placeholder. n is 1
        /// when both names point at one collection, because the placeholder then sits inside Items
        /// too, so more than n items means real content is present. At most one of MessageItem or
        /// FinallyItem is removed per event. The loop then removes any NoItemWarning_type entries.
        /// Entries that are not BindableBase throw NullReferenceException on the null cast result,
        /// and the empty catch skips them.
        /// </summary>
        private void Items_VectorChanged(IObservableVector<object> sender, IVectorChangedEventArgs e)
        {
            lock(this)
            {
                OnPropertyChanged("IsHeaderClickEnabled");
                int n = (Items == TopItems) ? 1 : 0;
                if (Items.Count > n &&
                    MessageItem != null && TopItems.Contains(MessageItem))
                    TopItems.Remove(MessageItem);
                else if (Items.Count > n && FinallyItem != null && TopItems.Contains(FinallyItem)) 
                    TopItems.Remove(FinallyItem);

                if (Items.Count > n)
                {
                    // Iterates over a copy because entries are removed from TopItems during the
                    // loop.
                    foreach (object oRemoveItem in TopItems.AsEnumerable().ToList())
                    {
                        try
                        {
                            if ((oRemoveItem as BindableBase).DisplayUIType
                                == BindableBase.eDisplayUIType.NoItemWarning_type)
                            {
                                TopItems.Remove(oRemoveItem);
                            }
                        }
                        catch
                        { }
                    }
                }

                // With no column cap TopItems is Items itself, so there is nothing to mirror. Only
                // the width binding is refreshed, since the width depends on whether any items
                // exist.
                if (MaxColumnNumber < 0)
                {
                    OnPropertyChanged("ItemWidth");
                    return;
                }

                switch (e.CollectionChange)
                {
                    // Mirrors a replacement only when it falls inside the visible window.
                    case CollectionChange.ItemChanged:
                        if (e.Index < MaxItems)
                        {
                            TopItems.SetAt(e.Index, Items[(int)e.Index]);
                        }
                        break;
                    // Inserts the new item at the same position, then drops the last entry to keep
                    // the cap. With MaxItems 12 and 12 items shown, an insert at index 2 gives 13,
                    // and the 13th is removed. The Contains check avoids a duplicate when
                    // InitTopItems, run from the TopItems getter, has already copied the item.
                    case CollectionChange.ItemInserted:
                        if (e.Index < MaxItems)
                        {
                            if (Items.Count > e.Index 
                                && !TopItems.Contains(Items[(int)e.Index]))
                            {
                                TopItems.InsertAt(e.Index, Items[(int)e.Index]);
                            }
                            if (TopItems.Count > MaxItems)
                            {
                                TopItems.RemoveAtEnd(); 
                            }
                        }
                        break;
                    // Removes the matching entry and backfills from Items at the next position.
                    // With 12 shown out of 20, removing index 5 leaves 11 shown and 19 items, so
                    // Items[11] is appended. When both lists end up empty, the placeholder is
                    // shown.
                    case CollectionChange.ItemRemoved:
                        if (e.Index < MaxItems)
                        {
                            if (TopItems.Count > e.Index)
                            {
                                TopItems.RemoveAt(e.Index);
                            }
                            if (TopItems.Count < MaxItems && Items.Count > TopItems.Count)
                            {
                                TopItems.Add(Items[TopItems.Count]);
                            }
                            if (TopItems.Count == 0 && Items.Count == 0 && MessageItem != null)
                            {
                                TopItems.Add(MessageItem);
                            }
                        }
                        break;
                    // Rebuilds TopItems from the start of Items, up to MaxItems entries.
                    case CollectionChange.Reset:
                        if (e.Index < MaxItems)
                        {
                            TopItems.Clear();
                            foreach (var item in Items)
                            {
                                if (TopItems.Count >= MaxItems)
                                {
                                    break;
                                }
                                TopItems.Add(item);
                            }
                            if (TopItems.Count == 0 && MessageItem != null)
                            {
                                // The notice is added only when a MessageItem is set.
                                TopItems.Add(MessageItem);
                            }
                        }
                        break;
                }

                OnPropertyChanged("ItemWidth");
            }
        }

        /// <summary>
        /// Checked in order: a forced flag wins; then an explicit flag, which counts only while
        /// Items is not empty; then uncapped groups are never clickable; otherwise the header is
        /// clickable when more items exist than fit, for example 15 items against MaxItems 12.
        /// </summary>
        public override bool IsHeaderClickEnabled
        {
            get
            {
                if (ForceHeaderClickEnabled) return true;

                if (_IsHeaderClickEnabled != null)
                {
                    return (_IsHeaderClickEnabled == true && Items.Count > 0);
                }
                if (MaxColumnNumber < 0)
                {
                    return false;
                }
                return Items.Count > MaxItems;
            }
            set
            {
                _IsHeaderClickEnabled = value;
                OnPropertyChanged("IsHeaderClickEnabled");
            }
        }

        /// <summary>
        /// The getter lazily takes the first item's image and caches it. The first item must be a
        /// MediaCommonInformation, or the cast yields null and the access throws. The setter also
        /// writes the new value into the first item when the cached image came from it, so the
        /// group and its first item stay in sync.
        /// </summary>
        public override ImageSource Image
        {
            get
            {
                if (_Image == null && Items.Count > 0)
                {
                    _Image = (Items[0] as MediaCommonInformation).Image;

                }
                return _Image;
            }
            set
            {
                if (_Image != value)
                {
                    // 变化前的原来图片
                    if (_Image != null && Items.Count > 0)
                    {
                        if (_Image == (Items[0] as MediaCommonInformation).Image)
                        {
                            (Items[0] as MediaCommonInformation).Image = value;
                        }
                    }

                    _Image = value;
                    OnPropertyChanged("Image");
                }
            }
        }
        /// <summary>
        /// 358 is the width while the placeholder is shown or there are no items; otherwise 160 for
        /// every display type.
        /// </summary>
        public override double ItemWidth
        {
            get
            {
                if (TopItems.Contains(MessageItem) || Items.Count == 0)
                {
                    return 358;
                }

                switch (GroupDisplayUIType)
                {
                    default:
                        return 160;
                }
            }
        }

        public override double ItemHeight
        {
            get
            {
                switch (GroupDisplayUIType)
                {
                    default:
                        return 160;
                }
            }
        }

        /// <summary>
        /// Called after a size change alters MaxItems. Trims the tail, or appends the next items
        /// from Items until TopItems holds MaxItems or Items runs out. Does nothing for uncapped
        /// groups, where TopItems is Items.
        /// </summary>
        public override void UISizeChanged()
        {
            if (MaxItems < 0 || TopItems == Items)
            {
                return;
            }

            if (TopItems.Count > MaxItems)
            {
                while (TopItems.Count > MaxItems)
                {
                    TopItems.RemoveAtEnd();
                }
                return;
            }
            else if (TopItems.Count < MaxItems)
            {
                while (TopItems.Count < MaxItems)
                {
                    if (Items.Count <= TopItems.Count)
                    {
                        return;
                    }
                    TopItems.Add(Items[TopItems.Count]);
                }
            }
        }

        /// <summary>
        /// Declared async void, so the constructor does not wait and callers cannot catch
        /// exceptions from it. The constructors never set MessageItem, so the empty-group check
        /// waits 100 ms, giving the creator time to assign it.
        /// </summary>
        private async void DelayCheckItems()
        {
            await Task.Delay(100);

            if (Items.Count == 0 && TopItems.Count == 0 && MessageItem != null
                    && !TopItems.Contains(MessageItem))
                TopItems.Add(MessageItem);
        }

        /// <summary>
        /// Items and MaxColumnNumber are set before the handler is attached, so the first event
        /// already sees the cap. Only the collection passed here is subscribed.
        /// </summary>
        public DataGroupInformation(string title, ObservableVector items, int nMaxColumn = -1)
        {
            GroupTitle = title;
            Items = items;
            MaxColumnNumber = nMaxColumn;
            Items.VectorChanged += Items_VectorChanged;

            DelayCheckItems();
        }

        public DataGroupInformation(string title, BindableBase.eDisplayUIType type, ObservableVector items, int nMaxColumn = -1)
        {
            GroupTitle = title;
            GroupDisplayUIType = type;
            Items = items;
            MaxColumnNumber = nMaxColumn;
            Items.VectorChanged += Items_VectorChanged;

            DelayCheckItems();
        }

        /// <summary>
        /// Runs from the TopItems getter whenever TopItems is empty, so for an empty Items it
        /// repeats on every read. Uncapped groups alias Items; capped groups copy the first
        /// MaxItems items.
        /// </summary>
        private void InitTopItems()
        {
            if (MaxColumnNumber < 0)
            {
                _TopItems = Items;
                return;
            }

            for (int i=0; i < MaxItems; ++i)
            {
                if (i < _TopItems.Count)
                {
                    _TopItems[i] = Items[i];
                }
                else if (i < Items.Count && !_TopItems.Contains(Items[i]))
                {
                    _TopItems.Add(Items[i]);
                }
            }
        }

        /// <summary>
        /// Called when loading ends. It clears the loading flag of the service for taskType and
        /// curViewType. For an empty group it puts a no-item warning in slot 0, using the NoContent
        /// text when the service for the group's own TaskType and ViewType reports an error.
        /// Nothing is shown for the all-media source. Returns false when sourceType no longer
        /// matches the current source type.
        /// </summary>
        public bool ReadFinally(MediaLibraryDef.Source_Type sourceType, MediaLibraryDef.eTaskType taskType, MediaLibraryDef.eViewType curViewType, int enterId
            )
        {
            MediaDataService.GetMediaService(taskType, curViewType).MediaDataContainer.IsLoading = false;
            {
                if (Items.Count == 0)
                {
                    OnPropertyChanged("ItemWidth");
                    if (StatesMgr.TheOnly.CurSourceType == MediaLibraryDef.Source_Type.All_Media)
                    {
                        return true;
                    }

                    // The warning is kept in FinallyItem so that Items_VectorChanged removes it
                    // once items arrive.
                    FinallyItem = UIUtils.GetNoItemWarningMsg(GroupDisplayUIType, false);
                    IMediaDataMgr dataService = MediaDataService.GetMediaService(TaskType, ViewType);
                    if (null != dataService && (!string.IsNullOrEmpty(dataService.errorString)))
                    {
                        (FinallyItem as BindableBase).Message = ResourceLib.GetString("NoContent");
                    }

                    if (TopItems.Count > 0)
                    {
                        TopItems.SetAt(0, FinallyItem);
                    }
                    else
                    {
                        TopItems.Insert(0, FinallyItem);
                    }
                }

                if (sourceType != StatesMgr.TheOnly.CurSourceType)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Generic version over ObservableCollection&lt;T&gt;. MessageItem must be a T when set, since
    /// it is cast to T before being added or searched for.
    /// </summary>
    public class DataGroupInformation<T> : DataGroupInforBase
    {
        private ObservableCollection<T> _items = new ObservableCollection<T>();
        public ObservableCollection<T> Items
        {
            get => _items;
            set
            {
                if (_items != value)
                {
                    _items = value;
                }
            }
        }
        
        private ObservableCollection<T> _TopItems = new ObservableCollection<T>();
        public ObservableCollection<T> TopItems
        {
            get 
            {
                if (_TopItems.Count == 0)
                {
                    InitTopItems();
                }
                return _TopItems; 
            }
            set
            {
            }
        }
        /// <summary>
        /// Works like Items_VectorChanged, except that only MessageItem is removed as a placeholder
        /// and NoItemWarning_type entries are not scanned.
        /// </summary>
        private void Items_CollectionChanged(
            object sender, 
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            lock(this)
            {
                OnPropertyChanged("IsHeaderClickEnabled");

                int n = (Items == TopItems) ? 1 : 0;
                if (Items.Count > n 
                    && MessageItem != null && TopItems.Contains((T)MessageItem))
                    TopItems.Remove((T)MessageItem);

                if (MaxColumnNumber < 0)
                {
                    OnPropertyChanged("ItemWidth");
                    return;
                }

                switch (e.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                        if (e.NewStartingIndex < MaxItems)
                        {
                            TopItems[e.NewStartingIndex] = (T)e.NewItems[0];
                        }
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                        if (e.NewStartingIndex < MaxItems)
                        {
                            if (Items.Count > e.NewStartingIndex 
                                && !TopItems.Contains(Items[e.NewStartingIndex]))
                            {
                                TopItems.Insert(e.NewStartingIndex, Items[e.NewStartingIndex]);
                            }
                            if (TopItems.Count > MaxItems)
                            {
                                TopItems.RemoveAt(TopItems.Count - 1); 
                            }
                        }
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                        if (e.OldStartingIndex < MaxItems)
                        {
                            if (TopItems.Count > e.OldStartingIndex)
                            {
                                TopItems.RemoveAt(e.OldStartingIndex);
                            }
                            if (TopItems.Count < MaxItems && Items.Count > TopItems.Count)
                            {
                                TopItems.Add(Items[TopItems.Count]);
                            }
                            if (TopItems.Count == 0 && Items.Count == 0 && MessageItem != null)
                            {
                                TopItems.Add((T)MessageItem);
                            }
                        }
                        break;
                    // Unlike the non-generic handler, a reset does not refill from Items: TopItems
                    // is cleared and shows only the placeholder, when one is set.
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                        TopItems.Clear();
                        if (TopItems.Count == 0 && MessageItem != null)
                        {
                            TopItems.Add((T)MessageItem);
                        }
                        break;
                }

                OnPropertyChanged("ItemWidth");
            }
        }

        public override bool IsHeaderClickEnabled
        {
            get
            {
                if (ForceHeaderClickEnabled) return true;

                if (_IsHeaderClickEnabled != null)
                {
                    return (_IsHeaderClickEnabled == true && Items.Count > 0);
                }
                if (MaxColumnNumber < 0)
                {
                    return false;
                }
                return Items.Count > MaxItems;
            }
            set
            {
                _IsHeaderClickEnabled = value;
                OnPropertyChanged("IsHeaderClickEnabled");
            }
        }
        public override ImageSource Image
        {
            get
            {
                if (_Image == null && Items.Count > 0)
                {
                    _Image = (Items[0] as MediaCommonInformation).Image;

                }
                return _Image;
            }
            set
            {
                if (_Image != value)
                {
                    // 变化前的原来图片
                    if(_Image != null&& Items.Count> 0)
                    {
                        if(_Image == (Items[0] as MediaCommonInformation).Image)
                        {
                            (Items[0] as MediaCommonInformation).Image = value;
                        }
                    }

                    _Image = value;
                    OnPropertyChanged("Image");
                }
            }
        }
        /// <summary>
        /// Messages_type items are 320 by 80 and other types are 160 square; the width is 358 while
        /// the group is empty or showing the placeholder.
        /// </summary>
        public override double ItemWidth
        {
            get
            {
                if ((MessageItem != null && TopItems.Contains((T)MessageItem)) || Items.Count == 0)
                {
                    return 358;
                }

                switch (GroupDisplayUIType)
                {
                    case BindableBase.eDisplayUIType.Messages_type:
                        return 320;
                    default:
                        return 160;
                }
            }
        }

        public override double ItemHeight
        {
            get
            {
                switch (GroupDisplayUIType)
                {
                    case BindableBase.eDisplayUIType.Messages_type:
                        return 80;
                    default:
                        return 160;
                }
            }
        }

        public override void UISizeChanged()
        {
            if (MaxItems < 0 || TopItems == Items)
            {
                return;
            }

            if (TopItems.Count > MaxItems)
            {
                while (TopItems.Count > MaxItems)
                {
                    TopItems.RemoveAt(TopItems.Count - 1);
                }
                return;
            }
            else if (TopItems.Count < MaxItems)
            {
                while (TopItems.Count < MaxItems)
                {
                    if (Items.Count <= TopItems.Count)
                    {
                        return;
                    }
                    TopItems.Add(Items[TopItems.Count]);
                }
            }
        }

        public DataGroupInformation(string title, ObservableCollection<T> items, int nMaxColumn = -1)
        {
            GroupTitle = title;
            Items = items;
            MaxColumnNumber = nMaxColumn;
            Items.CollectionChanged += Items_CollectionChanged;

            DelayCheckItems();
        }

        public DataGroupInformation(string title, BindableBase.eDisplayUIType type, ObservableCollection<T> items, int nMaxColumn = -1)
        {
            GroupTitle = title;
            GroupDisplayUIType = type;
            Items = items;
            MaxColumnNumber = nMaxColumn;
            Items.CollectionChanged += Items_CollectionChanged;

            DelayCheckItems();
        }

        /// <summary>
        /// The same deferred check as in the non-generic class, except it does not require TopItems
        /// to be empty.
        /// </summary>
        private async void DelayCheckItems()
        {
            await Task.Delay(100);

            if (Items.Count == 0 && MessageItem != null 
                    && !TopItems.Contains((T)MessageItem)) 

                TopItems.Add((T)MessageItem);
        }

        private void InitTopItems()
        {
            if (MaxColumnNumber < 0)
            {
                _TopItems = Items;
                return;
            }

            for (int i=0; i < MaxItems; ++i)
            {
                if (i < _TopItems.Count)
                {
                    _TopItems[i] = Items[i];
                }
                else if (i < Items.Count && !_TopItems.Contains(Items[i]))
                {
                    _TopItems.Add(Items[i]);
                }
            }
        }

        /// <summary>
        /// Works like the non-generic ReadFinally, but the warning goes into MessageItem. The
        /// NoContent text is also used when the current page's frame shows one particular main page
        /// type.
        /// </summary>
        public bool ReadFinally(MediaLibraryDef.Source_Type sourceType, MediaLibraryDef.eTaskType taskType, MediaLibraryDef.eViewType curViewType
                            )
        {
            MediaDataService.GetMediaService(taskType, curViewType).MediaDataContainer.IsLoading = false;
            {
                if (Items.Count == 0)
                {
                    OnPropertyChanged("ItemWidth");
                    if (StatesMgr.TheOnly.CurSourceType == MediaLibraryDef.Source_Type.All_Media)
                    {
                        return true;
                    }
                    MessageItem = UIUtils.GetNoItemWarningMsg(GroupDisplayUIType, false);
                    IMediaDataMgr dataService = MediaDataService.GetMediaService(TaskType, ViewType);
                    if (null != dataService && (!string.IsNullOrEmpty(dataService.errorString)))
                    {
                        (MessageItem as BindableBase).Message = ResourceLib.GetString("NoContent");
                    }
                    var page = StatesMgr.TheOnly.CurPage;
                    if (null != page && page.Frame.SourcePageType.FullName == "AirGet.MainPage")
                    {
                        (MessageItem as BindableBase).Message = ResourceLib.GetString("NoContent");
                    }

                    if (TopItems.Count > 0)
                    {
                        TopItems[0] = (T)MessageItem;
                    }
                    else
                    {
                        TopItems.Insert(0, (T)MessageItem);
                    }
                }

                if (sourceType != StatesMgr.TheOnly.CurSourceType)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// For callers that report only success or failure. It leaves the loading flag untouched.
        /// For an empty group outside the all-media source it shows a warning: the NoContent text
        /// on that main page, or, when result is false, a formatted not-available message naming
        /// the selected DLNA device's model.
        /// </summary>
        public void ReadFinally(bool result)
        {
            if (Items.Count == 0)
            {
                OnPropertyChanged("ItemWidth");
                if (StatesMgr.TheOnly.CurSourceType == MediaLibraryDef.Source_Type.All_Media)
                {
                    return;
                }

                MessageItem = UIUtils.GetNoItemWarningMsg(GroupDisplayUIType, false);
                //read data finally, set messageItem content according to readdata result
                var page = StatesMgr.TheOnly.CurPage;
                if (null != page && page.Frame.SourcePageType.FullName == "AirGet.MainPage")
                {
                    (MessageItem as BindableBase).Message = ResourceLib.GetString("NoContent");
                }
                else if (!result)
                {
                    (MessageItem as BindableBase).Message = string.Format(AppResouceLibrary.ResourceLib.GetString("DMSNotAvailableFromDMS"), DlnaEngine.SelectedDevice.CurDev.ModleName);
                }
                if (TopItems.Count > 0)
                {
                    TopItems[0] = (T)MessageItem;
                }
                else
                {
                    TopItems.Insert(0, (T)MessageItem);
                }
            }
        }
    }

	/// <summary>
	/// Holds one shared list of all groups; GetGroups reads it through a static instance.
	/// </summary>
	public sealed class GroupedDataSource
    {
		private static GroupedDataSource _GroupedDataSource = new GroupedDataSource();

		private ObservableVector _allGroups = new ObservableVector();

        public ObservableVector AllGroups
        {
            get => _allGroups;
        }

		/// <summary>
		/// Each construction replaces the static instance, so GetGroups returns the groups of the
		/// most recently created instance.
		/// </summary>
		public GroupedDataSource()
		{
			_GroupedDataSource = this;
        }

		public static ObservableVector GetGroups()
		{
			return _GroupedDataSource.AllGroups;
        }
    }
}
