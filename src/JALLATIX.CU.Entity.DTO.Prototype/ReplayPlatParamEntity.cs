using System.Xml.Serialization;

namespace JALLATIX.CU.Entity.DTO.Prototype
{
    /// <summary>
    /// A platform playback on a wall pane: the span ("yyyyMMddHHmmss") and the encrypted SMU
    /// password, which is replaced by the address of its decrypted copy before the player gets it.
    /// </summary>
    [XmlRoot("PlaybackParam")]
    public class ReplayPlatParamEntity
    {
        public string StartTime { get; set; }

        public string EndTime { get; set; }

        public string SmuPass { get; set; }
    }
}
