/*
 * Collection of named string attributes, enumerable and countable. Items are created by name, and
 * fetched or removed through an object index. Contains tests for a name, and the obsolete
 * IsAvailable defers to it.
 */
using System;
using System.Collections.Generic;

namespace torneTec.HostCoreServer
{
    /// <summary>
    /// Defines information for a collection of attributes
    /// </summary>
    public interface ICoreSerializeAttributes : IEnumerable<ICoreSerializeAttribute>
    {
        int Count
        { get; }
        IEnumerable<string> Names
        { get; }

        [Obsolete("Use the Contains method instead.")]
        int IsAvailable(string Name);
        bool Contains(string name);
        ICoreSerializeAttribute Item(object Index);
        ICoreSerializeAttribute Create(string Name);
        void Remove(object Index);
        void RemoveAll();
    }
}
