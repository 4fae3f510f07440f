/*
 * Objects that export their values into SerializationData for XML writing.
 */
namespace torneTec.HostCoreServer.Serialization
{
    public interface ISerializable
    {
        void SetSerializeData(SerializationData data);
    }
}
