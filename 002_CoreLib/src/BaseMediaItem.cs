using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Data;
using Windows.Storage;
using Windows.Foundation;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using CoreLib.Common;
using Windows.Graphics.Display;
using Windows.System;
using Windows.UI.Xaml.Controls;
using Windows.UI.Input.Inking;

namespace CoreLib
{
}
