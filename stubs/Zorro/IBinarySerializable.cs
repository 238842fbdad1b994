// Stand-in for Zorro's IBinarySerializable (Zorro.Core.Serizalization), written for PeakSuite's callers.
namespace Zorro.Core.Serizalization
{
    /// <summary>Data that writes itself to bytes and reads itself back, as sent in RPCs.</summary>
    public interface IBinarySerializable
    {
        void Serialize(BinarySerializer serializer);

        void Deserialize(BinaryDeserializer deserializer);

        public static byte[] ToManagedArray<T>(T data) where T : IBinarySerializable
        {
            var serializer = new BinarySerializer();
            data.Serialize(serializer);
            return serializer.ToArray();
        }

        public static T FromManagedArray<T>(byte[] bytes) where T : IBinarySerializable, new()
        {
            var data = new T();
            data.Deserialize(new BinaryDeserializer(bytes));
            return data;
        }
    }
}
