/*
 * A node's collection of named elements, enumerable and countable. Elements are created by name,
 * fetched or removed through an object index, and tested with Contains. Parent is the owning node.
 */
using System;
using System.Collections.Generic;

namespace torneTec.HostCoreServer
{
    public interface ICoreSerializeElements : IEnumerable<ICoreSerializeElement>
    {
        int Count
        { get; }
        IEnumerable<string> Names
        { get; }

        [Obsolete("Use Contains method instead.")]
        int IsAvailable(string Name);
        bool Contains(string name);
        ICoreSerializeElement Item(object Index);
        ICoreSerializeElement Create(string Name);
        void Remove(object Index);
        void RemoveAll();

        ICoreSerializeNode Parent
        { get; }
    }
}
