using System;
using System.Xml.Serialization;
using System.IO;

namespace Agilent.Analytical.Drivers.LanteNor
{
    /// <summary>
    /// Helper class to serialize and deserialize using an <c>XmlSerializer</c>
    /// </summary>
    /// <typeparam name="T">Class to serialize</typeparam>
    class XML<T>
    {
        /// <summary>
        /// Serializes the given object <paramref name="t"/> to a <c>String</c>
        /// </summary>
        /// <param name="t">Object to be serialized to XML</param>
        /// <returns><c>String</c> representation of XML</returns>
        public static string Serialize(T t)
        {
            // The output comes from a StringWriter, so the XML declaration states UTF-16 whatever
            // encoding the string is later written in.
            using (TextWriter w = new StringWriter())
            {
                // A new serializer is built on every call, and no instance is cached in this
                // class.
                XmlSerializer xs = new XmlSerializer(typeof(T));
                xs.Serialize(w, t);
                return w.ToString();
            }
        }

        /// <summary>
        /// Deserializes the given <c>String</c> to an object of type <typeparamref name="T"></typeparamref>
        /// </summary>
        /// <param name="s">String of serialized XML</param>
        /// <returns>Object of type <typeparamref name="T"/> populated from the given serialized xml <c>String</c></returns>
        public static T Deserialize(string s)
        {
            using (StringReader r = new StringReader(s))
            {
                XmlSerializer xs = new XmlSerializer(typeof(T));
                // Text that does not match T's XML shape causes XmlSerializer to throw
                // InvalidOperationException.
                return (T)xs.Deserialize(r);
            }
        }
    }
}
