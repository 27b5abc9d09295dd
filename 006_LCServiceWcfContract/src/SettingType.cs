/*
 * Names eight setting keys with implicit values 0 to 7. Inserting a member mid-list renumbers
 * every member after it.
 */
namespace LCService.Wcf.Contract
{
    public enum SettingType
    {
        PhotoDownloadPath,
        VideoDownloadPath,
        FileTransferNotificationEnabled,
        ClipboardTransferNotificationEnabled,
        ShowClipBoardOptionNotification,
        LastPairedDevice,
        DocDownloadPath,
        MusicDownloadPath
    }
}
