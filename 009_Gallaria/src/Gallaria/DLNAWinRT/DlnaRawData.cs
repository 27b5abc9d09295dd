using OpenSource.UPnP;
using OpenSource.UPnP.AV.MediaServer.CP;
using OpenSource.UPnP.AV.CdsMetadata;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Core;
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Storage.FileProperties;
using Windows.Storage.Search;
using Windows.Foundation;
using System;

namespace Gallaria.DLNAWinRT
{
    /// <internal_api />
    public class EventFlagRT
    {
        /// <internal_api />
        public bool ContactChantd;
        /// <internal_api />
        public bool CallLogChanged;
        /// <internal_api />
        public bool SMSChanged;
        /// <internal_api />
        public bool ConversationChanged;
        /// <internal_api />
        public bool AudioChanged;
        /// <internal_api />
        public bool ImageChanged;
        /// <internal_api />
        public bool videoChanged;
    };

    /// <summary>
    /// Represents Universal Plug and Play (UPnP) AV Exception
    /// </summary>
    public sealed class DlnaUPnPInvokeException : Exception
    {
        /// <summary>
        /// Represents 'Unspecified Error - Other'
        /// </summary>
        public const int DLNA_UPNP_INVOKE_UNKNOWN_ERROR = 9000;

        /// <summary>
        /// Represents 'Invalid Action'
        /// </summary>
        public const int DLNA_UPNP_INVOKE_ACTION_NOT_SUPPORT = 9001;

        // private
        private int _UPnPErrorCode;


        /// <summary>
        /// Represents Universal Plug and Play (UPnP) AV Error Code
        /// </summary>
        public Int32 UPnPErrorCode { get { return _UPnPErrorCode; } }

        /// <summary>
        /// Represents Universal Plug and Play (UPnP) AV Error Description
        /// </summary>
        public String UPnPErrorDescription { get { return this.Message; } }

        /// <summary>
        /// The description becomes Exception.Message, which UPnPErrorDescription returns. The code
        /// is stored as given, with no range check, so callers may pass a device's UPnP error or
        /// one of the 9000-range constants above.
        /// </summary>
        public DlnaUPnPInvokeException(int errorCode, String errorDesc) : base(errorDesc)
        {
            _UPnPErrorCode = errorCode;
        }
    }
}
