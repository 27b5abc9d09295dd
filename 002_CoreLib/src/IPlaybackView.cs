/*
 * Defines the status values a player reports and the callbacks a playback screen implements so a
 * manager can drive it. These cover updating status, the progress bar, the timeline, lyrics and
 * app bar icons, and reacting to MediaElement state and buffering changes. They also cover
 * handling image-open errors and selecting or removing items.
 */
using Windows.UI.Xaml.Media;

namespace CoreLib
{
    /// <summary>
    /// Values run from 1 to 9, so default(PlaybackStatus) is 0, which matches no member; code
    /// reading an unset status sees an unnamed value.
    /// </summary>
    public enum PlaybackStatus
    {
        STOPPED = 1,
        TRASPORTING = 2,
        PLAYING = 3,
        PAUSE = 4,
        FASTWARD = 5,
        BACKWARD = 6,
        OPENED = 7,
        ERRORHAPPEND = 8,
        UNKNOWN = 9
    }
    public interface IPlaybackView
    {
        void ResetMusicLyric();
        void UpdateProgressBarStatus(bool isEnabled);
        void InitProgressBar();
        void InitDmcTimeline();
        void DoPeriodicWork(bool bNext = true);
        void Play();
        void ShowHideItemForDispatcher(bool bShow, bool isShowBottom = true);
        void UpdateMediaStatus(PlaybackStatus status, bool showMsg = true);
        void ExitPlaybackView();
        void BufferingProgressChanged(double value);
        bool CanPlayPause();
        void PlaybackStateChanged(MediaElementState state);
        void ResetPlaybackElement();
        void ClearSelectItems();
        void SelectAll();
        void RemoveSelectItems();
        bool IsShowEditButton();
        void UpdateView();
        void UpdatePlayPause();
        void UpdateAppbarIcons();
        void EDisableTimelineSlider(bool beDisable = true);
        bool IsLoadingCurrentImage();
        void UpdatePlayButtonCheckState(bool isChecked);
        void ShowLyric();
        void OpenImageErrored(object sender);
    }
    
}
