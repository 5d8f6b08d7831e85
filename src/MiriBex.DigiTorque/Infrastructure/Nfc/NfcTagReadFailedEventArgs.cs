/*
 * Event data carrying the NfcResult of a failed tag read, set once at construction.
 */
using System;

namespace MiriBex.DigiTorque.Infrastructure.Nfc
{
    public sealed class NfcTagReadFailedEventArgs : EventArgs
    {
        public MiriBex.DigiTorque.Nfc.NfcResult Result { get; private set; }

        public NfcTagReadFailedEventArgs(MiriBex.DigiTorque.Nfc.NfcResult result)
        {
            Result = result;
        }
    }
}
