/*
 * Shared enums and delegate types for contact cells, batch progress, call and chat actions, number
 * selection, error codes and service callbacks; explicit zero bases mean later members count up by
 * one in declaration order.
 */
using LCService.Wcf.Contract;
using System;
using System.Threading.Tasks;

namespace MelraNix
{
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

    public enum ContactDetailSearchErr
    {
        NO_ERR = 0
    }

    public enum dlna_error_codes_t
    {
        SUCCESS = 0
    }

    /// <summary>
    /// UPnP error codes the phone returns in UpnpError.ErrorCode (the busy value is assumed).
    /// </summary>
    public enum UpnpErrorCode
    {
        ERROR2_DeviceIsBusy = 702
    }

    /// <summary>
    /// Returns Task&lt;object&gt;, so the invoker can await whatever result the handler produces
    /// for the sender.
    /// </summary>
    public delegate Task<object> UICallBack(object sender);

    public delegate void SvcInterfaceError(Exception ex);

    /// <summary>
    /// Handler for a CallbackMessage from the service contract.
    /// </summary>
    public delegate void CallbackMessageArrive(CallbackMessage msg);
}
