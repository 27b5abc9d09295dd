namespace OpenSource.UPnP
{
    /// <summary>
    /// Constants class
    /// </summary>
    public class UPnPConstants
    {
        /// <summary>
        /// User agent
        /// </summary>
        public const string USER_AGENT = "Windows/6.2 UPnP/1.0 DLNADOC/1.50 GallariaStack/1.0";
        /// <summary>
        /// Server
        /// </summary>
        public const string SERVER = "Windows/6.2 UPnP/1.0 DLNADOC/1.50 GallariaStack/1.0";
        /// <summary>
        /// Content type
        /// </summary>
        public const string CONTEXT_TYPE = "text/xml; charset=\"utf-8\"";
        /// <summary>
        /// Default timeout
        /// </summary>
        public const long UPNP_SUBSCRIBE_DEFAULT_TIMEOUT = 1800;
        /// <summary>
        /// Default port
        /// </summary>
        public const ushort UPNP_DMR_DEVICE_DEFAULT_PORT = 55555;
        /// <summary>
        /// Default control point port
        /// </summary>
        public const ushort UPNP_CP_DEFAULT_PORT = 55550;
        /// <summary>
        /// Default push port
        /// </summary>
        public const ushort UPNP_PU_DEFAULT_PORT = 55551;
        /// <summary>
        /// Indicates whether to aquire event subscription and subscribe for service or not
        /// </summary>
        public static bool AUTO_AQUIRE_AND_SUBSCRIBE_SERVICE = false;
    }
}
