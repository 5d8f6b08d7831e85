/*
 * Converts torque from metric into imperial, or into the tag's raw integer scale, using the tag's
 * type and unit.
 */
using MiriBex.DigiTorque.Infrastructure.Nfc;

namespace MiriBex.DigiTorque.Domain
{
    public interface ITorqueValueConverter
    {
        double ToImperial(double value, NfcModel nfcModel);
        uint ToRaw(double value, NfcModel nfcModel);
    }
}
