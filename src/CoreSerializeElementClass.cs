/*
 * An element is a named value of any object type with its own attributes; its Parent is set by the
 * elements collection that creates it.
 */
namespace torneTec.HostCoreServer
{
    public class CoreSerializeElementClass : ICoreSerializeElement
    {
        public CoreSerializeElementClass(string name)
        {
            this.Name = name;
            this.Attributes = new CoreSerializeAttributesClass();
        }

        public ICoreSerializeAttributes Attributes { get; private set; }

        public string Name { get; private set; }

        public object Value { get; set; }

        public ICoreSerializeNode Parent { get; internal set; }

    }
}
