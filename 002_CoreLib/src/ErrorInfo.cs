/*
 * Bundles an error's key string, numeric code and info text together.
 */
namespace CoreLib
{
    public struct ErrorInfo
    {
        public string strkey;
        public int errorCode;
        public string strInfo;
    }
}
