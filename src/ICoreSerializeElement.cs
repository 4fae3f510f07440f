/*
 * A named object value with its own attributes, held by a parent node.
 */
namespace torneTec.HostCoreServer
{
    public interface ICoreSerializeElement
    {
        string Name
        { get; }

        ICoreSerializeAttributes Attributes
        { get; }

        object Value
        { get; set; }

        ICoreSerializeNode Parent
        { get; }
    }
}
