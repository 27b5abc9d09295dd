/*
 * Singleton that maps integer server error codes to strings, with two predefined codes for network
 * and forced-update errors.
 */
using System.Collections.Generic;

namespace CoreLib
{
    public class ServerErrorHandle
    {
        public static int ERROR_NetWorkError = -1000;
        public static int ERROR_FORCEUPDATE = -1500;

        private Dictionary<int, string> errorCodeList = new Dictionary<int, string>();

        private static readonly ServerErrorHandle errorCodeHandle = new ServerErrorHandle(1);

        private ErrorInfo defalutErrorCodeInfo;

        private ServerErrorHandle(int errorCode)
        {
        }

        /// <summary>
        /// Returns the string for a known code. Any other code gets the strkey of the default error
        /// info.
        /// </summary>
        public string Contains(int errorCode)
        {
            if (errorCodeList.ContainsKey(errorCode))
            {
                return errorCodeList[errorCode];
            }

            return defalutErrorCodeInfo.strkey;
        }

        public static ServerErrorHandle ErrorCode
        {
            get
            {
                return errorCodeHandle;
            }
        }

    }
}
