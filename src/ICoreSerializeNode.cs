/*
 * One node of a serialize tree: a name, ClassID and Version, ordinary attributes, named elements,
 * child nodes and its parent.
 */
namespace torneTec.HostCoreServer
{
    public interface ICoreSerializeNode
    {
        string Name
        { get; }

        ICoreSerializeNodes Nodes
        { get; }

        ICoreSerializeElements Elements
        { get; }

        ICoreSerializeAttributes Attributes
        { get; }

        string ClassID
        { get; set; }

        int Version
        { get; set; }

        ICoreSerializeNode Parent
        { get; }
    }
}
