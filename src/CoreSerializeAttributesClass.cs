/*
 * Holds attributes in a dictionary keyed by name, so each name occurs at most once. Attributes are
 * reached by name or by position. Find resolves a position by walking the dictionary's value
 * enumerator, so positions follow that enumeration order and later ones move down when an
 * attribute is removed.
 */
using System;
using System.Collections.Generic;

namespace torneTec.HostCoreServer
{
	public class CoreSerializeAttributesClass : ICoreSerializeAttributes
	{
		private readonly Dictionary<string, ICoreSerializeAttribute> attributes = new Dictionary<string, ICoreSerializeAttribute>();

		public CoreSerializeAttributesClass()
		{
		}

		public int Count
		{
			get { return this.attributes.Count; }
		}

		public IEnumerable<string> Names
		{
			get { return this.attributes.Keys; }
		}

		public bool Contains(string name)
		{
			return this.attributes.ContainsKey(name);
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException when the name is already present, so an existing
		/// attribute is never replaced.
		/// </summary>
		public ICoreSerializeAttribute Create(string name)
		{
			ICoreSerializeAttribute result = new CoreSerializeAttributeClass(name);
			attributes.Add(name, result);
			return result;
		}

		public IEnumerator<ICoreSerializeAttribute> GetEnumerator()
		{
			return this.attributes.Values.GetEnumerator();
		}

		/// <summary>
		/// Returns 1 when the name is present and 0 otherwise, an int rather than a bool.
		/// </summary>
		public int IsAvailable(string Name)
		{
			if (!this.attributes.ContainsKey(Name))
				return 0;
			else
				return 1;
		}

		/// <summary>
		/// An int is taken as a position and a string as a name. A missing name throws
		/// KeyNotFoundException from the dictionary indexer, and any other index type throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public ICoreSerializeAttribute Item(object Index)
		{
			if (Index is int)
			{
				IEnumerator<ICoreSerializeAttribute> enumerator = this.Find((int)Index);
				ICoreSerializeAttribute result = enumerator.Current;

				if (result != null)
					return result;
				else
					throw new ArgumentOutOfRangeException();
			}

			if (Index is string)
			{
				return this.attributes[(string)Index];
			}

			throw new ArgumentOutOfRangeException();
		}

		public void RemoveAll()
		{
			this.attributes.Clear();
		}

		public void Remove(object Index)
		{
			string name = null;
			if (Index is int)
			{
				name = this.Find((int)Index).Current?.Name;
			}
			if (Index is string)
			{
				name = (string)Index;
			}

			if (name != null)
				this.attributes.Remove(name);
			else
				throw new ArgumentOutOfRangeException();
		}

		/// <summary>
		/// Calls MoveNext index + 1 times. For index 2 it moves three times and stops on the third
		/// value; past the end, Current is null.
		/// </summary>
		IEnumerator<ICoreSerializeAttribute> Find(int index)
		{
			IEnumerator<ICoreSerializeAttribute> enumerator = this.attributes.Values.GetEnumerator();
			enumerator.Reset();

			do
			{
				enumerator.MoveNext();
			}
			while (index-- != 0);

			return enumerator;
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
