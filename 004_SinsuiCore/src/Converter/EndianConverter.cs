/*
 * Returns the bytes in the requested byte order. When that order differs from the machine's, it
 * returns a reversed copy; otherwise it returns the same array.
 */
using System;
using System.Linq;

namespace SinsuiCore.Converter
{
    public class EndianConverter
    {
        public enum Endian
        {
            Little,
            Big
        }

        public static Byte[] Convert(Byte[] b, Endian e)
        {
            if ((BitConverter.IsLittleEndian && e == Endian.Big) ||
                (!BitConverter.IsLittleEndian && e == Endian.Little))
            {
                return b.Reverse().ToArray();
            }
            return b;
        }
    }
}
