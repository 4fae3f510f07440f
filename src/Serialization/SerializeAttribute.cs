/*
 * Marks a public field, property or parameterless method as the source for the
 * SerializeConstructor parameter whose name equals ParameterName.
 */
using System;

namespace torneTec.HostCoreServer.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SerializeAttribute : Attribute
    {
        public SerializeAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName
        { get; private set; }
    }
}
