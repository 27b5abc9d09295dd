/*
 * Static helpers that prepare media items for display: they mark folders and groups, assign
 * thumbnails and build a month calendar group. SetCalendarGroupItem takes one month's child items
 * and has the group create its day entries from the first child's date. It then places each child
 * into every day whose date string matches, using GetSameOneDay for the match.
 */
namespace CoreLib
{
    using CoreLib.Common;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Windows.Storage;
    using Windows.Storage.Search;

    public class Media2UI
    {
        public static void SetFolderProperty(MediaCommonInformation item)
        {
            item.DisplayUIType = BindableBase.eDisplayUIType.All_type;
            item.ItemType = MediaCommonInformation.eItemType.Folder_type;
            item.SetDefaultThumbnailImage();
            item.IsFolder = true;
        }

        public static async Task SetThumbnail(MediaCommonInformation item)
        {
            var preloadThumb = 0;
            // A default image is set only when the item has none; an existing image is left as is.
            if (item.Image == null)
            {
                item.SetDefaultThumbnailImage();
            }

            if (preloadThumb == 1)
            {
                item.SetImage(item.ThumbMediaUri);
            }
            else
            {
                FilethumbnailMgr.Theonly.SetThumbnail(item);
            }
        }

        public static void SetGroupProperty<T>(ref T item, int subCount) where T : MediaCommonInformation, IMediaGroupInfo
        {
            item.Grouped = true;
            item.IsFolder = true;
            item.Count = subCount;
            // CountString mirrors Count as text, so both are set together.
            item.CountString = subCount.ToString();
        }

        //info: 从root-CalendarGroupInformation.SubDataContainer里获取相同日的CalendarGroupInformation.SubDataContainer所在对象
        public static DayInformation GetSameOneDay(CalendarGroupInformation calGroupItem, int index, DateTime date)
        {
            // The match compares both dates formatted as yyyy/MM/dd, so time of day is ignored. On
            // a match the day is also marked as a folder and given the date string from
            // Utils.Date2strMMYYDD.
            DayInformation day = calGroupItem.SubDataContainer.dataList[index] as DayInformation;
            if (Convert.ToDateTime(day.SelectedDate).ToString("yyyy/MM/dd").Equals(date.ToString("yyyy/MM/dd")))
            {
                day.IsFolder = true;
                day.DateYYMMDD = Utils.Date2strMMYYDD(date);
                return day;
            }
            return null;
        }

        public async static Task<CalendarGroupInformation> SetCalendarGroupItem(
            int getEnterID, IList<Object> childItemList, string groupName)
        {
            // An empty list yields null, and no group is created.
            if (childItemList.Count <= 0)
            {
                return null;
            }

            CalendarGroupInformation calGroupItem = new CalendarGroupInformation();
            calGroupItem.SubDataContainer = new DataContainer();
            calGroupItem.DateYYMMDD = groupName;
            calGroupItem.Count = childItemList.Count;
            try
            {
                //info: 在一个月中，找找到月份有效性，按1号为月份存储，在生成最近日期
                MediaCommonInformation FisrtItem = childItemList[0] as MediaCommonInformation;
                // Only the first child's date seeds the month and its day entries, so the list
                // should hold a single month.
                DateTime FisrtItemFileDate = FisrtItem.DateModified;
                //info: 设置为每月所拥有的一个虚构时间，去除天， 得到一个月记录
                calGroupItem.DateModified = FisrtItem.DateModifiedAccurateToMouth;
                //info: 用calGroupItem为根，SubDataContainer为日期容器，生产1～30/31的天，构成一个月
                calGroupItem.CalendarControlInit(FisrtItemFileDate, childItemList.Count);

                DayInformation oneDay = null;
                for (int index = 0; index < childItemList.Count; index++)
                {
                    MediaCommonInformation childItem = childItemList[index] as MediaCommonInformation;
                    DateTime date = childItem.DateModified;
                    // Every day entry is checked with no early exit, so a child lands in each day
                    // whose date string equals its own.
                    for (int i = 0; i < calGroupItem.SubDataContainer.dataList.Count; i++)
                    {
                        //info: 获取和日期相关的Day对象
                        oneDay = Media2UI.GetSameOneDay(calGroupItem, i, date);
                        if (null != oneDay)
                        {
                            // Overwritten by each matching child, so the day ends up pointing at
                            // the last child's storage item, while Image keeps the first child's.
                            oneDay.MediaStorageItem = childItem.MediaStorageItem;
                            if (oneDay.SubDataContainer == null)
                            {
                                //info: 每天一个容器
                                oneDay.SubDataContainer = new DataContainer();
                                oneDay.SubDataContainer.dataList.curDefaultSortType = eSortType.SORT_DATE_DESC;
                            }
                            // The Contains check keeps a child listed twice from being counted
                            // twice. For example, 12 children with 3 on one day give that day
                            // Count 3, while the group Count stays 12.
                            if (!oneDay.SubDataContainer.dataList.Contains(childItem))
                            {
                                oneDay.SubDataContainer.dataList.Add(childItem);
                                oneDay.Count = oneDay.SubDataContainer.dataList.Count;
                                if (oneDay.Image == null)
                                {
                                    oneDay.Image = childItem.Image;
                                }
                            }

                            //info: 和顶层container一致
                            if (childItem.DateModified.Ticks == Utils.GetdefaultUnknownDate().Ticks)
                            {
                                calGroupItem.DateYYMMDD = childItem.DateYYMMDD;
                            }
                            else
                            {
                                calGroupItem.DateYYMMDD = Utils.Date2strMMYY(childItem.DateModified);
                            }
                        }
                    }
                }
            }
            catch (Exception) { }

            calGroupItem.Days = calGroupItem.SubDataContainer.dataList;
            return calGroupItem;
        }
    }
}
