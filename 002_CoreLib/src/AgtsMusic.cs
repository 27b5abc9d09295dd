/*
 * Holds the single flat music aggregate, set to the music task and media-list view, which the
 * factory returns for music views it does not map to another instance.
 */
using AppResouceLibrary;
using CoreLib.Common;

namespace CoreLib
{
    public class AgtsMusic : DlnaAggregates
    {
        // singlelton instance
        private static readonly AgtsMusic _theOneandOnly = new AgtsMusic();

        // constructor
        public AgtsMusic() : base()
        {
            TaskType = MediaLibraryDef.eTaskType.TYPE_MUSIC;
            ViewType = MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW;
        }

        public static AgtsMusic TheOnly
        {
            get { return _theOneandOnly; }
        }
    }
}
