using OpenSource.UPnP.AV.CdsMetadata;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// Parsed form of a DLNA protocolInfo string: transport, MIME type, profile and the flags from
    /// the DLNA fourth field. The flags start as false, so an item advertises no seek or transfer
    /// mode until the parser sets one.
    /// </summary>
    public class DlnaProtocolInfoRT
    {
        public bool SupportsTimeBasedSeek;
        public bool SupportsByteBasedSeek;
        public string Profile;
        public string MimeType;
        public string ContentFeatures;
        public bool IsConvertedContent;

        /// <summary>
        /// Protocol of this resource (see EnDlnaProtocol)
        /// </summary>
        public int Protocol;

        /// <summary>
        /// Setting DlnaOrgPlaySpeed.IsPlaySingleUri causes all forward and rewind commands to
        /// be interpreted as SetAVTransportURI() requests. In other words, the music file is
        /// closed and a new one is opened at the requested position. When using standard
        /// discret forward/rewind commands, the receiver usually skips to a new track and 
        /// discards any playing content.
        /// </summary>
        public bool IsPlaySingleUri;

        public bool SenderPaced;

        /// <summary>
        /// Setting DlnaOrgOperationMode.LIMITED tells the receiver, that seeking is not possible
        /// for TimeBasedSeek requests.
        /// </summary>
        public bool LimitedOperations_TimeBasedSeek;

        /// <summary>
        /// Setting DlnaOrgOperationMode.LIMITED tells the receiver, that seeking is not possible
        /// for ByteBasedSeek requests.
        /// </summary>
        public bool LimitedOperations_ByteBasedSeek;
        public bool DLNAPlayContainer;
        public bool S0_Increasing;
        public bool SN_Increasing;
        public bool RTSP_Pause;
        public bool HTTP_Stalling;
        public bool TM_S;
        public bool TM_I;
        public bool TM_B;
        public bool LinkProtected;

        public bool ClearTextByteSeek_Full;

        /// <summary>
        /// Setting DlnaOrgOperationMode.LIMITED tells the receiver, that seeking is not possible
        /// for ClearTextByteSeek requests.
        /// </summary>
        public bool LimitedOperations_ClearTextByteSeek;
        /// <summary>
        /// Fastest play speed as a major/minor pair, taken from the play speed parameter; both 0
        /// when none is given.
        /// </summary>
        public int MaxSpeed_Major;
        public int MaxSpeed_Minor;
        /// <summary>
        /// DLNA version the flags were read under. Flag meanings depend on it, so keep it with the
        /// flags.
        /// </summary>
        public int DLNA_Major_Version;
        public int DLNA_Minor_Version;

        public DlnaProtocolInfoRT()
        {
        }
    }
}
