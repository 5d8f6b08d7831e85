// Stand-in for Android.Nfc and Android.Nfc.Tech: the phone's NFC adapter in reader mode, the tags it
// discovers and their NFC-A connection.
using System;
using System.Threading.Tasks;
using Android.Simulation;

namespace Android.Nfc
{
    [Flags]
    public enum NfcReaderFlags
    {
        NfcA = 0x1,
        NoPlatformSounds = 0x100
    }

    public sealed class NfcAdapter
    {
        private NfcAdapter()
        {
        }

        public interface IReaderCallback
        {
            void OnTagDiscovered(Tag tag);
        }

        public bool IsEnabled => Phone.Current.Nfc == NfcHardware.On;

        /// <summary>
        /// Null on a phone without NFC.
        /// </summary>
        public static NfcAdapter GetDefaultAdapter(Android.Content.Context context)
        {
            return Phone.Current.Nfc == NfcHardware.Absent ? null : new NfcAdapter();
        }

        /// <summary>
        /// Reader mode holds only while NFC is on; the activity must be in front.
        /// </summary>
        public void EnableReaderMode(Android.App.Activity activity, IReaderCallback callback, NfcReaderFlags flags, Android.OS.Bundle extras)
        {
            if (!IsEnabled)
            {
                throw new Java.Lang.UnsupportedOperationException("NFC is off.");
            }
            Phone.Current.SetReaderMode(callback);
        }

        public void DisableReaderMode(Android.App.Activity activity) => Phone.Current.SetReaderMode(null);
    }

    public sealed class Tag
    {
        private readonly byte[] _id;

        /// <summary>
        /// A tag holding the simulated chip, reached over NFC-A.
        /// </summary>
        public Tag(SimulatedTag chip) : this(chip.Uid)
        {
            Chip = chip;
        }

        /// <summary>
        /// A tag that offers no NFC-A.
        /// </summary>
        public Tag(byte[] id)
        {
            _id = id;
        }

        public SimulatedTag Chip { get; }

        public byte[] GetId() => (byte[])_id.Clone();
    }
}

namespace Android.Nfc.Tech
{
    public sealed class NfcA
    {
        private readonly SimulatedTag _chip;

        private NfcA(SimulatedTag chip)
        {
            _chip = chip;
        }

        public bool IsConnected { get; private set; }

        /// <summary>
        /// Null for a tag that offers no NFC-A.
        /// </summary>
        public static NfcA Get(Tag tag) => tag.Chip == null ? null : new NfcA(tag.Chip);

        public void Connect()
        {
            if (!_chip.IsInField)
            {
                throw new Java.IO.IOException("Tag was lost.");
            }
            IsConnected = true;
        }

        public byte[] Transceive(byte[] data)
        {
            if (!IsConnected)
            {
                throw new InvalidOperationException("Call Connect first.");
            }
            return _chip.Answer(data);
        }

        public Task<byte[]> TransceiveAsync(byte[] data) => Task.Run(() => Transceive(data));
    }
}
