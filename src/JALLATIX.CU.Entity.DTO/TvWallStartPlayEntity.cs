using System.Xml.Serialization;

namespace JALLATIX.CU.Entity.DTO
{
    /// <summary>
    /// The player's message on a start on a wall pane:
    /// &lt;Content&gt;&lt;MsgType/&gt;&lt;ResultCode/&gt;&lt;StartResult&gt;&lt;TVWallID/&gt;&lt;WndID/&gt;&lt;/StartResult&gt;&lt;/Content&gt;.
    /// </summary>
    [XmlRoot("Content")]
    public class TvWallStartPlayEntity
    {
        public string ResultCode { get; set; }

        public TvWallStartResultEntity StartResult { get; set; }

        [XmlIgnore]
        public bool IsTvWall { get; set; }
    }

    public class TvWallStartResultEntity
    {
        public int TVWallID { get; set; }

        public int WndID { get; set; }
    }
}
