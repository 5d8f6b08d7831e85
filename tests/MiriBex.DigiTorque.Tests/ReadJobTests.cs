/*
 * Drives the whole app through AppSession, which starts it on a simulated phone and reads its
 * screen as text lines such as "[1] button: Connect". The tests cover the start page, the NFC
 * checks before connecting, reading a tool, and the Information, Documentation and back-navigation
 * paths. Each test acts with Do or Present and then polls with WaitFor or WaitForReport, because
 * the app responds asynchronously; a wait fails after ten seconds. Screen text is what the user
 * sees, while sounds and started activities arrive separately as reports.
 */
using System;
using System.Threading;
using Android.Simulation;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;
using Xunit;

namespace MiriBex.DigiTorque.Tests
{
    public class ReadJobTests
    {
        [Fact]
        public void StartShowsTheTitleConnectAndDocumentation()
        {
            using (var session = new AppSession())
            {
                // The start page is compared verbatim: one line per element, with buttons numbered
                // in screen order.
                Assert.Equal("==========\nDigiTorque\n<image BothHandles.png>\n[1] button: Connect\n[2] button: Documentation", session.Screen);
            }
        }

        [Fact]
        public void ConnectWithoutNfcSaysItIsNotSupported()
        {
            using (var session = new AppSession(NfcHardware.Absent))
            {
                session.Do("tap Connect");
                session.WaitFor("This phone does not support NFC.");
                // Cancel on the NFC message returns to the start page.
                session.Do("tap Cancel");
                session.WaitFor("[1] button: Connect");
            }
        }

        [Fact]
        public void ConnectWithNfcOffOffersItsSettings()
        {
            using (var session = new AppSession(NfcHardware.Off))
            {
                session.Do("tap Connect");
                session.WaitFor("NFC is switched off. Do you want to switch it on?");
                session.Do("tap Enable");
                // Enable leaves the app for the system NFC settings, so it shows up as an activity
                // report rather than as screen text.
                session.WaitForReport("activity: android.settings.NFC_SETTINGS");
            }
        }

        [Fact]
        public void ReadingOpensHomeForTheToolAndWaitsAgainAfterAFailure()
        {
            using (var session = new AppSession())
            {
                session.Do("tap Connect");
                session.WaitFor("Hold the phone against the handle of the tool.");
                // Reader mode is on only while the connect page waits;
                // BackLeavesConnectWithoutReadingAndClosesTheAppAtStart checks that it is switched
                // off again.
                Assert.True(session.Phone.IsReaderModeOn);

                // A tag that is not a tool of this kind shows Failed, and then the page returns to
                // its waiting image.
                session.Do("tag-other");
                session.WaitFor("Failed");
                session.WaitFor("<image connect.png>");

                session.Present("fake", TagImages.WithWrongPwd());
                // A tag with a wrong password gives no visible result, so there is nothing to
                // await: the test sleeps a fixed 1.5 s and then checks that the page is still
                // waiting.
                Thread.Sleep(1500);
                Assert.Contains("<image connect.png>", session.Screen);

                session.Present("tool", TagImages.Sample());
                // Only the real tool gives the confirm sound and leads to the home page, which
                // shows the owner's name.
                session.WaitForReport("sound: confirm");
                session.WaitFor("Connected");
                session.WaitFor("Anna Muster");
            }
        }

        [Fact]
        public void InformationShowsEveryValueOfTheTag()
        {
            using (var session = new AppSession())
            {
                session.ReadTool();
                session.Do("tap Information");

                // WaitFor returns the screen that matched, so every value below is checked against
                // that one snapshot.
                var screen = session.WaitFor("Recalibration");
                // 146 cNm is the stored last setting 290000 shown for the sample's tool type and
                // metric unit, as ViewModelTests also pins; dates follow the en-US culture of the
                // session.
                foreach (var value in new[] { "<image SMLHandle.png>", "<image BatteryStatus_2.png>", "Anna Muster", "MiriBex Works", "Assembly",
                    "40-200", "Serial no.\n1234/567", "Calibration\n3/15/2025", "Firmware\nV12.03", "Unit\nMetric", "Inventory no.\nINV-0042",
                    "Cap pulls\n7", "Last setting\n146 cNm", "Recalibration\n3/15/2026" })
                {
                    Assert.Contains(value, screen);
                }
            }
        }

        [Fact]
        public void AToolWithoutDatesStillOpensInformationAndSettings()
        {
            var image = TagImages.Sample();
            // Both date fields are zeroed so the tool has no calibration or recalibration date,
            // and both pages must still open.
            Array.Clear(image, NfcMemoryMap.CalibrationDate_index, NfcMemoryMap.CalibrationDate_len);
            Array.Clear(image, NfcMemoryMap.ReCalibrationDate_index, NfcMemoryMap.ReCalibrationDate_len);
            using (var session = new AppSession())
            {
                session.ReadTool(image);
                session.Do("tap Information");
                session.WaitFor("Firmware\nV12.03");
                session.Do("back");
                // Back from Information lands on the home page, which is recognised by its
                // Settings button.
                session.WaitFor("[2] button: Settings");
                session.Do("tap Settings");
                session.WaitFor("[1] entry: Anna");
            }
        }

        [Fact]
        public void DocumentationShowsTheIntroAndOpensEachFileFromTheExpansionZip()
        {
            using (var session = new AppSession())
            {
                // The intro video plays in a web view from the docview folder of the phone's
                // external cache.
                var intro = $"<web view file:///{session.Phone.ExternalCacheFolder}/docview/intro.mp4>";
                session.Do("tap Documentation");
                session.WaitFor(intro);

                // The order must match the numbered entries on the documentation page: entry i+1
                // opens files[i].
                var files = new[] { "manual_1.pdf", "manual_1_2.pdf", "manual_2.pdf", "movie_1.mp4", "movie_2.mp4", "movie_3.mp4",
                    "assortment_1.pdf", "assortment_2.pdf", "assortment_3.pdf", "assortment_4.pdf", "assortment_5.pdf", "assortment_6.pdf", "assortment_7.pdf" };
                for (int i = 0; i < files.Length; i++)
                {
                    session.Do($"tap {i + 1}");
                    var type = files[i].EndsWith(".pdf") ? "application/pdf" : "video/*";
                    session.WaitForReport($"activity: android.intent.action.VIEW content://com.miribex.digitorque.provider/docview/{files[i]} {type}");
                    session.Do("back");
                    session.WaitFor(intro);
                }

                // Documentation can also be reached from the home page after a tool is read, and
                // it shows the same intro.
                session.Do("back");
                session.ReadTool();
                session.Do("tap Documentation");
                session.WaitFor(intro);
            }
        }

        [Fact]
        public void BackLeavesConnectWithoutReadingAndClosesTheAppAtStart()
        {
            using (var session = new AppSession())
            {
                session.Do("tap Connect");
                session.WaitFor("Hold the phone");

                session.Do("back");
                session.WaitFor("[1] button: Connect");
                // Leaving Connect must switch reader mode off.
                Assert.False(session.Phone.IsReaderModeOn);

                session.Do("back");
                // On the start page, back closes the app instead of navigating.
                Assert.True(session.Phone.IsAppClosed);
            }
        }

        [Fact]
        public void ThePhonesLocaleBecomesTheAppsCulture()
        {
            using (var session = new AppSession(locale: "de-CH"))
            {
                // Properties.Resources.Culture follows the phone's locale, so de-CH formats the
                // calibration date as 15.03.2025 instead of 3/15/2025.
                Assert.Equal("de-CH", Properties.Resources.Culture.Name);

                session.ReadTool();
                session.Do("tap Information");
                session.WaitFor("Calibration\n15.03.2025");
            }
        }
    }
}
