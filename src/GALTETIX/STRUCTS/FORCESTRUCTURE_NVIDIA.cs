/*
 * Holds a forced display mode: the inherited HRES, VRES, REFR and BPP, plus SCAN, a timing
 * calculation method and, for the CUSTOM method only, fourteen explicit timing values. The string
 * constructor fills the basic values, and AddCustomTimingDetails then consumes the custom timing
 * strings in a fixed order. equalTo and addToEnumList read this data back, and both look at the
 * timing values only when METHOD is CUSTOM.
 */
using System;
using System.Collections.Generic;


namespace GALTETIX.STRUCTS
{
    public class FORCESTRUCTURE_NVIDIA : FORCESTRUCTURE
    {
        public string DEVICENAME;
        public int INDEX;
        public string SCAN;

        /// <summary>
        /// POSITIVE is 0 and NEGATIVE is 1, so the Enum.Parse calls in AddCustomTimingDetails
        /// accept either the name or its number.
        /// </summary>
        public enum POLARITY
        {
            POSITIVE=0x0,
            NEGATIVE
        }

        public enum TimingCalculationMethods
        {
            /// <summary>
            /// CURRENT is 0, so it is METHOD's value until a method string parses successfully.
            /// </summary>
            CURRENT = 0x0,
            AUTO,
            EDID,
            DMT,
            DMT_RB,
            CVT,
            CVT_RB,
            GTF,
            EIA861x,
            CUSTOM,
        };

        public TimingCalculationMethods METHOD;
        public int _hvisible;
        public int _hborder;
        public int _hfrontporch;
        public int _hsyncwidth;
        public int _htotal;
        public POLARITY _hsyncpolarity;

        public int _vvisible;
        public int _vborder;
        public int _vfrontporch;
        public int _vsyncwidth;
        public int _vtotal;
        public POLARITY _vsyncpolarity;

        /// <summary>
        /// Never set, compared or listed anywhere in this class.
        /// </summary>
        public int _interlaced;

        /// <summary>
        /// Holds the parsed pixel clock times 100, truncated to an int, so "148.5" is stored as
        /// 14850.
        /// </summary>
        public int _pixelClock;
        public int _refr_1k;

        /// <summary>
        /// Needs another FORCESTRUCTURE_NVIDIA (a null argument fails the type test) with equal
        /// HRES, VRES, REFR, BPP and timing. REFR is compared as an exact double, and SCAN,
        /// DEVICENAME and INDEX play no part.
        /// </summary>
        public override bool equalTo(FORCESTRUCTURE otherStruct)
        {
            if (otherStruct is FORCESTRUCTURE_NVIDIA)
            {
                if (HRES == otherStruct.HRES)
                    if (VRES == otherStruct.VRES)
                        if (REFR == otherStruct.REFR)
                            if (BPP == otherStruct.BPP)
                                if (TimingInfoIdentical((FORCESTRUCTURE_NVIDIA)otherStruct))
                                    return true;
            }
            return false;
        }

        /// <summary>
        /// Differing methods give false, and matching non-CUSTOM methods give true without reading
        /// any timing field. For CUSTOM, all fourteen custom values must match, with _interlaced
        /// left out.
        /// </summary>
        bool TimingInfoIdentical(FORCESTRUCTURE_NVIDIA other)
        {
            if (METHOD != other.METHOD)
                return false;
            else if (METHOD != TimingCalculationMethods.CUSTOM)
                return true;
            else
            {
                if (_hborder == other._hborder)
                    if (_hfrontporch == other._hfrontporch)
                        if (_hsyncpolarity == other._hsyncpolarity)
                            if (_hsyncwidth == other._hsyncwidth)
                                if (_htotal == other._htotal)
                                    if (_hvisible == other._hvisible)
                                        if (_vborder == other._vborder)
                                            if (_vfrontporch == other._vfrontporch)
                                                if (_vsyncpolarity == other._vsyncpolarity)
                                                    if (_vsyncwidth == other._vsyncwidth)
                                                        if (_vtotal == other._vtotal)
                                                            if (_vvisible == other._vvisible)
                                                                if (_refr_1k == other._refr_1k)
                                                                    if (_pixelClock == other._pixelClock)
                                                                        return true;
                return false;
            }
        }

        /// <summary>
        /// Appends a fixed-order record: the tag "NVIDIA", HRES, VRES, REFR, BPP, SCAN and METHOD.
        /// That makes 7 entries, or 21 when the custom timing follows.
        /// </summary>
        public override void addToEnumList(List<object> enumValues)
        {
            enumValues.Add("NVIDIA");
            enumValues.Add(HRES);
            enumValues.Add(VRES);
            enumValues.Add(REFR);
            enumValues.Add(BPP);
            enumValues.Add(SCAN);
            enumValues.Add(METHOD);
            if (METHOD == TimingCalculationMethods.CUSTOM)
                EnumerateCustomTiming(enumValues);
        }
        /// <summary>
        /// Uses the same order in which AddCustomTimingDetails reads the values, though the pixel
        /// clock goes out in its stored form, scaled by 100.
        /// </summary>
        private void EnumerateCustomTiming(List<object> enumValues)
        {
            enumValues.Add(_hvisible);
            enumValues.Add(_hborder);
            enumValues.Add(_hfrontporch);
            enumValues.Add(_hsyncwidth);
            enumValues.Add(_htotal);
            enumValues.Add(_hsyncpolarity);

            enumValues.Add(_vvisible);
            enumValues.Add(_vborder);
            enumValues.Add(_vfrontporch);
            enumValues.Add(_vsyncwidth);
            enumValues.Add(_vtotal);
            enumValues.Add(_vsyncpolarity);

            enumValues.Add(_pixelClock);
            enumValues.Add(_refr_1k);
        }
        /// <summary>
        /// Swallows any conversion failure while keeping the fields set before it. For example, a
        /// bad refr leaves HRES and VRES set but REFR 0, BPP 0, SCAN null and METHOD CURRENT.
        /// Enum.Parse is case-sensitive and also accepts numeric strings.
        /// </summary>
        public FORCESTRUCTURE_NVIDIA(string hres, string vres, string refr, string bpp, string scan, string method)
        {
            try
            {
                HRES = Convert.ToInt32(hres);
                VRES = Convert.ToInt32(vres);
                REFR = Convert.ToDouble(refr);
                BPP = Convert.ToInt32(bpp);

                SCAN = scan;

                METHOD = (TimingCalculationMethods)Enum.Parse(typeof(TimingCalculationMethods), method);
            }
            catch { }
        }
        public FORCESTRUCTURE_NVIDIA()
        {}

        /// <summary>
        /// Consumes the first fourteen strings of the caller's list in place: five horizontal
        /// values and a polarity, the same for vertical, then the pixel clock and refr_1k. Nothing
        /// is caught, so fewer than fourteen entries or a bad value throws, with earlier fields
        /// already assigned and earlier entries already removed.
        /// </summary>
        public void AddCustomTimingDetails(List<string> parameters)
        {
            string hvisible = parameters[0];
            // Remove drops the first equal string, which is the one just read at index 0, so the
            // next value moves to the front.
            parameters.Remove(hvisible);
            _hvisible = Convert.ToInt32(hvisible);

            string hborder = parameters[0];
            parameters.Remove(hborder);
            _hborder = Convert.ToInt32(hborder);

            string hfrontporch = parameters[0];
            parameters.Remove(hfrontporch);
            _hfrontporch = Convert.ToInt32(hfrontporch);

            string hsyncwidth = parameters[0];
            parameters.Remove(hsyncwidth);
            _hsyncwidth = Convert.ToInt32(hsyncwidth);

            string htotal = parameters[0];
            parameters.Remove(htotal);
            _htotal = Convert.ToInt32(htotal);

            string hsyncpolarity = parameters[0];
            parameters.Remove(hsyncpolarity);
            _hsyncpolarity = (POLARITY)Enum.Parse(typeof(POLARITY), hsyncpolarity);

            string vvisible = parameters[0];
            parameters.Remove(vvisible);
            _vvisible = Convert.ToInt32(vvisible);

            string vborder = parameters[0];
            parameters.Remove(vborder);
            _vborder = Convert.ToInt32(vborder);

            string vfrontporch = parameters[0];
            parameters.Remove(vfrontporch);
            _vfrontporch = Convert.ToInt32(vfrontporch);

            string vsyncwidth = parameters[0];
            parameters.Remove(vsyncwidth);
            _vsyncwidth = Convert.ToInt32(vsyncwidth);

            string vtotal = parameters[0];
            parameters.Remove(vtotal);
            _vtotal = Convert.ToInt32(vtotal);

            string vsyncpolarity = parameters[0];
            parameters.Remove(vsyncpolarity);
            _vsyncpolarity = (POLARITY)Enum.Parse(typeof(POLARITY), vsyncpolarity);

            string pixelClock = parameters[0];
            parameters.Remove(pixelClock);
            // Parsing as a double lets fractional clocks survive the scaling, and the int cast
            // then truncates toward zero.
            _pixelClock = (int)(Convert.ToDouble(pixelClock)*100);

            string refr_1k = parameters[0];
            parameters.Remove(refr_1k);
            _refr_1k = Convert.ToInt32(refr_1k);
        }
    }
}
