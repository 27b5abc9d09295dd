/*
 * Produces preview images for transferred files and manages the temporary files used to make them.
 * The main path runs through GetFileThumbnail: it normalises the path and repeatedly asks
 * GetStorageFileThumbnail for a Windows Storage thumbnail. That method writes the thumbnail bytes
 * to a uniquely named .png under LocalApplicationData\temp\InfoBoard and loads a BitmapImage from
 * that file. DeleteTempThumbnails later empties the folder. Separate helpers scale pictures
 * through GDI+, grab a video frame with MediaPlayer, and return packaged default icons by content
 * type. Most failures return null instead of throwing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Interop;
using System.Windows.Media;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;

namespace Notification
{
    public class Util
    {
        /// <summary>
        /// 256 pixels is both the target width for GDI+ scaling and the size requested from the
        /// Windows Storage thumbnail API.
        /// </summary>
        public const int ThumbnailSize = 256;

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);
        public static readonly string[] VideoExts = new string[] { ".3gp", ".mp4", ".mov" };
        public static readonly string[] PhotoExts = new string[] { ".jpg", ".jpeg", ".gif", ".png", ".bmp" };
        /// <summary>
        /// Null or empty input gives "". Otherwise each doubled separator becomes one in a single
        /// pass, so C:\dir\\a.jpg becomes C:\dir\a.jpg, and three separators in a row collapse to
        /// two.
        /// </summary>
        public static string CheckPath(string szPath)
        {
            if (string.IsNullOrEmpty(szPath))
            {
                return "";
            }
            else
            {
                string HsCmpStr = Path.DirectorySeparatorChar.ToString();
                return szPath.Replace(HsCmpStr + HsCmpStr, HsCmpStr);
            }
        }

        public static async Task<ImageSource> GetFileThumbnail(string szPath,LCService.Wcf.Contract.TransferItemContentType type)
        {
            szPath = CheckPath(szPath);
            // A missing file returns null at once, without trying the thumbnail API.
            if (string.IsNullOrEmpty(szPath) || !File.Exists(szPath))
            {
                return null;
            }
            // One call before the loop plus at most five in it, with a 10 ms delay after each
            // retry, for up to six attempts. The loop stops as soon as a non-null thumbnail comes
            // back.
            var tryTimes = 5;
            var source= await GetStorageFileThumbnail(szPath);
            while (source == null)
            {
                source = await GetStorageFileThumbnail(szPath);
                await Task.Delay(10);
                if (--tryTimes < 1)
                {
                    break;
                }
            }
            return source;
        }

        public static ImageSource GetPicThumbnail(string szPath)
        {
            System.Drawing.Image img = null;
            System.Drawing.Bitmap m_btm = null;
            IntPtr hBitmap = IntPtr.Zero;
            try
            {
                img = System.Drawing.Image.FromFile(szPath);
                int iWidth = ThumbnailSize;
                // The height keeps the aspect ratio by integer arithmetic, so a 1024x768 image
                // scales to 256x192.
                int iHeight = iWidth * img.Height / img.Width;

                // Images narrower than 256 pixels keep their original size and are never enlarged.
                if (img.Width < ThumbnailSize)
                {
                    iWidth = img.Width;
                    iHeight = img.Height;
                }
                m_btm = new System.Drawing.Bitmap(img, iWidth, iHeight);
                // GetHbitmap creates a GDI handle that the managed Bitmap does not own; the
                // finally block frees it with DeleteObject.
                hBitmap = m_btm.GetHbitmap();

                var bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
           IntPtr.Zero,
          System.Windows.Int32Rect.Empty,
          System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                // Freezing makes the source read-only and usable from other threads before it is
                // copied into a WriteableBitmap.
                bitmapSource.Freeze();
                var rtv = new System.Windows.Media.Imaging.WriteableBitmap(bitmapSource);
                img.Dispose();
                m_btm.Dispose();
                return rtv;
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
                if (m_btm != null)
                {
                    m_btm.Dispose();
                }
                if (img != null)
                {
                    img.Dispose();
                }
            }
            // Reached only when loading or scaling threw, for example on an unreadable or
            // non-image file.
            return null;
        }

        public static System.Windows.Media.Imaging.BitmapFrame GetVideoThumbnail(string strFilePath)
        {
            MediaPlayer media = new MediaPlayer();
            media.Volume = 0;
            media.ScrubbingEnabled = true;
            // With the volume at 0 and scrubbing enabled, seeking while paused still shows a frame
            // to render.
            media.Open(new Uri(strFilePath));
            media.Pause();
            media.Position = TimeSpan.FromSeconds(1);
            // Blocks the calling thread for one second so the player can open the file and reach
            // the one-second position before the frame is drawn.
            System.Threading.Thread.Sleep(1000);
            //获取视频缩略图
            System.Windows.Media.Imaging.RenderTargetBitmap renderBitmap = new System.Windows.Media.Imaging.RenderTargetBitmap(
                       (int)120,
                        (int)90,
               96,
              96,
         System.Windows.Media.PixelFormats.Pbgra32
              );
            DrawingVisual dVisual = new DrawingVisual();
            using (DrawingContext dc = dVisual.RenderOpen())
            {
                dc.DrawVideo(media, new System.Windows.Rect(0, 0, 120, 90));
            }
            // Draws the current video frame into a 120x90 bitmap at 96 DPI.
            renderBitmap.Render(dVisual);

            //获取视频时长
            var videoTotalLen = media.NaturalDuration;
            if (videoTotalLen.HasTimeSpan)
            {
                var timeSpan = videoTotalLen.TimeSpan;
                var totalSeconds = timeSpan.TotalSeconds;
            }

            //关闭流
            var btmFrame = System.Windows.Media.Imaging.BitmapFrame.Create(renderBitmap).GetCurrentValueAsFrozen() as System.Windows.Media.Imaging.BitmapFrame;
            System.Windows.Media.Imaging.JpegBitmapEncoder encoder1 = new System.Windows.Media.Imaging.JpegBitmapEncoder();
            encoder1.Frames.Add(btmFrame);
            media.Close();
            return btmFrame;
        }

        public static byte[] BufferToBytes(Windows.Storage.Streams.IBuffer buf)
        {
            using (DataReader dataReader = DataReader.FromBuffer(buf))
            {
                // The array length is the buffer's Capacity, and all of it is read into the array.
                var bytes = new byte[buf.Capacity];
                dataReader.ReadBytes(bytes);
                return bytes;
            }
        }

        public static string CreateImageFilePath(string folder)
        {
            // The name is a timestamp down to seven fractional-second digits. If a file with that
            // name already exists, the loop builds new names until it finds one that does not.
            var name = DateTime.Now.ToString("yyyyMMddHHmmssfffffff") + ".png";
            var szPath = System.IO.Path.Combine(folder, name);
            while (System.IO.File.Exists(szPath))
            {
                name = DateTime.Now.ToString("yyyyMMddHHmmssfffffff") + ".png";
                szPath = System.IO.Path.Combine(folder, name);
            }
            return szPath;
        }

        public static async Task<ImageSource> GetStorageFileThumbnail(string szFilePath)
        {
            try
            {
                var thumbnailPath = "";
                var file = await StorageFile.GetFileFromPathAsync(szFilePath);
                using (StorageItemThumbnail thumbnail =
                    await file.GetThumbnailAsync(
                    ThumbnailMode.SingleItem,
                    ThumbnailSize,
                    ThumbnailOptions.ResizeThumbnail))
                {
                    using (var dataReader = new DataReader(thumbnail))
                    {
                        // Loads the whole thumbnail stream, whose length is thumbnail.Size, before
                        // reading it as one buffer.
                        var loadedSize = await dataReader.LoadAsync((uint)thumbnail.Size);
                        var buffer = dataReader.ReadBuffer(loadedSize);
                        var bytes = BufferToBytes(buffer);
                        var TempLocalFloder = await StorageFolder.GetFolderFromPathAsync(
                                                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
                        // OpenIfExists reuses the nested temp\InfoBoard folder when it already
                        // exists and creates it otherwise.
                        var tempThumbnailFolder = await TempLocalFloder.CreateFolderAsync(@"temp\InfoBoard", CreationCollisionOption.OpenIfExists);

                        thumbnailPath = CreateImageFilePath(tempThumbnailFolder.Path);
                        using (var fs = File.Create(thumbnailPath))
                        {
                            fs.Write(bytes, 0, bytes.Length);
                        }
                        bytes = null;
                    }
                }
                // The BitmapImage reads from the temp file just written. Any exception along the
                // way gives null, which GetFileThumbnail treats as a reason to retry.
                return new System.Windows.Media.Imaging.BitmapImage(new Uri(thumbnailPath));
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static void DeleteTempThumbnails()
        {
            var path= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"temp\InfoBoard");
            if (Directory.Exists(path))
            {
                foreach (var item in Directory.GetFiles(path))
                {
                    // Each deletion is attempted on its own, so a file that cannot be deleted does
                    // not stop the rest from being removed.
                    try
                    {
                        File.Delete(item);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public static ImageSource GetDefaultThumbnail(LCService.Wcf.Contract.TransferItemContentType type)
        {
            if (type == LCService.Wcf.Contract.TransferItemContentType.Type_Video)
            {
                // Pack URIs are built from the executing assembly's name, so the images must be
                // embedded resources of that assembly.
                return new System.Windows.Media.Imaging.BitmapImage(new Uri(string.Format("pack://application:,,,/{0};component/Resource/Image/default__video_thumb.png", System.Reflection.Assembly.GetExecutingAssembly().GetName().Name)));
            }
            else if (type == LCService.Wcf.Contract.TransferItemContentType.Type_Photo)
            {
                return new System.Windows.Media.Imaging.BitmapImage(new Uri(string.Format("pack://application:,,,/{0};component/Resource/Image/default_photo_thumb.png", System.Reflection.Assembly.GetExecutingAssembly().GetName().Name)));
            }
            else if (type == LCService.Wcf.Contract.TransferItemContentType.Type_Music)
            {
                return new System.Windows.Media.Imaging.BitmapImage(new Uri(string.Format("pack://application:,,,/{0};component/Resource/Image/default_music_thumb.png", System.Reflection.Assembly.GetExecutingAssembly().GetName().Name)));
            }
            else if (type == LCService.Wcf.Contract.TransferItemContentType.Type_Doc)
            {
                return new System.Windows.Media.Imaging.BitmapImage(new Uri(string.Format("pack://application:,,,/{0};component/Resource/Image/default_doc_thumb.png", System.Reflection.Assembly.GetExecutingAssembly().GetName().Name)));
            }
            // Content types other than video, photo, music and document have no default image.
            return null;
        }
    }
}
