/*
 * Converts objects to XML strings and back with XmlSerializer, working in memory through
 * StringWriter and StringReader.
 */
using System.IO;
using System.Xml.Serialization;

namespace Valsanix.Report.Common.Serialisers
{
    /// <summary>
    /// Turns the data files' objects into XML text and back.
    /// </summary>
    public static class XmlSerialisation
    {
        public static string Serialize<T>(T value)
        {
            // The runtime type is used, so a derived object is written with all its members. A
            // null value falls back to T.
            var serializer = new XmlSerializer(value?.GetType() ?? typeof(T));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T Deserialize<T>(string xml)
        {
            // Reading always uses T, so the XML root must match the type the caller asks for.
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
