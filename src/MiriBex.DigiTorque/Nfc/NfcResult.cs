/*
 * Outcomes of an NFC tag operation, as RequestWriteSettingsToTagAsync returns them.
 */
namespace MiriBex.DigiTorque.Nfc
{
    public enum NfcResult
    {
        DoneOK,
        WriteFailed,
        ReadFailed,
        NoTagConnected,
        InvalidTag,
        AuthenticationFailed,
        ConnectionLost
    }
}
