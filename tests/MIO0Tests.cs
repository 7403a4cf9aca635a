using System;
using System.Buffers.Binary;
using System.Text;
using Xunit;

namespace Body_Harvest_Model_Viewer
{
    public class MIO0Tests
    {
        // Lays out a block at `offset` in a buffer with filler bytes before and 3 after it: a
        // 20-byte header with the big-endian size at 8 to 11, lengths and literals offsets at 12 to 19
        // (relative to the block start), then control bytes, lengths and literals.
        static byte[] Block(int offset, uint size, byte[] control, byte[] lengths, string literals)
        {
            int lengthsOffset = 20 + control.Length;
            int literalsOffset = lengthsOffset + lengths.Length;
            byte[] file = new byte[offset + literalsOffset + literals.Length + 3];
            Array.Fill(file, (byte)0xEE);
            BinaryPrimitives.WriteUInt32BigEndian(file.AsSpan(offset + 8), size);
            BinaryPrimitives.WriteUInt32BigEndian(file.AsSpan(offset + 12), (uint)lengthsOffset);
            BinaryPrimitives.WriteUInt32BigEndian(file.AsSpan(offset + 16), (uint)literalsOffset);
            control.CopyTo(file, offset + 20);
            lengths.CopyTo(file, offset + lengthsOffset);
            Encoding.ASCII.GetBytes(literals).CopyTo(file, offset + literalsOffset);
            return file;
        }

        static string Decode(byte[] file, int offset)
        {
            return Encoding.ASCII.GetString(new MIO0().decode(file, offset));
        }

        [Fact]
        public void DecodesLiteralsAndBackReferencesOfABlockInsideALargerFile()
        {
            // ABCD, then length 3 at distance 4 (ABC), then length 5 at distance 2, which
            // overlaps its own output (BCBCB), then E.
            byte[] file = Block(7, 13, new byte[] { 0xF2 }, new byte[] { 0x00, 0x03, 0x20, 0x01 }, "ABCDE");

            Assert.Equal("ABCDABCBCBCBE", Decode(file, 7));
        }

        [Fact]
        public void StopsAtTheSizeFromTheHeader()
        {
            // Full in the middle of a back-reference of length 6: AB then ABA of ABABAB.
            byte[] midReference = Block(3, 5, new byte[] { 0xC0 }, new byte[] { 0x30, 0x01 }, "AB");
            // Full after three of the eight literals that the control byte asks for.
            byte[] midControlByte = Block(0, 3, new byte[] { 0xFF }, new byte[0], "XYZ");

            Assert.Equal("ABABA", Decode(midReference, 3));
            Assert.Equal("XYZ", Decode(midControlByte, 0));
        }

        [Fact]
        public void BackReferenceFartherThanTheOutputRepeatsThePreviousByte()
        {
            // Q, then length 4 at distance 10 while the output holds one byte.
            byte[] file = Block(2, 5, new byte[] { 0x80 }, new byte[] { 0x10, 0x09 }, "Q");

            Assert.Equal("QQQQQ", Decode(file, 2));
        }
    }
}
