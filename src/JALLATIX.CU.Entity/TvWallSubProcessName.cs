namespace JALLATIX.CU.Entity
{
    /// <summary>
    /// Names of the helper processes; the name also names the event the main process signals.
    /// </summary>
    public enum TvWallSubProcessName
    {
        TvWall
    }
}
