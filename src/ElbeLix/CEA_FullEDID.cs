/*
 * Parses a CEA extension block of an EDID. setRawEDID stores the bytes and immediately calls
 * parseEDID, which works on the first 128 bytes: it reads the header flags, walks the data block
 * collection to gather VIC codes, then decodes 18-byte timing descriptors through parseDTD until a
 * descriptor starts with zero. The results are held in read-only properties and in private lists
 * that callers reach only through the copy getters. parseEDID consumes a working copy with
 * STATICS.takeFirst, so the stored bytes stay intact for the later checksum pass and for
 * getEDIDCopy. Nothing is parsed until setRawEDID is called, and each call replaces the previous
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeLix
{
    public class CEA_FullEDID
    {
        private List<int> VICCodes = new List<int>();
        /// <summary>
        /// Returns a fresh list of the VIC numbers in the order the video data blocks listed them,
        /// duplicates included, so callers can change it without touching the parsed state; it is
        /// empty after a failed tag check.
        /// </summary>
        public List<int> getVICCodesCopy()
        {
            var newList = new List<int>();
            newList.AddRange(VICCodes);
            return newList;
        }


        /// <summary>
        /// Holds the whole byte sequence last passed in, even beyond 128 bytes; parsing and the
        /// checksum look only at the first 128.
        /// </summary>
        private List<byte> rawEDID = new List<byte>();
        /// <summary>
        /// Both overloads replace the stored bytes and reparse at once, so every property reflects
        /// the latest input.
        /// </summary>
        public void setRawEDID(List<byte> byteList)
        {
            rawEDID.Clear();
            rawEDID.AddRange(byteList);
            parseEDID();
        }
        public void setRawEDID(byte[] byteArray)
        {
            rawEDID.Clear();
            rawEDID.AddRange(byteArray);
            parseEDID();
        }
         
        public List<byte> getEDIDCopy()
        {
            var newList = new List<byte>();
            newList.AddRange(rawEDID);
            return newList;
        }
        /// <summary>
        /// Set to true once the tag check passes and the descriptor loop ends, and set to false on
        /// a bad tag; it does not depend on checksumValid, so callers need to check both.
        /// </summary>
        public bool edidValid { get; private set; }
        public string manufacturer { get; private set; }

        public int block_version { get; private set; } //Always 3?
        public int DTD_start { get; private set; } //Byte where Native Timings Start?
        public bool underscan_supported { get; private set; }
        public bool basic_audio_supported { get; private set; }
        public bool YCbCr_444_supported { get; private set; }
        public bool YCbCr422_supported { get; private set; }
        public int nativeDTD_Count { get; private set; }

        /// <summary>
        /// Filled by parseEDID with one entry per 18-byte timing descriptor, in block order; the
        /// copy getter returns a new list, so adding to it or removing from it leaves this one
        /// unchanged.
        /// </summary>
        private List<VESA_FullEDID.DetailedDescriptor> detailedDescriptors = new List<VESA_FullEDID.DetailedDescriptor>();
        public List<VESA_FullEDID.DetailedDescriptor> getDetailedTimingListCopy()
        {
            var newList = new List<VESA_FullEDID.DetailedDescriptor>();
            newList.AddRange(detailedDescriptors);
            return newList;
        }
        public bool tag_code_valid { get; private set; }

        public byte tag_code { get; private set; }

        public bool checksumValid { get; private set; }

        private void parseEDID()
        {
            //Super info on this:
            //http://forum.doom9.org/archive/index.php/t-160956.html

            byte b1;
            byte b2;

            // This working copy is limited to the first block, and consuming it leaves rawEDID
            // untouched. Both lists are cleared before the tag test, so a rejected block leaves
            // them empty while the header properties and checksumValid keep whatever the previous
            // parse set.
            var EDID = getEDIDCopy().Take(128).ToList();
            VICCodes.Clear();
            detailedDescriptors.Clear();


            tag_code = STATICS.takeFirst(ref EDID);
            // 0x02 is the tag of a CEA-861 extension block; any other value ends parsing here.
            tag_code_valid = (tag_code == 0x02);
            if (!tag_code_valid)
            {
                edidValid = false;
                return;
            }

            block_version = STATICS.takeFirst(ref EDID);
            DTD_start = STATICS.takeFirst(ref EDID);
            // Byte 3 packs four capability flags into its top bits and the native descriptor count
            // into its low nibble. Example: 0xF2 sets all four flags and gives nativeDTD_Count 2.
            b1 = STATICS.takeFirst(ref EDID); underscan_supported = (b1 & 0x80) > 0; basic_audio_supported = (b1 & 0x40) > 0; YCbCr_444_supported = (b1 & 0x20) > 0; YCbCr422_supported = (b1 & 0x10) > 0; nativeDTD_Count = (b1 & 0x0F);


            byte dbyte; int tagcode; int paylength;
            // This relies on takeFirst removing the byte it returns. The loop stops when exactly
            // 128 - DTD_start bytes remain, i.e. at offset DTD_start. Example: DTD_start 4 means
            // no data blocks, and DTD_start 0 means neither data blocks nor timings. The payload
            // lengths must add up to exactly DTD_start - 4.
            while (DTD_start != 0 && EDID.Count != 128 - DTD_start)
            {
                dbyte = STATICS.takeFirst(ref EDID);
                // Each data block header keeps the tag in bits 7 to 5 and the payload length in
                // bits 4 to 0. Example: 0x47 gives tagcode 2, a video block, with 7 payload bytes.
                tagcode = (dbyte & 0xE0) >> 5;  paylength = (dbyte & 0x1F);

                // Only video blocks are decoded. Every other tag, including 0 through the default
                // branch, just consumes its payload so that the next header lines up.
                switch (tagcode)
                {
                    //Audio Data Block
                    case 1:
                        //Unnecessary
                        

                        for (int i = 0; i < paylength; i++)
                        {
                            STATICS.takeFirst(ref EDID);
                        }

                        break;
                    //Video Data Block
                    case 2:
                        for (int i = 0; i < paylength; i++)
                        {
                            dbyte = STATICS.takeFirst(ref EDID);
                            // Bit 7 is the native flag in CEA-861 and is dropped here, so 0x90 is
                            // stored as 16 and the list does not show which format is native.
                            int VICCode = (dbyte & 0x7F);
                            VICCodes.Add(VICCode);
                        }

                        break;
                     //Vendor Specific Data Block
                    case 3:
                        
                        for (int i = 0; i < paylength; i++)
                        {
                            STATICS.takeFirst(ref EDID);
                        }

                        break;
                     //Speaker Allocation Data Block
                    case 4:
                        for (int i = 0; i < paylength; i++)
                        {
                            STATICS.takeFirst(ref EDID);
                        }

                        break;
                     //VESA DTC Data Block
                    case 5:

                        for (int i = 0; i < paylength; i++)
                        {
                            STATICS.takeFirst(ref EDID); 
                        }

                        break;
                     //Reserved	6	0x26	
                    case 6:
                        for (int i = 0; i < paylength; i++)
                        {
                            STATICS.takeFirst(ref EDID);
                        }

                        break;
                     //Use Extended Tag	7	0x27	
                    case 7:
                        for (int i = 0; i < paylength; i++)
                        {
                            STATICS.takeFirst(ref EDID);
                        }

                        break;
                    default:
                        for (int i = 0; i < paylength; i++)
                        {
                            STATICS.takeFirst(ref EDID);
                        }
                        
                        break;
                }


            }







            
            // Each parseDTD call consumes exactly 18 bytes. The loop stops at the first descriptor
            // whose first byte is zero, which is how padding and non-timing descriptors begin.
            while(EDID[0] != 0x00)
            {
                var detailedDescriptor = new VESA_FullEDID.DetailedDescriptor();
                // b1 and b2 serve as scratch here; b1 comes back holding the features byte and is
                // reset before the checksum.
                parseDTD(detailedDescriptor,out  b1, out b2, ref EDID);
                detailedDescriptors.Add(detailedDescriptor);
            }



            edidValid = true;

            //Checksum   
            b1 = 0;
            // The checksum runs over a fresh copy of the stored bytes because the working list has
            // been consumed. All 128 bytes, the checksum byte included, must add to 0 modulo 256.
            // Example: if the first 127 bytes add to 0x3A7, the last must be 0x59, since 0xA7 +
            // 0x59 = 0x100.
            EDID = getEDIDCopy();
            for (int i = 0; i < 128; i++)
            {
                // The byte cast wraps the running sum at each step.
                b1 = (byte)(b1+EDID[i]);
            }

            if (b1 == 0)
                checksumValid = true;
            else
                checksumValid = false;
        }

        /// <summary>
        /// Decodes one 18-byte timing descriptor from the front of EDID into dtd and derives its
        /// vertical frequency. The first two bytes form the pixel clock, with the second byte
        /// placed first in the array, the same high-then-low order used by the later pairs.
        /// </summary>
        private static void parseDTD(VESA_FullEDID.DetailedDescriptor dtd, out byte b1, out byte b2, ref List<byte> EDID)
        {
            //Super info on this:
            //http://forum.doom9.org/archive/index.php/t-160956.html

            b1 = STATICS.takeFirst(ref EDID); b2 = STATICS.takeFirst(ref EDID); dtd.pixelClock = new byte[] { b2, b1 }.byteArrayToInt(); 
             byte msb_hActive;
            byte msb_hBlanking;

            byte lsb_hActive = STATICS.takeFirst(ref EDID);
            byte lsb_hBlanking = STATICS.takeFirst(ref EDID);
            // In the EDID layout this byte's upper nibble is the top four bits of hActive and its
            // lower nibble the top four bits of hBlanking, giving 12-bit values. Example: 0x80,
            // 0x18 and a shared byte of 0x71 give hActive 1920 and hBlanking 280.
            b1 = STATICS.takeFirst(ref EDID);
            msb_hActive = (byte)(b1 >> 4);
             msb_hBlanking = (byte)(b1 & 0x0F);
            dtd.hActive = new byte[] { msb_hActive, lsb_hActive }.byteArrayToInt();
            dtd.hBlanking = new byte[] { msb_hBlanking, lsb_hBlanking }.byteArrayToInt();
   

                byte msb_vActive;
                byte msb_vBlanking;

                byte lsb_vActive = STATICS.takeFirst(ref EDID);
                byte lsb_vBlanking = STATICS.takeFirst(ref EDID);
                // The vertical pair uses the same nibble split as the horizontal one.
                b1 = STATICS.takeFirst(ref EDID);
                msb_vActive = (byte)(b1 >> 4);
                msb_vBlanking = (byte)(b1 & 0x0F);
            dtd.vActive = new byte[] { msb_vActive, lsb_vActive }.byteArrayToInt();
            dtd.vBlanking = new byte[] { msb_vBlanking, lsb_vBlanking }.byteArrayToInt();

            byte lsb_hSyncOffset = STATICS.takeFirst(ref EDID);
            byte lsb_hSyncPulse = STATICS.takeFirst(ref EDID);
            b1 = STATICS.takeFirst(ref EDID);
            byte msb_vSyncOffset = (byte)(b1 >> 4);
            byte msb_vSyncPulse = (byte)(b1 & 0x0F);
            // This byte adds two top bits to each sync value, so the horizontal values have 10
            // bits and the vertical ones 6 bits, with the vertical low four bits taken from the
            // previous byte's nibbles. Example: a vertical offset nibble of 4 with top bits 0
            // gives vSyncOffset_lines 4.
            b1 = STATICS.takeFirst(ref EDID);
             byte msb_hSyncOffset = (byte)((b1 & 0xC0) >> 6); 
             byte msb_hSyncPulse = (byte)((b1 & 0x30) >> 4); 
             byte msb_vSyncOffset2 = (byte)((b1 & 0x0C) >> 2);
             byte msb_vSyncPulse2 = (byte)((b1 & 0x03));
            dtd.hSyncOffset_pixels= new byte [] { msb_hSyncOffset, lsb_hSyncOffset }.byteArrayToInt();
            dtd.hSyncPulse_pixels = new byte[] { msb_hSyncPulse, lsb_hSyncPulse }.byteArrayToInt();
            dtd.vSyncOffset_lines = (msb_vSyncOffset2 << 4) | msb_vSyncOffset;
            dtd.vSyncPulse_lines = (msb_vSyncPulse2 << 4) | msb_vSyncPulse;



            // Image size in millimetres, built as 12-bit values like the active and blanking
            // pairs.
            byte lsb_hSize = STATICS.takeFirst(ref EDID);
            byte lsb_vSize = STATICS.takeFirst(ref EDID);
             b1 = STATICS.takeFirst(ref EDID);
             byte msb_hSize = (byte)(b1 >> 4);
             byte msb_vSize = (byte)(b1 & 0x0F);
            dtd.hSize_mm = new byte[] { msb_hSize, lsb_hSize }.byteArrayToInt();
            dtd.vSize_mm = new byte[] { msb_vSize,lsb_vSize }.byteArrayToInt();



            // Border widths are taken as single raw bytes.
            dtd.hBorder_side = STATICS.takeFirst(ref EDID);
            dtd.vBorder_side = STATICS.takeFirst(ref EDID);

            // bits[i] mirrors bit i of the last descriptor byte, which holds the interlace, stereo
            // and sync flags.
            bool[] bits = new bool[8];
            b1 = STATICS.takeFirst(ref EDID);
            bits[7] = ((b1 & 0x80) == 0x00) ? false : true;
            bits[6] = ((b1 & 0x40) == 0x00) ? false : true;
            bits[5] = ((b1 & 0x20) == 0x00) ? false : true;
            bits[4] = ((b1 & 0x10) == 0x00) ? false : true;
            bits[3] = ((b1 & 0x08) == 0x00) ? false : true;
            bits[2] = ((b1 & 0x04) == 0x00) ? false : true;
            bits[1] = ((b1 & 0x02) == 0x00) ? false : true;
            bits[0] = ((b1 & 0x01) == 0x00) ? false : true;

            dtd.features = VESA_FullEDID.DetailedDescriptor.Features.None;

            if (bits[7]) dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.Interlaced;

            // Stereo comes from bits 6 and 5 together with bit 0; when bits 6 and 5 are both clear
            // the result is SM_No_Stereo whatever bit 0 says. With bit 0 set and a stereo mode
            // present, the generic 2-way flag is added beside the specific one. Example: bits 6, 5
            // and 0 all set give SM_2Way_Interleaved_Stereo plus SM_2Way_Interleaved_SideBySide.
            if ((bits[6] || bits[5]) && bits[0]) dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.SM_2Way_Interleaved_Stereo;
            if (!bits[6] && !bits[5]) dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.SM_No_Stereo;

            if (!bits[0])
            {
                if (bits[6])
                {

                    if (bits[5]) dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.SM_4Way_Interleaved;
                    else dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.SM_Field_Sequential_Sync_Left;
                }
                else
                {
                    if (bits[5]) dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.SM_Field_Sequential_Sync_Right;
                    else dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.SM_No_Stereo;
                }

            }
            else
            {
                if (bits[6])
                {
                    if (bits[5]) dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.SM_2Way_Interleaved_SideBySide;
                    else dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.SM_2Way_Interleaved_Left_Even;
                }
                else
                {
                    if (bits[5]) dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.SM_2Way_Interleaved_Right_Even;
                    else dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.SM_No_Stereo;
                }
            }

            // Bits 4 and 3 choose the sync kind: 11 is digital separate, 10 digital composite, 01
            // bipolar analog composite and 00 analog composite.
            if (bits[4])
            {
                if (bits[3]) dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.Sync_Digital_Separate;
                else dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.Sync_Digital_Composite;
            }
            else
            {
                if (bits[3]) dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.Sync_Bipolar_Analog_Composite;
                else dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.Sync_Analog_Composite;
            }

            // Bit 2 means vertical polarity only for digital separate sync; for the other kinds a
            // set bit adds Vsync_Serrated and a clear bit adds nothing.
            if (dtd.features.HasFlag(VESA_FullEDID.DetailedDescriptor.Features.Sync_Digital_Separate))
                if (bits[2]) dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.VPol_Positive;
                else dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.VPol_Negative;
            else
                if (bits[2]) dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.Vsync_Serrated;


            // Bit 1 selects which lines carry sync for the analog kinds and gives horizontal
            // polarity for the digital ones.
            if ((dtd.features.HasFlag(VESA_FullEDID.DetailedDescriptor.Features.Sync_Analog_Composite) || dtd.features.HasFlag(VESA_FullEDID.DetailedDescriptor.Features.Sync_Bipolar_Analog_Composite)))
                if (bits[1]) dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.Vsync_RGB;
                else dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.Vsync_G;
            else
               if (bits[1]) dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.HPol_Positive;
                else dtd.features |= VESA_FullEDID.DetailedDescriptor.Features.HPol_Negative;

 
            // Every descriptor that reaches this method is tagged as a timing, since parseEDID
            // stops before any descriptor starting with zero.
            dtd.descriptorType = VESA_FullEDID.DetailedDescriptor.DescriptorType.DETAILED_TIMING;


            var hTotal = dtd.hActive + dtd.hBlanking;
            var vTotal = dtd.vActive + dtd.vBlanking;

            // Vertical refresh in Hz, from the pixel clock in 10 kHz units divided by the total
            // pixels per frame. Example: a clock of 14850 with totals of 2200 by 1125 gives
            // 148,500,000 / 2,475,000 = 60.0.
            dtd.vFreq = ((double)(dtd.pixelClock * 10000.0) / (hTotal * vTotal));
        
        }
    }
}
