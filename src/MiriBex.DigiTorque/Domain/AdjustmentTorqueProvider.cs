/*
 * Supplies the two fixed torque points used for adjustment for each of the four tool types
 * (TypeMeas 0–3), in the tag's own measure unit. The limits are held in metric. The injected
 * converter turns them into imperial whenever MeasUnit is anything other than Metric.
 * AdjustmentTorqueRawValueCalculator then turns both limits into raw values.
 */
using MiriBex.DigiTorque.Infrastructure.Nfc;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;

namespace MiriBex.DigiTorque.Domain
{
    public class AdjustmentTorqueProvider : IAdjustmentTorqueProvider
    {
        private readonly ITorqueValueConverter _torqueValueConverter;

        public AdjustmentTorqueProvider(ITorqueValueConverter torqueValueConverter)
        {
            _torqueValueConverter = torqueValueConverter;
        }

        /// <summary>
        /// The metric value is looked up first, so an unknown TypeMeas throws
        /// InvalidConfigurationException before the unit is checked. For type 0 in imperial, 10
        /// becomes 10 / 100 × 8.8507458 ≈ 0.885.
        /// </summary>
        public double GetLower(NfcModel nfcModel)
        {
            if (nfcModel == null)
            {
                throw new System.ArgumentNullException(nameof(nfcModel));
            }

            var value = GetLowerMetric(nfcModel.TypeMeas);

            return nfcModel.MeasUnit == MeasureUnits.Metric ? value : _torqueValueConverter.ToImperial(value, nfcModel);
        }
        /// <summary>
        /// Same path as GetLower; type 3 in imperial gives 12.8 × 0.7375621 ≈ 9.44.
        /// </summary>
        public double GetUpper(NfcModel nfcModel)
        {
            if (nfcModel == null)
            {
                throw new System.ArgumentNullException(nameof(nfcModel));
            }

            var value = GetUpperMetric(nfcModel.TypeMeas);

            return nfcModel.MeasUnit == MeasureUnits.Metric ? value : _torqueValueConverter.ToImperial(value, nfcModel);
        }

        /// <summary>
        /// Types 0 and 1 are on the scale that ToImperial divides by 100 (labelled cNm), and types
        /// 2 and 3 are in Nm.
        /// </summary>
        private double GetLowerMetric(byte typeMeas)
        {
            switch (typeMeas)
            {
                case 0: return 10.0;
                case 1: return 40.0;
                case 2: return 1.0;
                case 3: return 3.4;
                default: throw new InvalidConfigurationException("Invalid TypeMeas.");
            }
        }

        /// <summary>
        /// Each lower limit is the bottom of the tool's range and each upper limit four fifths of its
        /// top, e.g. 3.4 and 12.8 for type 3 (3.4-16 Nm).
        /// </summary>
        private double GetUpperMetric(byte typeMeas)
        {
            switch (typeMeas)
            {
                case 0: return 40.0;
                case 1: return 160.0;
                case 2: return 4.0;
                case 3: return 12.8;
                default: throw new InvalidConfigurationException("Invalid TypeMeas.");
            }
        }
    }
}
