/*
 * Updates a tag model's calibration and correction values from a torque entered at the lower or
 * upper adjustment point.
 */
using MiriBex.DigiTorque.Infrastructure.Nfc;

namespace MiriBex.DigiTorque.Domain
{
    public interface IAdjustmentTorqueRawValueCalculator
    {
        void CalculateLower(double value, NfcModel nfcModel);
        void CalculateUpper(double value, NfcModel nfcModel);
    }
}
