/*
 * Expands a compressed block that starts at the given offset in a byte array and returns the
 * decompressed bytes. Control bytes start 20 bytes into the header. Each bit either copies one
 * byte from the literal-data area or emits a back-reference read from the two-byte length/offset
 * area. Three read pointers advance independently through those areas until the output array is
 * full.
 */
namespace Body_Harvest_Model_Viewer
{
    class MIO0
    {
        public byte[] decode(byte[] sourceFile, int offset)
        {
            // Header fields are big-endian; the output size sits at bytes 8 to 11 past the block
            // start.
            uint decompressedSize = sourceFile[offset + 11] +
                (uint)(sourceFile[offset + 10] << 8) +
                (uint)(sourceFile[offset + 9] << 16) +
                (uint)(sourceFile[offset + 8] << 24);

            uint controlBytesOffset = (uint)(offset + 20);

            // Both area offsets in the header are relative to the block start, so the block's own
            // offset is added to each.
            uint compressedLengthsOffset = sourceFile[offset + 15] +
                ((uint)sourceFile[offset + 14] << 8) +
                ((uint)sourceFile[offset + 13] << 16) +
                ((uint)sourceFile[offset + 12] << 24) + (uint)offset;

            uint uncompressedDataOffset = sourceFile[offset + 19] +
                ((uint)sourceFile[offset + 18] << 8) +
                ((uint)sourceFile[offset + 17] << 16) +
                ((uint)sourceFile[offset + 16] << 24) + (uint)offset;

            byte[] decompressedFile = new byte[decompressedSize];
            uint decompressedSize_tmp = 0;
            uint uncompressedData_Pointer = uncompressedDataOffset;
            uint compressedLengths_Pointer = compressedLengthsOffset;
            uint controlBytes_Pointer = controlBytesOffset;

            while (decompressedSize_tmp < decompressedSize)
            {
                // Bits are consumed from most significant to least; a set bit means a literal
                // byte.
                for (byte mask = 0x80; mask > 0; mask >>= 1)
                {
                    if ((mask & sourceFile[controlBytes_Pointer]) > 0)
                    {
                        decompressedFile[decompressedSize_tmp] = sourceFile[uncompressedData_Pointer];
                        decompressedSize_tmp++;
                        // Stopping at the exact size keeps the literal pointer from advancing past
                        // the last used byte.
                        if (decompressedSize_tmp == decompressedSize)
                            break;
                        uncompressedData_Pointer++;
                    }
                    else
                    {
                        // compression lengths
                        uint copyLength = (uint)((sourceFile[compressedLengths_Pointer + 0] >> 4) + 3);
                        // Example: bytes 0x12 0x34 give length 1+3=4 and distance 0x234+1=565.
                        uint copyOffset = (uint)((((sourceFile[compressedLengths_Pointer + 0] & 0x0f) << 8) |
                            sourceFile[compressedLengths_Pointer + 1]) + 1);
                        compressedLengths_Pointer += 2;

                        // When the distance reaches before the output start, the previous output
                        // byte is repeated instead.
                        if (decompressedSize_tmp < copyOffset)
                        {
                            for (; copyLength > 0; copyLength--)
                            {
                                decompressedFile[decompressedSize_tmp] = decompressedFile[decompressedSize_tmp - 1];
                                decompressedSize_tmp++;

                                if (decompressedSize_tmp == decompressedSize)
                                {
                                    // Clearing the mask ends the bit loop as well, so decoding
                                    // stops at the declared size.
                                    mask = 0x00;
                                    break;
                                }
                            }
                            continue;
                        }

                        while (copyLength > 0)
                        {
                            // Copying byte by byte lets a run overlap its own output, so short
                            // distances repeat patterns.
                            decompressedFile[decompressedSize_tmp] = decompressedFile[decompressedSize_tmp - copyOffset];
                            decompressedSize_tmp++;

                            if (decompressedSize_tmp == decompressedSize)
                            {
                                mask = 0x00;
                                break;
                            }

                            copyLength--;
                        }
                    }
                }
                controlBytes_Pointer++;
            }

            return decompressedFile;
        }
    }
}
