/*
 * Checks that text taken through the buffering calls of BufferedTextReader is kept and handed out
 * again by the ordinary reading calls. Lines and character blocks come back from Peek, Read and
 * ReadToEnd in their first order, with their line breaks. At the end of the input the buffering
 * calls give null and zero, and the text still stays readable.
 */
using System.IO;
using torneTec.HostCoreServer.Serialization;
using Xunit;

namespace CoreSerializeLib.Tests
{
    public class BufferedTextReaderTests
    {
        [Fact]
        public void BufferedTextIsReadAgainBeforeTheRest()
        {
            BufferedTextReader reader = new BufferedTextReader(new StringReader("one\r\ntwo\nthree and more"));

            // Both "\r\n" and "\n" end a line, and the returned line holds neither.
            Assert.Equal("one", reader.ReadLineIntoBuffer());
            Assert.Equal("two", reader.ReadLineIntoBuffer());
            char[] chars = new char[5];
            Assert.Equal(5, reader.ReadIntoBuffer(chars, 0, 5));
            Assert.Equal("three", new string(chars));

            // 'o' is the first character of "one", not the space after "three", so reading starts
            // again at the front of the buffer.
            Assert.Equal('o', reader.Peek());
            Assert.Equal('o', reader.Read());
            Assert.Equal("ne\r\ntwo\nthree and more", reader.ReadToEnd());
        }

        [Fact]
        public void BufferingStopsAtTheEnd()
        {
            BufferedTextReader reader = new BufferedTextReader(new StringReader("ab\ncd"));
            char[] chars = new char[10];

            Assert.Equal("ab", reader.ReadLineIntoBuffer());
            Assert.Equal("cd", reader.ReadLineIntoBuffer());
            Assert.Null(reader.ReadLineIntoBuffer());
            Assert.Equal(0, reader.ReadIntoBuffer(chars, 0, 10));
            Assert.Equal("ab\ncd", reader.ReadToEnd());
        }
    }
}
