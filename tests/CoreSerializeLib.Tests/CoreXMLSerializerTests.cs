/*
 * Checks CoreXMLSerializerClass on three paths. A tree built under RootNode becomes text through
 * CreateStream and is rebuilt by ConsumeStream or by Open in csmTextRead mode. In csmWrite mode
 * the tree goes to a file on Close and is loaded again by Open in csmRead mode. Failures come out
 * as MessageException with the file path in its text, while malformed XML gives XmlException.
 * Reading always uses a fresh serializer, so the values can only come from the text or the file.
 */
using System;
using System.IO;
using System.Xml;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.HostCoreServer;
using Xunit;

namespace CoreSerializeLib.Tests
{
    public class CoreXMLSerializerTests
    {
        [Fact]
        public void StreamBringsBackTypedValues()
        {
            DateTime date = new DateTime(2026, 12, 13, 19, 24, 37);
            CoreXMLSerializerClass writer = new CoreXMLSerializerClass();
            ICoreSerializeElements elements = writer.RootNode.Elements;
            elements.Create("int").Value = 42;
            elements.Create("short").Value = (short)-7;
            elements.Create("double").Value = 1.5;
            elements.Create("decimal").Value = 2.25m;
            elements.Create("inf").Value = double.PositiveInfinity;
            elements.Create("negativeInf").Value = double.NegativeInfinity;
            elements.Create("nan").Value = double.NaN;
            elements.Create("date").Value = date;
            elements.Create("array").Value = new object[] { 1, new object[] { "a", 2 } };
            elements.Create("null").Value = null;
            elements.Create("dbNull").Value = DBNull.Value;
            // CreateStream returns the whole tree as one string, which the new serializer below
            // takes as its only input.
            string text = writer.CreateStream();

            CoreXMLSerializerClass reader = new CoreXMLSerializerClass();
            reader.ConsumeStream(text);
            elements = reader.RootNode.Elements;

            // The stream text holds 1.5 as "1,5" and 2.25 as "2,25", with a decimal comma.
            Assert.Contains(">1,5<", text);
            Assert.Contains(">2,25<", text);
            // Assert.Equal compares the boxed values with Equals, which is false for a short
            // against an int, so these lines also prove that each value keeps its type.
            Assert.Equal(42, elements.Item("int").Value);
            Assert.Equal((short)-7, elements.Item("short").Value);
            Assert.Equal(1.5, elements.Item("double").Value);
            Assert.Equal(2.25m, elements.Item("decimal").Value);
            Assert.Equal(double.PositiveInfinity, elements.Item("inf").Value);
            Assert.Equal(double.NegativeInfinity, elements.Item("negativeInf").Value);
            // double.Equals treats NaN as equal to NaN, so this passes only if NaN came back.
            Assert.Equal(double.NaN, elements.Item("nan").Value);
            Assert.Equal(date, elements.Item("date").Value);
            // The inner array comes back as object[] too, or this cast would throw.
            object[] array = (object[])elements.Item("array").Value;
            Assert.Equal(1, array[0]);
            Assert.Equal(new object[] { "a", 2 }, (object[])array[1]);
            Assert.Null(elements.Item("null").Value);
            // DBNull.Value is a single instance, so Same proves that DBNull comes back as DBNull
            // and not as null.
            Assert.Same(DBNull.Value, elements.Item("dbNull").Value);

            CoreXMLSerializerClass textReader = new CoreXMLSerializerClass();
            // In csmTextRead mode the second argument is the text itself, not a path.
            textReader.Open(CoreSerializeModes.csmTextRead, text);
            Assert.Equal(42, textReader.RootNode.Elements.Item("int").Value);
        }

        [Fact]
        public void FileIsWrittenOnCloseAndReadBack()
        {
            // A new Guid gives a file name that no other test run uses; finally deletes the file
            // even when an assert fails.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                CoreXMLSerializerClass writer = new CoreXMLSerializerClass();
                writer.Open(CoreSerializeModes.csmWrite, path);
                writer.RootNode.ClassID = "{FILE}";
                writer.RootNode.Nodes.Create("child").Elements.Create("value").Value = 3;
                // Nothing is known to be on disk before Close, so the reader is opened only after
                // it.
                writer.Close();

                CoreXMLSerializerClass reader = new CoreXMLSerializerClass();
                reader.Open(CoreSerializeModes.csmRead, path);

                Assert.Equal("{FILE}", reader.RootNode.ClassID);
                // The child is reached by index 0; its name "child" is not checked here.
                Assert.Equal(3, reader.RootNode.Nodes.Item(0).Elements.Item("value").Value);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ErrorsAreThrownAsMessages()
        {
            // The directory named by a new Guid does not exist, so both reading and writing this
            // path fail.
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "missing.xml");
            CoreXMLSerializerClass serializer = new CoreXMLSerializerClass();

            MessageException readError = Assert.Throws<MessageException>(() => serializer.Open(CoreSerializeModes.csmRead, missing));
            Assert.Contains(missing, readError.Message);

            // Opening for writing does not throw even though the path is missing; the error only
            // comes from Close, when the file is written.
            serializer.Open(CoreSerializeModes.csmWrite, missing);
            serializer.RootNode.ClassID = "{X}";
            MessageException writeError = Assert.Throws<MessageException>(() => serializer.Close());
            Assert.Contains(missing, writeError.Message);

            // 42 is no defined CoreSerializeModes value, and Open reports it as a
            // MessageException.
            Assert.Throws<MessageException>(() => serializer.Open((CoreSerializeModes)42, "x"));
            // Malformed text gives the plain XmlException, not a MessageException.
            Assert.Throws<XmlException>(() => serializer.ConsumeStream("<root><open></root>"));
        }
    }
}
