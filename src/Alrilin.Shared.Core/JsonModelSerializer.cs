using System;
using System.IO;
using System.Runtime.Serialization.Json;

namespace Alrilin.Shared.Core
{
    /// <summary>
    /// Serializer that is used to serialize and deserialize models into/from json files.
    /// </summary>
    public class JsonModelSerializer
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
            
            // File.Create truncates an existing file before writing.
            using (FileStream fileStream = File.Create(fileName))
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T), extraTypes);
                serializer.WriteObject(fileStream, model);
            }
        }

        /// <summary>
        /// Deserializes the specified JSON file.
        /// </summary>
        /// <typeparam name="T">Type of the model.</typeparam>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="extraTypes">Types that were used as known types for serialization.</param>
        /// <returns>Instance of type T or null if the deserialization failed.</returns>
        public T DeSerializeObject<T>(string fileName, Type[] extraTypes = null)
        {
            // A null or empty name returns default(T); a missing file or malformed JSON throws
            // rather than returning null.
            if (string.IsNullOrEmpty(fileName))
            {
                return default(T);
            }
            
            T obj;
            using (FileStream fileStream = File.OpenRead(fileName))
            {
                // The same known types as for writing let derived types read back.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T), extraTypes);
                obj = (T)serializer.ReadObject(fileStream);
            }

            return obj;
        }
    }
}
