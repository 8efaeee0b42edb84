using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Alrilin.Shared.Core
{
    /// <summary>
    /// Serializer that is used to serialize and deserialize models into/from xml files.
    /// </summary>
    public class XmlModelSerializer
    {
        /// <summary>
        /// Serializes the model.
        /// </summary>
        /// <typeparam name="T">The datatype of the model.</typeparam>
        /// <param name="model">The model.</param>
        /// <param name="extraTypes">Types that shall be used as known types for serialization.</param>
        /// <param name="fileName">Name of the file.</param>
        public void SerializeObject<T>(T model, Type[] extraTypes, string fileName)
        {
            // A null model writes nothing, so any existing file stays untouched.
            if (model == null)
            {
                return;
            }
            
            XmlDocument doc = new XmlDocument();

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T), extraTypes);
            // The output is loaded into an XmlDocument first, so the file is only written once
            // serialization has succeeded.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                xmlSerializer.Serialize(memoryStream, model);
                // Rewinding is required, as Load reads from the current position, which is the end
                // after Serialize.
                memoryStream.Position = 0;
                doc.Load(memoryStream);
                doc.Save(fileName);
                memoryStream.Close();
            }
        }

        /// <summary>
        /// Deserializes the specified XML file.
        /// </summary>
        /// <typeparam name="T">Type of the model.</typeparam>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="extraTypes">Types that were used as known types for serialization.</param>
        /// <returns>Instance of type T or null if the deserialization failed.</returns>
        public T DeSerializeObject<T>(string fileName, Type[] extraTypes = null)
        {
            // A null or empty name returns default(T); a missing file or invalid XML throws rather
            // than returning null.
            if (string.IsNullOrEmpty(fileName))
            {
                return default(T);
            }
            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, external entities and DTDs referenced by the file are not fetched.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(fileName);
            T obj;
            // The document is turned back into text so a separate reader with its resolver turned
            // off feeds the serializer.
            using (StringReader stringReader = new StringReader(xmlDocument.OuterXml))
            {
                // The same extra types as for writing let derived types read back.
                XmlSerializer formatter = new XmlSerializer(typeof(T), extraTypes);
                using (XmlTextReader reader = new XmlTextReader(stringReader))
                {
                    reader.XmlResolver = null;
                    obj = (T)formatter.Deserialize(reader);
                    reader.Close();
                }

                stringReader.Close();
            }

            return obj;
        }
    }
}
