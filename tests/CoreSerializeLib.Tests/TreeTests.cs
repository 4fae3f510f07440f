/*
 * Checks the tree of CoreSerializeNodeClass in memory. Each node has three collections
 * (attributes, elements and child nodes), and entries in them are found by index or by name in the
 * order they were created. Every entry links back to its owning node through Parent. The tests
 * remove entries one at a time and all at once, and expect errors for an index past the end and
 * for a name that is used twice.
 */
using System;
using torneTec.HostCoreServer;
using Xunit;

namespace CoreSerializeLib.Tests
{
    public class TreeTests
    {
        [Fact]
        public void NodeHoldsAttributesElementsAndChildNodes()
        {
            ICoreSerializeNode root = new CoreSerializeNodeClass("root");
            root.Attributes.Create("a").Value = "1";
            root.Attributes.Create("b").Value = "2";
            ICoreSerializeElement element = root.Elements.Create("e");
            element.Value = 5;
            root.Elements.Create("f");
            ICoreSerializeNode child = root.Nodes.Create("child");
            ICoreSerializeNode added = new CoreSerializeNodeClass("added");
            child.Nodes.Add(added);

            // Item(1) is "b", the second attribute created, so indexes start at zero and follow
            // creation order.
            Assert.Equal("2", root.Attributes.Item(1).Value);
            Assert.Equal("1", root.Attributes.Item("a").Value);
            Assert.Same(element, root.Elements.Item(0));
            Assert.Same(element, root.Elements.Item("e"));
            Assert.Same(child, root.Nodes.Item(0));
            Assert.True(root.Attributes.Contains("a"));
            Assert.False(root.Elements.Contains("x"));
            // IsAvailable gives 1 or 0 as a number, where Contains gives a bool.
            Assert.Equal(1, root.Elements.IsAvailable("e"));
            Assert.Equal(0, root.Attributes.IsAvailable("x"));
            Assert.Equal(new[] { "a", "b" }, root.Attributes.Names);
            Assert.Equal(new[] { "e", "f" }, root.Elements.Names);
            Assert.Same(root, element.Parent);
            Assert.Same(root, child.Parent);
            // Add sets Parent on a node made elsewhere, just as Create does for the entries it
            // makes.
            Assert.Same(child, added.Parent);

            // Removing index 0 drops "a", so "b" moves to index 0.
            root.Attributes.Remove(0);
            Assert.Equal(new[] { "b" }, root.Attributes.Names);
            root.Attributes.Remove("b");
            // Index 1 is "f", the second element, so only "e" is left.
            root.Elements.Remove(1);
            Assert.Equal(new[] { "e" }, root.Elements.Names);
            root.Elements.Remove("e");
            root.Nodes.Remove(0);
            // A total count of zero means all three collections are empty.
            Assert.Equal(0, root.Attributes.Count + root.Elements.Count + root.Nodes.Count);

            // The child still holds "added" after it was removed from root, so all three RemoveAll
            // calls below have something to clear.
            child.Attributes.Create("c");
            child.Elements.Create("g");
            child.Attributes.RemoveAll();
            child.Elements.RemoveAll();
            child.Nodes.RemoveAll();
            Assert.Equal(0, child.Attributes.Count + child.Elements.Count + child.Nodes.Count);
        }

        [Fact]
        public void IndexPastTheEndAndDuplicateNamesThrow()
        {
            ICoreSerializeNode node = new CoreSerializeNodeClass("node");
            node.Attributes.Create("a");
            node.Elements.Create("e");
            node.Nodes.Create("n");

            // Each collection holds one entry, so index 1 is past the end in all three.
            Assert.Throws<ArgumentOutOfRangeException>(() => node.Attributes.Item(1));
            Assert.Throws<ArgumentOutOfRangeException>(() => node.Elements.Item(1));
            Assert.Throws<ArgumentOutOfRangeException>(() => node.Nodes.Item(1));
            // Creating a name that already exists throws; this is checked for attributes and
            // elements only.
            Assert.Throws<ArgumentException>(() => node.Attributes.Create("a"));
            Assert.Throws<ArgumentException>(() => node.Elements.Create("e"));
        }
    }
}
