/*
 * Event data carrying the DigiTorqueNfcATag produced by a successful tag read, set once at
 * construction.
 */
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;
using System;

namespace MiriBex.DigiTorque.Infrastructure.Nfc
{
    public sealed class DigiTorqueTagReadEventArgs : EventArgs
    {
        public DigiTorqueNfcATag ReadTag { get; private set; }

        public DigiTorqueTagReadEventArgs(DigiTorqueNfcATag readTag)
        {
            ReadTag = readTag;
        }
    }
}
