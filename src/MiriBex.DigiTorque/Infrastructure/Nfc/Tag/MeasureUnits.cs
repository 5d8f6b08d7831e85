/*
 * A tag's measure unit; NfcWriteParser stores Metric as byte 0.
 */
namespace MiriBex.DigiTorque.Infrastructure.Nfc.Tag
{
    public enum MeasureUnits
    {
        Metric = 0,
        Imperial = 1
    }
}
