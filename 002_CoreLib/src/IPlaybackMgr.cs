/*
 * Defines playback control (play, pause, stop, next, previous, rotate and periodic work), an
 * awaitable wait for queued items, a stop-and-switch to another device, and the view being driven.
 */
using System.Threading.Tasks;

namespace CoreLib
{
    public interface IPlaybackMgr
    {
        void Play();
        void StartPlay();
        void Stop();
        void Pause(bool bRefresh = false);
        void Next();
        void Previous();
        void Rotate(bool bClockwise);
        void DoPeriodicWork();
        Task WaitPlayQueueHasItems();
        Task StopAndChangeToNewDmr(DeviceInformation newDev = null);
        IPlaybackView IPlayView { get; set; }
        PlayingStatus InfoForChangeRenderer { get; set; }
    }
}
