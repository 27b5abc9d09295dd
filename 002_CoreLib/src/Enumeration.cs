/*
 * Declares two enums. ComparerType names the seven kinds of comparison the library distinguishes.
 * AccountType gives its members the explicit values 0, 1 and 2, so their integer form stays fixed
 * even if the members are reordered.
 */
using Windows.Storage;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml;
using Windows.System.Threading;
using Windows.UI.Xaml.Media;
using Windows.UI;
using Windows.UI.Notifications;
using Windows.UI.Popups;
using Windows.Storage.FileProperties;
using Windows.System;
using Windows.UI.Core;
using Windows.Devices.Enumeration;

namespace CoreLib
{
    public enum ComparerType
    {
        MediaCommonCompare,
        MediaGroupCompare,
        StorageFileCompare,
        AlbumFolderCompare,
        IStorageItemCompare,
        SemanticDateItemCompare,
        SemanticLittleItemCompare
    }

    public enum AccountType
    {
        standard = 0,
        Premier = 1,
        Unknwon = 2
    }
}
