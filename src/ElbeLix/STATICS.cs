using System;
using System.Collections.Generic;

namespace ElbeLix
{
    /// <summary>
    /// Byte and number helpers shared by the EDID parsers.
    /// </summary>
    public static class STATICS
    {
        /// <summary>
        /// Removes the first byte of the list and returns it.
        /// </summary>
        public static byte takeFirst(ref List<byte> list)
        {
            byte b = list[0];
            list.RemoveAt(0);
            return b;
        }

        /// <summary>
        /// Reads the bytes as one big-endian number: the first byte is the most significant.
        /// </summary>
        public static int byteArrayToInt(this byte[] bytes)
        {
            int value = 0;
            foreach (byte b in bytes)
                value = (value << 8) | b;
            return value;
        }

        /// <summary>
        /// The 32 digits of value in the given radix, most significant first, so that for radix 2
        /// index 31 is bit 0.
        /// </summary>
        public static int[] decimalToBaseInt(int value, int radix)
        {
            int[] digits = new int[32];
            uint rest = (uint)value;
            for (int i = 31; i >= 0 && rest > 0; i--)
            {
                digits[i] = (int)(rest % (uint)radix);
                rest /= (uint)radix;
            }
            return digits;
        }
    }
}
