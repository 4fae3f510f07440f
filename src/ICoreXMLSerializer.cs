/*
 * Adds string input and output to ICoreSerializer; obsolete in favour of IXmlSerializer.
 */
using System;

namespace torneTec.HostCoreServer
{
    [Obsolete("Use IXmlSerializer instead.")]
    public interface ICoreXMLSerializer : ICoreSerializer
    {
        void ConsumeStream(string StreamData);
        string CreateStream();
    }
}
