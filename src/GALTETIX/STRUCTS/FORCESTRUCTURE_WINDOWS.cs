using System;
using System.Collections.Generic;


namespace GALTETIX.STRUCTS
{
    /// <summary>
    /// Forced display mode set through the Windows display API: the base mode only.
    /// </summary>
    public class FORCESTRUCTURE_WINDOWS : FORCESTRUCTURE
    {
        /// <summary>
        /// Equal only to another Windows structure with the same base mode.
        /// </summary>
        public override bool equalTo(FORCESTRUCTURE otherStruct)
        {
            if (otherStruct is FORCESTRUCTURE_WINDOWS)
            {
                if (HRES == otherStruct.HRES)
                    if (VRES == otherStruct.VRES)
                        if (REFR == otherStruct.REFR)
                            if (BPP == otherStruct.BPP)
                                return true;
            }
            return false;
        }

        public override void addToEnumList(List<object> enumValues)
        {
            enumValues.Add(ENUMS.FORCEMODES._WINDOWS);
            enumValues.Add(HRES);
            enumValues.Add(VRES);
            enumValues.Add(REFR);
            enumValues.Add(BPP);
        }

        /// <summary>
        /// Any parse failure is swallowed, so fields after the failing one keep their defaults.
        /// </summary>
        public FORCESTRUCTURE_WINDOWS(string hres, string vres, string refr, string bpp)
        {
            try
            {
                HRES = Convert.ToInt32(hres);
                VRES = Convert.ToInt32(vres);
                REFR = Convert.ToDouble(refr);
                BPP = Convert.ToInt32(bpp);
            }
            catch { }
        }
        public FORCESTRUCTURE_WINDOWS()
        {}
    }
}
