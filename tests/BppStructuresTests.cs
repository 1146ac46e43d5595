/*
 * Xunit tests for the Bpp wire structures. A document parameter and a command are serialized with
 * GetBytes and parsed back. Page and pass parameters are read from one big-endian 16-byte buffer.
 * Wrong-sized buffers must throw the exact texts held in Resources.
 */
using System;
using JobParser;
using Xunit;

namespace JobParser.Tests
{
    public class BppStructuresTests
    {
        [Fact]
        public void DocumentParamAndCommandReadBackWhatGetBytesWrote()
        {
            // BiDirection is never set in this test, yet it is expected to read back as 1.
            BppStartDocumentParam3D param = BppStartDocumentParam3D.CreateDocParam();
            "part.prt".CopyTo(0, param.Name, 0, 8);
            "rip".CopyTo(0, param.Owner, 0, 3);
            param.TimeStamp = 7;
            param.ColorCount = 4;
            param.PassNumber = 2;
            param.MotionProfileZ = 3;
            param.RipResolutionX = 600;
            param.RipResolutionY = 300;
            param.Width = 1200;
            // Four distinct bytes make the byte order visible in the serialized output.
            param.Length = 0x01020304;
            param.PageCount = 50;

            byte[] bytes = param.GetBytes();
            // 580 is the only length the parsing constructor accepts.
            Assert.Equal(580, bytes.Length);
            // Length sits at offsets 572 to 575, just before the final four bytes that hold
            // PageCount, and is written most significant byte first.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, new ArraySegment<byte>(bytes, 572, 4));

            BppStartDocumentParam3D back = new BppStartDocumentParam3D(bytes);
            Assert.Equal(7u, back.TimeStamp);
            Assert.Equal("part.prt", new string(back.Name).TrimEnd('\0'));
            Assert.Equal("rip", new string(back.Owner).TrimEnd('\0'));
            Assert.Equal(4u, back.ColorCount);
            Assert.Equal(2u, back.PassNumber);
            Assert.Equal(1u, back.BiDirection);
            Assert.Equal(3u, back.MotionProfileZ);
            Assert.Equal(600u, back.RipResolutionX);
            Assert.Equal(300u, back.RipResolutionY);
            Assert.Equal(1200u, back.Width);
            Assert.Equal(0x01020304u, back.Length);
            Assert.Equal(50u, back.PageCount);

            BppCommand command = new BppCommand() { Magic = 0xA5A5, Command = (uint)EDATATYPE.DOC_START_CMD, ParamSize = 580 };
            byte[] commandBytes = command.GetBytes();
            // Each field is a big-endian uint32. 0xA5A5 gives 00 00 A5 A5, DOC_START_CMD encodes
            // as zero, and 580 = 0x244 gives 00 00 02 44.
            Assert.Equal(new byte[] { 0, 0, 0xA5, 0xA5, 0, 0, 0, 0, 0, 0, 0x02, 0x44 }, commandBytes);
            BppCommand commandBack = new BppCommand(commandBytes);
            Assert.Equal(0xA5A5u, commandBack.Magic);
            Assert.Equal(0u, commandBack.Command);
            Assert.Equal(580u, commandBack.ParamSize);
        }

        [Fact]
        public void PageAndPassParamsReadNetworkOrder()
        {
            // Four big-endian words: 9, 0xFFFFFFFE, 256 and 5. Both structures parse the same
            // bytes; the second word is signed (-2) as X but unsigned as PageWidth.
            byte[] buffer = { 0, 0, 0, 9, 0xFF, 0xFF, 0xFF, 0xFE, 0, 0, 1, 0, 0, 0, 0, 5 };

            BppPageParam page = new BppPageParam(buffer);
            Assert.Equal(9u, page.LayerID);
            Assert.Equal(-2, page.X);
            Assert.Equal(256, page.Y);
            Assert.Equal(5, page.Z);

            BppPassParam pass = new BppPassParam(buffer);
            Assert.Equal(9u, pass.PassID);
            Assert.Equal(0xFFFFFFFEu, pass.PageWidth);
            Assert.Equal(256u, pass.PageLength);
            Assert.Equal(5, pass.YSteps);
        }

        [Fact]
        public void WrongBufferLengthsThrowTheirMessages()
        {
            Assert.Equal("BppStartDocumentParam3D needs a buffer of 580 bytes.",
                Assert.Throws<Exception>(() => new BppStartDocumentParam3D(new byte[579])).Message);
            // A null buffer is rejected with the same message as a short one, not with a
            // NullReferenceException.
            Assert.Equal("BppStartDocumentParam3D needs a buffer of 580 bytes.",
                Assert.Throws<Exception>(() => new BppStartDocumentParam3D(null)).Message);
            // Longer buffers fail too: lengths must match exactly, not merely suffice.
            Assert.Equal("BppCommand needs a buffer of 12 bytes.",
                Assert.Throws<Exception>(() => new BppCommand(new byte[16])).Message);
            Assert.Equal("BppPageParam and BppPassParam need a buffer of 16 bytes.",
                Assert.Throws<Exception>(() => new BppPageParam(new byte[12])).Message);
            Assert.Equal("BppPageParam and BppPassParam need a buffer of 16 bytes.",
                Assert.Throws<Exception>(() => new BppPassParam(new byte[580])).Message);
        }
    }
}
