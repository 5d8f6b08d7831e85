/*
 * Drives NfcDevice on a simulated phone: each test presents a tag image on the phone's main loop
 * and takes the next event the device raises from one shared queue, with null meaning none came.
 * Reads must parse a genuine image, stay silent on a wrong password, and report invalid tags and
 * early removal; writes must change only their mode's pages plus page 44.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Nfc;
using Android.Simulation;
using MiriBex.DigiTorque.Android.Nfc;
using MiriBex.DigiTorque.Infrastructure.Nfc;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;
using MiriBex.DigiTorque.Nfc;
using Xunit;

namespace MiriBex.DigiTorque.Tests
{
    public class NfcDeviceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own phone in a fresh
        /// folder, its own device and its own event queue.
        /// </summary>
        private readonly Phone _phone = new Phone(Path.Combine(Path.GetTempPath(), "digitorque-tests", Guid.NewGuid().ToString("N")));
        private readonly NfcDevice _device = new NfcDevice();
        private readonly BlockingCollection<EventArgs> _events = new BlockingCollection<EventArgs>();

        public NfcDeviceTests()
        {
            _phone.Install(typeof(NfcDevice).Assembly);
            var activity = new Activity();
            Xamarin.Forms.Forms.Init(activity, null);
            _device.Initialize(activity);
            _device.DigiTorqueTagRead += (sender, e) => _events.Add(e);
            _device.NfcTagReadFailed += (sender, e) => _events.Add(e);
            _phone.MainLoop.Invoke(() =>
            {
                _device.EnableRead();
                return 0;
            });
        }

        public void Dispose() => _phone.Dispose();

        [Fact]
        public void AGenuineTagIsReadIntoAParsedTag()
        {
            Present(TagImages.Sample());

            var tag = Assert.IsType<DigiTorqueTagReadEventArgs>(Next()).ReadTag;
            Assert.Equal("04-A1-B2-C3-D4-E5-F6", tag.Uid);
            Assert.Equal(DigiTorqueNfcATag.RawDataLength, tag.RawData.Length);
            Assert.Equal("Anna Muster", tag.Firstname + " " + tag.Lastname);
        }

        [Fact]
        public void ATagWithAWrongPasswordRaisesNothing()
        {
            Present(TagImages.WithWrongPwd());

            // Passes only if no event of either kind arrives within one second.
            Assert.Null(Next(1000));
        }

        [Fact]
        public void ATagWithoutNfcAFails()
        {
            _phone.MainLoop.Invoke(() =>
            {
                // A tag made straight from bytes, with no SimulatedTag chip behind it, offers no
                // NfcA connection, so the device must answer InvalidTag.
                _phone.PresentTag(new Tag(new byte[] { 0x08, 0x12, 0x34, 0x56 }));
                return 0;
            });

            Assert.Equal(NfcResult.InvalidTag, Assert.IsType<NfcTagReadFailedEventArgs>(Next()).Result);
        }

        [Fact]
        public void ATagRemovedWhileReadFails()
        {
            // The chip leaves after five commands, in the middle of the read, so the result must
            // be ReadFailed, not a parsed tag.
            Present(TagImages.Sample(), commandsUntilRemoved: 5);

            Assert.Equal(NfcResult.ReadFailed, Assert.IsType<NfcTagReadFailedEventArgs>(Next()).Result);
        }

        [Theory]
        [InlineData(NfcWriteMode.Personalization, new[] { 7, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39 })]
        [InlineData(NfcWriteMode.Password, new[] { 45, 46 })]
        [InlineData(NfcWriteMode.Adjustment, new[] { 8, 9, 10, 11, 12, 13 })]
        public async Task AWriteChangesExactlyItsModesPagesAndTheChangedFlag(NfcWriteMode mode, int[] pages)
        {
            var chip = Present(TagImages.Sample());
            var before = chip.Memory;
            var tag = ((DigiTorqueTagReadEventArgs)Next()).ReadTag;
            ChangeEveryField(tag);

            Assert.Equal(NfcResult.DoneOK, await _device.RequestWriteSettingsToTagAsync(tag, mode));

            var after = chip.Memory;
            for (int page = 0; page < DigiTorqueNfcATag.NbrOfPages; page++)
            {
                // Page 44 is written by every mode beside its own pages; each other page must
                // still equal the image from before the write.
                var written = pages.Contains(page) || page == 44;
                Assert.True(TagImages.Page(written ? tag.RawData : before, page).SequenceEqual(TagImages.Page(after, page)), $"page {page}");
            }
        }

        [Fact]
        public async Task ATagRemovedWhileWrittenLosesTheConnection()
        {
            var chip = Present(TagImages.Sample());
            var tag = ((DigiTorqueTagReadEventArgs)Next()).ReadTag;
            ChangeEveryField(tag);
            // Set only after the read, so the cut falls in the write: three commands on, the chip
            // is gone and the result must be ConnectionLost.
            chip.CommandsUntilRemoved = 3;

            Assert.Equal(NfcResult.ConnectionLost, await _device.RequestWriteSettingsToTagAsync(tag, NfcWriteMode.Personalization));
        }

        /// <summary>
        /// SetupRawData comes after every field is set, and the write test compares chip pages
        /// against tag.RawData.
        /// </summary>
        private static void ChangeEveryField(DigiTorqueNfcATag tag)
        {
            tag.Firstname = "Bernadette";
            tag.Lastname = "Beispiel";
            tag.Company = "Other Works";
            tag.Division = "Repair";
            tag.InternalDescription = "INV-0043";
            tag.MeasUnit = MeasureUnits.Imperial;
            tag.ReCalibDate_Year = 2027;
            tag.CalibTorqueLow = 1;
            tag.CalibMeasLow = 2;
            tag.CalibTorqueHigh = 3;
            tag.CalibMeasHigh = 4;
            tag.CorrGain = 5;
            tag.CorrOffset = 6;
            tag.ValueChanged = true;
            tag.Password = "47114711";
            tag.SetupRawData();
        }

        /// <summary>
        /// Returns the chip so a test can read its memory or cut it off later.
        /// </summary>
        private SimulatedTag Present(byte[] image, int? commandsUntilRemoved = null)
        {
            var chip = new SimulatedTag(image) { CommandsUntilRemoved = commandsUntilRemoved };
            _phone.MainLoop.Invoke(() =>
            {
                _phone.PresentTag(new Tag(chip));
                return 0;
            });
            return chip;
        }

        /// <summary>
        /// Gives null when no event arrives within the wait, five seconds by default.
        /// </summary>
        private EventArgs Next(int milliseconds = 5000) => _events.TryTake(out var e, milliseconds) ? e : null;
    }
}
