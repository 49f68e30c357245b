// Stand-in for the KEYLOK USB licence dongle's driver wrapper, a device this machine lacks.
// It always reports that no dongle is attached, holds no key values, and its comparisons never
// match: nothing here lets a licence check pass.
using System;
using System.Collections.Generic;

namespace Meltenex.SECURITY
{
    public static class KEYLOK
    {
        public static bool SUPPRESSDEBUG = false;

        public static readonly List<UInt16> _KEYLOKCODE_GALTETIX100_DRADARIO2100_DRADARIO2200 = new List<UInt16>();
        public static readonly List<UInt16> _KEYLOKCODE_BETA = new List<UInt16>();

        public static bool IsPresent()
        {
            return false;
        }

        public static UInt16 ReadSerialNo()
        {
            return 0;
        }

        public static List<UInt16> GetKeyLokKey()
        {
            return new List<UInt16>();
        }

        public static bool CompareKeyLokCodes(List<UInt16> data, List<UInt16> code)
        {
            return false;
        }
    }
}
