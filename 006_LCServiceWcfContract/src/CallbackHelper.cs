/*
 * Declares a delegate that takes a BatchInfo and an enum naming the kinds of callback message.
 */
namespace LCService.Wcf.Contract
{
    #region Callback

    public delegate void BatchTimeOut(BatchInfo bInfo);

    public enum CallbackMessageType
    {
        /// <summary>
        /// HeartBeat is declared first, so it is 0 and the enum's default value.
        /// </summary>
        HeartBeat,
        PairStatusChanged,
        ConnectionStatusChanged,
        TransferStatusChanged,
        ClipboardStringAdded,
        MagicTextReceived,
        NetworkChanged,
        ActiveUserChanged,
        MobileGoBackground,
        DlnaMessage,
        DlnaSetupFatalError,
        InfoMessage,
        OpenFileArrived
    }

    #endregion Callback
}
