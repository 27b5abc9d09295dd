using OpenSource.Utilities;
using OpenSource.UPnP.AV.CdsMetadata;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// One playable resource of an item: its URIs, size and format figures, and the protocol info
    /// that tells a player how to fetch and seek it.
    /// </summary>
    public class DlnaMediaResourceRT
    {
        public string URI;
        public string ImportURI;
        public string IfoFileURI;
        public string IfoImportURI;
        /// <summary>
        /// Size and Duration are long so large recordings do not overflow; unknown values stay 0.
        /// </summary>
        public long Size;
        public int ResolutionX;
        public int ResolutionY;
        public long Duration;
        public int Bitrate;
        public int SampleFrequency;
        public int BitPerSample;
        public int NumberOfChannels;
        public int ColorDepth;
        public string Protection;

        /// <summary>
        /// DlnaPlayerRT proposes a specific coding and requested seeking behaviour
        /// for a media item by DLNA ProtocolInfo
        /// </summary>
        public DlnaProtocolInfoRT ProtocolInfo;
    }
}
