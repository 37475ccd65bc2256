using System;
using System.IO;
using System.Xml.Serialization;

namespace BelnoRo.Core.GUI.Extensions
{
    /// <summary>
    /// XML storage of settings and data objects through XmlSerializer of the static type T.
    /// </summary>
    public static class StringExtensions
    {
        public static string Serialize<T>(this T obj)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when the text is not XML of a T; empty text gives
        /// default(T).
        /// </summary>
        public static T Deserialize<T>(this string xml)
        {
            if (string.IsNullOrWhiteSpace(xml)) return default(T);
            using (var reader = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        /// <summary>
        /// False for null, empty or unreadable text, with a new default object where T has one, so
        /// that a settings field set from it is never left null.
        /// </summary>
        public static bool Deserialize<T>(this string xml, out T result)
        {
            result = default(T);
            try
            {
                if (!string.IsNullOrWhiteSpace(xml))
                {
                    result = xml.Deserialize<T>();
                    return true;
                }
            }
            catch (InvalidOperationException)
            {
            }
            if (result == null && typeof(T).GetConstructor(Type.EmptyTypes) != null)
                result = Activator.CreateInstance<T>();
            return false;
        }

        public static void SerializeToFile<T>(this T obj, string path, FileMode mode)
        {
            using (var stream = new FileStream(path, mode, FileAccess.Write))
                new XmlSerializer(typeof(T)).Serialize(stream, obj);
        }

        /// <summary>
        /// Throws FileNotFoundException for a missing file and InvalidOperationException for a file
        /// that is not XML of a T.
        /// </summary>
        public static T DeserializesFromFile<T>(this string path, FileMode mode)
        {
            using (var stream = new FileStream(path, mode, FileAccess.Read))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }
}
