namespace CoreLib
{
    /// <summary>
    /// The changeFlag values of DlnaCallLogs.UpdateLocalCallLogDataAfterContactChange and
    /// DlnaSMS.UpdateLocalSMSDataAfterContactChange (1 added, 2 removed, 3 changed).
    /// </summary>
    public static class CallLogs
    {
        public const int DeleteContact = 2;
    }
}
