/*
 * Runs the app's writing flows end to end. Settings, Password and Adjustment each start from a
 * tool read with ReadTool, and each result is checked by parsing the simulated tag's memory with
 * TagImages.Parse, not only by looking at the screen. The sample tag stays in the field after
 * reading, so a save writes to it directly; removing it or presenting another tag sends the write
 * back to the waiting page. Password prompts, unsaved-change warnings and partial writes are
 * covered as well.
 */
using System.Linq;
using System.Text;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;
using Xunit;

namespace MiriBex.DigiTorque.Tests
{
    public class WriteJobTests
    {
        [Fact]
        public void SettingsWritesTheOwnerUnitAndRecalibrationDateToTheTool()
        {
            using (var session = new AppSession())
            {
                session.ReadTool();
                session.Do("tap Settings");
                session.WaitFor("[1] entry: Anna");

                session.Do("type 1 Bernadette");
                // Eleven two-byte Ä (22 bytes) are not taken, so entry 2 still shows Muster.
                session.Do("type 2 ÄÄÄÄÄÄÄÄÄÄÄ");
                Assert.Contains("[2] entry: Muster", session.Screen);
                // Field 6 picks the unit. Tapping field 7, the recalibration date, first asks for
                // confirmation, and then the date dialog opens on the stored 2026-03-15.
                session.Do("pick 6 Imperial");
                session.Do("tap 7");
                session.WaitFor("Do you want to modify the recalibration date?");
                session.Do("tap Modify");
                session.WaitFor("--- date dialog: 2026-03-15");
                session.Do("date 2027-06-30");
                session.Do("tap Save");

                session.WaitFor("Saved");
                session.WaitFor("Bernadette Muster");
                // The write is checked in the tag's memory, not only on the home page.
                var tag = TagImages.Parse(session.Memory("tool"));
                Assert.Equal(("Bernadette", "Muster", MeasureUnits.Imperial), (tag.Firstname, tag.Lastname, tag.MeasUnit));
                Assert.Equal((30, 6, 2027), (tag.ReCalibDate_Day, tag.ReCalibDate_Month, (int)tag.ReCalibDate_Year));
            }
        }

        [Fact]
        public void SettingsAsksBeforeLeavingUnsavedChanges()
        {
            using (var session = new AppSession())
            {
                session.ReadTool();
                session.Do("tap Settings");
                session.WaitFor("[<] Settings");
                session.Do("type 1 Bernadette");
                // The back arrow is hidden once there are unsaved changes, so back goes through
                // the confirmation.
                Assert.DoesNotContain("[<]", session.Screen);

                session.Do("back");
                session.WaitFor("Leave without saving the changes?");
                // No keeps the edit on the page; Yes drops it and returns to the home page.
                session.Do("tap No");
                session.WaitFor("[1] entry: Bernadette");
                session.Do("back");
                session.WaitFor("Leave without saving the changes?");
                session.Do("tap Yes");
                session.WaitFor("Anna Muster");
            }
        }

        [Fact]
        public void PasswordWritesTheNewPasswordToTheTool()
        {
            using (var session = new AppSession())
            {
                session.ReadTool();
                session.Do("tap Password");
                session.WaitFor("Do you want to modify the password of the tool?");
                session.Do("tap Modify");
                session.WaitFor("(New password)");
                session.Do("type 1 4711");
                session.Do("tap Save");

                session.WaitFor("The password has been changed.");
                session.Do("tap OK");
                session.WaitFor("Anna Muster");
                // The 8-byte password slot holds the four UTF-8 bytes followed by zeros.
                Assert.Equal("4711\0\0\0\0", Encoding.UTF8.GetString(session.Memory("tool"), NfcMemoryMap.Password_index, NfcMemoryMap.Password_len));
            }
        }

        [Fact]
        public void AToolWithAPasswordAsksForItFirst()
        {
            using (var session = new AppSession())
            {
                // WithPassword writes 4711 into the image, so the app asks for the password before
                // it opens a protected page.
                session.ReadTool(TagImages.WithPassword("4711"));

                session.Do("tap Settings");
                session.WaitFor("Enter the password of the tool.");
                session.Do("type 1 1234");
                session.Do("tap OK");
                session.WaitFor("Wrong password.");
                // The rejected attempt is cleared from the entry.
                Assert.DoesNotContain("1234", session.Screen);
                session.Do("type 1 4711");
                session.Do("tap OK");
                session.WaitFor("[1] entry: Anna");
                // No popup is left behind once the right password is entered.
                Assert.DoesNotContain("popup", session.Screen);

                session.Do("back");
                session.WaitFor("Anna Muster");
                // Modifying the password also asks for the current one first; Cancel returns to
                // the home page, whose Password button is number 5.
                session.Do("tap Password");
                session.Do("tap Modify");
                session.WaitFor("Enter the password of the tool.");
                session.Do("tap Cancel");
                session.WaitFor("[5] button: Password");
                Assert.DoesNotContain("popup", session.Screen);
            }
        }

        [Fact]
        public void AdjustmentWritesTheCalibrationFromTheTwoMeasuredValues()
        {
            using (var session = new AppSession())
            {
                session.ReadTool();
                session.Do("tap Adjustment");
                session.WaitFor("Do you want to go on?");
                session.Do("tap Yes");
                session.WaitFor("Do you want to adjust the tool now?");
                session.Do("tap Adjust");

                session.WaitFor("Set the tool to 40 cNm.");
                // The Syncfusion notice is part of the adjustment page's text.
                Assert.Contains("This application uses an unlicensed Syncfusion control.", session.Screen);
                // 41.5 is measured at the 40 cNm step and 158 at the 160 cNm step.
                session.Do("type 1 41.5");
                session.Do("tap Continue");
                session.WaitFor("Set the tool to 160 cNm.");
                session.Do("type 1 158");
                session.Do("tap Save");

                session.WaitFor("The adjustment has been changed.");
                session.Do("tap OK");
                session.WaitFor("Anna Muster");
                var tag = TagImages.Parse(session.Memory("tool"));
                // The torque targets 80000 and 320000 stay as they were read. The measured values
                // change from 81000 and 318000, and the corrections change from 1000 and 0, to the
                // values computed from the two readings.
                Assert.Equal(new uint[] { 80000, 78000, 320000, 322151, 983, 3383 },
                    new[] { tag.CalibTorqueLow, tag.CalibMeasLow, tag.CalibTorqueHigh, tag.CalibMeasHigh, tag.CorrGain, tag.CorrOffset });
            }
        }

        [Fact]
        public void WritingRefusesAnotherToolAndWaitsAgainWhenTheTagIsRemoved()
        {
            using (var session = new AppSession())
            {
                session.ReadTool();
                session.Do("tap Settings");
                session.Do("type 1 Bernadette");
                // The tag is removed before Save, so the write job waits for the tool again.
                session.Do("remove");
                session.Do("tap Save");
                session.WaitFor("Hold the phone");

                var other = TagImages.WithUid(0x04, 0x11, 0x22, 0x33, 0x44, 0x55, 0x66);
                session.Present("other", other);
                // A tag with another UID is refused with an error sound, and its memory is left as
                // it was.
                session.WaitFor("Not the tool that was read");
                session.WaitForReport("sound: error");
                Assert.True(other.SequenceEqual(session.Memory("other")));
                session.WaitFor("<image connect.png>");

                // The read takes 17 commands; the write's GET_VERSION and two pages go through, then the tag is gone.
                session.Present("tool", TagImages.Sample(), commandsUntilRemoved: 20);
                // The write is cut off after 20 commands, so it fails and the page waits again.
                session.WaitFor("Failed");
                session.WaitFor("<image connect.png>");
                var tool = TagImages.Parse(session.Memory("tool"));
                // Only two pages of the new name reached the tag, so its eight bytes read as
                // "Bernadet", and the last name is untouched.
                Assert.Equal(("Bernadet", "Muster"), (tool.Firstname, tool.Lastname));
            }
        }
    }
}
