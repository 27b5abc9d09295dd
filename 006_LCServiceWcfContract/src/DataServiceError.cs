/*
 * Codes count up from 450, so UpnpError is 451 and Unknown 452.
 */
namespace LCService.Wcf.Contract
{
    public enum DataServiceError
    {
        ConnectionRequired = 450,
        UpnpError,
        Unknown
    }
}
