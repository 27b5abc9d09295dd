/*
 * Creates the main window at startup, which performs the service change.
 */
using System.Windows;

namespace InfoBoardSvcHelper
{
    public partial class App : Application
    {
        public App()
        {
            new MainWindow();
        }
    }
}
