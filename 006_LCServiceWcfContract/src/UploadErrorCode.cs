/*
 * Reasons an upload can fail. Unknown has value 0, so it is also the enum's default value.
 */
namespace LCService.Wcf.Contract
{
    public enum UploadErrorCode
    {
        Unknown,
        CancelledFromMobile,
        DestinationStorageNotAvailable,
        DestinationSpaceNotEnough,
        CancelledFromPC,
        Disconnected,
        SourceNotAvailable,
        NoPermission
    }
}
