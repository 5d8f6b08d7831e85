namespace MiriBex.DigiTorque.Android.Nfc
{
    /// <summary>
    /// PWD_AUTH (0x1B) with the 4-byte password: the tag answers the right one with its 2-byte PACK and a
    /// wrong one with a NAK.
    /// </summary>
    internal sealed class PasswordAuthenticationCmd
    {
        private const byte _cmdCode = 0x1B;
        private const int _packLen = 2;

        public byte[] ToCmd(byte[] pwd)
        {
            return new[] { _cmdCode, pwd[0], pwd[1], pwd[2], pwd[3] };
        }

        public bool GetData(byte[] res, out byte[] pack)
        {
            var isPack = res != null && res.Length == _packLen;
            pack = isPack ? res : new byte[0];
            return isPack;
        }
    }
}
