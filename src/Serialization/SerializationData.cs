/*
 * String-keyed bag of values that an ISerializable object fills for writing and receives through
 * its constructor when read back. Enumeration yields the pairs in dictionary order, which sets the
 * order of the written child elements.
 */
using System.Collections;
using System.Collections.Generic;

namespace torneTec.HostCoreServer.Serialization
{
    public sealed class SerializationData : IEnumerable<KeyValuePair<string, object>>
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        public SerializationData()
        {
        }

        public int Count
        {
            get { return data.Count; }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an id that was never set.
        /// </summary>
        public object GetValue(string id)
        {
            return data[id];
        }

        /// <summary>
        /// Setting an existing id replaces its value rather than adding a duplicate.
        /// </summary>
        public void SetValue(string id, object value)
        {
            data[id] = value;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return data.GetEnumerator();
        }

        IEnumerator<KeyValuePair<string, object>> IEnumerable<KeyValuePair<string, object>>.GetEnumerator()
        {
            return data.GetEnumerator();
        }
    }
}
