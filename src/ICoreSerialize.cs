/*
 * Objects that load their state from a node and save it into one.
 */
namespace torneTec.HostCoreServer
{
    public interface ICoreSerialize
    {
        void Read(ICoreSerializeNode node);
        void Write(ICoreSerializeNode node);
    }
}
