using System.Collections.Generic;
using System.Xml.Serialization;

namespace JALLATIX.CU.Entity.DTO
{
    /// <summary>
    /// A TV wall of the platform; IsTvu marks a TVU wall.
    /// </summary>
    [XmlRoot("TVWall")]
    public class TVWallInfoEntity
    {
        public int ID { get; set; }

        public bool IsTvu { get; set; }

        public TVWallLayoutEntity Layout { get; set; }
    }

    public class TVWallLayoutEntity
    {
        [XmlArrayItem("TVWallCell")]
        public List<TVWallCellEntity> TVWallCells { get; set; }
    }
}
