namespace JALLATIX.CU.Entity
{
    /// <summary>
    /// How a TV-wall sequence is shown. Normal sequences only browse on the client and are not
    /// restored; DecoderControl sequences are rotated by the decoder itself.
    /// </summary>
    public enum TVWallBrowseType
    {
        Normal,
        BrowseShowOnly,
        BrowseSequence,
        BrowseSSequenceOnly,
        DecoderControl
    }
}
