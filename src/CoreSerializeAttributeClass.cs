/*
 * A named attribute whose name is fixed when it is created and whose string value starts empty
 * rather than null.
 */
using torneTec.HostCoreServer;

namespace torneTec.HostCoreServer
{
    public class CoreSerializeAttributeClass : ICoreSerializeAttribute
    {
        public CoreSerializeAttributeClass(string name)
        {
            this.Name = name;
            this.Value = string.Empty;
        }

        public string Name { get; private set; }
        public string Value { get; set; }
    }
}
