using System;
namespace torneTec.HostCoreServer
{
    /// <summary>
    /// Defines information for an object that serialize or deserialize object.
    /// </summary>
    [Obsolete("Use IXmlSerializer instead.")]
    public interface ICoreSerializer
    {
        /// <summary>
        /// Mode chooses reading or writing; csmTextRead is obsolete in favour of ConsumeStream.
        /// </summary>
        void Open(CoreSerializeModes Mode, string Name);
        void Close();
        ICoreSerializeNode RootNode
        { get; }
    }
}
