/*
 * Keeps one DigiTorque NFC-A tag: its UID, a raw memory image built up by appending chunks, and,
 * as an NfcModel, the decoded fields. ParseRawData fills the model from the image through
 * NfcReadParser. SetupRawData hands the model and image to NfcWriteParser. Page helpers cut the
 * image into 4-byte pages.
 */
using System;

namespace MiriBex.DigiTorque.Infrastructure.Nfc.Tag
{
    public class DigiTorqueNfcATag : NfcModel
    {
        /// <summary>
        /// Pages 0 to 231 give 232 pages of 4 bytes, so a full image is 928 bytes.
        /// </summary>
        private const byte _lastPageAdr = 231;
        private const byte _pageLen = 4;
        public byte PageLen => _pageLen;

        private byte[] _rawData;
        public byte[] RawData => this._rawData;

        private byte[] _uid;

        /// <summary>
        /// Formats the UID as hyphen-separated hex, for example {0x04, 0xA1} becomes "04-A1".
        /// </summary>
        public string Uid { get => System.BitConverter.ToString(_uid); }

        public DigiTorqueNfcATag(byte[] uid)
        {
            _uid = uid;
            this._rawData = new byte[0];
        }

        /// <summary>
        /// Shares the source's UID array, copies its raw bytes into a new array and parses them
        /// right away. The parse result is dropped.
        /// </summary>
        public DigiTorqueNfcATag(DigiTorqueNfcATag originTag)
        {
            this._uid = originTag._uid;
            this._rawData = new byte[0];
            AppendRawData(originTag.RawData);
            ParseRawData();
        }

        public bool IsWritable => true;

        /// <summary>
        /// Grows the image and adds data at its end, so chunks must be appended in tag address
        /// order.
        /// </summary>
        public void AppendRawData(byte[] data)
        {
            int oldarrlen = _rawData.Length;
            Array.Resize(ref _rawData, _rawData.Length + data.Length);
            Array.Copy(data, 0, _rawData, oldarrlen, data.Length);
        }

        public bool ParseRawData()
        {
            try
            {
                NfcReadParser parser = new NfcReadParser();
                return parser.NfcSetDataToModel(this._rawData, this);
            }
            catch
            {
                return false;
            }
        }

        public bool SetupRawData()
        {
            try
            {
                NfcWriteParser parser = new NfcWriteParser();
                return parser.NfcGetDataToWrite(this, _rawData);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Page p starts at byte 4·p; page 2 with a count of 3 returns bytes 8 to 19. Array.Copy
        /// throws if the range runs past RawData.
        /// </summary>
        public byte[] GetRawDataPageRange(int startPage, int pageCount)
        {
            byte[] range = new byte[_pageLen * pageCount];
            Array.Copy(this.RawData, _pageLen * startPage, range, 0, range.Length);
            return range;
        }


        public byte[] GetRawDataPage(int pageNbr)
        {
            byte[] range = new byte[_pageLen];
            Array.Copy(this.RawData, _pageLen * pageNbr, range, 0, _pageLen);
            return range;
        }

        /// <summary>
        /// Static values describe a full tag, while RawData holds only what has been appended so
        /// far.
        /// </summary>
        public static byte NbrOfPages { get => (byte)(_lastPageAdr + 1); }
        public static int RawDataLength { get => NbrOfPages * _pageLen; }
        public static int UidLength { get => _uidLength; }

        private const int _uidLength = 7;
    }
}
