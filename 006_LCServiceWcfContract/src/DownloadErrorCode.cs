/*
 * Codes count up from 450, so TokenNotMatched is 450 and DestinationSpaceNotEnough 456.
 */
namespace LCService.Wcf.Contract
{
    public enum DownloadErrorCode
    {
        TokenNotMatched = 450,
        FileTypeNotMatched,
        FileNameNotMatched,
        CancelFailed,
        Abort,
        DestinationStorageNotAvailable,
        DestinationSpaceNotEnough
    }
}
