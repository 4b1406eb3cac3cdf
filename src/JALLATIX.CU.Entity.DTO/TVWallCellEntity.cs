using System.Collections.Generic;
using System.Xml.Serialization;

namespace JALLATIX.CU.Entity.DTO
{
    /// <summary>
    /// A cell of a wall's layout and the decoder channels that feed its windows.
    /// </summary>
    [XmlRoot("TVWallCell")]
    public class TVWallCellEntity
    {
        public int WindId { get; set; }

        [XmlArrayItem("TVWallChannel")]
        public List<TVWallChannelEntity> TVWallChannels { get; set; }
    }

    public class TVWallChannelEntity
    {
        public string Code { get; set; }

        public bool IsHWSDK { get; set; }
    }
}
