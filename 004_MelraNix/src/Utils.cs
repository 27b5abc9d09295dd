/*
 * Static helpers for a WPF client: visual-tree hit testing, copying properties between objects,
 * byte-size formatting, thumbnails, Windows service start mode, and queries about the last paired
 * mobile device. GetFileThumbnail retries GetStorageFileThumbnail. That method gets a thumbnail
 * from Windows Runtime storage, writes it as a uniquely named file under
 * LocalApplicationData\temp\InfoBoard and loads it back, and DeleteTempThumbnails empties that
 * same folder. UACSelfEvaluation relaunches the executable elevated with a flag and waits for it.
 * The paired-device queries go through WcfController.SharedInstance and return null when no
 * service interface is available.
 */
using LCService.Wcf.Contract;
using Microsoft.Win32;
using Gallaria.DLNAWinRT;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;

namespace MelraNix
{
    public class Utils
    {
        /// <summary>
        /// Target edge length in pixels: the width GetPicThumbnail scales down to and the size
        /// requested from Windows Runtime in GetStorageFileThumbnail.
        /// </summary>
        public const int ThumbnailSize = 256;
        /// <summary>
        /// Name of the Windows service whose start mode SetStartupType reads and changes through
        /// WMI.
        /// </summary>
        public const string ServiceName = "InfoBoardCONNECTService";

        /// <summary>
        /// SetStartupType sends the member name, not its number, to WMI ChangeStartMode, so each
        /// name must stay a start mode that method accepts.
        /// </summary>
        public enum StartupType
        {
            Automatic = 0,
            Disabled = 1,
            Manual = 2,
        }

        /// <summary>
        /// Walks up the visual tree from obj, itself included, and returns true at the first
        /// element that is a thumb, button, scrollbar, menu item, context menu, list box item or
        /// text box; reaching the root passes null and gives false.
        /// </summary>
        public static bool ElementCanBeClick(DependencyObject obj)
        {
            if (obj is Thumb ||
                obj is ButtonBase ||
                obj is ScrollBar ||
                obj is MenuItem ||
                obj is ContextMenu ||
                obj is ListBoxItem ||
                obj is TextBoxBase
            )
            {
                return true;
            }
            else if (obj == null)
            {
                return false;
            }
            else if (!(obj is Visual))
            {
                // Stopping at non-Visual objects means VisualTreeHelper.GetParent is only ever
                // called on a Visual.
                return false;
            }

            return ElementCanBeClick(VisualTreeHelper.GetParent(obj));
        }

        /// <summary>
        /// Tests the element directly under the mouse rather than the argument; nothing under the
        /// cursor, or any exception, yields false.
        /// </summary>
        public static bool IsMouseHitActiveElement(UIElement depend)
        {
            try
            {
                var hover = Mouse.DirectlyOver as DependencyObject;
                return ElementCanBeClick(hover);
            }
            catch (Exception)
            {
            }
            return false;
        }


        public static void NavigateTo(Page page)
        {
            // Relies on MainWindow.MainWnd already being set, since its frame is used directly.
            MainWindow.MainWnd.frame.Navigate(page);
        }

        /// <summary>
        /// Copies each public property of objSrc onto the objDes property with the same name and
        /// exact same type; for example Name:string and Age:int onto a target with Name:string and
        /// Age:long copies only Name. Either object being null does nothing.
        /// </summary>
        public static void CloneSameNamedProperty(object objSrc, object objDes)
        {
            if (objSrc == null || objDes == null)
            {
                return;
            }
            Type typeDes = objDes.GetType();
            foreach (var propertyInfo in objSrc.GetType().GetProperties())
            {
                PropertyInfo propDes = null;
                try
                {
                    // GetProperty also matches on the property type; an ambiguous lookup throws,
                    // is swallowed, and that property is skipped.
                    propDes = typeDes.GetProperty(propertyInfo.Name, propertyInfo.PropertyType);
                }
                catch (Exception)
                {
                }
                if (propDes != null)
                {
                    propDes.SetValue(objDes, propertyInfo.GetValue(objSrc));
                }
            }

        }

        /// <summary>
        /// Collapses doubled directory separators in a single non-overlapping pass: two separators
        /// in a row become one, while three become two, because Replace does not rescan its output.
        /// Null or empty gives an empty string.
        /// </summary>
        public static string CheckPath(string szPath)
        {
            if (string.IsNullOrEmpty(szPath))
            {
                return "";
            }
            string s = System.IO.Path.DirectorySeparatorChar.ToString();
            return szPath.Replace(s + s, s);
        }

        /// <summary>
        /// The path is normalized by CheckPath before being handed to Explorer as its argument.
        /// </summary>
        public static void OpenFolder(string szPath)
        {
            szPath = CheckPath(szPath);
            var psi = new ProcessStartInfo()
            {
                FileName = "explorer.exe",
                Arguments = szPath,
                CreateNoWindow = true
            };
            Process.Start(psi);
        }


        /// <summary>
        /// Chooses the unit by binary thresholds of 1024, 2^20, 2^30 and 2^40 bytes; the N formats
        /// use the current culture's separators.
        /// </summary>
        public static string FormatByteCount(ulong bytes)
        {
            string result = null;
            if (bytes < 1024)
            {
                result = string.Format("{0} B", bytes);
            }
            else if (bytes < 1048576)
            {
                // Integer division truncates before formatting, so 1536 bytes becomes 1 and prints
                // as 1.00 KB.
                bytes /= 1024;
                result = string.Format("{0} " + "KB", bytes.ToString("N"));
            }
            else if (bytes < 1073741824)
            {
                // Megabytes keep one decimal: 1572864 bytes is 1.5 and prints as 1.5 MB.
                var val = ((double)bytes / 1048576.0);
                result = string.Format("{0} " + "MB", val.ToString("N1"));
            }
            else if (bytes < 1099511627776)
            {
                // Gigabytes use two decimals, so 1.5 GiB prints as 1.50 GB.
                var val = ((double)bytes / 1073741824.0);
                result = string.Format("{0} " + "GB", val.ToString("N2"));
            }
            else
            {
                var val = ((double)bytes / 1099511627776.0);
                // Terabytes get two decimals below 10 and one from 10 up: 5 TiB prints 5.00 TB, 20
                // TiB prints 20.0 TB.
                result = string.Format("{0} " + "TB", val.ToString(val < 10 ? "N2" : "N1"));
            }
            return result;
        }


        // 获取文件缩略图
        public static async Task<ImageSource> GetFileThumbnail(string szPath, TransferItemContentType type)
        {
            // An empty path or a missing file returns null before Windows Runtime storage is
            // touched.
            szPath = Utils.CheckPath(szPath);
            if (string.IsNullOrEmpty(szPath) || !System.IO.File.Exists(szPath))
            {
                return null;
            }
            // GetStorageFileThumbnail returns null on any failure, so it is called once and then
            // up to five more times, each retry followed by a 10 ms pause; tryTimes counts 5 down
            // to 0, giving at most six calls before null comes back.
            int tryTimes = 5;
            var ret = await GetStorageFileThumbnail(szPath);
            while (ret == null)
            {
                ret = await GetStorageFileThumbnail(szPath);
                await Task.Delay(10);
                tryTimes--;
                if (tryTimes < 1)
                {
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// Releases the GDI bitmap handle made by Bitmap.GetHbitmap, which disposing the managed
        /// Bitmap does not free.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        //获取图片文件缩略图
        public static ImageSource GetPicThumbnail(string szPath)
        {
            System.Drawing.Image img = null;
            System.Drawing.Bitmap pic = null;
            IntPtr hBitmap = IntPtr.Zero;
            try
            {
                img = System.Drawing.Image.FromFile(szPath);
                // Scales to ThumbnailSize wide while keeping the aspect ratio, so 1024x768 becomes
                // 256x192; images narrower than 256 keep their own size, so 100x50 stays 100x50.
                int width = ThumbnailSize, height = width * img.Height / img.Width;
                if (img.Width < ThumbnailSize)
                {
                    width = img.Width;
                    height = img.Height;
                }
                pic = new System.Drawing.Bitmap(img, width, height);
                // The HBITMAP from GetHbitmap is released in the finally block.
                hBitmap = pic.GetHbitmap();
                BitmapSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                // Freezing lets the source be used from other threads, and the WriteableBitmap is
                // built from it before the HBITMAP is deleted in finally.
                bitmapSource.Freeze();
                WriteableBitmap thumb = new WriteableBitmap(bitmapSource);
                img.Dispose();
                pic.Dispose();
                return thumb;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (hBitmap != IntPtr.Zero)
                {
                    DeleteObject(hBitmap);
                }
                if (pic != null)
                {
                    pic.Dispose();
                }
                if (img != null)
                {
                    img.Dispose();
                }
            }
            // Any failure, such as a file that is not a readable image, ends here with null.
            return null;
        }

        //获取视频缩略图
        public static System.Windows.Media.Imaging.BitmapFrame GetVideoThumbnail(string strFilePath)
        {
            // A muted MediaPlayer with scrubbing enabled shows a frame even while paused, so the
            // paused seek to one second in has something to draw.
            System.Windows.Media.MediaPlayer player = new MediaPlayer
            {
                Volume = 0,
                ScrubbingEnabled = true
            };
            player.Open(new Uri(strFilePath));
            player.Pause();
            player.Position = new TimeSpan(0, 0, 0, 1);
            // Blocks the calling thread for one second while the player opens and seeks.
            System.Threading.Thread.Sleep(1000);
            // Draws the video into a fixed 120x90 bitmap at 96 DPI, so the frame is stretched to
            // that size whatever the video's aspect ratio.
            RenderTargetBitmap bmp = new RenderTargetBitmap(120, 90, 96, 96, PixelFormats.Pbgra32);
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                dc.DrawVideo(player, new Rect(0, 0, 120, 90));
            }
            bmp.Render(dv);
            double duration = 0;
            if (player.NaturalDuration.HasTimeSpan)
                duration = player.NaturalDuration.TimeSpan.TotalSeconds;
            // The frozen frame does not depend on the player, so it stays usable after Close and
            // across threads.
            var bmpFrame = BitmapFrame.Create(bmp).GetCurrentValueAsFrozen() as BitmapFrame;
            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(bmpFrame);
            player.Close();
            return bmpFrame;
        }

        /// <summary>
        /// Copies a Windows Runtime buffer into a new array sized to its Capacity;
        /// DataReader.ReadBytes fills the whole array, so Capacity must not exceed the bytes
        /// actually held.
        /// </summary>
        public static byte[] BufferToBytes(IBuffer buf)
        {
            using (var reader = DataReader.FromBuffer(buf))
            {
                byte[] bytes = new byte[buf.Capacity];
                reader.ReadBytes(bytes);
                return bytes;
            }
        }

        /// <summary>
        /// Names the file after local time down to 100-nanosecond units (yyyyMMddHHmmss plus seven
        /// fraction digits) with a .png ending, regenerating the name while a file of that name
        /// already exists in folder.
        /// </summary>
        public static string CreateImageFilePath(string folder)
        {
            string fileName = DateTime.Now.ToString("yyyyMMddHHmmssfffffff") + ".png";
            string path = System.IO.Path.Combine(folder, fileName);
            // 确保没有检测到同名文件
            while (File.Exists(path))
            {
                fileName = DateTime.Now.ToString("yyyyMMddHHmmssfffffff") + ".png";
                path = System.IO.Path.Combine(folder, fileName);
            }
            return path;
        }
        /// <summary>
        /// Asks Windows Runtime storage for a 256-pixel thumbnail, writes its bytes to a new file
        /// under LocalApplicationData\temp\InfoBoard and returns a BitmapImage loading that file.
        /// Any exception returns null, which GetFileThumbnail treats as a cue to retry.
        /// </summary>
        public static async Task<ImageSource> GetStorageFileThumbnail(string szFilePath)
        {
            try
            {
                string path = "";
                var storage = await StorageFile.GetFileFromPathAsync(szFilePath);
                using (var thumb = await storage.GetThumbnailAsync(ThumbnailMode.SingleItem, ThumbnailSize, ThumbnailOptions.ResizeThumbnail))
                {
                    using (DataReader reader = new DataReader(thumb))
                    {
                        // The thumbnail stream's Size gives the byte count, so the whole stream is
                        // loaded before being copied out.
                        var count = await reader.LoadAsync((uint)thumb.Size);
                        var buf = reader.ReadBuffer(count);

                        var bytes = BufferToBytes(buf);

                        var folder = await StorageFolder.GetFolderFromPathAsync(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
                        // OpenIfExists reuses the folder across calls; DeleteTempThumbnails clears
                        // this same path.
                        var tmpFolder = await folder.CreateFolderAsync(@"temp\InfoBoard",
                            CreationCollisionOption.OpenIfExists);
                        path = Utils.CreateImageFilePath(tmpFolder.Path);
                        using (FileStream fs = File.Create(path))
                        {
                            fs.Write(bytes, 0, bytes.Length);
                        }
                        bytes = null;
                    }
                }
                // The written file stays on disk after returning until DeleteTempThumbnails
                // removes it.
                return new System.Windows.Media.Imaging.BitmapImage(new Uri(path));
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Deletes every file directly inside the thumbnail temp folder; a file that cannot be
        /// deleted, for example one still open, is skipped, and subfolders are left alone.
        /// </summary>
        public static void DeleteTempThumbnails()
        {
            string szThumbtmp = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"temp\InfoBoard");
            if (System.IO.Directory.Exists(szThumbtmp))
            {
                foreach (var file in System.IO.Directory.GetFiles(szThumbtmp))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Maps a content type to a placeholder image in this assembly's Resource/Image/Default
        /// folder through a pack URI; any other type returns null.
        /// </summary>
        public static ImageSource GetDefaultThumbnail(TransferItemContentType type)
        {
            if (type == TransferItemContentType.Type_Video)
            {
                return new BitmapImage(new Uri(String.Format("pack://application:,,,/{0};component/Resource/Image/Default/default__video_thumb.png",
                    Assembly.GetExecutingAssembly().GetName().Name)));
            }
            else if (type == TransferItemContentType.Type_Photo)
            {
                return new BitmapImage(new Uri(String.Format("pack://application:,,,/{0};component/Resource/Image/Default/default_photo_thumb.png",
                    Assembly.GetExecutingAssembly().GetName().Name)));
            }
            else if (type == TransferItemContentType.Type_Music)
            {
                return new BitmapImage(new Uri(String.Format("pack://application:,,,/{0};component/Resource/Image/Default/default_music_thumb.png",
                    Assembly.GetExecutingAssembly().GetName().Name)));
            }
            else if (type == TransferItemContentType.Type_Doc)
            {
                return new BitmapImage(new Uri(String.Format("pack://application:,,,/{0};component/Resource/Image/Default/default_doc_thumb.png",
                    Assembly.GetExecutingAssembly().GetName().Name)));
            }

            return null;
        }

        /// <summary>
        /// Invokes WMI Win32_Service.ChangeStartMode on InfoBoardCONNECTService with the enum name,
        /// after showing the current StartMode in a message box. A ManagementException is written
        /// to the console, and other exceptions reach the caller.
        /// </summary>
        public static void SetStartupType(StartupType startupType)
        {
            var val = startupType.ToString();
            try
            {
                var objectPath = new ManagementPath(string.Format("Win32_Service.Name='{0}'", Utils.ServiceName));
                if (objectPath != null)
                {
                    using (var manageObj = new ManagementObject(objectPath))
                    {
                        MessageBox.Show((string)manageObj.GetPropertyValue("StartMode"));
                        object[] parameters = { val };
                        manageObj.InvokeMethod("ChangeStartMode", parameters);
                    }
                }
            }
            catch (ManagementException e)
            {
                Console.WriteLine("An error occured while trying to searching the WMI method: " + e.ToString());
            }
        }

        /// <summary>
        /// Starts the running executable again with -setservicetype through the shell's runas verb,
        /// which makes Windows prompt for elevation, then blocks until that process exits. If the
        /// prompt is declined, Process.Start throws and the exception reaches the caller.
        /// </summary>
        public static void UACSelfEvaluation()
        {
            var p = new Process();
            p.StartInfo.FileName = Assembly.GetExecutingAssembly().Location;
            p.StartInfo.Arguments = "-setservicetype";
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.Verb = "runas";
            p.Start();
            p.WaitForExit();
        }

        /// <summary>
        /// Returns the last paired device reported by the WCF service, or null when no service
        /// interface exists; exceptions from the call are not caught here.
        /// </summary>
        public static LCService.Wcf.Contract.MobileInfo GetCurrentDevInfo()
        {
            var service = WcfController.SharedInstance.GetServiceInterface();
            if (service == null)
            {
                return null;
            }
            return service.GetLastPairedDeviceInfo();
        }

        /// <summary>
        /// Three-state result: true when the last paired device's OSVersion does not contain
        /// android in any letter case, false when it does, and null when the service or paired
        /// device is missing or any exception occurs, including a null OSVersion.
        /// </summary>
        public static bool? IsPairedWithIOS()
        {
            try
            {
                var service =WcfController.SharedInstance.GetServiceInterface();
                if(service==null)
                {
                    return null;
                }
                var info = service.GetLastPairedDeviceInfo();
                if (info != null)
                {
                    return !info.OSVersion.ToLowerInvariant().Contains("android");
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Follows the IsPairedWithIOS pattern but returns the device's IsSupportCellar flag; null
        /// covers a missing service, no paired device and any exception.
        /// </summary>
        public static bool? IsSupportCellar()
        {
            try
            {
                var service = WcfController.SharedInstance.GetServiceInterface();
                if (service == null)
                {
                    return null;
                }
                var info = service.GetLastPairedDeviceInfo();
                if (info != null)
                {
                    return info.IsSupportCellar;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Searches upward from the parent of obj, not obj itself, for the first element that is an
        /// instance of type or of a subclass. It returns null at the tree root, and also when that
        /// first match is not a FrameworkElement, because the search stops there.
        /// </summary>
        public static FrameworkElement GetAncestor(DependencyObject obj, Type type)
        {
            var parent = VisualTreeHelper.GetParent(obj);
            if (parent == null)
            {
                return null;
            }
            if (type.IsInstanceOfType(parent))
            {
                return parent as FrameworkElement;
            }
            return GetAncestor(parent, type);
        }

        /// <summary>
        /// Reads the whole response body and parses it as JSON into T through CoreLib.JSON; both
        /// streams are disposed before returning.
        /// </summary>
        public static T ParserErrorResponse<T>(HttpWebResponse hwr) where T : class
        {
            T oj = null;
            using (var sm = hwr.GetResponseStream())
            {
                using (var sr = new StreamReader(sm))
                {
                    oj = CoreLib.JSON.parse<T>(sr.ReadToEnd());
                    return oj;
                }
            }
        }

        /// <summary>
        /// Needs ex.InnerException to be a WebException carrying an HttpWebResponse, whose HTTP
        /// status code is reinterpreted as a DataServiceError. Only UpnpError yields a value, the
        /// ErrorCode parsed from the JSON body; every other status, and any other exception shape,
        /// returns 0.
        /// </summary>
        public static ulong GetUpnpErrorCode(Exception ex)
        {
            ulong ret = 0;
            if (ex.InnerException is System.Net.WebException && (ex.InnerException as System.Net.WebException).Response is HttpWebResponse)
            {
                switch ((DataServiceError)((ex.InnerException as System.Net.WebException).Response as HttpWebResponse).StatusCode)
                {
                    case DataServiceError.ConnectionRequired:
                        break;
                    case DataServiceError.UpnpError:
                        ret = (ulong)ParserErrorResponse<UpnpError>((ex.InnerException as System.Net.WebException).Response as HttpWebResponse).ErrorCode;
                        break;
                    case DataServiceError.Unknown:
                        var v = ParserErrorResponse<string>((ex.InnerException as System.Net.WebException).Response as HttpWebResponse);
                        break;
                    default:
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Appends the current time as a Windows file time in 100 ns ticks, so each call yields a
        /// different URI; null gives null.
        /// </summary>
        public static Uri GetUriWithTimestamp(Uri uri)
        {
            if (uri == null)
            {
                return null;
            }
            // A URI with no query gets ?, one with a query but no & gets &, and one already
            // containing & gets #, so ?a=1&b=2 ends as ?a=1&b=2# followed by the time.
            string str = "?";
            if (uri.AbsoluteUri.Contains("?"))
            {
                str = "&";
                if (uri.AbsoluteUri.Contains("&"))
                {
                    str = "#";
                }
            }
            return new Uri(uri.AbsoluteUri + str + DateTime.Now.ToFileTime());
        }
    }
}
