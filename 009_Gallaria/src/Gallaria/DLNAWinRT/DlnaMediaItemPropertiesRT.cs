/*
 * Plain holder of descriptive metadata for a media item, such as album, genre, artist, album art,
 * track number, channel and schedule times. It has no logic, and unset fields keep their type
 * defaults.
 */
using System;

using OpenSource.Utilities;
using OpenSource.UPnP.AV.CdsMetadata;

namespace Gallaria.DLNAWinRT
{
    public class DlnaMediaItemPropertiesRT
    {
        public string Description;
        public string Rating;
        public string Date;
        public string Album;
        public string Genre;
        public string Artist;
        public string AlbumArtURL;

        public int OriginalTrackNumber;

        public string LongDescription;
        public string ChannelName;
        public int ChannelNr;

        public DateTime ScheduledStartTime;
        public DateTime ScheduledEndTime;

        public DlnaMediaItemPropertiesRT()
        {
        }
    }
}
