/*
 * Writer and reader share one MemoryStream, and with it one position: each Write appends at that
 * position and each Read continues from it. A stream built from a byte array starts at position 0,
 * so it is read from the start. Strings and lists write their count first, and lists hand each
 * item to a caller's callback so items can nest any of these values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Cyvovo.Novapoint.Service.Streaming
{
    /// <summary>
    /// The byte stream of the model server's protocol: little-endian values in call order. A string
    /// is its byte count followed by its bytes, a list its item count followed by its items; a count
    /// of -1 stands for null.
    /// </summary>
    public class BinaryStream
    {
        /// <summary>
        /// The only store behind both the writer and the reader; ToArray returns its whole content
        /// whatever the position.
        /// </summary>
        private readonly MemoryStream _buffer;
        private readonly BinaryWriter _writer;
        private readonly BinaryReader _reader;

        public BinaryStream()
            : this(new MemoryStream())
        {
        }

        public BinaryStream(byte[] data)
            : this(new MemoryStream(data))
        {
        }

        private BinaryStream(MemoryStream buffer)
        {
            _buffer = buffer;
            _writer = new BinaryWriter(buffer);
            _reader = new BinaryReader(buffer);
        }

        public byte[] ToArray()
        {
            return _buffer.ToArray();
        }

        public void Write(uint value) => _writer.Write(value);

        public void Write(int value) => _writer.Write(value);

        public void Write(double value) => _writer.Write(value);

        /// <summary>
        /// Guid.ToByteArray gives 16 bytes, which Read(out Guid) passes back to the Guid
        /// constructor, so a value comes back unchanged.
        /// </summary>
        public void Write(Guid value) => _writer.Write(value.ToByteArray());

        /// <summary>
        /// A null string writes only -1. An empty string writes 0 and no bytes, so it reads back as
        /// "" and not as null. For example, "ab" in ASCII writes the count 2 as four bytes, then
        /// two bytes. The reader must use the same encoding.
        /// </summary>
        public void Write(string value, Encoding encoding)
        {
            if (value == null)
            {
                _writer.Write(-1);
                return;
            }

            var bytes = encoding.GetBytes(value);
            _writer.Write(bytes.Length);
            _writer.Write(bytes);
        }

        /// <summary>
        /// The count goes out before the items; writeItem gets this stream so it can use any Write
        /// overload.
        /// </summary>
        public void Write<T>(List<T> items, Action<BinaryStream, T> writeItem)
        {
            if (items == null)
            {
                _writer.Write(-1);
                return;
            }

            _writer.Write(items.Count);
            foreach (var item in items)
            {
                writeItem(this, item);
            }
        }

        public void Read(out uint value) => value = _reader.ReadUInt32();

        public void Read(out int value) => value = _reader.ReadInt32();

        public void Read(out double value) => value = _reader.ReadDouble();

        public void Read(out Guid value) => value = new Guid(ReadBytes(16));

        public void Read(out string value, Encoding encoding)
        {
            var length = _reader.ReadInt32();
            // Any negative length reads back as null, not only -1.
            value = length < 0 ? null : encoding.GetString(ReadBytes(length));
        }

        public void Read<T>(out List<T> items, Func<BinaryStream, T> readItem)
        {
            var count = _reader.ReadInt32();
            if (count < 0)
            {
                items = null;
                return;
            }

            items = new List<T>(count);
            for (var i = 0; i < count; i++)
            {
                items.Add(readItem(this));
            }
        }

        /// <summary>
        /// BinaryReader.ReadBytes returns fewer bytes at the end of the stream instead of failing,
        /// so a short read is turned into EndOfStreamException here.
        /// </summary>
        private byte[] ReadBytes(int count)
        {
            var bytes = _reader.ReadBytes(count);
            if (bytes.Length != count)
            {
                throw new EndOfStreamException();
            }

            return bytes;
        }
    }
}
