namespace JALLATIX.CU.Entity.Enums
{
    /// <summary>
    /// What a TV-wall sequence message to the main process is about.
    /// </summary>
    public enum TvWallActionType
    {
        BaseRsp,
        CloseSequencePlan,
        StopSequence,
        ReportStatus
    }
}
