namespace MiriBex.DigiTorque.Android.Nfc
{
    /// <summary>
    /// FAST_READ (0x3A) from StartPageNr to EndPageNr, both included: the tag answers with those pages.
    /// </summary>
    internal sealed class ReadMultiplePagesCmd
    {
        private const byte _cmdCode = 0x3A;
        private const int _pageLen = 4;

        /// <summary>
        /// 16 pages (64 bytes) fit one NFC-A transceive, and 16 does not divide the tag's 232 pages, as the
        /// chunked read expects.
        /// </summary>
        public const byte MaxPageCount = 16;

        public byte StartPageNr { get; set; }

        public byte EndPageNr { get; set; }

        public byte[] ToCmd()
        {
            return new[] { _cmdCode, StartPageNr, EndPageNr };
        }

        /// <summary>
        /// False for a NAK or a reply that is not exactly the pages asked for.
        /// </summary>
        public bool GetData(byte[] res, out byte[] data)
        {
            var isData = res != null && res.Length == (EndPageNr - StartPageNr + 1) * _pageLen;
            data = isData ? res : new byte[0];
            return isData;
        }
    }
}
