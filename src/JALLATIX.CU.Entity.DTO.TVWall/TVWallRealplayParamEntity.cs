using System.Xml.Serialization;

namespace JALLATIX.CU.Entity.DTO.TVWall
{
    /// <summary>
    /// A real play on a wall pane. SmuPass is encrypted; the player gets the address of its
    /// decrypted copy instead.
    /// </summary>
    [XmlRoot("RealplayParam")]
    public class TVWallRealplayParamEntity
    {
        public string SmuPass { get; set; }
    }
}
