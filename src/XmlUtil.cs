/*
 * Converts between objects and XML text with XmlSerializer. Serialize writes indented XML with no
 * declaration and no namespace attributes, which is the form SysInfoCommand prints. Deserialize
 * turns null input into the type's default value.
 */
using System.IO;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Serialization;

namespace StudyCfg
{
    class XmlUtil
    {

        public static T Deserialize<T>(string xmlString)
        {

            // Null input returns default(T), which is null for reference types, instead of
            // reaching the serializer.
            if (xmlString == null)
            {
                return default(T);
            }

            var serializer = new XmlSerializer(typeof(T));

            using (var stringReader = new StringReader(xmlString))
            {

                return (T)serializer.Deserialize(stringReader);

            }
        }

        public static string Serialize<T>(T obj)
        {
            var settings = new XmlWriterSettings()
            {
                Indent = true,
                OmitXmlDeclaration = true
            };

            // Remove xmlns:xsd and xmlns:xsi
            var emptyNs = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });

            using (var stringWriter = new StringWriter())
            using (var xmlWriter = XmlWriter.Create(stringWriter, settings))
            {
                var serializer = new XmlSerializer(typeof(T));

                serializer.Serialize(xmlWriter, obj, emptyNs);

                return stringWriter.ToString();
            }

        }
    }

    /// <summary>
    /// A separate serializer that keeps XmlSerializer's default namespace attributes and XML
    /// declaration, unlike XmlUtil.Serialize.
    /// </summary>
    public class MyXmlSerializer<T> where T : class
    {
        public static string Serialize(T obj)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (var stringWriter = new StringWriter())
            {
                using (XmlWriter writer = new XmlTextWriter(stringWriter) { Formatting = Formatting.Indented })
                {
                    serializer.Serialize(writer, obj);

                    return stringWriter.ToString();
                }
            }
        }
    }
}
