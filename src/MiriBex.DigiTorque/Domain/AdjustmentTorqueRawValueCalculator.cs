/*
 * Recomputes the tag's correction gain and offset from one torque value entered at the lower or
 * the upper adjustment point, and writes the results back into the NfcModel. The limits and the
 * entered value are first converted to raw integers. All later arithmetic is unsigned integer
 * math, scaled by 1000 and truncated by each division. Each method reads CalibMeasLow and
 * CalibMeasHigh as they stand, so calling CalculateLower before CalculateUpper lets the second see
 * the first's new CalibMeasLow.
 */
using MiriBex.DigiTorque.Infrastructure.Nfc;

namespace MiriBex.DigiTorque.Domain
{
    public class AdjustmentTorqueRawValueCalculator : IAdjustmentTorqueRawValueCalculator
    {
        private readonly IAdjustmentTorqueProvider _adjustmentTorqueProvider;
        private readonly ITorqueValueConverter _torqueValueConverter;

        public AdjustmentTorqueRawValueCalculator(IAdjustmentTorqueProvider adjustmentTorqueProvider, ITorqueValueConverter torqueValueConverter)
        {
            _adjustmentTorqueProvider = adjustmentTorqueProvider;
            _torqueValueConverter = torqueValueConverter;
        }

        public void CalculateLower(double value, NfcModel nfcModel)
        {
            if (nfcModel == null)
            {
                throw new System.ArgumentNullException(nameof(nfcModel));
            }

            var lower = _adjustmentTorqueProvider.GetLower(nfcModel);
            var upper = _adjustmentTorqueProvider.GetUpper(nfcModel);

            var lowerRaw = _torqueValueConverter.ToRaw(lower, nfcModel);
            var upperRaw = _torqueValueConverter.ToRaw(upper, nfcModel);
            var valueRaw = _torqueValueConverter.ToRaw(value, nfcModel);

            // Expects valueRaw not to exceed upperRaw, since the subtraction is unsigned. Equal
            // CalibMeasHigh and CalibMeasLow make this divide by zero and throw. The ×1000
            // products fit in uint only for raw values up to 4294967.
            var correctionGain = (upperRaw - valueRaw) * 1000u / (nfcModel.CalibMeasHigh - nfcModel.CalibMeasLow);
            var correctionOffset = valueRaw * 1000u / correctionGain - nfcModel.CalibMeasLow;

            var calibMeasLow = 1000u * lowerRaw / correctionGain - correctionOffset;

            // Overwritten only after the offset above has used the old value.
            nfcModel.CalibMeasLow = calibMeasLow;
            nfcModel.CalibTorqueLow = lowerRaw;
            nfcModel.CorrGain = correctionGain;
            nfcModel.CorrOffset = correctionOffset;
        }

        public void CalculateUpper(double value, NfcModel nfcModel)
        {
            if (nfcModel == null)
            {
                throw new System.ArgumentNullException(nameof(nfcModel));
            }

            var lower = _adjustmentTorqueProvider.GetLower(nfcModel);
            var upper = _adjustmentTorqueProvider.GetUpper(nfcModel);

            var lowerRaw = _torqueValueConverter.ToRaw(lower, nfcModel);
            var upperRaw = _torqueValueConverter.ToRaw(upper, nfcModel);
            var valueRaw = _torqueValueConverter.ToRaw(value, nfcModel);

            // Example, type 3 metric, value 12, CalibMeasHigh 700000, CalibMeasLow 100000: gain =
            // (600000 − 170000) × 1000 / 600000 = 716, offset = 170000000 / 716 − 100000 = 137430,
            // and the new CalibMeasHigh = 640000000 / 716 − 137430 = 756424.
            var correctionGain = (valueRaw - lowerRaw) * 1000u / (nfcModel.CalibMeasHigh - nfcModel.CalibMeasLow);
            var correctionOffset = lowerRaw * 1000u / correctionGain - nfcModel.CalibMeasLow;

            var calibMeasHigh = 1000u * upperRaw / correctionGain - correctionOffset;

            nfcModel.CalibMeasHigh = calibMeasHigh;
            nfcModel.CalibTorqueHigh = upperRaw;
            nfcModel.CorrGain = correctionGain;
            nfcModel.CorrOffset = correctionOffset;
        }
    }
}
