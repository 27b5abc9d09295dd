/*
 * Lists four clipboard item kinds, numbered 0 to 3 in order.
 */
namespace LCService.Wcf.Contract
{
    public enum ClipboardItemType
    {
        Email,
        InternetURL,
        Phone,
        Address,
    }
}
