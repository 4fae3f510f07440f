/*
 * Keeps child nodes in a list, so order is insertion order, positions are list indexes and names
 * may repeat. Add and Create set each node's Parent to this collection's Parent, which is the node
 * that owns the list.
 */
using torneTec.HostCoreServer;
using System.Collections;
using System.Collections.Generic;

namespace torneTec.HostCoreServer
{
	public class CoreSerializeNodesClass : ICoreSerializeNodes
	{
		private readonly List<ICoreSerializeNode> nodes = new List<ICoreSerializeNode>();

		public CoreSerializeNodesClass()
		{
		}

		public int Count
		{
			get { return this.nodes.Count; }
		}

		/// <summary>
		/// The cast accepts only CoreSerializeNodeClass. Any other implementation throws
		/// InvalidCastException after it has already been appended.
		/// </summary>
		public void Add(ICoreSerializeNode SerializeNode)
		{
			nodes.Add(SerializeNode);
			((CoreSerializeNodeClass)SerializeNode).Parent = this.Parent;
		}

		public ICoreSerializeNode Create(string name)
		{
			CoreSerializeNodeClass node = new CoreSerializeNodeClass(name);
			this.Add(node);
			node.Parent = this.Parent;
			return node;
		}

		public IEnumerator<ICoreSerializeNode> GetEnumerator()
		{
			return this.nodes.GetEnumerator();
		}

		/// <summary>
		/// An index outside 0..Count-1 throws ArgumentOutOfRangeException from the list.
		/// </summary>
		public ICoreSerializeNode Item(int Index)
		{
			return this.nodes[Index];
		}

		public void RemoveAll()
		{
			this.nodes.Clear();
		}

		public void Remove(int Index)
		{
			this.nodes.RemoveAt(Index);
		}

		public ICoreSerializeNode Parent
		{
			get;
			internal set;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
