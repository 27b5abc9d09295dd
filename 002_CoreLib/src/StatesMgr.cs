/*
 * Keeps app-wide UI state in one instance reached through TheOnly. This covers the current page
 * and app bar, the task, view and source types, the search query, the share scenario, and saved
 * page and playback state. It also wraps frame navigation and sends the current page home. It can
 * hold or release a request that keeps the display on, counting active requests so that each
 * release matches an activation.
 */
using System;
using System.Collections.Generic;

using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Media.Animation;

using Windows.System.Display;
using Windows.System.Threading;
using CoreLib.Common;

namespace CoreLib
{
    public class StatesMgr
    {
        /// <summary>
        /// Created once with the type. The constructor is protected, so only this class and its
        /// subclasses can make another instance.
        /// </summary>
        private static readonly StatesMgr _theOneandOnly = new StatesMgr();

        private Page _curPage;
        private MediaLibraryDef.eTaskType curtaskType;
        public MediaLibraryDef.eTaskType CurTaskType
        {
            get { return curtaskType; }

            set { curtaskType = value; }
        }

        private MediaLibraryDef.Source_Type curSourceType = MediaLibraryDef.Source_Type.Dlna_Media;
        public MediaLibraryDef.Source_Type CurSourceType
        {

            get { return curSourceType; }
            // Each change records the value being replaced in PrevSourceType, unless that value is
            // NoType. Example: changing Dlna_Media to NAS leaves PrevSourceType at Dlna_Media, and
            // setting the same value again makes both equal.
            set
            {
                if (curSourceType != MediaLibraryDef.Source_Type.NoType)
                {
                    PrevSourceType = curSourceType;
                }

                curSourceType = value;
            }
        }


        /// <summary>
        /// Stays NoType until the source type is first changed.
        /// </summary>
        public MediaLibraryDef.Source_Type PrevSourceType = MediaLibraryDef.Source_Type.NoType;

        protected MediaLibraryDef.eViewType curViewType = MediaLibraryDef.eViewType.TYPE_GROUPBYDATE_VIEW;

        public MediaLibraryDef.eViewType CurViewType
        {
            get { return curViewType; }

            set { curViewType = value; }
        }

        private DisplayRequest g_DisplayRequest;
        /// <summary>
        /// Number of RequestActive calls not yet released; TLK_Active keeps it at 0 or 1.
        /// </summary>
        private int drCount;
        private string _QueryString = "";

        private MediaLibraryDef.eShareScenerio _CurShareScenerioStatus = MediaLibraryDef.eShareScenerio.Share_None;
        public Dictionary<string, MediaLibraryDef.eViewType> LibraryViewHistory = new Dictionary<string, MediaLibraryDef.eViewType>();
        public static bool SkipPairing = false;
        public static bool UILaunchByOpenSearch = false;
        public static bool PrepareForDownLoad = false;
        public bool WOLStateIsEnable { get; set; }

        public MediaPlaybackStateInformation MediaPlaybackStateSaved;
        public Dictionary<string, Dictionary<string, object>> pageStateSaved = new Dictionary<string, Dictionary<string, object>>();

        #region properties

        protected StatesMgr()
        {
        }

        public static StatesMgr TheOnly
        {
            get
            {
                return _theOneandOnly;
            }
        }

        /// <summary>
        /// Null when no current page is set.
        /// </summary>
        public Frame CurFrame
        {
            get
            {
                if (CurPage != null)
                    return CurPage.Frame;

                return null;
            }
        }

        public Page CurPage
        {
            get
            {
                return _curPage;
            }
            set
            {
                _curPage = value;
            }
        }

        #endregion // end of properties.
        #region Navigation function.

        /// <summary>
        /// Navigates the frame that hosts parentPage and returns that frame's result, so parentPage
        /// must be hosted in a frame.
        /// </summary>
        public bool Navigate<T>(T parentPage, Type sourcePageType) where T : Page
        {
            return parentPage.Frame.Navigate(sourcePageType);
        }

        public bool Navigate<T>(T parentPage, Type sourcePageType, object parameter) where T : Page
        {
            return parentPage.Frame.Navigate(sourcePageType, parameter);
        }

        public bool FrameNavigate<T>(T frame, Type sourcePageType, object parameter) where T : Frame
        {
            return frame.Navigate(sourcePageType, parameter);
        }


        /// <summary>
        /// The stored text is whatever Utils.GetDestStr returns for the assigned value, so a read
        /// can differ from what was set.
        /// </summary>
        public String QueryString
        {
            //add GetDestStr for Bug 487 fixed
            get { return this._QueryString; }
            set { this._QueryString = Utils.GetDestStr(value); }
        }

        public MediaLibraryDef.eShareScenerio CurShareScenerioStatus
        {
            get { return _CurShareScenerioStatus; }
            set { _CurShareScenerioStatus = value; }
        }
        /// <summary>
        /// CurPage must be a LayoutAwarePage, because it is cast to one before GoHome is called
        /// with null arguments. With no current page nothing happens.
        /// </summary>
        public void QuitAirgetPage()
        {
            if (TheOnly.CurPage != null)
            {
                ((LayoutAwarePage)TheOnly.CurPage).GoHome(null, null);
            }
        }
        /// <summary>
        /// Sends the current page home in the same way as QuitAirgetPage.
        /// </summary>
        public void BacktoHubPage(bool ispremiumAccount)
        {
            if (TheOnly.CurPage != null)
            {
                ((LayoutAwarePage)TheOnly.CurPage).GoHome(null, null);
            }
        }

        #endregion


        private AppBar _curAppBar = null;
        public AppBar CurAppBar
        {
            get { return _curAppBar; }
            set { _curAppBar = value; }
        }

        /*
        3. Keep
            display on when there are tranfer task is in running state

        2. Keep
												display on when app is in playing state
        */

        #region Public functions.

        public void TLK_Active()
        {
            // Keeps the display on. The DisplayRequest is made on first use and activated only
            // while drCount is 0, so repeated calls hold at most one active request. Exceptions
            // are logged, not thrown.
            EventLogger.FunctionLog("PlayqueueMgr", "TLK_Active", true);

            try
            {
                if (g_DisplayRequest == null)
                {
                    g_DisplayRequest = new DisplayRequest();
                }

                if (g_DisplayRequest != null)
                {
                    if (drCount > 0)
                        return;

                    g_DisplayRequest.RequestActive();
                    drCount++;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log("PlayqueueMgr class TLK_Active function got an exception = " + ex.Message);
            }

            EventLogger.FunctionLog("PlayqueueMgr", "TLK_Active", false);
        }

        public void TLk_Release()
        {
            // The early return keeps the display on while the window is visible and either a
            // transfer is queued or a non-music queue is playing. In every other case the request
            // is released.
            EventLogger.FunctionLog("PlayqueueMgr", "TLk_Release", true);

            try
            {
                // Check if transfer task is in running state or not
                if ((TransferMgr.TheOnly.TransferQueue != null && TransferMgr.TheOnly.TransferQueue.Count > 0) ||				// Checking if there is transaction task inthe app 
                    (PlayqueueMgr.NowPlayQueue.CurPlayQueueType != MediaLibraryDef.ePlayQueueType.Music_Queue && PlayqueueMgr.NowPlayQueue.CurPlaybackStatus == PlaybackStatus.PLAYING))	// or playing state of media
                {
                    // Check if the foreground activity is alive or not
                    if (Windows.UI.Xaml.Window.Current.CoreWindow.Visible)                            
                        return; // the app is in foreground
                }
                // Releases once for each counted activation, which is at most one given
                // TLK_Active, then drops the request so the next TLK_Active creates a new one.
                if (g_DisplayRequest != null)
                {
                    while (drCount > 0)
                    {
                        g_DisplayRequest.RequestRelease();
                        drCount--;
                    }
                    g_DisplayRequest = null;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log("PlayqueueMgr class TLk_Release function got an exception = " + ex.Message);
            }

            EventLogger.FunctionLog("PlayqueueMgr", "TLk_Release", false);
        }

        #endregion
    }
}
