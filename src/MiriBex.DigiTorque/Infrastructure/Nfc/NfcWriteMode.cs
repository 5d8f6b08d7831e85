/*
 * Kinds of tag write that INfcDevice.RequestWriteSettingsToTagAsync accepts.
 */
namespace MiriBex.DigiTorque.Infrastructure.Nfc
{
    public enum NfcWriteMode
    {
        Personalization,
        Password,
        Adjustment,
    }
}
