/*
 * Checks XmlSerializer, which writes a node tree as XML and reads it back. Write and Read make the
 * full round trip in memory. Document builds a small document by hand with a chosen Info version,
 * element type name and text, so that reading can be tested on input the writer would not make.
 * The tests cover typed scalar values, collections and custom objects, failures on write and read,
 * independence from the current culture, and reading text written by CoreXMLSerializerClass.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using torneTec.HostCoreServer;
using torneTec.HostCoreServer.Serialization;
using Xunit;

namespace CoreSerializeLib.Tests
{
    public class XmlSerializerTests
    {
        static string Write(ICoreSerializeNode node)
        {
            StringWriter writer = new StringWriter();
            new XmlSerializer().Write(writer, node);
            return writer.ToString();
        }

        static ICoreSerializeNode Read(string xml)
        {
            return new XmlSerializer().Read(new StringReader(xml));
        }

        static string Document(string version, string type, string value)
        {
            // The result is a Document with Info, a single node root and one element e; for
            // example Document("2", "System.Object", "x") gives <e Type="System.Object">x</e>.
            return "<Document><Info Version=\"" + version + "\"/><Nodes><root><Elements><e Type=\"" + type + "\">"
                + value + "</e></Elements><Nodes/></root></Nodes></Document>";
        }

        [Fact]
        public void TreeAndTypedValuesComeBackFromTheCurrentFormat()
        {
            // Each value tests one thing: 0.1 + 0.2 is not exactly 0.3, so every digit of the
            // double must survive; the string holds <, &, and both quote marks, which XML must
            // escape; the long needs more than 32 bits; and null and DBNull must stay apart.
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "int", 42 },
                { "long", 1L << 40 },
                { "float", 1.25f },
                { "double", 0.1 + 0.2 },
                { "infinity", double.PositiveInfinity },
                { "string", "a < b & \"c\" 'd'" },
                { "bool", true },
                { "decimal", 12.345m },
                { "date", new DateTime(2026, 12, 13, 19, 24, 37) },
                { "enum", Shade.Dark },
                { "null", null },
                { "dbNull", DBNull.Value },
            };
            ICoreSerializeNode root = new CoreSerializeNodeClass("root");
            root.ClassID = "{ROOT}";
            root.Version = 3;
            root.Attributes.Create("title").Value = "T";
            foreach (KeyValuePair<string, object> value in values)
            {
                root.Elements.Create(value.Key).Value = value.Value;
            }
            root.Elements.Item("int").Attributes.Create("unit").Value = "m";
            root.Nodes.Create("child").ClassID = "{CHILD}";
            root.Nodes.Item(0).Nodes.Create("grandchild");

            string xml = Write(root);
            ICoreSerializeNode read = Read(xml);

            Assert.Contains("<Document>", xml);
            // The document format carries Version 2 in Info, apart from the node's own Version 3,
            // which is checked after reading.
            Assert.Contains("<Info Version=\"2\" />", xml);
            Assert.Contains("<Nodes>", xml);
            Assert.Equal("root", read.Name);
            Assert.Equal("{ROOT}", read.ClassID);
            Assert.Equal(3, read.Version);
            Assert.Equal("T", read.Attributes.Item("title").Value);
            Assert.Equal("m", read.Elements.Item("int").Attributes.Item("unit").Value);
            foreach (KeyValuePair<string, object> value in values)
            {
                object readValue = read.Elements.Item(value.Key).Value;
                Assert.Equal(value.Value, readValue);
                // The types are compared as well, so a float must not come back as a double, nor
                // Shade.Dark as a number; for the null entry both sides give null through the ?.
                // operator.
                Assert.Equal(value.Value?.GetType(), readValue?.GetType());
            }
            Assert.Equal("{CHILD}", read.Nodes.Item(0).ClassID);
            Assert.Equal("grandchild", read.Nodes.Item(0).Nodes.Item(0).Name);
        }

        [Fact]
        public void CollectionsAndCustomObjectsComeBack()
        {
            ICoreSerializeNode root = new CoreSerializeNodeClass("root");
            // These values cover an array, a list, a dictionary and generic lists nested in
            // another list, each with its exact type, since the casts below would throw otherwise.
            root.Elements.Create("array").Value = new[] { 1, 2, 3 };
            root.Elements.Create("list").Value = new List<string> { "a", "b" };
            root.Elements.Create("dictionary").Value = new Dictionary<string, int> { { "one", 1 }, { "two", 2 } };
            root.Elements.Create("lists").Value = new List<List<int>> { new List<int> { 1 }, new List<int> { 2, 3 } };
            root.Elements.Create("point").Value = new Point(7, "seven");
            root.Elements.Create("settings").Value = new Settings("s", 2.5);
            // A null inside a list must come back as a null entry, and the nulls in the members of
            // Settings and Point must stay null.
            root.Elements.Create("nulls").Value = new List<string> { null, "b" };
            root.Elements.Create("unnamed").Value = new Settings(null, 2.5);
            root.Elements.Create("unlabelled").Value = new Point(1, null);

            ICoreSerializeNode read = Read(Write(root));

            Assert.Equal(new[] { 1, 2, 3 }, (int[])read.Elements.Item("array").Value);
            Assert.Equal(new List<string> { "a", "b" }, (List<string>)read.Elements.Item("list").Value);
            Dictionary<string, int> dictionary = (Dictionary<string, int>)read.Elements.Item("dictionary").Value;
            // Entries are checked by key and by count, not by order.
            Assert.Equal(2, dictionary["two"]);
            Assert.Equal(2, dictionary.Count);
            List<List<int>> lists = (List<List<int>>)read.Elements.Item("lists").Value;
            Assert.Equal(new[] { 2, 3 }, lists[1]);
            Point point = (Point)read.Elements.Item("point").Value;
            Assert.Equal(7, point.X);
            Assert.Equal("seven", point.Label);
            Settings settings = (Settings)read.Elements.Item("settings").Value;
            Assert.Equal("s", settings.Name);
            Assert.Equal(2.5, settings.Size);
            Assert.Equal(new List<string> { null, "b" }, (List<string>)read.Elements.Item("nulls").Value);
            Assert.Null(((Settings)read.Elements.Item("unnamed").Value).Name);
            Assert.Null(((Point)read.Elements.Item("unlabelled").Value).Label);
        }

        [Fact]
        public void MissingSerializeMemberAndUnreadableTypesThrow()
        {
            ICoreSerializeNode root = new CoreSerializeNodeClass("root");
            // The constructor parameter "missing" matches no Serialize member of Unserializable.
            root.Elements.Create("bad").Value = new Unserializable(1);

            // Assert.Throws needs the exact type, so writing throws System.Exception itself, not a
            // subclass.
            Assert.Throws<Exception>(() => Write(root));
            // Each of these type names makes reading throw XmlException, among them a list whose
            // item type is StringBuilder and whose text is empty.
            Assert.Throws<XmlException>(() => Read(Document("2", "System.Object", "x")));
            Assert.Throws<XmlException>(() => Read(Document("2", "System.Text.StringBuilder", "x")));
            Assert.Throws<XmlException>(() => Read(Document("2", "System.Collections.Generic.List`1[[System.Text.StringBuilder]]", "")));
        }

        [Fact]
        public void CultureDoesNotChangeTheFormat()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // fr-FR writes decimals with a comma, so a format that followed the culture would give
            // "1,5".
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                ICoreSerializeNode root = new CoreSerializeNodeClass("root");
                root.Elements.Create("e").Value = 1.5;

                string xml = Write(root);
                // The writer still writes "1.5" with a point while fr-FR is the current culture.
                Assert.Contains(">1.5<", xml);
                Assert.Equal(1.5, Read(xml).Elements.Item("e").Value);
                // A hand-made document with Info Version 1 is read the same way.
                Assert.Equal(1.5, Read(Document("1", "System.Double", "1.5")).Elements.Item("e").Value);
                // Read and Write leave the current culture as they found it.
                Assert.Equal("fr-FR", CultureInfo.CurrentCulture.Name);
            }
            finally
            {
                // The culture is restored even when an assert fails, so tests that run later see
                // the culture they started with.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void OldFormatIsRecognisedAndRead()
        {
            CoreXMLSerializerClass serializer = new CoreXMLSerializerClass();
            serializer.RootNode.ClassID = "{OLD}";
            serializer.RootNode.Attributes.Create("title").Value = "T";
            // The 300-character value makes the stream longer than 256 characters, as the assert
            // below checks.
            serializer.RootNode.Elements.Create("text").Value = new string('x', 300);
            serializer.RootNode.Nodes.Create("child").Elements.Create("number").Value = 1.5;
            string text = serializer.CreateStream();

            // XmlSerializer.Read takes text from CoreXMLSerializerClass.CreateStream, not from
            // XmlSerializer.Write, and still rebuilds ClassID, attributes, elements and child
            // nodes.
            ICoreSerializeNode read = Read(text);

            Assert.True(text.Length > 256);
            Assert.Equal("{OLD}", read.ClassID);
            Assert.Equal("T", read.Attributes.Item("title").Value);
            Assert.Equal(new string('x', 300), read.Elements.Item("text").Value);
            Assert.Equal(1.5, read.Nodes.Item(0).Elements.Item("number").Value);
        }
    }
}
