using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ElbeLix
{
    /// <summary>
    /// Encapsulates / parses info contained within the VESA EDID block.
    /// </summary>
    public class VESA_FullEDID
    {
        // Public "read-only" fields
        public bool edidValid { get; private set; }
        public string manufacturer { get; private set; }

        // Private lists
        private List<byte> rawEDID = new List<byte>();
        /// <summary>
        /// Filled only by the 0xFA descriptor branch of parseDescriptorBlock; entries stay in the
        /// order they were read, and the block's own eight slots come first.
        /// </summary>
        private List<StandardTimingInfo> standardTimings = new List<StandardTimingInfo>();
        /// <summary>
        /// Holds one entry per parsed descriptor in read order. Skipped and unsupported descriptor
        /// kinds add nothing, so this list can hold fewer than four entries.
        /// </summary>
        private List<DetailedDescriptor> detailedDescriptors = new List<DetailedDescriptor>();

        // Initialise from raw edid
        /// <summary>
        /// Populates the internal raw EDID block with the supplied list of bytes. Assumes 128 bytes is a valid EDID... Call this first, as all the other fields are populated after this function is called. Alternatively, use the other method that takes a byte[] as an argument.
        /// </summary>
        /// <param name="byteList">A list(byte) containing the EDID.</param>
        public void setRawEDID(List<byte> byteList)
        {
            // Clearing first means a second call replaces the previous block instead of appending
            // to it.
            rawEDID.Clear();
            rawEDID.AddRange(byteList);

            // Every public property below is written only by this parse. If parsing throws part
            // way, the fields set so far keep their new values, the later ones keep whatever
            // they held before, and edidValid is false.
            parseEDID();
        }
        /// <summary>
        /// Populates the internal raw EDID block with the supplied array of bytes. Assumes 128 bytes is a valid EDID... Call this first, as all the other fields are populated after this function is called. Alternatively, use the other method that takes a list(byte) as an argument.
        /// </summary>
        /// <param name="byteArray">A byte[] containing the EDID.</param>
        public void setRawEDID(byte[] byteArray)
        {
            // Same rule as the list overload: the old block is dropped before the new bytes go in.
            rawEDID.Clear();
            rawEDID.AddRange(byteArray);

            parseEDID();
        }

        // Private, granular accessors
        /// <summary>
        /// Returns a copy of the raw EDID block.
        /// </summary>
        /// <returns>A list(byte) object, containing the raw EDID.</returns>
        public List<byte> getEDIDCopy()
        {
            // A fresh list is returned so callers can change it without touching rawEDID.
            // parseEDID relies on this too, because it consumes its copy byte by byte.
            List<byte> temp = new List<byte>();
            temp.AddRange(rawEDID);
            return temp;
        }
        /// <summary>
        /// Returns a copy of the list of StandardTimingInfo objects, which contains information about supported screen resolutions
        /// </summary>
        /// <returns>A new list of StandardTimingInfo objects. Duh.</returns>
        public List<StandardTimingInfo> getStandardTimingCopy()
        {
            List<StandardTimingInfo> temp = new List<StandardTimingInfo>();
            temp.AddRange(standardTimings);
            return temp;
        }

        /// <summary>
        /// The properties from here down stay at their defaults until a parse gets that far. A
        /// block shorter than 128 bytes leaves them all untouched.
        /// </summary>
        public int productCode { get; private set; }
        public int serialNumber { get; private set; }
        public int weekNumber { get; private set; }
        public int yearNumber { get; private set; }
        /// <summary>
        /// Built as version plus revision over ten, so bytes 1 and 3 give 1.3m. A revision of 10 or
        /// more would run into the next version number.
        /// </summary>
        public decimal edidVersion { get; private set; }
        public string videoInputType { get; private set; }
        public string maxHorizontalImageSize { get; private set; }
        public string maxVerticalImageSize { get; private set; }
        /// <summary>
        /// Gamma is stored as (byte + 100) / 100, so a byte of 120 gives 2.2.
        /// </summary>
        public double displayTransferCharacteristic { get; private set; }
        public string dpms { get; private set; }
        public string standby { get; private set; }
        public string suspend { get; private set; }
        public string activeOff { get; private set; }
        public string colorSpace { get; private set; }
        public string gtf { get; private set; }
        /// <summary>
        /// This is the raw count from byte 126. The extension blocks themselves are never read.
        /// </summary>
        public int numExtensions { get; private set; }
        /// <summary>
        /// This is the raw byte 127. Validity is decided by summing the whole block, not by this
        /// value alone.
        /// </summary>
        public int checksum { get; private set; }
        /// <summary>
        /// This is true when all 128 bytes add up to 0 mod 256, which is only possible when the
        /// checksum byte balances the rest.
        /// </summary>
        public bool checksumValid { get; private set; }

        // Display type could be standard enum, but has a bizarre set of possible values. Combination of Digital / Standard bool and 2 bits opens 8 possible values.
        public enum DisplayType
        {
            RGB444,
            RGB444_YCC444,
            RGB444_YCC422,
            RGB444_YCC444_YCC422,
            MONOCHROME,
            RGB_COLOR,
            NONRGB_COLOR,
            UNDEFINED,
        }
        /// <summary>
        /// Which half of the enum applies depends on videoInputType: the first four values are for
        /// digital input, the last four for analog.
        /// </summary>
        public DisplayType displayType { get; private set; }

        // Chromaticity is better as a helper class
        public class Chromaticity
        {
            public double rX { get; set; }
            public double rY { get; set; }
            public double gX { get; set; }
            public double gY { get; set; }
            public double bX { get; set; }
            public double bY { get; set; }
            public double wX { get; set; }
            public double wY { get; set; }
        }
        /// <summary>
        /// Every coordinate is a 10-bit binary fraction rounded to three places, so values fall
        /// between 0 and about 0.999.
        /// </summary>
        public Chromaticity chromaticity { get; private set; }

        // Established timing is natural as an enumerable flag
        [Flags]
        public enum EstablishedTimings
        {
            NONE = 0,
            _720x400_70 = 1,
            _720x400_88 = 2,
            _640x480_60 = 4,
            _640x480_67 = 8,
            _640x480_72 = 16,
            _640x480_75 = 32,
            _800x600_56 = 64,
            _800x600_60 = 128,
            _800x600_72 = 256,
            _800x600_75 = 512,
            _832x624_75 = 1024,
            /// <summary>
            /// The "i" marks the interlaced 87 Hz mode, which takes a separate bit from the
            /// progressive 1024x768 modes.
            /// </summary>
            _1024x768i_87 = 2048,
            _1024x768_60 = 4096,
            _1024x768_72 = 8192,
            _1024x768_75 = 16384,
            _1280_1024_75 = 32768,
            _1152x870_75 = 65536,
        }
        /// <summary>
        /// This is reset to NONE before each parse. Bits are ORed in from the three
        /// established-timing bytes, most significant bit first.
        /// </summary>
        public EstablishedTimings establishedTimings { get; private set; }

        /// <summary>
        /// Helper class to store standard timings as ToStrings...
        /// </summary>
        public class StandardTimingInfo
        {
            public int hResolution { get; set; }
            public PixelRatio pixelRatio { get; set; }
            public int vFreq { get; set; }
            /// <summary>
            /// Worked out from hResolution times the aspect fraction and truncated. For example,
            /// 1280 at 16:10 gives 800.
            /// </summary>
            public int _vRes { get; set; }
            public enum PixelRatio
            {
                /// <summary>
                /// The enum order matches the top two bits of the second standard-timing byte, 0 to
                /// 3.
                /// </summary>
                _16x10,
                _4x3,
                _5x4,
                _16x9,
            }
        }

        /// <summary>
        /// Stores information about detailed timings, as well as a collection of various other miscellaneous monitor info (serials, etc)
        /// </summary>
        public class DetailedDescriptor
        {
            [Flags]
            public enum Features
            {
                None = 0,
                Interlaced = 1,
                SM_No_Stereo = 2,
                SM_Field_Sequential_Sync_Right = 4,
                SM_Field_Sequential_Sync_Left = 8,
                SM_4Way_Interleaved = 16,
                SM_2Way_Interleaved_Right_Even = 32,
                SM_2Way_Interleaved_Left_Even = 64,
                SM_2Way_Interleaved_SideBySide = 128,
                Sync_Analog_Composite = 256,
                Sync_Bipolar_Analog_Composite = 512,
                Sync_Digital_Composite = 1024,
                Sync_Digital_Separate = 2048,
                VPol_Positive = 4096,
                VPol_Negative = 8192,
                Vsync_Serrated = 16384,
                Vsync_RGB = 32768,
                Vsync_G = 65536,
                HPol_Positive = 131072,
                HPol_Negative = 262144,
                /// <summary>
                /// This is set alongside one of the SM_ values whenever bit 0 is set together with
                /// bit 5 or bit 6.
                /// </summary>
                SM_2Way_Interleaved_Stereo = 524288,
            }

            public enum DescriptorType
            {
                DETAILED_TIMING,
                MONITOR_SERIAL_NUMBER,
                UNSPECIFIED_TEXT,
                MONITOR_RANGE_LIMITS,
                MONITOR_NAME,
                ADDITIONAL_WHITE_POINT_DATA,
                ADDITIONAL_STANDARD_TIMING_IDENTIFIERS,
            }

            /// <summary>
            /// This is in units of 10 kHz, as read from the two header bytes. vFreq multiplies it
            /// by 10000 to get Hz.
            /// </summary>
            public int pixelClock { get; set; }
            public int hActive { get; set; }
            public int hBlanking { get; set; }
            public int vActive { get; set; }
            public int vBlanking { get; set; }

            public int hSyncOffset_pixels { get; set; }
            public int hSyncPulse_pixels { get; set; }
            public int vSyncOffset_lines { get; set; }
            public int vSyncPulse_lines { get; set; }

            public int hSize_mm { get; set; }
            public int vSize_mm { get; set; }
            public int hBorder_side { get; set; }
            public int vBorder_side { get; set; }

            public Features features { get; set; }

            public byte[] header { get; set; }
            public DescriptorType descriptorType { get; set; }

            public string text { get; set; }

            public int minimumVerticalFieldRate { get; set; }
            public int maximumVerticalFieldRate { get; set; }
            public int minimumHorizontalLineRate { get; set; }
            public int maximumHorizontalLineRate { get; set; }
            /// <summary>
            /// This is in MHz: the raw byte times 10.
            /// </summary>
            public int maximumPixelClockRate { get; set; }
            public bool extendedTimingInfo { get; set; }
            /// <summary>
            /// This is the raw byte times 2. gtf_C and gtf_J are halved, while gtf_M and gtf_K are
            /// kept as read.
            /// </summary>
            public int startFrequency { get; set; }
            public double gtf_C { get; set; }
            public double gtf_M { get; set; }
            public double gtf_K { get; set; }
            public double gtf_J { get; set; }

            /// <summary>
            /// Derived as pixelClock*10000 / ((hActive+hBlanking) * (vActive+vBlanking)). For
            /// example, 14850, 2200 and 1125 give 60 Hz.
            /// </summary>
            public double vFreq { get; set; }
        }

        // Helper classes accessor
        public List<DetailedDescriptor> getDetailedTimingListCopy()
        {
            List<DetailedDescriptor> temp = new List<DetailedDescriptor>();
            temp.AddRange(detailedDescriptors);
            return temp;
        }

        // Parse the raw EDID into its component fields
        private void parseEDID()
        {
            #region Try Raw Parse
            // Any exception, whether from a short list or a bad conversion, stops the parse there
            // and leaves edidValid false.
            try
            {
                // The header check at the start is the only thing that sets this true. A later
                // failure clears it again in the catch below.
                edidValid = false;                          // Assume invalidity until successful parsing completion

                // Works on a copy because every parse helper removes the bytes it reads from the
                // front. The order of the calls below must therefore follow the byte layout
                // exactly.
                List<byte> EDID = getEDIDCopy();            // Retrieve a copy of the raw EDID

                // This bails out before any field is touched. Bytes beyond 128 are kept in rawEDID
                // but are never read or checksummed.
                if (EDID.Count < 128) throw new Exception();// Check that the EDID has a valid number of bytes. Bail out if it doesn't

                // A header mismatch does not stop the parse. It only leaves edidValid false, and
                // the bytes are still consumed.
                validateHeader(ref EDID);                   // Perform sanitary checks and byte consumption

                parseManufacturer(ref EDID);                // Manufacturer name

                byte[] retString;
                byte b1=0, b2=0, b3=0, b4=0;

                b1 = STATICS.takeFirst(ref EDID);                   // Product code, low byte
                b2 = STATICS.takeFirst(ref EDID);                   // Product code, high byte
                // The two bytes are little-endian in the block, so they are swapped to high-first
                // before byteArrayToInt.
                retString = new byte[] { b2, b1 };
                productCode = STATICS.byteArrayToInt(retString);    // Save product code

                b1 = STATICS.takeFirst(ref EDID);                   // Serial number byte, low
                b2 = STATICS.takeFirst(ref EDID);                   // Serial number byte
                b3 = STATICS.takeFirst(ref EDID);                   // Serial number byte
                b4 = STATICS.takeFirst(ref EDID);                   // Serial number byte, high
                // This is reversed from little-endian order into high-first order.
                retString = new byte[] { b4, b3, b2, b1 };
                serialNumber = STATICS.byteArrayToInt(retString);   // Save serial number

                weekNumber = Convert.ToInt32(STATICS.takeFirst(ref EDID));      // Manufactured date in weeks
                // The year is stored as an offset from 1990, so a byte of 25 gives 2015.
                yearNumber = 1990 + Convert.ToInt32(STATICS.takeFirst(ref EDID));    // Manufactured data in years

                edidVersion = Convert.ToDecimal(STATICS.takeFirst(ref EDID)) + (Convert.ToDecimal(STATICS.takeFirst(ref EDID)) / 10);   // Version and revision combined

                // This must run before parseFeatureSupport, which reads videoInputType to choose
                // the display type set.
                getVideoInputDefinition(ref EDID);      // Video input type, max horizontal image size, max vertical image size

                displayTransferCharacteristic = (Convert.ToDouble(STATICS.takeFirst(ref EDID)) + 100) / 100;    // Default gamma, in integral format

                parseFeatureSupport(ref EDID);          // Feature support flags is a bitfield that needs to be further resolved

                parseChromaticity(ref EDID);            // Chromaticity co-ordinates

                parseEstablishedTimings(ref EDID);      // Pre-defined resolutions and refresh rates

                // b1 and b2 are passed by ref as scratch registers, and their values after the
                // call mean nothing.
                parseStandardTimingInfo(ref EDID, ref b1, ref b2);  // Supported standard timings

                // The standard list is cleared in parseStandardTimingInfo, not here, so the 0xFA
                // descriptors below add to it.
                detailedDescriptors.Clear();            // Prepare the detailed timing descriptor list to store up to four items

                // Four consecutive descriptor blocks. Takes all bytes that it needs!
                parseDescriptorBlock(ref EDID, ref b1, ref b2, ref b3, ref b4);
                // Each call consumes exactly 18 bytes on every path that completes, which keeps
                // the next block aligned.
                parseDescriptorBlock(ref EDID, ref b1, ref b2, ref b3, ref b4);
                parseDescriptorBlock(ref EDID, ref b1, ref b2, ref b3, ref b4);
                parseDescriptorBlock(ref EDID, ref b1, ref b2, ref b3, ref b4);

                // Find out if there are extensions
                numExtensions = Convert.ToInt32(STATICS.takeFirst(ref EDID));

                // Take & verify the checksum
                checksum = Convert.ToInt32(STATICS.takeFirst(ref EDID));
                
                // This reuses b1 as a byte accumulator: byte addition wraps at 256, which gives
                // the mod-256 sum directly.
                b1 = 0;                                 // Counts byte-wide checksum
                // A fresh copy is needed because the working copy has already been emptied to its
                // last two bytes.
                EDID = getEDIDCopy();                   // Grab a copy of the EDID

                for (int x = 0; x < 128; x++)           // Add without carry... automatically mods256
                {
                    b1 += EDID[x];
                }
                if (b1 == 0) checksumValid = true;      // If the checksum mods to zero, then it's valid...
                else checksumValid = false;
            }
            #endregion
            #region Catch Raw Parsing Failure
            catch
            {
                // edidValid false tells the caller that the fields may be incomplete or stale.
                edidValid = false;
                return;
            }
            #endregion
        }
        // Descriptor blocks are NOT fixed size, and therefore must have their bytes managed
        private void parseDescriptorBlock(ref List<byte> EDID, ref byte b1, ref byte b2, ref byte b3, ref byte b4)
        {
            #region Prepare Consumption Objects
            // byteCount and blockIndex are counted but never used to decide how many bytes to
            // take. Each branch takes a fixed number of bytes instead.
            int byteCount = 0;                          // Counts how many bytes are remaining in the EDID, per descriptor block
            byteCount = 0;                              // Counts the number of bytes which are read, and stored in the EDID's byte list
            int blockIndex = byteCount + 17;            // Calculates 18 bytes from the current byte-count. This marks the "safe end" of the block
            List<byte> descBlock = new List<byte>();    // Container for byte arrays

            // The first two bytes hold the pixel clock, low byte first. A value of zero marks a
            // display descriptor rather than a timing.
            b1 = STATICS.takeFirst(ref EDID);                   // Take descriptor block high byte...
            byteCount++;                                // Keeps track of how many bytes have been taken from the EDID...
            b2 = STATICS.takeFirst(ref EDID);                   // Take descriptor block low byte
            byteCount++;
            #endregion
            #region Parse & Consume Detailed Timing
            // A zero pixel clock marks a display descriptor. Any other value is treated as an
            // 18-byte detailed timing.
            if (b1 == 0 && b2 == 0)                     // Two zeroes denote a monitor descriptor type...
            {
                DetailedDescriptor dd = new DetailedDescriptor();

                b3 = STATICS.takeFirst(ref EDID);               // So take the first three bytes...
                byteCount++;
                b4 = STATICS.takeFirst(ref EDID);
                byteCount++;

                // This is the third byte of the block, and it must be zero for a display
                // descriptor. Any other value falls through to the 14-byte skip at the bottom.
                if (b3 == 0)                            // When the fourth byte is zero, the fifth byte holds the monitor descriptor type...
                {
                    #region Prepare Refresher Zero (Monitor Descriptor)
                    // This byte is consumed only to stay aligned, so every branch below then takes
                    // the remaining 13 bytes.
                    byte b5 = STATICS.takeFirst(ref EDID);
                    #endregion
                    switch (b4)
                    {
                        #region Monitor Serial Number
                        case 0xFF:                      // MONITOR_SERIAL_NUMBER
                            dd.descriptorType = DetailedDescriptor.DescriptorType.MONITOR_SERIAL_NUMBER;

                            dd.header = new byte[] { b1, b2, b3, b4 };

                            // Thirteen bytes are taken here, which completes the 18: 2 + 2 + 1 +
                            // 13.
                            for (int x = 0; x < 13; x++)
                                descBlock.Add(STATICS.takeFirst(ref EDID));

                            // Note: magic number "437", which corresponds to the standard ASCII character set.
                            dd.text = Encoding.GetEncoding(437).GetString(descBlock.ToArray());

                            detailedDescriptors.Add(dd);
                            break;
                        #endregion
                        #region Unspecified Text
                        case 0xFE:                      // ALPHA-NUMERIC_DATA_STRING
                            dd.descriptorType = DetailedDescriptor.DescriptorType.UNSPECIFIED_TEXT;
                            dd.header = new byte[] { b1, b2, b3, b4 };
                            for (int x = 0; x < 13; x++)
                                descBlock.Add(STATICS.takeFirst(ref EDID));
                            dd.text = Encoding.GetEncoding(437).GetString(descBlock.ToArray());
                            detailedDescriptors.Add(dd);
                            break;
                        #endregion
                        #region Monitor Range Limits
                        case 0xFD:                      // DISPLAY_RANGE_LIMITS_DESCRIPTOR
                            dd.descriptorType = DetailedDescriptor.DescriptorType.MONITOR_RANGE_LIMITS;

                            // The five limit bytes are kept as raw numbers, in Hz, kHz and (after
                            // the multiply) MHz. Offset flags are not applied to them.
                            dd.minimumVerticalFieldRate = STATICS.takeFirst(ref EDID);
                            dd.maximumVerticalFieldRate = STATICS.takeFirst(ref EDID);
                            dd.minimumHorizontalLineRate = STATICS.takeFirst(ref EDID);
                            dd.maximumHorizontalLineRate = STATICS.takeFirst(ref EDID);
                            dd.maximumPixelClockRate = STATICS.takeFirst(ref EDID);

                            dd.maximumPixelClockRate *= 10;

                            // This is byte 10 of the descriptor. Zero means no secondary timing
                            // data follows, and the seven remaining bytes are skipped.
                            b1 = STATICS.takeFirst(ref EDID);       // First offset byte... direction & timing mode data...

                            // Assume that all parsing has been performed, and that the range limits are advanced well within the EDID...
                            if (b1 == 0)
                            {
                                for (int i = 0; i < 7; i++)
                                    b1 = STATICS.takeFirst(ref EDID);
                            }
                            // Take GTF data & compute constant factors
                            else
                            {
                                // The GTF path takes 1 + 1 + 1 + 2 + 1 + 1 = 7 bytes here, plus
                                // the byte above, which keeps the block at 18.
                                b1 = STATICS.takeFirst(ref EDID);   // Offset byte...
                                dd.startFrequency = STATICS.takeFirst(ref EDID) * 2;
                                dd.gtf_C = STATICS.takeFirst(ref EDID) / 2.0;
                                b1 = STATICS.takeFirst(ref EDID);
                                b2 = STATICS.takeFirst(ref EDID);
                                // gtf_M is stored low byte first, so the pair is swapped to
                                // high-first before conversion.
                                dd.gtf_M = STATICS.byteArrayToInt(new byte[] { b2, b1 });
                                dd.gtf_K = STATICS.takeFirst(ref EDID);
                                dd.gtf_J = STATICS.takeFirst(ref EDID) / 2.0;
                            }
                            detailedDescriptors.Add(dd);
                            break;
                        #endregion
                        #region Monitor Name
                        case 0xFC:                      // DISPLAY_NAME
                            dd.descriptorType = DetailedDescriptor.DescriptorType.MONITOR_NAME;
                            dd.header = new byte[] { b1, b2, b3, b4 };
                            for (int x = 0; x < 13; x++)
                                descBlock.Add(STATICS.takeFirst(ref EDID));
                            dd.text = Encoding.GetEncoding(437).GetString(descBlock.ToArray());
                            // Only line feeds are removed. Trailing spaces used as padding stay in
                            // the name.
                            dd.text = dd.text.Replace("\n", "");
                            detailedDescriptors.Add(dd);
                            break;
                        #endregion
                        #region Additional White Point Data
                        case 0xFB:                      // ADDITIONAL_WHITE_POINT_DATA_BLOCK
                            // The 13 bytes are skipped, as for an unrecognised tag, so the parse
                            // goes on with the next descriptor.
                            for (int x = 0; x < 13; x++)
                                b1 = STATICS.takeFirst(ref EDID);
                            break;
                        #endregion
                        #region Additional Standard Timing Identifiers
                        case 0xFA:
                            // Six two-byte standard timing codes are read here: x steps by 2 up to
                            // 12, so 12 bytes, plus the trailing byte taken below.
                            for (int x = 0; x < 12; x+=2)
                            {
                                b1 = STATICS.takeFirst(ref EDID);
                                b2 = STATICS.takeFirst(ref EDID);

                                // Dummy values
                                if (b1 == 1 && b2 == 1)
                                {
                                }
                                else
                                {
                                    StandardTimingInfo sti = new StandardTimingInfo();

                                    // This uses the same encoding as the main standard timings:
                                    // (byte + 31) * 8, so 0x81 gives 1280.
                                    sti.hResolution = (Convert.ToInt32(b1) + 31) * 8;

                                    switch (b2 >> 6)
                                    {
                                        case 0x00:
                                            sti.pixelRatio = StandardTimingInfo.PixelRatio._16x10;
                                            sti._vRes = (int)(sti.hResolution * 0.625);
                                            break;
                                        case 0x01:
                                            sti.pixelRatio = StandardTimingInfo.PixelRatio._4x3;
                                            sti._vRes = (int)(sti.hResolution * 0.75);
                                            break;
                                        case 0x02:
                                            sti.pixelRatio = StandardTimingInfo.PixelRatio._5x4;
                                            sti._vRes = (int)(sti.hResolution * 0.8);
                                            break;
                                        case 0x03:
                                            sti.pixelRatio = StandardTimingInfo.PixelRatio._16x9;
                                            sti._vRes = (int)(sti.hResolution * 0.5625);
                                            break;
                                    }
                                    sti.vFreq = Convert.ToInt32(b2 & 0x3F) + 60;
                                    standardTimings.Add(sti);
                                }
                            }

                            // This is the 18th byte of the descriptor. It is discarded to keep the
                            // stream aligned.
                            STATICS.takeFirst(ref EDID);
                            break;
                        #endregion

                        default:                        // NOT_SUPPORTED
                            // For an unrecognised tag, 13 bytes are skipped so the next block
                            // starts at the right offset.
                            for (int x = 0; x < 13; x++)
                                b1 = STATICS.takeFirst(ref EDID);
                            break;
                    }
                }
                else                                    // NOT_SUPPORTED
                {
                    // Only four bytes have been taken so far, so 14 more complete the 18-byte
                    // block.
                    for (int x = 0; x < 14; x++)
                        b1 = STATICS.takeFirst(ref EDID);
                }
            }
            else    // Parse detailed timing block
            {
                DetailedDescriptor dd = new DetailedDescriptor();

                // The pixel clock is in units of 10 kHz. The header bytes were low then high, so
                // they are swapped here.
                dd.pixelClock = STATICS.byteArrayToInt(new byte[]{b2, b1});
                byte hActive_byte__low = STATICS.takeFirst(ref EDID);
                byte hBlanking_byte_low = STATICS.takeFirst(ref EDID);
                b1 = STATICS.takeFirst(ref EDID);
                // The upper nibble holds the top 4 bits of hActive and the lower nibble the top 4
                // bits of hBlanking, which gives 12-bit values up to 4095.
                byte hActive_byte_high = Convert.ToByte(b1 >> 4);
                byte hBlanking_byte_high = Convert.ToByte(b1 & 0xF);

                dd.hActive = STATICS.byteArrayToInt(new byte[] { hActive_byte_high, hActive_byte__low });
                dd.hBlanking = STATICS.byteArrayToInt(new byte[] { hBlanking_byte_high, hBlanking_byte_low });

                byte vActive_byte__low = STATICS.takeFirst(ref EDID);
                byte vBlanking_byte_low = STATICS.takeFirst(ref EDID);
                b1 = STATICS.takeFirst(ref EDID);

                byte vActive_byte_high = Convert.ToByte(b1 >> 4);
                byte vBlanking_byte_high = Convert.ToByte(b1 & 0xF);

                dd.vActive = STATICS.byteArrayToInt(new byte[] { vActive_byte_high, vActive_byte__low });
                dd.vBlanking = STATICS.byteArrayToInt(new byte[] { vBlanking_byte_high, vBlanking_byte_low });

                b1 = STATICS.takeFirst(ref EDID);
                b2 = STATICS.takeFirst(ref EDID);
                b3 = STATICS.takeFirst(ref EDID);

                byte hSyncOffset_low = b1;
                byte hSyncPulse_low = b2;

                // This byte packs the vertical sync offset in the upper nibble and the pulse width
                // in the lower nibble, as the low 4 bits of each.
                byte vSyncOffset_high = Convert.ToByte((b3 & 0xF0) >> 4);
                byte vSyncPulse_high = Convert.ToByte(b3 & 0xF);

                b4 = STATICS.takeFirst(ref EDID);

                // This byte packs the top 2 bits of each of the four sync fields, going from
                // hSyncOffset down to vSyncPulse.
                byte hSyncOffset_high = Convert.ToByte((b4 & 0xC0) >> 6);
                byte hSyncPulse_high = Convert.ToByte((b4 & 0x30) >> 4);
                byte vSyncOffset_low = Convert.ToByte((b4 & 0xC) >> 2);
                byte vSyncPulse_low = Convert.ToByte((b4 & 0x3));

                dd.hSyncOffset_pixels = STATICS.byteArrayToInt(new byte[] { hSyncOffset_high, hSyncOffset_low });
                dd.hSyncPulse_pixels = STATICS.byteArrayToInt(new byte[] { hSyncPulse_high, hSyncPulse_low });
                // Unlike the horizontal pair, the two-bit part (named _low here) sits above the
                // four-bit part, giving 6-bit values.
                dd.vSyncOffset_lines = (vSyncOffset_low << 4) | vSyncOffset_high;
                dd.vSyncPulse_lines = (vSyncPulse_low << 4) | vSyncPulse_high;

                b1 = STATICS.takeFirst(ref EDID);
                b2 = STATICS.takeFirst(ref EDID);
                b3 = STATICS.takeFirst(ref EDID);

                byte hSize_low = Convert.ToByte(b1);
                byte vSize_low = Convert.ToByte(b2);

                // The image size in mm uses 12 bits each, with the high nibbles packed into the
                // third byte.
                byte hSize_high = Convert.ToByte((b3 & 0xF0) >> 4);
                byte vSize_high = Convert.ToByte(b3 & 0xF);

                dd.hSize_mm = STATICS.byteArrayToInt(new byte[] { hSize_high, hSize_low });
                dd.vSize_mm = STATICS.byteArrayToInt(new byte[] { vSize_high, vSize_low });
                // Border widths are single bytes, in pixels or lines per side.
                dd.hBorder_side = STATICS.takeFirst(ref EDID);
                dd.vBorder_side = STATICS.takeFirst(ref EDID);

                b1 = STATICS.takeFirst(ref EDID);

                bool[] bFeatureFlags = new bool[] { false,false,false,false,false,false,false,false};
                
                bFeatureFlags[7] = ((b1 & 0x80) != 0);
                bFeatureFlags[6] = ((b1 & 0x40) != 0);
                bFeatureFlags[5] = ((b1 & 0x20) != 0);
                bFeatureFlags[4] = ((b1 & 0x10) != 0);
                bFeatureFlags[3] = ((b1 & 0x08) != 0);
                bFeatureFlags[2] = ((b1 & 0x04) != 0);
                bFeatureFlags[1] = ((b1 & 0x02) != 0);
                bFeatureFlags[0] = ((b1 & 0x01) != 0);

                dd.features = DetailedDescriptor.Features.None;

                // Have to convert to physical-bit flag values
                if (bFeatureFlags[7]) dd.features |= DetailedDescriptor.Features.Interlaced;

                // Bit 0 together with either stereo bit adds this flag, on top of the specific
                // mode decoded below.
                if ((bFeatureFlags[6] || bFeatureFlags[5]) && bFeatureFlags[0]) dd.features |= DetailedDescriptor.Features.SM_2Way_Interleaved_Stereo;
                
                // With both stereo bits clear, SM_No_Stereo is set whatever bit 0 holds. The
                // branches below may set it again.
                if ( !bFeatureFlags[6] && !bFeatureFlags[5])    dd.features |= DetailedDescriptor.Features.SM_No_Stereo;
                
                if ( !bFeatureFlags[0] )
                {
                    if (bFeatureFlags[6])
                    {
                        if (bFeatureFlags[5]) dd.features |= DetailedDescriptor.Features.SM_4Way_Interleaved;
                        else dd.features |= DetailedDescriptor.Features.SM_Field_Sequential_Sync_Left;
                    }
                    else
                    {
                        if (bFeatureFlags[5]) dd.features |= DetailedDescriptor.Features.SM_Field_Sequential_Sync_Right;
                        else dd.features |= DetailedDescriptor.Features.SM_No_Stereo;
                    }
                }
                else
                {
                    if (bFeatureFlags[6])
                    {
                        if (bFeatureFlags[5]) dd.features |= DetailedDescriptor.Features.SM_2Way_Interleaved_SideBySide;
                        else dd.features |= DetailedDescriptor.Features.SM_2Way_Interleaved_Left_Even;
                    }
                    else
                    {
                        if (bFeatureFlags[5]) dd.features |= DetailedDescriptor.Features.SM_2Way_Interleaved_Right_Even;
                        else dd.features |= DetailedDescriptor.Features.SM_No_Stereo;
                    }
                }

                // Bits 4 and 3 pick the sync type: 1x is digital and 0x is analog. The second bit
                // chooses separate or bipolar.
                if (bFeatureFlags[4])
                {
                    if (bFeatureFlags[3]) dd.features |= DetailedDescriptor.Features.Sync_Digital_Separate;
                    else dd.features |= DetailedDescriptor.Features.Sync_Digital_Composite;
                }
                else
                {
                    if (bFeatureFlags[3]) dd.features |= DetailedDescriptor.Features.Sync_Bipolar_Analog_Composite;
                    else dd.features |= DetailedDescriptor.Features.Sync_Analog_Composite;
                }

                // Bit 2 means vertical polarity only for digital separate sync. Otherwise it is
                // read as serrations, and a clear bit adds nothing.
                if ( dd.features.HasFlag(DetailedDescriptor.Features.Sync_Digital_Separate) )
                    if ( bFeatureFlags[2] ) dd.features |= DetailedDescriptor.Features.VPol_Positive;
                    else dd.features |= DetailedDescriptor.Features.VPol_Negative;
                else
                    if ( bFeatureFlags[2] ) dd.features |= DetailedDescriptor.Features.Vsync_Serrated;

                // For analog sync, bit 1 chooses sync on all three colour channels or on green
                // only. Otherwise it gives the horizontal polarity.
                if (dd.features.HasFlag(DetailedDescriptor.Features.Sync_Analog_Composite) ||
                    dd.features.HasFlag(DetailedDescriptor.Features.Sync_Bipolar_Analog_Composite))
                    if (bFeatureFlags[1]) dd.features |= DetailedDescriptor.Features.Vsync_RGB;
                    else dd.features |= DetailedDescriptor.Features.Vsync_G;
                else
                    if (bFeatureFlags[1]) dd.features |= DetailedDescriptor.Features.HPol_Positive;
                    else dd.features |= DetailedDescriptor.Features.HPol_Negative;

                // Make sure everyone knows it's a DETAILED_TIMING
                dd.descriptorType = DetailedDescriptor.DescriptorType.DETAILED_TIMING;

                int hMax = dd.hActive + dd.hBlanking;
                int vMax = dd.vActive + dd.vBlanking;
                // The 10000.0 forces floating-point division. If all four size fields are zero,
                // the result is Infinity or NaN rather than an exception.
                dd.vFreq = (dd.pixelClock * 10000.0) / (hMax * vMax);

                detailedDescriptors.Add(dd);
            }
            #endregion
        }

        // Standard timing info... ensure that all bytes are consumed
        private void parseStandardTimingInfo(ref List<byte> EDID, ref byte b1, ref byte b2)
        {
            // Clearing this list before the descriptors run is what lets 0xFA entries survive.
            // Calling this after the descriptors would drop them.
            standardTimings.Clear();                        // Make sure the Standard Timings list is in "ready" state

            // No need to keep track of how many bytes we've taken, as all Std timing blocks are fixed size
            for (int x = 0; x < 8; x++)
            {
                b1 = STATICS.takeFirst(ref EDID);   // X Resolution

                b2 = STATICS.takeFirst(ref EDID);   // Y Resolution & Refresh Rate

                // The pair 0x01,0x01 marks an unused slot. It still consumes its two bytes.
                if (b1 == 1 && b2 == 1)     // Dummy value for unsupported timing blocks
                { }
                else
                {
                    StandardTimingInfo sti = new StandardTimingInfo();

                    // Do some parsing
                    sti.hResolution = (Convert.ToInt32(b1) + 31) * 8;

                    // The top two bits choose the aspect ratio, from 0 to 3, so the switch covers
                    // every case.
                    switch (b2 >> 6)
                    {
                        case 0x00:
                            sti.pixelRatio = StandardTimingInfo.PixelRatio._16x10;
                            sti._vRes = (int)(sti.hResolution * 0.625);
                            break;
                        case 0x01:
                            sti.pixelRatio = StandardTimingInfo.PixelRatio._4x3;
                            sti._vRes = (int)(sti.hResolution * 0.75);
                            break;
                        case 0x02:
                            sti.pixelRatio = StandardTimingInfo.PixelRatio._5x4;
                            sti._vRes = (int)(sti.hResolution * 0.8);
                            break;
                        case 0x03:
                            sti.pixelRatio = StandardTimingInfo.PixelRatio._16x9;
                            sti._vRes = (int)(sti.hResolution * 0.5625);
                            break;
                    }
                    // The low six bits are the refresh rate minus 60, which gives 60 to 123 Hz.
                    sti.vFreq = Convert.ToInt32(b2 & 0x3F) + 60;

                    // Save this gem for later...
                    standardTimings.Add(sti);
                }
            }
        }

        // Feature support flags are a bit-wise packed byte, in a confusing and intricate way...
        private void parseFeatureSupport(ref List<byte> EDID)
        {
            // decimalToBaseInt is indexed from 24 to 31 across this file, which treats those
            // entries as bits 7 down to 0 of the byte.
            int featureSupport = Convert.ToInt32(STATICS.takeFirst(ref EDID));
            dpms = "";
            standby = "";
            suspend = "";
            activeOff = "";
            colorSpace = "";
            // gtf starts as "Not Supported" and changes only when the last bit is set. Note its
            // capital S, unlike the other "Not supported" strings.
            gtf = "Not Supported";

            // If standby supported
            if (STATICS.decimalToBaseInt(featureSupport, 2)[24] == 1)
            {
                dpms = "Supported";
                standby = "Supported";
            }
            else { standby = "Not supported"; }

            // If suspend supported
            if (STATICS.decimalToBaseInt(featureSupport, 2)[25] == 1)
            {
                dpms = "Supported";
                suspend = "Supported";
            }
            else { suspend = "Not supported"; }

            // If activeOff supported... This is why I'm here.
            if (STATICS.decimalToBaseInt(featureSupport, 2)[26] == 1)
            {
                dpms = "Supported";
                activeOff = "Supported";
            }
            else { activeOff = "Not supported"; }

            if (dpms.Equals(""))
            { dpms = "Not supported"; }
            
            int d1, d2;
            // This must run after getVideoInputDefinition. Otherwise videoInputType is null or
            // still holds the previous block's value, and the analog set is used.
            if (videoInputType == "Digital")
            {
                // Bits 4 and 3 together choose one of four display types, and every combination is
                // covered.
                d1 = STATICS.decimalToBaseInt(featureSupport, 2)[27];
                d2 = STATICS.decimalToBaseInt(featureSupport, 2)[28];

                if (d1 == 0 && d2 == 0) displayType = DisplayType.RGB444;
                if (d1 == 0 && d2 == 1) displayType = DisplayType.RGB444_YCC444;
                if (d1 == 1 && d2 == 0) displayType = DisplayType.RGB444_YCC422;
                if (d1 == 1 && d2 == 1) displayType = DisplayType.RGB444_YCC444_YCC422;
            }
            else
            {
                d1 = STATICS.decimalToBaseInt(featureSupport, 2)[27];
                d2 = STATICS.decimalToBaseInt(featureSupport, 2)[28];

                if (d1 == 0 && d2 == 0) displayType = DisplayType.MONOCHROME;
                if (d1 == 0 && d2 == 1) displayType = DisplayType.RGB_COLOR;
                if (d1 == 1 && d2 == 0) displayType = DisplayType.NONRGB_COLOR;
                if (d1 == 1 && d2 == 1) displayType = DisplayType.UNDEFINED;
            }

            // Entry 29 is bit 2 of the byte: set means the standard colour space.
            if (STATICS.decimalToBaseInt(featureSupport, 2)[29] == 1)
            { colorSpace = "RGB standard"; }
            else
            { colorSpace = "Alternate"; }

            // Entry 31 is bit 0 of the byte. Entry 30, bit 1, is not read.
            if (STATICS.decimalToBaseInt(featureSupport, 2)[31] == 1)
            { gtf = "Supported"; }
        }
        // Video input is a byte-packed structure which is similarly intricate. Not sure how size is determined to the required precision, but I expect I'll work it out eventually.
        private void getVideoInputDefinition(ref List<byte> EDID)
        {
            {
                int videoInput = Convert.ToInt32(STATICS.takeFirst(ref EDID));

                // Only the top bit is read. The remaining bits of the input definition are
                // consumed but ignored.
                if (STATICS.decimalToBaseInt(videoInput, 2)[24] == 1)
                {
                    videoInputType = "Digital";
                }
                else
                {
                    videoInputType = "Analog";
                }

                int maxHorzBaseCM = Convert.ToInt32(STATICS.takeFirst(ref EDID));
                int maxVertBaseCM = Convert.ToInt32(STATICS.takeFirst(ref EDID));

                // Both sizes zero means the size is unknown. Both non-zero means the raw values
                // are stored as plain numbers.
                if (maxHorzBaseCM == 0 && maxVertBaseCM == 0)
                {
                    maxHorizontalImageSize = "Unknown";
                    maxVerticalImageSize = "Unknown";
                }
                else
                {
                    if (maxVertBaseCM != 0) maxHorizontalImageSize = maxHorzBaseCM.ToString();
                    else maxHorizontalImageSize = "Landscape: " + ((maxHorzBaseCM + 99) / 100.0);
                    if (maxHorzBaseCM != 0) maxVerticalImageSize = maxVertBaseCM.ToString();
                    else maxVerticalImageSize = "Portrait: " + (100.0 / (maxVertBaseCM + 99));
                }
            }
        }
        // Established timings is a plethora of data packed into three bytes. This one *nails* the bitfield flags enumeration
        private void parseEstablishedTimings(ref List<byte> EDID)
        {
            string est_TimeList = "";
            establishedTimings = EstablishedTimings.NONE;
            // These are three bytes, each expanded so that entries 24 to 31 are bits 7 down to 0.
            int[] Est_Time1 = STATICS.decimalToBaseInt(Convert.ToInt32(STATICS.takeFirst(ref EDID)), 2);
            int[] Est_Time2 = STATICS.decimalToBaseInt(Convert.ToInt32(STATICS.takeFirst(ref EDID)), 2);
            int[] Est_Time3 = STATICS.decimalToBaseInt(Convert.ToInt32(STATICS.takeFirst(ref EDID)), 2);

            if (Est_Time1[24] == 1)
            {
                establishedTimings |= EstablishedTimings._720x400_70;
            }
            if (Est_Time1[25] == 1)
            {
                establishedTimings |= EstablishedTimings._720x400_88;
            }
            if (Est_Time1[26] == 1)
            {
                establishedTimings |= EstablishedTimings._640x480_60;
            }
            if (Est_Time1[27] == 1)
            {
                establishedTimings |= EstablishedTimings._640x480_67;
            }
            if (Est_Time1[28] == 1)
            {
                establishedTimings |= EstablishedTimings._640x480_72;
            }
            if (Est_Time1[29] == 1)
            {
                establishedTimings |= EstablishedTimings._640x480_75;
            }
            if (Est_Time1[30] == 1)
            {
                establishedTimings |= EstablishedTimings._800x600_56;
            }
            if (Est_Time1[31] == 1)
            {
                establishedTimings |= EstablishedTimings._800x600_60;
            }
            if (Est_Time2[24] == 1)
            {
                establishedTimings |= EstablishedTimings._800x600_72;
            }
            if (Est_Time2[25] == 1)
            {
                establishedTimings |= EstablishedTimings._800x600_75;
            }
            if (Est_Time2[26] == 1)
            {
                establishedTimings |= EstablishedTimings._832x624_75;
            }
            if (Est_Time2[27] == 1)
            {
                establishedTimings |= EstablishedTimings._1024x768i_87;
            }
            if (Est_Time2[28] == 1)
            {
                establishedTimings |= EstablishedTimings._1024x768_60;
            }
            if (Est_Time2[29] == 1)
            {
                establishedTimings |= EstablishedTimings._1024x768_72;
            }
            if (Est_Time2[30] == 1)
            {
                establishedTimings |= EstablishedTimings._1024x768_75;
            }
            if (Est_Time2[31] == 1)
            {
                establishedTimings |= EstablishedTimings._1280_1024_75;
            }
            // Only the top bit of the third byte is read. The other seven are consumed without
            // being mapped.
            if (Est_Time3[24] == 1)
            {
                establishedTimings |= EstablishedTimings._1152x870_75;
                // est_TimeList is built up but never stored in a field, so it has no effect
                // outside this method.
                est_TimeList += "1152 x 870 @ 75Hz ";
            }
            if (est_TimeList.Equals(""))
            { est_TimeList = "None"; }
        }
        // Same problem here, but at least all the data is consolidated into sequential bytes.
        private void parseChromaticity(ref List<byte> EDID)
        {
            // The first two bytes hold the low 2 bits of all eight coordinates. The next eight
            // bytes hold the high 8 bits of each coordinate in turn.
            int[] Red_Green_lsb = STATICS.decimalToBaseInt(STATICS.takeFirst(ref EDID), 2);
            int[] Blue_White_lsb = STATICS.decimalToBaseInt(STATICS.takeFirst(ref EDID), 2);
            int[] Red_x_msb = STATICS.decimalToBaseInt(STATICS.takeFirst(ref EDID), 2);
            int[] Red_y_msb = STATICS.decimalToBaseInt(STATICS.takeFirst(ref EDID), 2);
            int[] Green_x_msb = STATICS.decimalToBaseInt(STATICS.takeFirst(ref EDID), 2);
            int[] Green_y_msb = STATICS.decimalToBaseInt(STATICS.takeFirst(ref EDID), 2);
            int[] Blue_x_msb = STATICS.decimalToBaseInt(STATICS.takeFirst(ref EDID), 2);
            int[] Blue_y_msb = STATICS.decimalToBaseInt(STATICS.takeFirst(ref EDID), 2);
            int[] White_x_msb = STATICS.decimalToBaseInt(STATICS.takeFirst(ref EDID), 2);
            int[] White_y_msb = STATICS.decimalToBaseInt(STATICS.takeFirst(ref EDID), 2);

            chromaticity = new Chromaticity();

            // Each coordinate is a 10-bit fraction: 8 high bits weighted 1/2 to 1/256, then 2 low
            // bits weighted 1/512 and 1/1024. All bits set gives 1023/1024.
            chromaticity.rX += Red_x_msb[24] * 0.5;
            chromaticity.rX += Red_x_msb[25] * 0.25;
            chromaticity.rX += Red_x_msb[26] * 0.125;
            chromaticity.rX += Red_x_msb[27] / 16.0;

            chromaticity.rX += Red_x_msb[28] / 32.0;
            chromaticity.rX += Red_x_msb[29] / 64.0;
            chromaticity.rX += Red_x_msb[30] / 128.0;
            chromaticity.rX += Red_x_msb[31] / 256.0;

            // Red x takes its low bits from entries 24 and 25, which are bits 7 and 6 of the first
            // byte. Each following coordinate uses the next pair down.
            chromaticity.rX += Red_Green_lsb[24] / 512.0;
            chromaticity.rX += Red_Green_lsb[25] / 1024.0;

            chromaticity.rY += Red_y_msb[24] * 0.5;
            chromaticity.rY += Red_y_msb[25] * 0.25;
            chromaticity.rY += Red_y_msb[26] * 0.125;
            chromaticity.rY += Red_y_msb[27] / 16.0;

            chromaticity.rY += Red_y_msb[28] / 32.0;
            chromaticity.rY += Red_y_msb[29] / 64.0;
            chromaticity.rY += Red_y_msb[30] / 128.0;
            chromaticity.rY += Red_y_msb[31] / 256.0;

            chromaticity.rY += Red_Green_lsb[26] / 512.0;
            chromaticity.rY += Red_Green_lsb[27] / 1024.0;

            chromaticity.gX += Green_x_msb[24] * 0.5;
            chromaticity.gX += Green_x_msb[25] * 0.25;
            chromaticity.gX += Green_x_msb[26] * 0.125;
            chromaticity.gX += Green_x_msb[27] / 16.0;

            chromaticity.gX += Green_x_msb[28] / 32.0;
            chromaticity.gX += Green_x_msb[29] / 64.0;
            chromaticity.gX += Green_x_msb[30] / 128.0;
            chromaticity.gX += Green_x_msb[31] / 256.0;

            chromaticity.gX += Red_Green_lsb[28] / 512.0;
            chromaticity.gX += Red_Green_lsb[29] / 1024.0;

            chromaticity.gY += Green_y_msb[24] * 0.5;
            chromaticity.gY += Green_y_msb[25] * 0.25;
            chromaticity.gY += Green_y_msb[26] * 0.125;
            chromaticity.gY += Green_y_msb[27] / 16.0;

            chromaticity.gY += Green_y_msb[28] / 32.0;
            chromaticity.gY += Green_y_msb[29] / 64.0;
            chromaticity.gY += Green_y_msb[30] / 128.0;
            chromaticity.gY += Green_y_msb[31] / 256.0;

            chromaticity.gY += Red_Green_lsb[30] / 512.0;
            chromaticity.gY += Red_Green_lsb[31] / 1024.0;

            chromaticity.bX += Blue_x_msb[24] * 0.5;
            chromaticity.bX += Blue_x_msb[25] * 0.25;
            chromaticity.bX += Blue_x_msb[26] * 0.125;
            chromaticity.bX += Blue_x_msb[27] / 16.0;

            chromaticity.bX += Blue_x_msb[28] / 32.0;
            chromaticity.bX += Blue_x_msb[29] / 64.0;
            chromaticity.bX += Blue_x_msb[30] / 128.0;
            chromaticity.bX += Blue_x_msb[31] / 256.0;

            chromaticity.bX += Blue_White_lsb[24] / 512.0;
            chromaticity.bX += Blue_White_lsb[25] / 1024.0;

            chromaticity.bY += Blue_y_msb[24] * 0.5;
            chromaticity.bY += Blue_y_msb[25] * 0.25;
            chromaticity.bY += Blue_y_msb[26] * 0.125;
            chromaticity.bY += Blue_y_msb[27] / 16.0;

            chromaticity.bY += Blue_y_msb[28] / 32.0;
            chromaticity.bY += Blue_y_msb[29] / 64.0;
            chromaticity.bY += Blue_y_msb[30] / 128.0;
            chromaticity.bY += Blue_y_msb[31] / 256.0;

            chromaticity.bY += Blue_White_lsb[26] / 512.0;
            chromaticity.bY += Blue_White_lsb[27] / 1024.0;

            chromaticity.wX += White_x_msb[24] * 0.5;
            chromaticity.wX += White_x_msb[25] * 0.25;
            chromaticity.wX += White_x_msb[26] * 0.125;
            chromaticity.wX += White_x_msb[27] / 16.0;

            chromaticity.wX += White_x_msb[28] / 32.0;
            chromaticity.wX += White_x_msb[29] / 64.0;
            chromaticity.wX += White_x_msb[30] / 128.0;
            chromaticity.wX += White_x_msb[31] / 256.0;

            chromaticity.wX += Blue_White_lsb[28] / 512.0;
            chromaticity.wX += Blue_White_lsb[29] / 1024.0;

            chromaticity.wY += White_y_msb[24] * 0.5;
            chromaticity.wY += White_y_msb[25] * 0.25;
            chromaticity.wY += White_y_msb[26] * 0.125;
            chromaticity.wY += White_y_msb[27] / 16.0;

            chromaticity.wY += White_y_msb[28] / 32.0;
            chromaticity.wY += White_y_msb[29] / 64.0;
            chromaticity.wY += White_y_msb[30] / 128.0;
            chromaticity.wY += White_y_msb[31] / 256.0;

            chromaticity.wY += Blue_White_lsb[30] / 512.0;
            chromaticity.wY += Blue_White_lsb[31] / 1024.0;

            // Rounding to three places happens after every bit has been summed, so no rounding
            // error builds up in between.
            chromaticity.rX = Math.Round(chromaticity.rX, 3);
            chromaticity.rY = Math.Round(chromaticity.rY, 3);
            chromaticity.gX = Math.Round(chromaticity.gX, 3);
            chromaticity.gY = Math.Round(chromaticity.gY, 3);
            chromaticity.bX = Math.Round(chromaticity.bX, 3);
            chromaticity.bY = Math.Round(chromaticity.bY, 3);
            chromaticity.wX = Math.Round(chromaticity.wX, 3);
            chromaticity.wY = Math.Round(chromaticity.wY, 3);
        }
        // Manufacturer is a packed structure reversed into human readable format, so it of course has its own bespoke method.
        private void parseManufacturer(ref List<byte> EDID)
        {
            // The starting value of 0x40 means a 5-bit code of 1 becomes 'A' (0x41).
            int[] edType = { 0x40, 0x40, 0x40 };

            int[] manuf_ID_1 = STATICS.decimalToBaseInt((Convert.ToInt32(STATICS.takeFirst(ref EDID)) & 0xFF), 2);
            int[] manuf_ID_2 = STATICS.decimalToBaseInt((Convert.ToInt32(STATICS.takeFirst(ref EDID)) & 0xFF), 2);

            // The first letter is bits 6 to 2 of the first byte. Bit 7 is skipped.
            edType[0] += manuf_ID_1[25] * 16;
            edType[0] += manuf_ID_1[26] * 8;
            edType[0] += manuf_ID_1[27] * 4;
            edType[0] += manuf_ID_1[28] * 2;
            edType[0] += manuf_ID_1[29];

            // The second letter takes bits 1 and 0 of the first byte and bits 7 to 5 of the
            // second.
            edType[1] += manuf_ID_1[30] * 16;
            edType[1] += manuf_ID_1[31] * 8;
            edType[1] += manuf_ID_2[24] * 4;
            edType[1] += manuf_ID_2[25] * 2;
            edType[1] += manuf_ID_2[26];

            edType[2] += manuf_ID_2[27] * 16;
            edType[2] += manuf_ID_2[28] * 8;
            edType[2] += manuf_ID_2[29] * 4;
            edType[2] += manuf_ID_2[30] * 2;
            edType[2] += manuf_ID_2[31];

            // Convert 3 packed ASCII format bytes to human-readable format, according to EDID spec.
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            // A 5-bit code of 27 or more gives a character past 'Z'. A code of zero gives '@'.
            manufacturer = asciiEncoding.GetString(new byte[]{Convert.ToByte(edType[0]), Convert.ToByte(edType[1]) ,Convert.ToByte(edType[2])});
        }
        // Validate header byte sequence... Also consumes said bytes for cleanliness.
        private void validateHeader(ref List<byte> EDID)
        {
            // The eight-byte pattern is checked one byte at a time, and reading stops at the first
            // mismatch. A mismatch therefore consumes fewer than eight bytes, which shifts every
            // field parsed afterwards.
            if (STATICS.takeFirst(ref EDID) == 0x00)
                if (STATICS.takeFirst(ref EDID) == 0xFF)
                    if (STATICS.takeFirst(ref EDID) == 0xFF)
                        if (STATICS.takeFirst(ref EDID) == 0xFF)
                            if (STATICS.takeFirst(ref EDID) == 0xFF)
                                if (STATICS.takeFirst(ref EDID) == 0xFF)
                                    if (STATICS.takeFirst(ref EDID) == 0xFF)
                                        if (STATICS.takeFirst(ref EDID) == 0x00)
                                        {
                                            // Marked as valid... verification likely required later on.
                                            edidValid = true;
                                        }
        }
    }
}
