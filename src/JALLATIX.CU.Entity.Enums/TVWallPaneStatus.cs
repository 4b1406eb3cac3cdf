namespace JALLATIX.CU.Entity.Enums
{
    /// <summary>
    /// The status of a wall pane, as IVS_OCX_SetTVWallPaneStatus takes it.
    /// </summary>
    public enum TVWallPaneStatus
    {
        Normal,
        Alarm
    }
}
