using Gallaria.DLNAWinRT;
using OpenSource.UPnP.AV.MediaServer.CP;
using Xunit;

namespace InfoBoard.Tests.UPnPAV
{
    /// <summary>
    /// A media server's Browse result (DIDL-Lite) as the browser hands it on: the stack's objects built from it,
    /// read into DlnaMediaItemRT.
    /// </summary>
    public class DlnaMediaItemRTTests
    {
        /// <summary>
        /// The item has two res elements, a JPEG_TN thumbnail first and the MP3 second. Its track
        /// number "x3" is not a number.
        /// </summary>
        const string Didl = "<DIDL-Lite xmlns=\"urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\""
            + " xmlns:upnp=\"urn:schemas-upnp-org:metadata-1-0/upnp/\">"
            + "<container id=\"1\" parentID=\"0\" childCount=\"12\" restricted=\"1\" searchable=\"1\"><dc:title>Music</dc:title>"
            + "<upnp:class>object.container.storageFolder</upnp:class></container>"
            + "<item id=\"1$5\" parentID=\"1\" restricted=\"0\"><dc:title>Song &amp; Co</dc:title><dc:creator>Ann</dc:creator>"
            + "<upnp:class>object.item.audioItem.musicTrack</upnp:class><upnp:album>First</upnp:album><upnp:artist role=\"Composer\">Bach</upnp:artist>"
            + "<upnp:originalTrackNumber>x3</upnp:originalTrackNumber><dc:date>2012-05-03</dc:date>"
            + "<res protocolInfo=\"http-get:*:image/jpeg:DLNA.ORG_PN=JPEG_TN\">http://127.0.0.1/t.jpg</res>"
            + "<res protocolInfo=\"http-get:*:audio/mpeg:DLNA.ORG_PN=MP3;DLNA.ORG_OP=01;DLNA.ORG_FLAGS=01700000000000000000000000000000\""
            + " size=\"12345\" duration=\"0:03:25.500\" bitrate=\"16000\">http://127.0.0.1/s.mp3</res></item></DIDL-Lite>";

        [Fact]
        public void BrowseResult_BecomesContainerAndItem()
        {
            // Objects come back in document order: the container, then the item.
            var media = CpMediaBuilder.BuildMediaBranches(Didl);

            var folder = new DlnaMediaItemRT((CpMediaContainer)media[0]);
            Assert.True(folder.BasicProperties.isContainer);
            Assert.True(folder.BasicProperties.Searchable);
            // ChildCount and Searchable come from the container's attributes.
            Assert.Equal(12, folder.BasicProperties.ChildCount);

            var song = new DlnaMediaItemRT((CpMediaItem)media[1]);
            // The &amp; in dc:title is read back as "&".
            Assert.Equal("Song & Co", song.BasicProperties.Title);
            Assert.Equal("1", song.BasicProperties.ParentID);
            Assert.Equal("object.item.audioItem.musicTrack", song.BasicProperties.MediaClassString);
            Assert.Equal("Ann", song.BasicProperties.Creator);
            Assert.Equal("First", song.Properties.Album);
            // The artist is taken even though it carries a role attribute.
            Assert.Equal("Bach", song.Properties.Artist);
            Assert.Equal("2012-05-03", song.Properties.Date);
            // A malformed track number is dropped, not a reason to lose the other properties.
            Assert.Equal(-1, song.Properties.OriginalTrackNumber);
            // The thumbnail resource gives the album art; the main resource is the first other one.
            Assert.Equal("http://127.0.0.1/t.jpg", song.Properties.AlbumArtURL);
            Assert.Equal("http://127.0.0.1/s.mp3", song.Resource.URI);
            Assert.Equal(12345, song.Resource.Size);
            // Milliseconds: 0:03:25.500 is 3 × 60 + 25.5 = 205.5 s, so 205500.
            Assert.Equal(205500, song.Resource.Duration);
            // The profile is the DLNA.ORG_PN value, and the MIME type is the third protocolInfo
            // field.
            Assert.Equal("MP3", song.ProtocolInfo.Profile);
            Assert.Equal("audio/mpeg", song.ProtocolInfo.MimeType);
            // DLNA.ORG_OP=01: the first digit is time-based seek (0), the second byte-based seek
            // (1).
            Assert.True(song.ProtocolInfo.SupportsByteBasedSeek);
            Assert.False(song.ProtocolInfo.SupportsTimeBasedSeek);
            // DLNA.ORG_FLAGS sets the streaming transfer mode and the DLNA 1.5 flag, hence minor
            // version 5.
            Assert.True(song.ProtocolInfo.TM_S);
            Assert.Equal(5, song.ProtocolInfo.DLNA_Minor_Version);
        }
    }
}
