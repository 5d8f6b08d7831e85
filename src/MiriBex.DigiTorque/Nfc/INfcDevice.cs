/*
 * Declares the platform NFC service. It switches tag reading on and off, checks and opens NFC
 * settings, and raises events for read tags and failed reads. It also writes a tag in a chosen
 * NfcWriteMode, reporting an NfcResult, and plays success or failure sounds.
 */
using MiriBex.DigiTorque.Infrastructure.Nfc;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;
using System;
using System.Threading.Tasks;

namespace MiriBex.DigiTorque.Nfc
{
    public interface INfcDevice
    {
        void EnableRead();
        void DisableRead();

        bool IsNfcSupported();
        bool IsNfcEnabled();
        void OpenSettings();

        event EventHandler<DigiTorqueTagReadEventArgs> DigiTorqueTagRead;
        event EventHandler<NfcTagReadFailedEventArgs> NfcTagReadFailed;

        Task<NfcResult> RequestWriteSettingsToTagAsync(DigiTorqueNfcATag tagToWrite, NfcWriteMode nfcWriteMode);

        void PlaySuccessSound();
        void PlayFailureSound();
    }
}
