/*
 * Connects the app to the system media transport controls of the current view through one shared
 * instance. Setup must run first: it turns the controls on, subscribes to button and property
 * events, enables the buttons and sets the status to Closed. Button presses are filtered by window
 * visibility and play-queue state, raised to TransportControlButtonPressed subscribers, then
 * passed to the matching PlaybackMgr handler. Sound-level changes go to PlaybackMgr in the same
 * way. The remaining members mirror player state into the controls: playback status from
 * MediaElement states, button enablement, and the title, artist and thumbnail the system shows.
 */
using System;
using CoreLib.Common;
using Windows.Media;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.Foundation;

namespace CoreLib.ControlManager
{
    public class TransportControlMgr
    {
        public static TransportControlMgr SharedInstance
        {
            get { return sharedInstance; }
        }

        #region Private
        /// <summary>
        /// Created the first time the class is used; the private constructor keeps it the only
        /// instance.
        /// </summary>
        private static TransportControlMgr sharedInstance = new TransportControlMgr();
        private TransportControlMgr() { }

        /// <summary>
        /// Filled on the first access to transportControls and kept afterwards. The instance
        /// therefore stays bound to the view that was current at that first access.
        /// </summary>
        private SystemMediaTransportControls _transportControls = null;

        #endregion

        /// <summary>
        /// return current windows SystemMediaTransportControls
        /// </summary>
        public SystemMediaTransportControls transportControls
        {
            get
            {
                if (null == _transportControls)
                {
                    _transportControls = SystemMediaTransportControls.GetForCurrentView();
                }
                return _transportControls;
            }
        }

        /// <summary>
        /// setup the SystemMediaTransportControls
        /// </summary>
        public void Setup()
        {
            // Each call adds both handlers again, so calling Setup twice makes every press and
            // property change run the handlers twice.
            this.MainSwichStatus = true;
            this.transportControls.ButtonPressed += transportControls_ButtonPressed;
            this.transportControls.PropertyChanged += transportControls_PropertyChanged;
            EDisableTransportBtns(true);
            this.transportControls.PlaybackStatus = MediaPlaybackStatus.Closed;
        }

        /// <summary>
        /// Enable / disable TransportControlBtns
        /// </summary>
        /// <param name="enable">enable : true; diable : false</param>
        void EDisableTransportBtns(bool enable = true)
        {
            this.transportControls.IsPlayEnabled = true;
            this.transportControls.IsPauseEnabled = true;
            this.transportControls.IsStopEnabled = true;
            this.transportControls.IsNextEnabled = true;
            this.transportControls.IsPreviousEnabled = true;
        }

        #region transport control event declaration
        public event TypedEventHandler<SystemMediaTransportControls, SystemMediaTransportControlsPropertyChangedEventArgs> TransportControlPropertyChanged;
        //propertychanged
        private void transportControls_PropertyChanged(SystemMediaTransportControls sender, SystemMediaTransportControlsPropertyChangedEventArgs args)
        {
            // Subscribers see every property change before the sound-level handling below runs.
            if (null != TransportControlPropertyChanged)
            {
                TransportControlPropertyChanged(sender, args);
            }
            //handle sound level changed event
            switch (args.Property)
            {
                case SystemMediaTransportControlsProperty.SoundLevel:
                    PlaybackMgr.MediaControl_SoundLevelChanged(null, null);
                    break;
            }
        }
        //real transport Control button press event
        public event TypedEventHandler<SystemMediaTransportControls, SystemMediaTransportControlsButtonPressedEventArgs> TransportControlButtonPressed;
        /// <summary>
        /// The visibility filter runs first, so a blocked press reaches neither
        /// TransportControlButtonPressed subscribers nor PlaybackMgr. Buttons other than Play,
        /// Pause, Stop, Next and Previous are raised to subscribers but otherwise ignored.
        /// </summary>
        private async void transportControls_ButtonPressed(SystemMediaTransportControls sender, SystemMediaTransportControlsButtonPressedEventArgs args)
        {
            if (shouldDisableMCButtons())
            {
                return;
            }

            if (null != TransportControlButtonPressed)
            {
                TransportControlButtonPressed(sender, args);
            }
            switch (args.Button)
            {
                case SystemMediaTransportControlsButton.Play:
                    PlaybackMgr.MediaControl_PlayPressed(null, null);
                    break;
                case SystemMediaTransportControlsButton.Pause:
                    PlaybackMgr.MediaControl_PausePressed(null, null);
                    break;
                case SystemMediaTransportControlsButton.Stop:
                    PlaybackMgr.MediaControl_StopPressed(null, null);
                    break;
                case SystemMediaTransportControlsButton.Next:
                    PlaybackMgr.MediaControl_NextTrackPressed(null, null);
                    break;
                case SystemMediaTransportControlsButton.Previous:
                    PlaybackMgr.MediaControl_PreviousTrackPressed(null, null);
                    break;
                default:
                    break;
            }

        }
        #endregion

        /// <summary>
        /// update play state
        /// </summary>
        #region UpdatePlayState
        public MediaPlaybackStatus PlaybackStatus
        {
            // Reads and writes go straight to the system controls, with no local copy.
            get { return this.transportControls.PlaybackStatus; }
            set { this.transportControls.PlaybackStatus = value; }
        }

        /// <summary>
        /// Maps to IsEnabled of the system controls; Setup sets it to true.
        /// </summary>
        public bool MainSwichStatus
        {
            get { return this.transportControls.IsEnabled; }
            set { this.transportControls.IsEnabled = value; }
        }

        public bool IsNextEnabled
        {
            get { return this.transportControls.IsNextEnabled; }
            set { this.transportControls.IsNextEnabled = value; }
        }

        public bool IsPreviousEnabled
        {
            get { return this.transportControls.IsPreviousEnabled; }
            set { this.transportControls.IsPreviousEnabled = value; }
        }

        /// <summary>
        /// Returns false, allowing presses, whenever the window is visible. When the window is
        /// hidden: an empty play queue blocks presses; a queue with items blocks them when
        /// ShouldDoDmcPlayback is true and allows them when it is false.
        /// </summary>
        private bool shouldDisableMCButtons()
        {
            if (false == IsCurrentWindowVisible)
            {
                //playqueue is not empty and should not do dmc playback
                if (PlayqueueMgr.MusicQueue.CurPlayQueue.Count > 0)
                {
                    if (PlayqueueMgr.ShouldDoDmcPlayback)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts true, so presses are allowed until a caller reports the window as hidden.
        /// </summary>
        private bool isCurrentWindowVisible = true;

        /// <summary>
        /// CurrentPlayWindowVisible
        /// </summary>
        public bool IsCurrentWindowVisible
        {
            get { return this.isCurrentWindowVisible; }
            set { this.isCurrentWindowVisible = value; }
        }

        public void UpdateTransportControlState(MediaElementState state)
        {
            switch (state)
            {
                case MediaElementState.Closed:
                    //when media stop, need put this at first,
                    //so that when play next song the Play btn display correct.
                    this.PlaybackStatus = MediaPlaybackStatus.Closed;
                    break;
                case MediaElementState.Playing:
                    this.PlaybackStatus = MediaPlaybackStatus.Playing;
                    break;
                case MediaElementState.Paused:
                    this.PlaybackStatus = MediaPlaybackStatus.Paused;
                    break;
                case MediaElementState.Stopped:
                    this.PlaybackStatus = MediaPlaybackStatus.Stopped;
                    break;
                // Opening and Buffering leave the last status in place, so the controls keep
                // showing the previous state while the next item loads.
                case MediaElementState.Opening:
                case MediaElementState.Buffering:
                default:
                    break;
            }
        }
        #endregion

        #region UpdateMusicDisplayInfo
        /// <summary>
        /// Switches the display to music mode with the given title and artist and a thumbnail read
        /// from the URI, then commits with Update. If any step throws, for example CreateFromUri
        /// given a null URI, the display is cleared and committed empty and the error is logged.
        /// </summary>
        public void SetMusicDisplayInfo(string name, string artist, Uri uri)
        {
            try
            {
                this.transportControls.DisplayUpdater.Type = MediaPlaybackType.Music;
                this.transportControls.DisplayUpdater.MusicProperties.Artist = artist;
                this.transportControls.DisplayUpdater.MusicProperties.Title = name;
                this.transportControls.DisplayUpdater.Thumbnail = RandomAccessStreamReference.CreateFromUri(uri);
                this.transportControls.DisplayUpdater.Update();
            }
            catch (Exception ex)
            {
                this.transportControls.DisplayUpdater.ClearAll();
                this.transportControls.DisplayUpdater.Update();
                EventLogger.Log("TransportControlMgr class SetMusicDisplayInfo function got an exception" + ex);
            }
        }

        /// <summary>
        /// Follows the same steps and failure handling as the URI overload, with the thumbnail
        /// built from the given stream.
        /// </summary>
        public void SetMusicDisplayInfo(string name, string artist, IRandomAccessStream stream)
        {
            try
            {
                this.transportControls.DisplayUpdater.Type = MediaPlaybackType.Music;
                this.transportControls.DisplayUpdater.MusicProperties.Artist = artist;
                this.transportControls.DisplayUpdater.MusicProperties.Title = name;
                this.transportControls.DisplayUpdater.Thumbnail = RandomAccessStreamReference.CreateFromStream(stream);
                this.transportControls.DisplayUpdater.Update();
            }
            catch (Exception ex)
            {
                this.transportControls.DisplayUpdater.ClearAll();
                this.transportControls.DisplayUpdater.Update();
                EventLogger.Log("TransportControlMgr class SetMusicDisplayInfo function got an exception" + ex);
            }
        }

        /// <summary>
        /// Switches the display to video mode with an empty title and subtitle and the thumbnail at
        /// Constant._baseUri. Failures are handled as in SetMusicDisplayInfo.
        /// </summary>
        public void SetCommonDisplayInfo()
        {
            try
            {
                this.transportControls.DisplayUpdater.Type = MediaPlaybackType.Video;
                this.transportControls.DisplayUpdater.VideoProperties.Title = string.Empty;
                this.transportControls.DisplayUpdater.VideoProperties.Subtitle = string.Empty;
                this.transportControls.DisplayUpdater.Thumbnail = RandomAccessStreamReference.CreateFromUri(Constant._baseUri);
                this.transportControls.DisplayUpdater.Update();
            }
            catch (Exception ex)
            {
                this.transportControls.DisplayUpdater.ClearAll();
                this.transportControls.DisplayUpdater.Update();
                EventLogger.Log("TransportControlMgr class SetCommonDisplayInfo function got an exception" + ex);
            }
        }
        #endregion
    }
}
