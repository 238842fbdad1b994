// Stand-in for Zorro's BinarySerializer and BinaryDeserializer (Zorro.Core.Serizalization), written for PeakSuite's callers.
using System.IO;
using System.Text;

namespace Zorro.Core.Serizalization
{
    /// <summary>Writes values to a growing byte buffer, little-endian.</summary>
    public class BinarySerializer
    {
        /// <summary>
        /// Values go through a BinaryWriter into one MemoryStream, with strings in UTF-8 behind a
        /// length prefix and null written as empty. ToArray flushes first so buffered bytes are
        /// included.
        /// </summary>
        private readonly MemoryStream stream = new MemoryStream();
        private readonly BinaryWriter writer;

        public BinarySerializer()
        {
            writer = new BinaryWriter(stream, Encoding.UTF8);
        }

        public void WriteByte(byte value) => writer.Write(value);

        public void WriteBool(bool value) => writer.Write(value);

        public void WriteInt(int value) => writer.Write(value);

        public void WriteFloat(float value) => writer.Write(value);

        public void WriteString(string value) => writer.Write(value ?? string.Empty);

        public byte[] ToArray()
        {
            writer.Flush();
            return stream.ToArray();
        }
    }

    /// <summary>Reads values back in the order a BinarySerializer wrote them.</summary>
    public class BinaryDeserializer
    {
        private readonly BinaryReader reader;

        public BinaryDeserializer(byte[] bytes)
        {
            reader = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8);
        }

        public byte ReadByte() => reader.ReadByte();

        public bool ReadBool() => reader.ReadBoolean();

        public int ReadInt() => reader.ReadInt32();

        public float ReadFloat() => reader.ReadSingle();

        public string ReadString() => reader.ReadString();
    }
}
