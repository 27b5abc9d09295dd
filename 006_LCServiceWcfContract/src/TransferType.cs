/*
 * Three transfer kinds with implicit values: Download 0, Upload 1, TransferBackup 2.
 */
namespace LCService.Wcf.Contract
{
    public enum TransferType
    {
        Download,
        Upload,
        TransferBackup
    }
}
