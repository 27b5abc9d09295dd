/*
 * Application object created and run by the launcher; its constructor loads the class's
 * XAML-declared part.
 */
using System.Windows;

namespace MelraNix
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }
    }
}
