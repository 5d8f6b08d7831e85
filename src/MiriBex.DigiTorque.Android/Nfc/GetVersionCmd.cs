using System.Linq;

namespace MiriBex.DigiTorque.Android.Nfc
{
    /// <summary>
    /// GET_VERSION (0x60): the tag answers with eight bytes naming its vendor, type and memory size.
    /// </summary>
    internal sealed class GetVersionCmd
    {
        private const byte _cmdCode = 0x60;

        // NTAG I2C plus 1k: fixed header, NXP, NTAG, I2C subtype, major and minor version, 888 bytes, ISO 14443-3.
        private static readonly byte[] _expectedVersion = { 0x00, 0x04, 0x04, 0x05, 0x02, 0x02, 0x13, 0x03 };

        public byte[] ToCmd()
        {
            return new[] { _cmdCode };
        }

        public static bool IsExpectedTag(byte[] res)
        {
            return res != null && res.SequenceEqual(_expectedVersion);
        }
    }
}
