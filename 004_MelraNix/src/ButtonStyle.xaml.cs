/*
 * When a close button in these styles loads, its tooltip is set to the localized "Close" resource
 * string.
 */
using System.Windows;
using System.Windows.Controls;
using CoreLib;

namespace MelraNix
{
	public partial class ButtonStyle : ResourceDictionary
	{
		public ButtonStyle()
		{

		}

		private void CloseButton_Loaded(object sender, object args)
        {
            (sender as FrameworkElement).ToolTip = MainWindow.GetResourceString("Close");
        }
    }
}
