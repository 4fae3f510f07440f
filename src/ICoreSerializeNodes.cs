/*
 * A parent's ordered child nodes, reached by integer position. Nodes can be created by name,
 * added, removed singly or cleared.
 */
using System;
using System.Collections.Generic;

namespace torneTec.HostCoreServer
{
    public interface ICoreSerializeNodes : IEnumerable<ICoreSerializeNode>
    {
        int Count
        { get; }
        ICoreSerializeNode Item(int Index);
        ICoreSerializeNode Create(string Name);

        void Remove(int Index);
        void RemoveAll();

        void Add(ICoreSerializeNode SerializeNode);


        ICoreSerializeNode Parent
        { get; }
    }
}
