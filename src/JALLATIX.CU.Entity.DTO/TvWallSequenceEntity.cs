using JALLATIX.CU.Entity.Enums;
using System.Collections.Generic;

namespace JALLATIX.CU.Entity.DTO
{
    /// <summary>
    /// A TV-wall sequence message to the main process: a response (RetCode 0 success, 1 failure),
    /// a request to close a sequence, a stop, or a status report with the panes' cameras.
    /// </summary>
    public class TvWallSequenceEntity
    {
        public int TVWallID { get; set; }

        public string SequenceId { get; set; }

        public List<SequenceCellEntity> SequenceCellList { get; set; }

        public bool IsCloseVideo { get; set; }

        public TvWallActionType ActionType { get; set; }

        public int RetCode { get; set; }
    }

    public class SequenceCellEntity
    {
        public int CellID { get; set; }

        public string CameraCode { get; set; }
    }
}
