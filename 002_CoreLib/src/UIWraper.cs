/*
 * Gives shared access to a CoreDispatcher, taking the current window's dispatcher on first read
 * unless one was assigned.
 */
using CoreLib.Common;
using Windows.UI.Core;
using Windows.UI.Xaml;

namespace CoreLib
{
    public class UIWraper
    {
        static CoreDispatcher dispatcher;

        public static CoreDispatcher Dispatcher
        {
            get
            {

                if (dispatcher == null)
                {
                    // If reading the window throws, the field stays null and the next read tries
                    // again.
                    try
                    {
                        dispatcher = Window.Current.CoreWindow.Dispatcher;
                    }
                    catch
                    {

                    }
                }
                return dispatcher;
            }
            set { dispatcher = value; }
        }

    }
}
