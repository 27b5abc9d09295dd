/*
 * Empty playback class with only a parameterless constructor so far.
 */
namespace CoreLib
{
    public class MeidaItemPlayBack
    {
        public MeidaItemPlayBack()
        {
        }
    }
}
