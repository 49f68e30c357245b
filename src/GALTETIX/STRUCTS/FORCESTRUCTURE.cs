using System;
using System.Collections.Generic;


namespace GALTETIX.STRUCTS
{
    /// <summary>
    /// A display mode to force: resolution, refresh and colour depth. Each subclass says how it is
    /// compared and listed.
    /// </summary>
    public abstract class FORCESTRUCTURE
    {
        public int HRES;
        public int VRES;
        public double REFR;
        public int BPP;

        /// <summary>
        /// Only an NVIDIA structure can ask for an interlaced scan.
        /// </summary>
        public bool IsInterlaced
        {
            get
            {
                FORCESTRUCTURE_NVIDIA nvidia = this as FORCESTRUCTURE_NVIDIA;
                return nvidia != null && nvidia.SCAN == "INTERLACED";
            }
        }

        public abstract bool equalTo(FORCESTRUCTURE otherStruct);

        public abstract void addToEnumList(List<object> enumValues);
    }
}
