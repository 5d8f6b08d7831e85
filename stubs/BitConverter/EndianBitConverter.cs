// Stand-in for the BitConverter package's EndianBitConverter: little-endian, whatever the machine's byte order.
namespace BitConverter
{
    public sealed class EndianBitConverter
    {
        public static EndianBitConverter LittleEndian { get; } = new EndianBitConverter();

        private EndianBitConverter()
        {
        }

        public uint ToUInt32(byte[] value, int startIndex) => (uint)FromBytes(value, startIndex, 4);

        public ushort ToUInt16(byte[] value, int startIndex) => (ushort)FromBytes(value, startIndex, 2);

        public byte[] GetBytes(uint value) => ToBytes(value, 4);

        public byte[] GetBytes(ushort value) => ToBytes(value, 2);

        public byte[] GetBytes(float value) => ToBytes((uint)System.BitConverter.ToInt32(System.BitConverter.GetBytes(value), 0), 4);

        private ulong FromBytes(byte[] value, int startIndex, int count)
        {
            ulong result = 0;
            for (int i = 0; i < count; i++)
            {
                result |= (ulong)value[startIndex + i] << (8 * i);
            }
            return result;
        }

        private byte[] ToBytes(ulong value, int count)
        {
            var bytes = new byte[count];
            for (int i = 0; i < count; i++)
            {
                bytes[i] = (byte)(value >> (8 * i));
            }
            return bytes;
        }
    }
}
