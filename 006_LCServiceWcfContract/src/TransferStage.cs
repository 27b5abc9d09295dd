namespace LCService.Wcf.Contract
{
    /// <summary>
    /// Numbered by declaration order, so new stages go at the end.
    /// </summary>
    public enum TransferStage
    {
        STAGE_WAITTING,
        STAGE_TRANSFERRING,
        STAGE_PAUSED,
        STAGE_COMPLETED,
        STAGE_ABORTED,
        /// <summary>
        /// After STAGE_COMPLETED, so it counts as a final stage.
        /// </summary>
        STAGE_FAILED
    }
}
