/*
 * Runs the periodic tick for photo slideshows and for music and video playback. Two fixed
 * instances, PhotoTimer and MediaTimer, each own one DispatcherTimer made on first use. Every tick
 * calls DoPeriodicWork on the playback manager that matches the instance owning the timer.
 * Intervals are given in milliseconds.
 */
using System;
using Windows.Media.Playback;
using Windows.Media;
using Windows.UI.Xaml;
using CoreLib;

namespace CoreLib
{
    public class TimelineUpdateMgr
    {
        private static readonly TimelineUpdateMgr _PhotoTimer = new TimelineUpdateMgr();
        private static readonly TimelineUpdateMgr _MediaTimer = new TimelineUpdateMgr();
        protected TimelineUpdateMgr()
        {
        } 
        
        DispatcherTimer continuousPlayTimer;

        public static TimelineUpdateMgr PhotoTimer
        {
            get
            {
                return _PhotoTimer;
            }
        }

        public static TimelineUpdateMgr MediaTimer
        {
            get
            {
                return _MediaTimer;
            }
        }

        /// <summary>
        /// The handler is attached only when the timer is made, so repeated calls change the
        /// interval without adding handlers. Example: 3000 gives a 3-second tick.
        /// </summary>
        public void CreatePeriodicTimer(int periodduration)
        {
            if (continuousPlayTimer == null)
            {
                continuousPlayTimer = new DispatcherTimer();
                continuousPlayTimer.Tick += ContinuousPlayCallBack;
            }

            continuousPlayTimer.Interval = new TimeSpan(0, 0, 0, 0, periodduration);

            continuousPlayTimer.Start();
        }

        /// <summary>
        /// With bForce, a missing timer is made with the photo slideshow interval, whichever
        /// instance this is. Without bForce, only an existing stopped timer is started.
        /// </summary>
        public void RestartPeriodTimer(bool bForce = true)
        {
            if (bForce)
            {
                if (continuousPlayTimer != null)
                    continuousPlayTimer.Start();
                else
                    CreatePeriodicTimer(PhotoPlaybackMgr.TheOnly.slideshowTime);
            }
            else
            {
                if ((continuousPlayTimer != null) && (continuousPlayTimer.IsEnabled == false))
                    continuousPlayTimer.Start();
            }
        }

        /// <summary>
        /// Does nothing before the timer exists. A stopped timer takes the new interval but stays
        /// stopped.
        /// </summary>
        public void UpdatePeriodTimer(int periodduration)
        {
            if (continuousPlayTimer != null)
            {
                continuousPlayTimer.Interval = new TimeSpan(0, 0, 0, 0, periodduration);

                if (continuousPlayTimer.IsEnabled)
                    continuousPlayTimer.Start();
            }
        }

        public void CancelContinuousPlay()
        {
            if (continuousPlayTimer != null)
            {
                continuousPlayTimer.Stop();
            }
        }

        private void ContinuousPlayCallBack(object sender, object e)
        {
        	// The instance is picked by reference: PhotoTimer drives photo playback, and any other
        	// instance, such as MediaTimer, drives music and video.
        	if (this == TimelineUpdateMgr.PhotoTimer)
                 PhotoPlaybackMgr.TheOnly.DoPeriodicWork();
        	else 
        		MusicVideoPlaybackMgr.TheOnly.DoPeriodicWork();
        }
    }
}
