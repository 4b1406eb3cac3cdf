using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using JALLATIX.EIVS.CoreService.Exceptions;
using JALLATIX.EIVS.CoreService.Utils;

namespace JALLATIX.CU.CommonBusiness
{
    /// <summary>
    /// Reads the player control's answers to platform queries,
    /// &lt;Content&gt;&lt;ResultCode&gt;n&lt;/ResultCode&gt;…&lt;/Content&gt;, into entities.
    /// </summary>
    internal static class OcxAnswer
    {
        /// <summary>The control's code for a failure without a more precise reason.</summary>
        internal const string FailCode = "1";

        /// <summary>The control's code for a TV wall that does not exist.</summary>
        internal const string TvWallNotExistCode = "9";

        /// <summary>
        /// The entities in the answer's list element (e.g. TVWallList), one per child element;
        /// children that are not the entity's XML are left out.
        /// </summary>
        internal static List<T> GetList<T>(string answer, string listName) where T : class
        {
            return GetContent(answer).Elements(listName).Elements()
                .Select(element => Serializer.DeserializeToEntity<T>(element.ToString()))
                .Where(entity => entity != null)
                .ToList();
        }

        /// <summary>
        /// The entity in the answer's element of that name, or null when the answer has none.
        /// </summary>
        internal static T GetEntity<T>(string answer, string elementName) where T : class
        {
            XElement element = GetContent(answer).Element(elementName);
            return element == null ? null : Serializer.DeserializeToEntity<T>(element.ToString());
        }

        /// <summary>
        /// The answer's Content element. A non-zero ResultCode, or text that is no answer, throws an
        /// IVSException with that code (FailCode when there is none).
        /// </summary>
        private static XElement GetContent(string answer)
        {
            XElement content;
            try
            {
                content = XElement.Parse(answer ?? string.Empty);
            }
            catch (XmlException)
            {
                throw new IVSException(FailCode, "The player control gave no answer: " + answer);
            }
            string resultCode = ((string)content.Element("ResultCode") ?? string.Empty).Trim();
            if (resultCode != "0")
            {
                throw new IVSException(resultCode.Length == 0 ? FailCode : resultCode, "The platform answered with an error: " + answer);
            }
            return content;
        }
    }
}
