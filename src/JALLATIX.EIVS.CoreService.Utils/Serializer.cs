using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace JALLATIX.EIVS.CoreService.Utils
{
    /// <summary>
    /// XML (de)serialization of entities. The XML has no declaration and no namespace attributes,
    /// so it can be embedded in another element.
    /// </summary>
    public static class Serializer
    {
        public static string SerializeToXml(object entity)
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            using (var text = new StringWriter())
            {
                using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    new XmlSerializer(entity.GetType()).Serialize(writer, entity, namespaces);
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// Returns null when the text is missing or is not the entity's XML.
        /// </summary>
        public static T DeserializeToEntity<T>(string xml) where T : class
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
