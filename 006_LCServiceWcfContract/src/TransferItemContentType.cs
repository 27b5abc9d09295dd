/*
 * Sorts transfer content into five kinds. Type_Other has implicit value 4.
 */
namespace LCService.Wcf.Contract
{
    public enum TransferItemContentType
    {
        Type_Video,
        Type_Photo,
        Type_Doc,
        Type_Music,
        Type_Other
    }
}
