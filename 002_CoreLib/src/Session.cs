namespace CoreLib
{
    /// <summary>
    /// A generation counter shared by the loaders of one view, as DataContainer keeps for its lists: each
    /// ApplyforEnterID invalidates every loader started with an earlier ID.
    /// </summary>
    public class Session
    {
        /// <summary>The photo viewer's image loads (PhotoPlay).</summary>
        public static readonly Session ShowImageSession = new Session();

        private long enterID;

        public long ApplyforEnterID()
        {
            enterID++;
            return enterID;
        }

        /// <summary>
        /// -1 opts out of the check so the caller is never told to quit.
        /// </summary>
        public bool ShouldbeQuit(long savedEnterID)
        {
            return savedEnterID != -1 && savedEnterID != enterID;
        }
    }
}
