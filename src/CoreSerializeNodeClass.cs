/*
 * A node in the serialize tree holds a name, a class id, a version that starts at 1, attributes,
 * named value elements and child nodes. The constructor makes this node the Parent of both child
 * collections, so each element or node they create reports this node as its Parent.
 */
namespace torneTec.HostCoreServer
{
    public class CoreSerializeNodeClass : ICoreSerializeNode
    {
        public CoreSerializeNodeClass(string name)
        {
            Version = 1;
            this.Name = name;
            this.Attributes = new CoreSerializeAttributesClass();

            var elements = new CoreSerializeElementsClass();
            elements.Parent = this;
            Elements = elements;

            var nodes = new CoreSerializeNodesClass();
            nodes.Parent = this;
            Nodes = nodes;
        }

        public ICoreSerializeAttributes Attributes { get; private set; }

        public string ClassID { get; set; }

        public ICoreSerializeElements Elements { get; private set; }

        public string Name { get; private set; }

        public ICoreSerializeNodes Nodes { get; private set; }

        public int Version { get; set; }

        public ICoreSerializeNode Parent { get; internal set; }
    }
}
