/*
 * Keeps one shared instance that holds the video effect mode and derives the matching image effect
 * mode from it. The mode is read from SettingConfigure.SettingConf.ResolutionPlusMode when the
 * instance is created, and each change through the setter is written back there.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace CoreLib
{
    public class ResolutionPlus
    {
        /// <summary>
        /// Created when the type is first used, so the settings read for videoEffectMode happens at
        /// that moment.
        /// </summary>
        private static ResolutionPlus sharedInstance = new ResolutionPlus();

        public static ResolutionPlus SharedInstance
        {
            get
            {
                return sharedInstance;
            }
        }

        /// <summary>
        /// Read only once; later changes made directly to the setting, bypassing VideoEffectMode,
        /// are not seen here.
        /// </summary>
        private eumVideoEffectMode videoEffectMode = SettingConfigure.SettingConf.ResolutionPlusMode;

        public eumImgEffectMode ImgEffectMode
        {
            get
            {
                // Reads the shared instance, not this, so every instance reports the shared mode.
                // Example: Demo maps to Demo, and any value not listed maps to Normal.
                switch (ResolutionPlus.SharedInstance.VideoEffectMode)
                {
                    case eumVideoEffectMode.off:
                        return eumImgEffectMode.off;
                    case eumVideoEffectMode.Demo:
                        return eumImgEffectMode.Demo;
                    case eumVideoEffectMode.Normal:
                        return eumImgEffectMode.Normal;
                    default:
                        return eumImgEffectMode.Normal;
                }
            }
        }

        public eumVideoEffectMode VideoEffectMode
        {
            get
            {
                return this.videoEffectMode;
            }
            set
            {
                this.videoEffectMode = value;
                // Saving to the setting keeps the field and the stored configuration in step, so
                // the mode survives the next start.
                SettingConfigure.SettingConf.ResolutionPlusMode = value;
            }
        }

        public void ChangeBackPreviousImage()
        {
        }

        public void ClearLastImageStream()
        {
        }

        IRandomAccessStream previousFileStream = null;

        public static Task<ImageSource> CreateSourceUseImgEffect(IRandomAccessStream fileStream, BitmapRotation br = BitmapRotation.None)
        {
            return null;
        }

        public static Task<ImageSource> ReCreateSourceUseImgEffect(IRandomAccessStream fileStream = null, BitmapRotation br = BitmapRotation.None, bool reCreate = true)
        {
            return null;
        }

        public void ApplyNewImgEffectSetting()
        {
            return;
        }

        /// <summary>
        /// 再生
        /// </summary>
        /// <param name="vaME"></param>
        public static async Task ApplyVideoEffectToMediaElement(MediaElement vaME)
        {
            return;
        }

        private async Task<bool> IsDRMFile()
        {
            return true;
        }

    }
}
