using System.Configuration;
using System.Xml;
using System.Xml.Linq;

namespace JALLATIX.CU.CommonBusiness
{
    public static class TVWallInfoBusiness
    {
        /// <summary>
        /// The message type (/Content/MsgType) of a TV-wall message of the player control, or an
        /// empty string for any other text.
        /// </summary>
        public static string GetMsgType(string msg)
        {
            try
            {
                XElement content = XElement.Parse(msg ?? string.Empty);
                return content.Name == "Content" ? (string)content.Element("MsgType") ?? string.Empty : string.Empty;
            }
            catch (XmlException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Whether TVU walls are used too (setting UseTvu, false when missing or not a bool).
        /// </summary>
        public static bool isUseTvu()
        {
            bool useTvu;
            return bool.TryParse(ConfigurationManager.AppSettings["UseTvu"], out useTvu) && useTvu;
        }
    }
}
