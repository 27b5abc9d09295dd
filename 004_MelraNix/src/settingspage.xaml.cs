/*
 * Settings page that shows localized labels, two notification toggles and four download folders,
 * and writes each change back through the service interface obtained from WcfController. On
 * Loaded, UpdateMajorUI reads the stored values and shows a default under the user's special
 * folders when a path is empty; toggles and Edit buttons then push single values through
 * SaveSetting. Each Edit handler follows the same order: pick a folder, stop if unchanged, probe
 * it with CheckFolder, then update the box and save, or show an invalid-folder message. Service
 * errors while reading or saving go to ServiceMgr.OnCallSvcError and the trace log rather than
 * propagating.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LCService.Wcf.Contract;
using System.Diagnostics;
using System.IO;

namespace MelraNix
{
    /// <summary>
    /// Interaction logic for SettingsPage.xaml
    /// </summary>
    public partial class SettingsPage : Page
    {
        /// <summary>
        /// One folder dialog per download kind, created on the first Edit click and then kept, so
        /// reopening it reuses the same dialog instance.
        /// </summary>
        private System.Windows.Forms.FolderBrowserDialog PhotoDLPathDlg;
        private System.Windows.Forms.FolderBrowserDialog VideoDLPathDlg;
        private System.Windows.Forms.FolderBrowserDialog MusicDLPathDlg;
        private System.Windows.Forms.FolderBrowserDialog DocumentDLPathDlg;
        /// <summary>
        /// InitializeComponent must run first so the named controls exist before InitCtrlText and
        /// InitEvent touch them.
        /// </summary>
        public SettingsPage()
        {
            InitializeComponent();
            InitCtrlText();
            InitEvent();
        }

        /// <summary>
        /// Every visible label is looked up by key through MainWindow.GetResourceString; only the
        /// version line is built here.
        /// </summary>
        private void InitCtrlText()
        {
            Title = MainWindow.GetResourceString("Settings");
            tbPlaybackRegion.Text = MainWindow.GetResourceString("Playback");
            tbSlideshowInterval.Text = MainWindow.GetResourceString("PSlideshowInterval");
            tbNotificationRegion.Text = MainWindow.GetResourceString("Notification");
            tbClipboardTransfer.Text = MainWindow.GetResourceString("ClipboardTransfer");
            tbDataTransfer.Text = MainWindow.GetResourceString("PreviewReceivedContent");

            tglClipboardTransfer.OffContent = tglDataTransfer.OffContent = MainWindow.GetResourceString("off");
            tglClipboardTransfer.OnContent = tglDataTransfer.OnContent = MainWindow.GetResourceString("on");

            tbFileDownloadPathRegion.Text = MainWindow.GetResourceString("FileDLPath");
            tbPhotosTag.Text = MainWindow.GetResourceString("PhotosPath");
            btnEditPhotoDLPath.Content = MainWindow.GetResourceString("Edit");
            tbVideosTag.Text = MainWindow.GetResourceString("VideosPath");
            btnEditVideoDlPath.Content = MainWindow.GetResourceString("Edit");
            tbMusicTag.Text = MainWindow.GetResourceString("MusicsPath");
            btnEditMusicDlPath.Content = MainWindow.GetResourceString("Edit");
            tbDocTag.Text = MainWindow.GetResourceString("DocumentsPath");
            btnEditDocDlPath.Content = MainWindow.GetResourceString("Edit");

            tbAboutRegion.Text = MainWindow.GetResourceString("About");
            tbProductName.Text = MainWindow.GetResourceString("ProductName");
            // Version is read from the running executable's file version info and shown after a "V
            // " prefix.
            tbVersion.Text = string.Format("V {0}", Process.GetCurrentProcess().MainModule.FileVersionInfo.ProductVersion);
            btnPrivacePolicy.Content = MainWindow.GetResourceString("PrivacePolicy");
            btnOpenSourceLicenses.Content = MainWindow.GetResourceString("OpenSourceLicense");
            btnHelp.Content = MainWindow.GetResourceString("Help");
        }

        private void InitEvent()
        {
            this.tglClipboardTransfer.Toggled += TglClipboardTransfer_Toggled;
            this.tglDataTransfer.Toggled += TglDataTransfer_Toggled;

            this.btnEditPhotoDLPath.Click += BtnEditPhotoDLPath_Click;
            this.btnEditVideoDlPath.Click += BtnEditVideoDlPath_Click;
            this.btnEditMusicDlPath.Click += BtnEditMusicDlPath_Click;
            this.btnEditDocDlPath.Click += BtnEditDocDlPath_Click;

            // Settings are read on Loaded rather than in the constructor, so each Loaded event
            // refreshes the controls from the service.
            this.Loaded += (send, e) => { UpdateMajorUI(); };

            this.btnHelp.Click += BtnHelp_Click;
            this.btnPrivacePolicy.Click += BtnPrivacePolicy_Click;
            this.btnOpenSourceLicenses.Click += BtnOpenSourceLicenses_Click;
        }

        /// <summary>
        /// The help, privacy and license buttons each start an external browser by passing a
        /// prefixed address to Process.Start.
        /// </summary>
        private void BtnHelp_Click(object sender, RoutedEventArgs e)
        {
            string strUrl = "http://www.product-help.example/soft/infoboardconnect/help/";
            System.Diagnostics.Process.Start("microsoft-edge:" + strUrl);
        }

        private void BtnPrivacePolicy_Click(object sender, RoutedEventArgs e)
        {
            // The "lang" resource string is embedded in the address so the page matches the UI
            // language.
            string strUrl = string.Format("http://www.product-help.example/soft/infoboardconnect/privacy-policy/{0}/", MainWindow.GetResourceString("lang"));
            System.Diagnostics.Process.Start("microsoft-edge:" + strUrl);
        }

        private void BtnOpenSourceLicenses_Click(object sender, RoutedEventArgs e)
        {
            string strUrl = "http://www.product-help.example/soft/infoboardconnect/oss/";
            System.Diagnostics.Process.Start("microsoft-edge:" + strUrl);
        }

        /// <summary>
        /// Each toggle writes its current IsChecked value straight through SaveSetting.
        /// </summary>
        private void TglClipboardTransfer_Toggled(object sender, RoutedEventArgs e)
        {
            SaveSetting(SettingType.ClipboardTransferNotificationEnabled, tglClipboardTransfer.IsChecked);
        }

        private void TglDataTransfer_Toggled(object sender, RoutedEventArgs e)
        {
            SaveSetting(SettingType.FileTransferNotificationEnabled, tglDataTransfer.IsChecked);
        }

        /// <summary>
        /// Cancelling the dialog leaves both the box and the stored setting untouched; the other
        /// three Edit handlers repeat this flow with their own dialog, box and setting type.
        /// </summary>
        private void BtnEditPhotoDLPath_Click(object sender, RoutedEventArgs e)
        {
            if (PhotoDLPathDlg == null)
            {
                PhotoDLPathDlg = new System.Windows.Forms.FolderBrowserDialog();
            }
            if (PhotoDLPathDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The trimmed path is compared to the box text with an exact string compare, so a
                // path differing only in letter case counts as changed and is probed and saved.
                string tmp = PhotoDLPathDlg.SelectedPath.Trim();
                if (tmp == tbPhotoDLPath.Text)
                {
                    return;
                }
                // Only a folder that passes CheckFolder is shown and saved; the box is set before
                // SaveSetting, which swallows its own errors, so the box shows the new path
                // whatever the save outcome.
                if (CheckFolder(tmp))
                {
                    tbPhotoDLPath.Text = tmp;
                    SaveSetting(SettingType.PhotoDownloadPath, tbPhotoDLPath.Text);
                }
                else
                {
                    MessageDilaog.ShowDialogEx(Application.Current.MainWindow, "",MainWindow.GetResourceString("DLFolderInvalid"), "DLFolderInvalid");
                }
            }
        }

        private void BtnEditVideoDlPath_Click(object sender, RoutedEventArgs e)
        {
            if (VideoDLPathDlg == null)
            {
                VideoDLPathDlg = new System.Windows.Forms.FolderBrowserDialog();
            }
            if (VideoDLPathDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string tmp = VideoDLPathDlg.SelectedPath.Trim();
                if (tmp == tbVideoDLPath.Text)
                {
                    return;
                }
                if (CheckFolder(tmp))
                {
                    tbVideoDLPath.Text = tmp;
                    SaveSetting(SettingType.VideoDownloadPath, tbVideoDLPath.Text);
                }
                else
                {
                    MessageDilaog.ShowDialogEx(Application.Current.MainWindow, "", MainWindow.GetResourceString("DLFolderInvalid"), "DLFolderInvalid");
                }
            }
        }

        private void BtnEditMusicDlPath_Click(object sender, RoutedEventArgs e)
        {
            if (MusicDLPathDlg == null)
            {
                MusicDLPathDlg = new System.Windows.Forms.FolderBrowserDialog();
            }
            if (MusicDLPathDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string tmp = MusicDLPathDlg.SelectedPath.Trim();
                if (tmp == tbMusicDLPath.Text)
                {
                    return;
                }
                if (CheckFolder(tmp))
                {
                    tbMusicDLPath.Text = tmp;
                    SaveSetting(SettingType.MusicDownloadPath, tbMusicDLPath.Text);
                }
                else
                {
                    MessageDilaog.ShowDialogEx(Application.Current.MainWindow, "", MainWindow.GetResourceString("DLFolderInvalid"), "DLFolderInvalid");
                }
            }
        }

        private void BtnEditDocDlPath_Click(object sender, RoutedEventArgs e)
        {
            if (DocumentDLPathDlg == null)
            {
                DocumentDLPathDlg = new System.Windows.Forms.FolderBrowserDialog();
            }
            if (DocumentDLPathDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string tmp = DocumentDLPathDlg.SelectedPath.Trim();
                if (tmp == tbDocDLPath.Text)
                {
                    return;
                }
                if (CheckFolder(tmp))
                {
                    tbDocDLPath.Text = tmp;
                    SaveSetting(SettingType.DocDownloadPath, tbDocDLPath.Text);
                }
                else
                {
                    MessageDilaog.ShowDialogEx(Application.Current.MainWindow, "", MainWindow.GetResourceString("DLFolderInvalid"), "DLFolderInvalid");
                }
            }
        }

        /// <summary>
        /// Tests that a folder exists and can be written to by creating and then removing a
        /// subfolder in it; returns false for a missing folder or when create or delete throws.
        /// </summary>
        private bool CheckFolder(string szPath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(szPath);
            if (!dirInfo.Exists)
            {
                return false;
            }
            // The probe name is the current local time, for example 9:05:03 gives a name ending in
            // "_090503", so two probes in the same second share a name.
            string szName = Path.Combine(szPath, DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            try
            {
                // If a folder with that name already exists it is not created, and Delete then
                // removes it; Delete throws on a non-empty folder, which makes the check return
                // false.
                if (!Directory.Exists(szName))
                {
                    Directory.CreateDirectory(szName);
                }
                Directory.Delete(szName);
                return true;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Writes one setting through the service; a null service means nothing is saved and no
        /// message is shown. Exceptions are reported to ServiceMgr and the trace log, not rethrown,
        /// so callers cannot tell success from failure.
        /// </summary>
        private void SaveSetting(SettingType type, Object value)
        {
            try
            {
                ILCWcf svc = WcfController.SharedInstance.GetServiceInterface();
                if (svc == null)
                {
                    return;
                }
                svc.SetSettingValue(type, value);
            }
            catch (Exception e)
            {
                ServiceMgr.SharedInstance.OnCallSvcError(e);
                Trace.WriteLine("MelraNix SettingsPage SaveSetting get an exception-->" + e.Message + "-->" + e.StackTrace);
            }
        }

        /// <summary>
        /// Reads the toggles, then the paths, in a fixed order inside one try, so an exception at
        /// any step leaves the later controls with whatever they showed before.
        /// </summary>
        public void UpdateMajorUI()
        {
            try
            {
                ILCWcf svc = WcfController.SharedInstance.GetServiceInterface();
                if (svc == null)
                {
                    return;
                }
                // Direct bool casts, unlike the "as string" reads below; a null or non-bool result
                // throws and lands in the catch.
                this.tglClipboardTransfer.IsChecked = (bool)svc.GetSettingValue(SettingType.ClipboardTransferNotificationEnabled);
                this.tglDataTransfer.IsChecked = (bool)svc.GetSettingValue(SettingType.FileTransferNotificationEnabled);
                // An empty or missing path falls back to the matching special folder plus a fixed
                // subfolder name; the fallback is only displayed and is not saved here.
                string tmp = svc.GetSettingValue(SettingType.PhotoDownloadPath) as string;
                if (string.IsNullOrEmpty(tmp))
                {
                    tmp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "InfoBoardCONNECT");
                }
                tbPhotoDLPath.Text = tmp;
                tmp = svc.GetSettingValue(SettingType.VideoDownloadPath) as string;
                if (string.IsNullOrEmpty(tmp))
                {
                    tmp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), "InfoBoardCONNECT");
                }
                tbVideoDLPath.Text = tmp;
                tmp = svc.GetSettingValue(SettingType.MusicDownloadPath) as string;
                if (string.IsNullOrEmpty(tmp))
                {
                    tmp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "InfoBoardCONNECT");
                }
                tbMusicDLPath.Text = tmp;
                tmp = svc.GetSettingValue(SettingType.DocDownloadPath) as string;
                if (string.IsNullOrEmpty(tmp))
                {
                    // The Personal special folder is the user's Documents folder.
                    tmp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "InfoBoardCONNECT");
                }
                tbDocDLPath.Text = tmp;
            }
            catch (Exception e)
            {
                // Same error handling as SaveSetting: report to ServiceMgr, trace, and leave the
                // page as it is.
                ServiceMgr.SharedInstance.OnCallSvcError(e);
                Trace.WriteLine("MelraNix SettingsPage UpdateMajorUI get an exception-->" + e.Message + "-->" + e.StackTrace);
            }

        }
    }
}
