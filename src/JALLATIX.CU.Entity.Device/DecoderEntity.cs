using System.Xml.Serialization;

namespace JALLATIX.CU.Entity.Device
{
    /// <summary>
    /// A decoder as it is added or modified. LoginPassword is encrypted; the player gets the
    /// address of its decrypted copy instead.
    /// </summary>
    [XmlRoot("Decoder")]
    public class DecoderEntity
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string IP { get; set; }

        public int Port { get; set; }

        public string LoginName { get; set; }

        public string LoginPassword { get; set; }

        public string Vendor { get; set; }

        public int ChannelNum { get; set; }
    }
}
