/*
 * Reads a node tree from text, or writes one out as text.
 */
using System.IO;

namespace torneTec.HostCoreServer.Serialization
{
    public interface IXmlSerializer
    {
        ICoreSerializeNode Read(TextReader reader);
        void Write(TextWriter writer, ICoreSerializeNode node);
    }
}
