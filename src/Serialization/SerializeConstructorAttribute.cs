/*
 * Marks the public constructor whose parameters define the Item list that is written and read;
 * derived types don't inherit the mark.
 */
using System;

namespace torneTec.HostCoreServer.Serialization
{
    [AttributeUsage(AttributeTargets.Constructor, Inherited=false)]
    public sealed class SerializeConstructorAttribute : Attribute
    {
        public SerializeConstructorAttribute()
        {
        }
    }
}
