// Stand-in for the Matrix USB licence dongle's API wrapper, a device this machine lacks.
// It always reports that no dongle is attached, holds no key values, and its comparisons never
// match: nothing here lets a licence check pass.
namespace Meltenex.SECURITY
{
    public static class Matrix
    {
        public enum MeltenexProducts
        {
            DRADARIO_S100_2100_2200
        }

        public const short MATRIX_USB_PORT = 85;
        public const short FIRSTDONGLE = 1;
        public const int MeltenexUserCode = 0;
        public const short MeltenexKeyLength = 4;

        /// <summary>
        /// The error every dongle call answers: no dongle found.
        /// </summary>
        private const short NO_DONGLE = -1;

        public static short Init_MatrixAPI()
        {
            return 0;
        }

        public static short Release_MatrixAPI()
        {
            return 0;
        }

        public static short Dongle_Count(short port)
        {
            return 0;
        }

        public static int Dongle_ReadSerNr(int userCode, short dongleNr, short port)
        {
            return NO_DONGLE;
        }

        public static short Dongle_ReadData(int userCode, int[] data, short count, short dongleNr, short port)
        {
            return NO_DONGLE;
        }

        public static short Dongle_WriteData(int userCode, int[] data, short count, short dongleNr, short port)
        {
            return NO_DONGLE;
        }

        public static bool SoftwareCodesMatch(int[] data, MeltenexProducts product)
        {
            return false;
        }
    }
}
