/*
 * Holds one node's value elements in a dictionary keyed by name, so element names are unique
 * within a node. Create stamps each new element with this collection's Parent, which
 * CoreSerializeNodeClass sets to the owning node. Integer positions are resolved through Find,
 * which walks the dictionary's value enumerator in the same way as the attribute collection.
 */
using System.Collections;
using System.Collections.Generic;

namespace torneTec.HostCoreServer
{
	public class CoreSerializeElementsClass : ICoreSerializeElements
	{
		private readonly Dictionary<string, ICoreSerializeElement> elements = new Dictionary<string, ICoreSerializeElement>();

		public CoreSerializeElementsClass()
		{
		}

		public int Count
		{
			get { return this.elements.Count; }
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException on a duplicate name before Parent is assigned,
		/// so the collection is left unchanged.
		/// </summary>
		public ICoreSerializeElement Create(string name)
		{
			CoreSerializeElementClass result = new CoreSerializeElementClass(name);
			elements.Add(name, result);
			result.Parent = this.Parent;
			return result;
		}

		public IEnumerable<string> Names
		{
			get { return this.elements.Keys; }
		}

		public bool Contains(string name)
		{
			return this.elements.ContainsKey(name);
		}

		public IEnumerator<ICoreSerializeElement> GetEnumerator()
		{
			return this.elements.Values.GetEnumerator();
		}

		public int IsAvailable(string Name)
		{
			if (!this.elements.ContainsKey(Name))
				return 0;
			else
				return 1;
		}

		/// <summary>
		/// A string missing from the dictionary throws KeyNotFoundException. Any index that is
		/// neither an int nor a string throws ArgumentOutOfRangeException.
		/// </summary>
		public ICoreSerializeElement Item(object Index)
		{
			if (Index is int)
			{
				IEnumerator<ICoreSerializeElement> enumerator = this.Find((int)Index);
				ICoreSerializeElement result = enumerator.Current;

				if (result != null)
					return result;
				else
					throw new System.ArgumentOutOfRangeException();
			}

			if (Index is string)
			{
				return this.elements[(string)Index];
			}

			throw new System.ArgumentOutOfRangeException();
		}

		public void Remove(object Index)
		{
			string name = null;
			if (Index is int)
			{
				// For an out-of-range int, Current is null, which the else below turns into
				// ArgumentOutOfRangeException.
				name = this.Find((int)Index).Current?.Name;
			}
			if (Index is string)
			{
				name = (string)Index;
			}

			if (name != null)
				this.elements.Remove(name);
			else
				throw new System.ArgumentOutOfRangeException();
		}

		public void RemoveAll()
		{
			this.elements.Clear();
		}

		/// <summary>
		/// The owning node's constructor sets this. A collection created any other way keeps null
		/// here, and so do the elements it creates.
		/// </summary>
		public ICoreSerializeNode Parent
		{
			get;
			internal set;
		}

		/// <summary>
		/// MoveNext runs index + 1 times, so index 0 stops on the first value and index 1 on the
		/// second.
		/// </summary>
		IEnumerator<ICoreSerializeElement> Find(int index)
		{
			IEnumerator<ICoreSerializeElement> enumerator = this.elements.Values.GetEnumerator();
			enumerator.Reset();

			do
			{
				enumerator.MoveNext();
			}
			while (index-- != 0);

			return enumerator;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.elements.Values.GetEnumerator();
		}
	}

}
