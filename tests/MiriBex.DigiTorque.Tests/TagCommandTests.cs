/*
 * Checks the byte frames that the tag command classes build and the replies they accept, with no
 * phone or tag involved.
 */
using MiriBex.DigiTorque.Android.Nfc;
using Xunit;

namespace MiriBex.DigiTorque.Tests
{
    public class TagCommandTests
    {
        [Fact]
        public void GetVersionAcceptsOnlyAnNtagI2cPlus1k()
        {
            Assert.Equal(new byte[] { 0x60 }, new GetVersionCmd().ToCmd());
            // The accepted GET_VERSION reply is eight bytes; the refused one below differs only in
            // its seventh byte.
            Assert.True(GetVersionCmd.IsExpectedTag(new byte[] { 0x00, 0x04, 0x04, 0x05, 0x02, 0x02, 0x13, 0x03 }));
            // The 2k variant and a NAK are refused.
            Assert.False(GetVersionCmd.IsExpectedTag(new byte[] { 0x00, 0x04, 0x04, 0x05, 0x02, 0x02, 0x15, 0x03 }));
            // A single 0x00 byte is refused as well.
            Assert.False(GetVersionCmd.IsExpectedTag(new byte[] { 0x00 }));
        }

        [Fact]
        public void PasswordAuthenticationSendsThePasswordAndTakesOnlyAPack()
        {
            var cmd = new PasswordAuthenticationCmd();

            // PWD_AUTH is opcode 0x1B followed by the four password bytes; a two-byte reply is
            // taken as the PACK, and anything shorter is refused.
            Assert.Equal(new byte[] { 0x1B, 1, 2, 3, 4 }, cmd.ToCmd(new byte[] { 1, 2, 3, 4 }));
            Assert.True(cmd.GetData(new byte[] { 0xE5, 0xF6 }, out var pack));
            Assert.Equal(new byte[] { 0xE5, 0xF6 }, pack);
            Assert.False(cmd.GetData(new byte[] { 0x00 }, out _));
        }

        [Fact]
        public void FastReadAsksForAPageRangeAndTakesExactlyThosePages()
        {
            var cmd = new ReadMultiplePagesCmd { StartPageNr = 224, EndPageNr = 231 };

            // Pages 224 to 231 are inclusive, so 8 pages of 4 bytes give exactly 32 reply bytes;
            // 28 bytes are refused.
            Assert.Equal(new byte[] { 0x3A, 224, 231 }, cmd.ToCmd());
            Assert.True(cmd.GetData(new byte[32], out var data));
            Assert.Equal(32, data.Length);
            Assert.False(cmd.GetData(new byte[28], out _));
            Assert.False(cmd.GetData(new byte[] { 0x00 }, out _));
        }

        [Fact]
        public void WriteSendsOnePageAtItsNumber()
        {
            var cmd = new WriteOnePageCmd { PageNr = 44 };

            // WRITE carries the opcode, the page number and exactly one four-byte page.
            Assert.Equal(new byte[] { 0xA2, 44, 1, 0, 0, 0 }, cmd.ToCmd(new byte[] { 1, 0, 0, 0 }));
        }
    }
}
