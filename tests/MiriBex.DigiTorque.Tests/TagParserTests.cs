/*
 * Parses and rebuilds the tag's memory image through DigiTorqueNfcATag. Raw bytes are appended,
 * ParseRawData fills the typed fields, and SetupRawData encodes edited fields so that a tag built
 * from the edited one reads them back. The tests pin each field's value in the sample image, how
 * out-of-range and short input are handled, and how text longer than its slot is cut.
 */
using System.Linq;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;
using Xunit;

namespace MiriBex.DigiTorque.Tests
{
    public class TagParserTests
    {
        /// <summary>
        /// The UID is fixed; only the appended image varies between tests.
        /// </summary>
        private static DigiTorqueNfcATag Read(byte[] image)
        {
            var tag = new DigiTorqueNfcATag(new byte[] { 0x04, 0xA1, 0xB2, 0xC3, 0xD4, 0xE5, 0xF6 });
            tag.AppendRawData(image);
            return tag;
        }

        [Fact]
        public void ReadsEveryFieldAtItsOffset()
        {
            var tag = Read(TagImages.Sample());

            Assert.True(tag.ParseRawData());
            Assert.Equal(1234567u, tag.Seriennummer);
            Assert.Equal((15, 3, 2025), (tag.CalibDate_Day, tag.CalibDate_Month, (int)tag.CalibDate_Year));
            Assert.Equal(1, tag.TypeMeas);
            Assert.True(tag.DataValid);
            Assert.Equal("V12.03", tag.SoftwareVersion);
            Assert.Equal(MeasureUnits.Metric, tag.MeasUnit);
            // Calibration points and correction values are raw integers; the adjustment test in
            // WriteJobTests also produces 322151 and 983.
            Assert.Equal(new uint[] { 80000, 81000, 320000, 318000, 1000, 0 },
                new[] { tag.CalibTorqueLow, tag.CalibMeasLow, tag.CalibTorqueHigh, tag.CalibMeasHigh, tag.CorrGain, tag.CorrOffset });
            Assert.Equal((15, 3, 2026), (tag.ReCalibDate_Day, tag.ReCalibDate_Month, (int)tag.ReCalibDate_Year));
            Assert.Equal(new[] { "Anna", "Muster", "MiriBex Works", "Assembly", "INV-0042" },
                new[] { tag.Firstname, tag.Lastname, tag.Company, tag.Division, tag.InternalDescription });
            Assert.Equal(2, tag.BatLevel);
            Assert.Equal(7u, tag.HoodRemovedCounter);
            // This raw 290000 is what the Information page shows as 146 cNm for this tool.
            Assert.Equal(290000u, tag.LastSetting);
            Assert.False(tag.ValueChanged);
            Assert.False(tag.HasPassword);
        }

        [Fact]
        public void WrittenFieldsReadBack()
        {
            var tag = Read(TagImages.Sample());
            tag.ParseRawData();
            tag.Firstname = "Bernadette";
            tag.Company = "";
            tag.MeasUnit = MeasureUnits.Imperial;
            tag.ReCalibDate_Day = 30;
            tag.ReCalibDate_Month = 6;
            tag.ReCalibDate_Year = 2027;
            tag.CalibMeasHigh = 322151;
            tag.CorrGain = 983;
            tag.ValueChanged = true;
            tag.Password = "4711";

            Assert.True(tag.SetupRawData());
            var copy = new DigiTorqueNfcATag(tag);

            // An empty company survives the round trip as an empty string.
            Assert.Equal(("Bernadette", "Muster", ""), (copy.Firstname, copy.Lastname, copy.Company));
            Assert.Equal(MeasureUnits.Imperial, copy.MeasUnit);
            Assert.Equal((30, 6, 2027), (copy.ReCalibDate_Day, copy.ReCalibDate_Month, (int)copy.ReCalibDate_Year));
            Assert.Equal((322151u, 983u), (copy.CalibMeasHigh, copy.CorrGain));
            Assert.True(copy.ValueChanged);
            Assert.Equal("4711", copy.Password);
        }

        [Fact]
        public void OutOfRangeBytesFailTheParseButFillTheOtherFields()
        {
            var image = TagImages.Sample();
            // Values out of range for battery level, tool type and unit make ParseRawData return
            // false. Those three fields stay 0, 0 and Metric, while the other fields are still
            // read.
            image[NfcMemoryMap.BatLevel_index] = 4;
            image[NfcMemoryMap.Typ_index] = 4;
            image[NfcMemoryMap.SI_IMP_index] = 2;
            var tag = Read(image);

            Assert.False(tag.ParseRawData());
            Assert.Equal((0, 0, MeasureUnits.Metric), (tag.BatLevel, tag.TypeMeas, tag.MeasUnit));
            Assert.Equal("Anna", tag.Firstname);
            Assert.Equal(290000u, tag.LastSetting);
        }

        [Fact]
        public void AnImageShorterThanTheMemoryMapDoesNotParse()
        {
            // 100 bytes are fewer than the memory map covers, so the parse fails.
            Assert.False(Read(TagImages.Sample().Take(100).ToArray()).ParseRawData());
        }

        [Fact]
        public void TextLongerThanItsSlotIsCutToTheSlot()
        {
            var tag = Read(TagImages.Sample());
            tag.ParseRawData();
            // Text is cut by bytes at a character boundary. 25 ASCII letters keep 20. Twelve
            // two-byte Ä (24 bytes) keep ten (20 bytes). Five three-byte € (15 bytes) keep two (6
            // bytes) in the 8-byte password slot, because a third would need 9.
            tag.Firstname = "ABCDEFGHIJKLMNOPQRSTUVWXY";
            tag.Division = "ÄÄÄÄÄÄÄÄÄÄÄÄ";
            tag.Password = "€€€€€";

            Assert.True(tag.SetupRawData());
            var copy = new DigiTorqueNfcATag(tag);

            Assert.Equal("ABCDEFGHIJKLMNOPQRST", copy.Firstname);
            // The other fields keep their values, so the cut text does not overwrite them.
            Assert.Equal("Muster", copy.Lastname);
            Assert.Equal("ÄÄÄÄÄÄÄÄÄÄ", copy.Division);
            Assert.Equal("INV-0042", copy.InternalDescription);
            Assert.Equal("€€", copy.Password);
        }
    }
}
