using LCService.Wcf.Contract;
using System;
using System.Threading.Tasks;

namespace MelraNix
{
    /// <summary>
    /// Members take implicit values counting up from 0, so inserting or reordering a member
    /// renumbers every member after it.
    /// </summary>
    public enum ContactCellType
    {
        PhoneNumber = 0,
        Email,
        Skype
    }

    public enum BatchState
    {
        UnderDo = 0,
        Fail,
        Success,
    }

    public enum SkypeActionType
    {
        Chat = 0,
        Calling,
        CallOut
    }

    public enum SelNumberType
    {
        SelNumberToCalling = 0,
        selNumberToMsg,
        SelNumberToMsgEdit,
        SelEmailAddress,
        SelSkypeOption,
        SelSkypeToCalling,
        SelSkypeToChat,
        SelSkypeToPhoneCall
    }

    /// <summary>
    /// Returns Task&lt;object&gt; so the caller can await whatever result the UI produces.
    /// </summary>
    public delegate Task<object> UICallBack(object sender);

    public delegate void SvcInterfaceError(Exception ex);

    public delegate void CallbackMessageArrive(CallbackMessage msg);
}
