/*
 * Types that XmlSerializerTests stores as element values and expects to get back. Point is rebuilt
 * through its SerializeConstructor from its Serialize members. Settings writes its fields through
 * SetSerializeData and is rebuilt by its constructor taking SerializationData. Unserializable has
 * a marked constructor whose parameter matches no Serialize member, and the tests expect writing
 * it to throw.
 */
using torneTec.HostCoreServer.Serialization;

namespace CoreSerializeLib.Tests
{
    public enum Shade
    {
        Light,
        Dark,
    }

    public class Point
    {
        /// <summary>
        /// The parameter names x and label are the same as the names given in the Serialize
        /// attributes below.
        /// </summary>
        [SerializeConstructor]
        public Point(int x, string label)
        {
            this.X = x;
            this.Label = label;
        }

        [Serialize("x")]
        public int X { get; private set; }

        [Serialize("label")]
        public string Label;
    }

    public class Settings : ISerializable
    {
        public Settings(string name, double size)
        {
            this.Name = name;
            this.Size = size;
        }

        public Settings(SerializationData data)
        {
            // These are the keys SetSerializeData stores, and the casts need the values back as
            // string and double.
            this.Name = (string)data.GetValue("Name");
            this.Size = (double)data.GetValue("Size");
        }

        public string Name { get; private set; }
        public double Size { get; private set; }

        public void SetSerializeData(SerializationData data)
        {
            data.SetValue("Name", this.Name);
            data.SetValue("Size", this.Size);
        }
    }

    public class Unserializable
    {
        [SerializeConstructor]
        public Unserializable(int missing)
        {
        }
    }
}
