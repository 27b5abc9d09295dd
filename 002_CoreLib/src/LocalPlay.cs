/*
 * Empty player class with only a parameterless constructor so far.
 */
using AppResouceLibrary;
using Windows.Storage;


namespace CoreLib
{
    public class LocalPlay
    {
        public LocalPlay()
        {
        }
    }
}
