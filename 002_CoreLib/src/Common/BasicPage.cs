using Windows.ApplicationModel.Resources;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace CoreLib.Common
{
    /// <summary>
    /// All classes is page can minimize template-related code,this let you focus on
    /// logic specific to this page
    /// </summary>
    public abstract class BasicPage : LayoutAwarePage
    {
        //hot swap
        public async void thumbNail_ImageOpened(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Falls back to the default thumbnail of the bound MediaCommonInformation. Senders that
        /// are not an Image, or whose DataContext is another type, are ignored. Any exception is
        /// swallowed so a failed thumbnail cannot break the page.
        /// </summary>
        public virtual async void CurPView_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            try
            {
                if (sender as Image == null)
                {
                    return;
                }
                MediaCommonInformation fileInfo = (sender as Image).DataContext as MediaCommonInformation;
                if (fileInfo != null)
                    fileInfo.SetDefaultThumbnailImage();
            }
            catch
            {
            }
        }
    }
}
