/*
 * Pins the torque domain rules for measure types 0 to 3: raw scaling, imperial factors, adjustment
 * limits, unit names, and the gain and offset that a calibration step writes into the tag. Every
 * model comes from one helper with fixed measured calibration points, which the calculator
 * expectations start from. Type 4 and an undefined unit value must throw
 * InvalidConfigurationException.
 */
using System;
using MiriBex.DigiTorque.Domain;
using MiriBex.DigiTorque.Infrastructure.Nfc;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;
using Xunit;

namespace MiriBex.DigiTorque.Tests
{
    public class DomainTests
    {
        private static readonly TorqueValueConverter Converter = new TorqueValueConverter();

        /// <summary>
        /// CalibMeasLow 81000 and CalibMeasHigh 318000 are the measured raw points the calculator
        /// tests begin with; the other calibration fields keep their defaults.
        /// </summary>
        private static NfcModel Model(byte type, MeasureUnits unit = MeasureUnits.Metric) =>
            new NfcModel { TypeMeas = type, MeasUnit = unit, CalibMeasLow = 81000, CalibMeasHigh = 318000 };

        /// <summary>
        /// Each row is the type's upper adjustment limit; raw per unit is 10000 for type 0 (40 →
        /// 400000), 2000 for type 1, 100000 for type 2 and 50000 for type 3 (12.8 → 640000).
        /// </summary>
        [Theory]
        [InlineData(0, 40.0, 400000u)]
        [InlineData(1, 160.0, 320000u)]
        [InlineData(2, 4.0, 400000u)]
        [InlineData(3, 12.8, 640000u)]
        public void ConverterScalesEachTypeToTheRawScale(byte type, double metric, uint raw)
        {
            Assert.Equal(raw, Converter.ToRaw(metric, Model(type)));
            // Imperial input goes back to metric first, so both units meet on the same raw value.
            var imperial = Converter.ToImperial(metric, Model(type));
            Assert.Equal(raw, Converter.ToRaw(imperial, Model(type, MeasureUnits.Imperial)));
        }

        [Fact]
        public void ConverterTakesCentinewtonMetresToInchPoundsAndNewtonMetresToFootPounds()
        {
            // 40 cNm is 0.4 Nm, so 40 must give 0.4 × 8.8507458 ≈ 3.5403 lbf·in; the last argument
            // compares to nine decimals.
            Assert.Equal(0.4 * 8.8507458, Converter.ToImperial(40, Model(0)), 9);
            Assert.Equal(4 * 0.7375621, Converter.ToImperial(4, Model(2)), 9);
        }

        [Fact]
        public void ConverterRefusesValuesOffTheRawScaleAndUnknownTypes()
        {
            // -1 gives a negative raw value, and 1e6 of type 2 gives 1e11 raw, past uint's
            // 4294967295, so both must throw.
            Assert.Throws<OverflowException>(() => Converter.ToRaw(-1, Model(0)));
            Assert.Throws<OverflowException>(() => Converter.ToRaw(1e6, Model(2)));
            Assert.Throws<InvalidConfigurationException>(() => Converter.ToRaw(1, Model(4)));
            Assert.Throws<InvalidConfigurationException>(() => Converter.ToImperial(1, Model(4)));
        }

        [Theory]
        [InlineData(0, 10.0, 40.0)]
        [InlineData(1, 40.0, 160.0)]
        [InlineData(2, 1.0, 4.0)]
        [InlineData(3, 3.4, 12.8)]
        public void AdjustmentLimitsFollowTheTypeAndUnit(byte type, double lower, double upper)
        {
            var provider = new AdjustmentTorqueProvider(Converter);

            Assert.Equal(lower, provider.GetLower(Model(type)));
            Assert.Equal(upper, provider.GetUpper(Model(type)));
            Assert.Equal(Converter.ToImperial(lower, Model(type)), provider.GetLower(Model(type, MeasureUnits.Imperial)));
            Assert.Equal(Converter.ToImperial(upper, Model(type)), provider.GetUpper(Model(type, MeasureUnits.Imperial)));
        }

        [Fact]
        public void AdjustmentLimitsRefuseAnUnknownType()
        {
            var provider = new AdjustmentTorqueProvider(Converter);

            Assert.Throws<InvalidConfigurationException>(() => provider.GetLower(Model(4)));
            Assert.Throws<InvalidConfigurationException>(() => provider.GetUpper(Model(4)));
        }

        [Fact]
        public void CalculatorDerivesGainAndOffsetFromTheEnteredValues()
        {
            // Type 1 has 2000 raw per unit, so the limit 40 is 80000 and the entered 41.5 is
            // 83000; the expected 78000 is the starting 81000 less that 3000 overshoot, and offset
            // 2000 is 80000 − 78000 at gain 1000.
            var calculator = new AdjustmentTorqueRawValueCalculator(new AdjustmentTorqueProvider(Converter), Converter);
            var tag = Model(1);

            calculator.CalculateLower(41.5, tag);

            Assert.Equal(80000u, tag.CalibTorqueLow);
            Assert.Equal(78000u, tag.CalibMeasLow);
            Assert.Equal(1000u, tag.CorrGain);
            Assert.Equal(2000u, tag.CorrOffset);

            // The upper limit 160 is 320000 raw; this step must change gain and offset but keep
            // the lower measured point at 78000.
            calculator.CalculateUpper(158, tag);

            Assert.Equal(320000u, tag.CalibTorqueHigh);
            Assert.Equal(322151u, tag.CalibMeasHigh);
            Assert.Equal(983u, tag.CorrGain);
            Assert.Equal(3383u, tag.CorrOffset);
            Assert.Equal(78000u, tag.CalibMeasLow);
        }

        [Fact]
        public void CalculatorFailsOnEqualCalibrationPoints()
        {
            var calculator = new AdjustmentTorqueRawValueCalculator(new AdjustmentTorqueProvider(Converter), Converter);
            var tag = Model(1);
            // Equal measured points leave a zero span, and both steps must throw
            // DivideByZeroException.
            tag.CalibMeasHigh = tag.CalibMeasLow;

            Assert.Throws<DivideByZeroException>(() => calculator.CalculateLower(41.5, tag));
            Assert.Throws<DivideByZeroException>(() => calculator.CalculateUpper(158, tag));
        }

        /// <summary>
        /// Types 0 and 1 read in cNm or lbf*in, and types 2 and 3 in Nm or lbf*ft.
        /// </summary>
        [Theory]
        [InlineData(0, MeasureUnits.Metric, "cNm")]
        [InlineData(1, MeasureUnits.Metric, "cNm")]
        [InlineData(2, MeasureUnits.Metric, "Nm")]
        [InlineData(3, MeasureUnits.Metric, "Nm")]
        [InlineData(0, MeasureUnits.Imperial, "lbf*in")]
        [InlineData(1, MeasureUnits.Imperial, "lbf*in")]
        [InlineData(2, MeasureUnits.Imperial, "lbf*ft")]
        [InlineData(3, MeasureUnits.Imperial, "lbf*ft")]
        public void UnitNameFollowsTypeAndUnit(byte type, MeasureUnits unit, string name)
        {
            Assert.Equal(name, new MeasureTypeProvider().GetDisplayName(Model(type, unit)));
        }

        [Fact]
        public void UnitNameRefusesUnknownTypesAndUnits()
        {
            Assert.Throws<InvalidConfigurationException>(() => new MeasureTypeProvider().GetDisplayName(Model(4)));
            Assert.Throws<InvalidConfigurationException>(() => new MeasureTypeProvider().GetDisplayName(Model(0, (MeasureUnits)2)));
        }
    }
}
