/*
 * Gives a tag's lower and upper adjustment torque in the tag's own measure unit.
 */
using MiriBex.DigiTorque.Infrastructure.Nfc;

namespace MiriBex.DigiTorque.Domain
{
    public interface IAdjustmentTorqueProvider
    {
        double GetLower(NfcModel nfcModel);
        double GetUpper(NfcModel nfcModel);
    }
}
