using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace torneTec.HostCoreServer.Serialization
{
    /// <summary>
    /// Implements a text reader that also provides buffering capabilities.
    /// This allows for reading into the buffer and then consuming from the
    /// buffer. After the data is consumed it is removed from the buffer and
    /// read from the underlying stream.
    /// </summary>
    public class BufferedTextReader : TextReader
    {
        /// <summary>
        /// Owned: Dispose also disposes this reader.
        /// </summary>
        private TextReader reader;
        private List<char> buffer;
        /// <summary>
        /// Position of the next buffered character to replay; characters before it have already
        /// been returned.
        /// </summary>
        private int index;

        /// <summary>
        /// Initializes a new instance of BufferedTextReader given the specified TextReader.
        /// The capacity of the buffer defaults to 256.
        /// </summary>
        /// <param name="reader">The TextReader to buffer from</param>
        public BufferedTextReader(TextReader reader) : this(reader, 256)
        {
        }

        /// <summary>
        /// Initializes a new instance of BufferedTextReader given the specified TextReader
        /// and capacity.
        /// </summary>
        /// <param name="reader">The TextReader to buffer from</param>
        /// <param name="capacity">The initial capacity of the buffer</param>
        public BufferedTextReader(TextReader reader, int capacity)
        {
            this.reader = reader;
            this.buffer = new List<char>(capacity);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                reader.Dispose();
                reader = null;
            }
        }

        /// <summary>
        /// Buffered characters are returned before the underlying reader is touched, so a caller
        /// that read ahead still sees every character in order.
        /// </summary>
        public override int Peek()
        {
            //if the index is less than the buffer size then
            //its value is returned from the buffer otherwise
            //its value is returned from the underlying reader
            if (index < this.buffer.Count)
            {
                return this.buffer[index];
            }
            else
            {
                return this.reader.Peek();
            }
        }

        public override int Read()
        {
            //if the index is less than the buffer size then
            //its value is read from the buffer otherwise
            //its value is read from the underlying reader
            if (index < this.buffer.Count)
            {
                // The buffer is not cleared here, even after its last character; the next Read
                // past the end clears it.
                return this.buffer[index++];
            }
            //index is equal to the buffer size, because this
            //represents the end of the buffer then clear the
            //buffer and reset the index
            else
            {
                //only perform reset if there is data in the buffer
                if (this.buffer.Count > 0)
                {
                    // Resetting keeps later ReadIntoBuffer calls from growing the buffer behind
                    // characters that were already consumed.
                    index = 0;
                    this.buffer.Clear();
                }

                //perform a straight read without buffering
                return this.reader.Read();
            }
        }

        /// <summary>
        /// Reads the next character and stores the value in the buffer.
        /// </summary>
        /// <returns>
        /// The next character in the data stream or -1 if there are no more characters.
        /// </returns>
        public int ReadIntoBuffer()
        {
            // Appended after any unread buffered characters, so order is kept when buffering and
            // reading are mixed.
            int i = this.reader.Read();

            if (i != -1)
            {
                // The cast happens only after the -1 end marker is excluded.
                this.buffer.Add((char)i);
            }

            return i;
        }

        /// <summary>
        /// Buffers one line and returns it without its break, though the break characters stay in
        /// the buffer. Returns null only when the stream ends before any character; an empty line
        /// returns an empty string.
        /// </summary>
        public string ReadLineIntoBuffer()
        {
            StringBuilder sb = new StringBuilder();

            while (true)
            {
                int i = this.ReadIntoBuffer();

                if (i == -1)
                {
                    if (sb.Length > 0)
                    {
                        return sb.ToString();
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    switch (i)
                    {
                        case '\n':
                        case '\r':

                            // \r\n counts as one break: the \n is buffered too, so it is not taken
                            // as a second, empty line. Peek asks the underlying reader because new
                            // characters come from there.
                            if (i == '\r' && this.reader.Peek() == '\n')
                            {
                                this.ReadIntoBuffer();
                            }

                            return sb.ToString();
                        default:
                            sb.Append((char)i);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the caller's array and the internal buffer at once, so a later Read replays the
        /// same characters. Returns less than count only at end of stream.
        /// </summary>
        public int ReadIntoBuffer(char[] buffer, int index, int count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            // Example: a 256-character array with index 250 has room for 6, so a count of 10
            // throws.
            if ((buffer.Length - index) < count)
            {
                throw new ArgumentException();
            }

            int charsRead = 0;

            while (charsRead < count)
            {
                int i = this.ReadIntoBuffer();

                if (i == -1)
                {
                    return charsRead;
                }

                buffer[index + charsRead++] = (char)i;
            }

            return charsRead;
        }
    }
}
