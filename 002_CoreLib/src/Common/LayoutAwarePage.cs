using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace CoreLib.Common
{
    /// <summary>
    /// Base of the library's pages (BasicPage).
    /// </summary>
    public class LayoutAwarePage : Page
    {
        /// <summary>
        /// Goes back through the navigation frame to its first page.
        /// </summary>
        public virtual void GoHome(object sender, RoutedEventArgs e)
        {
            if (this.Frame != null)
            {
                while (this.Frame.CanGoBack)
                {
                    this.Frame.GoBack();
                }
            }
        }
    }
}
