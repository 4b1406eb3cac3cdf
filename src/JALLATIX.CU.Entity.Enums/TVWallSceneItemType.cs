namespace JALLATIX.CU.Entity.Enums
{
    /// <summary>
    /// What a pane of the wall's scene holds: a camera or nothing (None), or a sequence.
    /// </summary>
    public enum TVWallSceneItemType
    {
        None,
        Sequence
    }
}
