/*
 * Writes node trees as XML and reads them back, routing input by its opening text. If "<Document"
 * appears within the first 256 characters, XmlSerializationReader parses the input; otherwise
 * CoreXMLSerializerClass does.
 */
using System.IO;

namespace torneTec.HostCoreServer.Serialization
{
    public class XmlSerializer : IXmlSerializer
    {
        public ICoreSerializeNode Read(TextReader reader)
        {
            BufferedTextReader bufferedTextReader = new BufferedTextReader(reader);

            char[] xmlHeader = new char[256];
            // The examined characters stay in BufferedTextReader's buffer, and its Read and Peek
            // return them first, so whichever parser reads through it starts at the beginning of
            // the text. Input shorter than 256 characters leaves '\0' padding in xmlHeader.
            bufferedTextReader.ReadIntoBuffer(xmlHeader, 0, xmlHeader.Length);

            string headerString = new string(xmlHeader);
            if (-1 == headerString.IndexOf("<Document"))
            {
                // parse the old text format
                CoreXMLSerializerClass oldSerializer = new CoreXMLSerializerClass();

                oldSerializer.ConsumeStream(bufferedTextReader);
                return oldSerializer.RootNode;
            }

            using (XmlSerializationReader xmlSerializationReader = new XmlSerializationReader(bufferedTextReader))
            {
                return xmlSerializationReader.Read();
            }
        }

        public void Write(TextWriter writer, ICoreSerializeNode node)
        {
            using (XmlSerializationWriter xmlSerializationWriter = new XmlSerializationWriter(writer))
            {
                xmlSerializationWriter.Write(node);
            }
        }
    }
}
