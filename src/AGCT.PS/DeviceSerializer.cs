/*
 * Serializes any object to XML bytes with XmlSerializer, so T needs a public parameterless
 * constructor and only its public fields and properties are written.
 */
using System.IO;
using System.Xml.Serialization;

namespace AGCT.PS
{
    public class DeviceSerializer
    {
        //PrintModel, PrintImage -> XML, 交给打印池;
        public static byte[] Serialize<T>(T obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new XmlSerializer(typeof(T)).Serialize(stream, obj);
                return stream.ToArray();
            }
        }
    }
}
