/*
 * Declares enums for whether data was saved and for a transfer's progress state.
 */
namespace CoreLib.DataDefine
{
    public enum DataSavedType
    {
        No,
        Saved
    }
}

namespace CoreLib
{
    public enum TransferState
    {
        NoBegin,
        Process,
        Done,
        Cloud,
        Failed
    }
}
