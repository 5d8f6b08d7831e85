/*
 * Converts torque between metric values, imperial values and the raw unsigned integers stored on
 * the tag. Types 0 and 1 hold metric values in hundredths of a newton-metre, so they pass through
 * a factor of 100; types 2 and 3 hold newton-metres. ToRaw always goes through metric, so imperial
 * input is converted back before scaling.
 */
using System;
using MiriBex.DigiTorque.Infrastructure.Nfc;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;

namespace MiriBex.DigiTorque.Domain
{
    public class TorqueValueConverter : ITorqueValueConverter
    {
        /// <summary>
        /// Pound-force inches and pound-force feet in one newton-metre.
        /// </summary>
        private const double _NmInLbfIn = 8.8507458;
        private const double _NmInLbfFt = 0.7375621;

        public double ToImperial(double value, NfcModel nfcModel)
        {
            if (nfcModel == null)
            {
                throw new ArgumentNullException(nameof(nfcModel));
            }

            switch (nfcModel.TypeMeas)
            {
                case 0:
                case 1:
                    // Example: 40 cNm gives 0.4 × 8.8507458 ≈ 3.54 lbf*in.
                    return (value / 100.0) * _NmInLbfIn;
                case 2:
                case 3:
                    return value * _NmInLbfFt;
                default: throw new InvalidConfigurationException("Invalid TypeMeas.");
            }
        }

        public uint ToRaw(double value, NfcModel nfcModel)
        {
            if (nfcModel == null)
            {
                throw new ArgumentNullException(nameof(nfcModel));
            }

            var metricValue = nfcModel.MeasUnit == MeasureUnits.Metric ? value : ToMetric(value, nfcModel);

            double rawValue;

            switch (nfcModel.TypeMeas)
            {
                // The raw scale is the one the tool's last setting uses: the upper limits 40×10000,
                // 160×2000, 4×100000 and 12.8×50000 give 400000, 320000, 400000 and 640000.
                case 0: rawValue = metricValue * 10000.0; break;
                case 1: rawValue = metricValue * 2000.0; break;
                case 2: rawValue = metricValue * 100000.0; break;
                case 3: rawValue = metricValue * 50000.0; break;
                default: throw new InvalidConfigurationException("Invalid TypeMeas.");
            }

            // Convert.ToUInt32 rounds to the nearest integer, with halves going to even, and
            // throws OverflowException when the result falls outside uint. Imperial 9.44 for type
            // 3 gives 9.44 / 0.7375621 × 50000 ≈ 639946.1, stored as 639946.
            return Convert.ToUInt32(rawValue);
        }

        private double ToMetric(double value, NfcModel nfcModel)
        {
            if (nfcModel == null)
            {
                throw new ArgumentNullException(nameof(nfcModel));
            }

            switch (nfcModel.TypeMeas)
            {
                case 0:
                case 1: return (value * 100.0) / _NmInLbfIn;
                case 2:
                case 3: return value / _NmInLbfFt;
                default: throw new InvalidConfigurationException("Invalid TypeMeas.");
            }
        }
    }
}
