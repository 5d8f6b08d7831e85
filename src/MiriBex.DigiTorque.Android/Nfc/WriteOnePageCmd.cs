namespace MiriBex.DigiTorque.Android.Nfc
{
    /// <summary>
    /// WRITE (0xA2) of one 4-byte page at PageNr; the tag answers with an ACK or a NAK.
    /// </summary>
    internal sealed class WriteOnePageCmd
    {
        private const byte _cmdCode = 0xA2;

        public byte PageNr { get; set; }

        public byte[] ToCmd(byte[] page)
        {
            return new[] { _cmdCode, PageNr, page[0], page[1], page[2], page[3] };
        }
    }
}
