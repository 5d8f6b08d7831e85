/*
 * Picks the torque unit label shown for a tag from its MeasUnit and TypeMeas. Types 0 and 1 use
 * cNm or lbf*in, and types 2 and 3 use Nm or lbf*ft, matching the scales
 * TorqueValueConverter.ToImperial applies to the same types.
 */
using MiriBex.DigiTorque.Infrastructure.Nfc;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;

namespace MiriBex.DigiTorque.Domain
{
    public class MeasureTypeProvider : IMeasureTypeProvider
    {
        public string GetDisplayName(NfcModel nfcModel)
        {
            if (nfcModel == null)
            {
                throw new System.ArgumentNullException(nameof(nfcModel));
            }

            // Unlike AdjustmentTorqueProvider, which treats any unit other than Metric as
            // imperial, an undefined MeasUnit value throws here.
            switch (nfcModel.MeasUnit)
            {
                case MeasureUnits.Metric: return GetMetricName(nfcModel.TypeMeas);
                case MeasureUnits.Imperial: return GetImperialName(nfcModel.TypeMeas);
                default: throw new InvalidConfigurationException("Invalid MeasUnit.");
            }
        }

        private string GetMetricName(byte typeMeas)
        {
            switch (typeMeas)
            {
                case 0: return "cNm";
                case 1: return "cNm";
                case 2: return "Nm";
                case 3: return "Nm";
                // A TypeMeas outside 0–3 throws in both helpers.
                default: throw new InvalidConfigurationException("Invalid TypeMeas.");
            }
        }

        private string GetImperialName(byte typeMeas)
        {
            switch (typeMeas)
            {
                case 0: return "lbf*in";
                case 1: return "lbf*in";
                case 2: return "lbf*ft";
                case 3: return "lbf*ft";
                default: throw new InvalidConfigurationException("Invalid TypeMeas.");
            }
        }
    }
}
