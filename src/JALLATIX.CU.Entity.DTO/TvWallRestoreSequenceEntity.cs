/*
 * Holds one sequence pane on a wall: its wall, window, decoder, sequence id, run guid and browse
 * type.
 */
namespace JALLATIX.CU.Entity.DTO
{
    public class TvWallRestoreSequenceEntity
    {
        public string DecodeId { get; set; }

        public string SequenceGuid { get; set; }

        public string SequenceId { get; set; }

        public int WndId { get; set; }

        public int TvWallId { get; set; }

        public TVWallBrowseType BrowseType { get; set; }
    }
}
