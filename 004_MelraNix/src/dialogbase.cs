/*
 * Base class for the app's small modal dialogs, which stay out of the taskbar and are centred over
 * their owner, or over the primary screen when the owner is minimized. The Loaded and
 * ContentRendered handlers are attached only once the window is initialized. On load the dialog
 * positions itself, comes to the front and then follows the main window's state changes so it
 * re-centres. A caption grid named gdCaption, when present, lets the user drag the window.
 * Subclasses set their size in SyncPosition overrides and finish through CloseModalDialog.
 */
using LCService.Wcf.Contract;
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace MelraNix
{
    public class DialogBase: BaseWindow
    {
        protected DialogBase()
            : base()
        {                        
            this.Initialized += DialogBase_Initialized;
            this.ShowInTaskbar = false;
            this.ShowActivated = true;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        private void DialogBase_Initialized(object sender, EventArgs e)
        {            
            this.Loaded += Dialog_Loaded;
            this.ContentRendered += Dialog_ContentRendered;

            var gdCaption = this.FindName("gdCaption") as System.Windows.Controls.Grid;
            if (gdCaption != null)
            {
                gdCaption.PreviewMouseLeftButtonDown += GdCaption_PreviewMouseLeftButtonDown;
            }           
        }
              
        private void Dialog_Loaded(object sender, RoutedEventArgs e)
        {         
            SyncPosition();

            // Turning Topmost on and then back to the main window's value raises the dialog above
            // other windows without leaving it pinned on top.
            var topmost = Application.Current.MainWindow.Topmost;

            this.Topmost = true;
            this.Topmost = topmost;

            this.Activate();            

            /*
            * 该dialog在新的thread内显示，导致win8.1下mainwindow的最小化动画异常
            * 添加以下控制，目的是产生MouseCaptured的events，解决上述问题
            */
            this.CaptureMouse();
            this.ReleaseMouseCapture();

            // Each minimize, maximize or restore of the main window re-runs SyncPosition.
            Application.Current.MainWindow.StateChanged += MainWindow_StateChanged;
        }

        void MainWindow_StateChanged(object sender, EventArgs e)
        {
            SyncPosition();
        }

        void Dialog_ContentRendered(object sender, EventArgs e)
        {
            // The window becomes fully opaque only once its content has rendered.
            this.Opacity = 1d;
        }

        protected void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected virtual void SyncPosition()
        {
            if (this.Owner != null && this.Owner.WindowState == WindowState.Minimized)
            {
                // The working area is in device pixels, while WPF Left, Top, Width and Height use
                // device-independent units at 96 per inch.
                System.Drawing.Rectangle rect = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;

                var gx = Graphics.FromHwnd(IntPtr.Zero);

                // Example: at 144 DPI the scale is 0.667, so a 1920-pixel-wide area counts as 1280
                // units, and a 258-unit-wide dialog gets left = rect.Left + (1280 − 258) / 2 =
                // rect.Left + 511.
                double scale = 96.0 / gx.DpiX;

                var left = rect.Left + (rect.Width * scale - this.Width) / 2.0;
                var top = rect.Top + (rect.Height * scale - this.Height) / 2.0;

                this.Left = left;
                this.Top = top;
            }
            else
            {
                // With no owner, the main window becomes the owner, so later calls centre on it as
                // well.
                if (this.Owner == null)
                    this.Owner = Application.Current.MainWindow;

                var left = this.Owner.Left + (this.Owner.Width - this.Width) / 2;
                var top = this.Owner.Top + (this.Owner.Height - this.Height) / 2;

                this.Left = left;
                this.Top = top;
            }            
        }

        private void GdCaption_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {            
            // Dragging starts only when Utils reports that the press is not on an active element,
            // so presses on such elements are left to them.
            if (!Utils.IsMouseHitActiveElement(this))
            {
                this.DragMove();
            }            
        }

        protected MobileInfo GetCurrentDevInfo()
        {
            return Utils.GetCurrentDevInfo();
        }

        /// <summary>
        /// WPF throws when DialogResult is set on a window that was not shown with ShowDialog. Here
        /// the exception is ignored, so subclasses can call this from any handler.
        /// </summary>
        protected void CloseModalDialog(bool? dlgResult)
        {
            try
            {
                // Hidden or already closed windows are left alone.
                if (this.IsVisible)
                {
                    this.DialogResult = dlgResult;
                }
            }            
            catch (Exception)
            {
            }            
        }
    }
}
