using System.Collections.Generic;
using System.Xml.Serialization;

namespace JALLATIX.CU.Entity.DTO
{
    /// <summary>
    /// A camera sequence: its cameras in order, each shown for its dwell time (seconds), on
    /// PaneCount panes at a time.
    /// </summary>
    [XmlRoot("Sequence")]
    public class SequenceEntity
    {
        public string SequenceID { get; set; }

        public bool IsTemp { get; set; }

        public int PaneCount { get; set; }

        [XmlArrayItem("Camera")]
        public List<SequenceCameraEntity> CameraList { get; set; }
    }

    public class SequenceCameraEntity
    {
        public string CameraCode { get; set; }

        public int DwellTime { get; set; }
    }
}
