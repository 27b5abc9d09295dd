/*
 * Carries a media element state as event data; only the constructor sets Status.
 */
using System;
using Windows.UI.Xaml.Media;
using CoreLib;

namespace CoreLib
{
    public class StateEventArgs : EventArgs
    {

        public MediaElementState Status { get; private set; }

        public StateEventArgs(MediaElementState st)
        {
            this.Status = st;
        }

    }
}
