/*
 * Drives a serial-attached board and builds the EDID data that gets loaded into it. initialize
 * finds the board's COM port with a WMI query and opens it into the shared static serialPort1.
 * Every other command method writes to that port, so initialize must run first and close must run
 * last. create_timing and create_second_block patch timing fields into fixed 128-byte templates
 * and recompute each block's checksum, and vicID can supply their timing numbers from a code
 * table. send_created_Edid then streams both blocks to the board in numbered 35-byte packets and
 * ends with a closing command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Windows.Forms;
using System.Management;

namespace ElbeLix
{
	/// <summary>
	/// All members are static, so one port is shared per process. Any command called before
	/// initialize has opened a port works on a null or unopened serialPort1.
	/// </summary>
	public class elbelix_loader 
	{
		/// <summary>
		/// Holds the Name of the WMI serial port examined last; after a match it holds the trimmed
		/// port name.
		/// </summary>
		private static string com_finder = null;

		/// <summary>
		/// Created by initialize and used by every command method; nothing here reopens it after
		/// close.
		/// </summary>
		private static SerialPort serialPort1;
		private const int base10 = 10;
		private const int asciiDiff = 48;

		/// <summary>
		/// Parallel tables that pair each lowercase hex letter with its value by index, e.g. index
		/// 2 pairs 'c' with 12.
		/// </summary>
		private static char [] cHexa = {'a','b','c','d','e','f'};
		private static int [] iHexaNumeric = {10,11,12,13,14,15};
		private static int [] iHexaIndices = {0,1,2,3,4,5};
		
		/*
		 * If we need the library in another C# application 
		 * we only need initialize() to open the com port, 
		 * close() to close the com port. 
		 */
		private static void Main()
		{

	
		}

		/*
		 * Opens up the provider's COM port for 
		 * communication and returns the port name
		 */
		public static string initialize()
		{
			// A new port object replaces the old one on every call. If no device matches, it stays
			// unopened and the method returns "Error".
			serialPort1 = new SerialPort();
				// Get a list of serial port names.
				ManagementObjectSearcher searcher =
					new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_SerialPort");

				// Each entry of Win32_SerialPort is one serial port known to Windows; the query is
				// read in enumeration order.
				foreach (ManagementObject queryObj in searcher.Get())
				{
					
					// The code expects Name to end with the port name in parentheses, such as "...
					// (COM7)".
					com_finder = (string)queryObj["Name"];

						// Only the first port whose name contains the fixed device string is
						// opened; all others are skipped.
						if (com_finder.Contains("Meltenex VTF-501"))
						{
							 // Remove the IRQ part 
							com_finder = com_finder.Remove(0, com_finder.IndexOf("C"));
							// With the Remove above, this keeps the text from the first capital C
							// and drops every closing parenthesis, so "... (COM7)" becomes "COM7",
							// provided no capital C appears earlier in the name.
							com_finder = com_finder.Replace(")", "" );
							serialPort1.PortName = com_finder;
							// The link runs at 9600 baud, 8 data bits, no parity and one stop bit.
							serialPort1.BaudRate = 9600;
							serialPort1.DataBits = 8;
							serialPort1.Parity = Parity.None;
							serialPort1.StopBits = StopBits.One;
							serialPort1.Open();
                            return com_finder;
						}

					
				}
				return "Error";
				
		}

		/*
		 * Close COM ports. Cable 
		 * can be removed after this function
		 */
		public static string close()
		{

			 // Requires a prior call to initialize; the returned text is fixed whatever the port
			 // state was.
			 serialPort1.Close();
			return "Closed";
		}

		/*
		 * Get the board version
		 */
		public static string board_version()
		{
			// The first two bytes go out as the request; the reply is read but its value is never
			// used.
			bool waiting = true;
			int reply = 0;
			byte[] x = new byte[2];
			x[0] = 0x32;
			x[1] = 0x30;
			serialPort1.Write(x, 0, 2);
			// Loops until a nonzero byte arrives, and zero bytes are skipped. With SerialPort's
			// default infinite ReadTimeout, a silent board blocks this call forever.
			while (waiting )
			{
				reply = serialPort1.ReadByte();
				if (reply > 0)
				waiting = false;
			}
			// The version text is a constant, not taken from the reply.
			return "Board Version  1.0";
		}

		/*
		 * Get the software version
		 */
		public static string software_version()
		{
			// Answers from a constant without touching the port, so it works even before
			// initialize.
			return "Software Version 1.0";
		}
		
		public static string hpd()
		{
			
			// Sends a two-byte command and returns at once without reading any reply.
			byte[] x = new byte[2];
						x[0] = 0x31;
						x[1] = 0x30;
						serialPort1.Write(x, 0, 2);
						return "HPD";
		}

			// create timing by row values
			public static byte[] create_timing( int horizontalCount , int verticalCount, int horizontalBlanking, int verticalBlanking, int refreshRate, int colorDepth)
			{
				
				byte [] edid;

				// The base block: only byte 20, bytes 54 to 61 and byte 127 are changed below.
				string edid_t = "00 FF FF FF FF FF FF 00 " +
				"5A 12 00 20 01 01 01 01 19 17 01 03 80 46 27 78 0A E6 98 A3 54 4A 99 26 0F 4B 4E 25 4F 00 01 01 " +
				"01 01 01 01 01 01 01 01 01 01 01 01 01 01 01 C1 01 1D 00 72 51 D0 1E 20 6E 28 55 00 BC F9 10 00 " +
				"00 1E 00 00 00 FD 00 32 55 1F 46 0B 00 0A 20 20 20 20 20 20 00 00 00 FF 00 53 41 41 41 41 48 30 33 33 38 33 34 37 00 00 00 FC " +
				"00 56 49 5A 49 4F 20 56 58 32 30 4C 0A 20 01 B0 " ;

				edid = HexStringToByteArray(edid_t);

				// The total pixels per second become the pixel clock in units of 10 kHz, as EDID
				// stores it. For 1920 by 1080 with blanking 280 and 45 at 60 Hz: 60 × 2200 × 1125
				// = 148,500,000, divided by 10000 = 14850, which is "3a02" in hex.
				long totalPixel  = refreshRate * ( horizontalCount + horizontalBlanking )  * ( verticalBlanking + verticalCount );
				long maximumPixelCount = totalPixel / 10000;
				string tmp = Convert.ToString(maximumPixelCount, 16);
				// The hex text is split into a low byte at 54 and a high byte at 55. "3a02" gives
				// byte 55 = 0x3A and byte 54 = 0x02, and three digits like "abc" give 0x0A and
				// 0xBC. With one or two digits, only byte 54 is written.
				if (tmp.Length < 3)
				{
					edid[54] = Convert.ToByte(tmp , 16);
				}
				else if (tmp.Length > 2)
				{
					edid[55] = Convert.ToByte(tmp.Remove(tmp.Length - 2), 16);
					edid[54] = Convert.ToByte(tmp.Remove(0, (tmp.Length - 2)), 16);
				}
				
				string colorValue = "";

				// Each supported depth maps to its own byte; any other value, including 0, gets
				// the same byte as depth 8.
				if (colorDepth == 6)
				{
					colorValue = "92";
				}
				else if (colorDepth == 8)
				{
					colorValue = "A2";
				}
				else if (colorDepth == 10)
				{
					colorValue = "B2";
				}
				else if (colorDepth == 12)
				{
					colorValue = "C2";
				}
				else if (colorDepth == 14)
				{
					colorValue = "D2";
				}
				else if (colorDepth == 16)
				{
					colorValue = "E2";
				}
				else
				{
					colorValue = "A2";
				}

				edid[20] = Convert.ToByte(colorValue, 16);
				
				int vCount = verticalCount;
				int hCount = horizontalCount;
				int vBlank = verticalBlanking;
				int hBlank = horizontalBlanking;
				string upper4bits;
				string lower4bit;


				// Convert.ToString with base 16 gives lowercase digits, which Convert.ToByte with
				// base 16 accepts.
				string hCountHex = Convert.ToString(hCount, 16);
				string vCountHex = Convert.ToString(vCount, 16);
				string hBlankHex = Convert.ToString(hBlank, 16);
				string vBlankHex = Convert.ToString(vBlank, 16);

				// A three-digit hex value is split into its leading digit, which becomes an upper
				// nibble, and its low two digits. 1920 is "780", giving upper "7" and byte 56 =
				// 0x80; values under 256 contribute "0".
				if (hCountHex.Length == 3)
				{
					upper4bits = hCountHex.Remove(1);
					hCountHex = hCountHex.Remove(0, 1);
				}
				else
				{
					upper4bits = "0";
				}
				
				edid[56] = Convert.ToByte(hCountHex, 16);
				
				// Horizontal blanking 280 is "118", so byte 57 = 0x18 and "1" is appended to give
				// upper4bits "71".
				if (hBlankHex.Length == 3)
				{
					upper4bits += hBlankHex.Remove(1);
					hBlankHex = hBlankHex.Remove(0, 1);
				}
				else
				{
					upper4bits += "0";
				}

				edid[57] = Convert.ToByte(hBlankHex, 16);
				// Byte 58 packs the high nibble of the active count first and then that of the
				// blanking, e.g. 0x71.
				edid[58] = Convert.ToByte(upper4bits, 16);


				// The vertical values use the same packing. 1080 is "438", giving byte 59 = 0x38
				// and a leading "4"; blanking 45 is "2d", giving byte 60 = 0x2D, and "0" is
				// appended for byte 61 = 0x40.
				if (vCountHex.Length == 3)
				{
					lower4bit  = vCountHex.Remove(1);
					vCountHex = vCountHex.Remove(0, 1);
				}
				else
				{
					lower4bit = "0";
				}

				edid[59] = Convert.ToByte(vCountHex, 16);
				if (vBlankHex.Length == 3)
				{
					lower4bit += vBlankHex.Remove(1);
					vBlankHex = vBlankHex.Remove(0, 1);
				}
				else
				{
					lower4bit += "0";
				}

				edid[60] = Convert.ToByte(vBlankHex, 16);
				edid[61] = Convert.ToByte(lower4bit, 16);

				// Zeroing the checksum byte first keeps the old checksum from counting in the new
				// sum.
				edid[127] = 0x00;
				edid[127] = (byte) ComputeAdditionChecksum(edid);
				return edid;
            }
			
		/*
		 * Create Second Block with prerecorded values
		 * and the given timing
		 */
			public static byte[] create_second_block(int horizontalCount , int verticalCount, int horizontalBlanking, int verticalBlanking, int refreshRate)
        	{
				// The second fixed block. Offsets 25 to 32 receive the same fields, in the same
				// order and packing, as offsets 54 to 61 in create_timing.
				byte[] secondEdid = HexStringToByteArray("02 03 19 F0 46 05 04 03 02 07 06 23 09 07 07 83 01 00 00 65 03 0C 00 10 00 01 1D 80 18 71 1C 16 20 58 2C 25 00 0F 48 42 00 00 9E 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 F8 ");
				// This is the same pixel-clock formula as the first block, so equal inputs give
				// equal clock bytes.
				long totalPixel = refreshRate * (horizontalCount + horizontalBlanking) * (verticalBlanking+ verticalCount);
				long maximumPixelCount = totalPixel / 10000;
				string tmp = Convert.ToString(maximumPixelCount, 16);
				// The split is the same as in create_timing: low byte at 25, high byte at 26 only
				// when there are three or more hex digits.
				if (tmp.Length < 3)
				{
					secondEdid[25] = Convert.ToByte(tmp, 16);
				}
				else if (tmp.Length > 2)
				{
					secondEdid[26] = Convert.ToByte(tmp.Remove(tmp.Length - 2), 16);
					secondEdid[25] = Convert.ToByte(tmp.Remove(0, (tmp.Length - 2)), 16);
				}
				int vCount = verticalCount;
				int hCount = horizontalCount;
				int vBlank = verticalBlanking;
				int hBlank = horizontalBlanking;
				string upper4bits;
				string lower4bit;
				
				string hCountHex = Convert.ToString(hCount, 16);
				string vCountHex = Convert.ToString(vCount, 16);
				string hBlankHex = Convert.ToString(hBlank, 16);
				string vBlankHex = Convert.ToString(vBlank, 16);

				if (hCountHex.Length == 3)
				{
					upper4bits = hCountHex.Remove(1);
					hCountHex = hCountHex.Remove(0, 1);
				}
				else
				{
					upper4bits = "0";
				}

				secondEdid[27] = Convert.ToByte(hCountHex, 16);

				if (hBlankHex.Length == 3)
				{
					upper4bits += hBlankHex.Remove(1);
					hBlankHex = hBlankHex.Remove(0, 1);
				}
				else
				{
					upper4bits += "0";
				}

				secondEdid[28] = Convert.ToByte(hBlankHex, 16);
				secondEdid[29] = Convert.ToByte(upper4bits, 16);


				if (vCountHex.Length == 3)
				{
					lower4bit = vCountHex.Remove(1);
					vCountHex = vCountHex.Remove(0, 1);
				}
				else
				{
					lower4bit = "0";
				}

				secondEdid[30] = Convert.ToByte(vCountHex, 16);
				if (vBlankHex.Length == 3)
				{
					lower4bit += vBlankHex.Remove(1);
					vBlankHex = vBlankHex.Remove(0, 1);
				}
				else
				{
					lower4bit += "0";
				}

				secondEdid[31] = Convert.ToByte(vBlankHex, 16);
				secondEdid[32] = Convert.ToByte(lower4bit, 16);

				// The checksum is recomputed over this block alone, so each 128-byte block sums to
				// zero on its own.
				secondEdid[127] = 0x00;
				secondEdid[127] = (byte) ComputeAdditionChecksum(secondEdid);
				return secondEdid ;

			}
	
		/*
	     * HDMI Connector Board doesn't have
	     * any edid. When user power up the 
	     * board CEA 861-D TV Edid will be loaded
	     * Own eDid can be loaded later.
	     */
		public static void loadDefaultEdid()
		{
			// Sends the command as ASCII text, including the trailing space, rather than as raw
			// bytes.
			serialPort1.Write("08 ");
		}
	
		/*
		 * When voltage provider open some one should 
		 * be careful enough to turn the power provider 
		 * off. Otherwise potenial problems may happen
		 * to devices
		 */
		public static void voltage_provider_On()
		{
			// Power stays on until voltage_provider_off sends its own command; nothing here turns
			// it off automatically.
			serialPort1.Write("20");
		}	

        /// <summary>
        /// Returns {h active, v active, h blank, v blank, refresh, interlaced} for a timing code.
        /// Each entry is "h:v:hblank:vblank:refresh:interlace". doubleClocked picks the doubled
        /// horizontal width and blanking for the entries that have two forms.
        /// </summary>
        public static int[] vicID(int vic, bool doubleClocked = true)
        {
            // The whole table is rebuilt on every call. A vic that is not a key from 1 to 107
            // throws KeyNotFoundException at the lookup below.
            int vicSelection = vic;

            Dictionary<int, string> names = new Dictionary<int, string>();
            
            names.Add(1, "640:480:160:45:60:0");
            names.Add(2, "720:480:138:45:60:0");
            names.Add(3, "720:480:138:45:60:0");
            names.Add(4, "1280:720:370:30:60:0");
            names.Add(5, "1920:1080:280:22:60:1");
            
            // Codes with two forms use the wider width and blanking when doubleClocked is true,
            // which is the default, and the half-width form otherwise.
            if (doubleClocked) names.Add(6, "1440:480:276:22:60:1");
            else names.Add(6, "720:480:138:22:60:1");
            
            if (doubleClocked) names.Add(7, "1440:480:276:22:60:1");
            else names.Add(7, "720:480:138:22:60:1");
            
            if (doubleClocked) names.Add(8, "1440:240:276:22:60:0");
            else names.Add(8, "720:240:138:22:60:0");
            
            if (doubleClocked) names.Add(9, "1440:240:276:22:60:0");
            else names.Add(9, "720:240:138:22:60:0");
            
            names.Add(10, "2880:480:552:22:60:1");
            names.Add(11, "2880:480:552:22:60:1");
            names.Add(12, "2880:240:552:22:60:0");
            names.Add(13, "2880:240:552:22:60:0");
            names.Add(14, "1440:480:276:45:60:0");
            names.Add(15, "1440:480:276:45:60:0");
            names.Add(16, "1920:1080:280:45:60:0");
            names.Add(17, "720:576:144:49:50:0");
            names.Add(18, "720:576:144:49:50:0");
            names.Add(19, "1280:720:700:30:50:0");
            names.Add(20, "1920:1080:720:22:50:1");
            
            if (doubleClocked) names.Add(21, "1440:576:288:24:50:1");
            else names.Add(21, "720:576:144:24:50:1");
            
            if (doubleClocked) names.Add(22, "1440:576:288:24:50:1");
            else names.Add(22, "720:576:144:24:50:1");
            

            if (doubleClocked) names.Add(23, "1440:288:288:24:50:0");
            else names.Add(23, "720:288:144:24:50:0");
            
            if (doubleClocked) names.Add(24, "1440:288:288:24:50:0");
            else names.Add(24, "720:288:144:24:50:0");
            
            names.Add(25, "2880:576:576:24:50:1");
            names.Add(26, "2880:576:576:24:50:1");
            names.Add(27, "2880:288:576:24:50:0");
            names.Add(28, "2880:288:576:24:50:0");
            names.Add(29, "1440:576:288:49:50:0");
            names.Add(30, "1440:576:288:49:50:0");
            names.Add(31, "1920:1080:720:45:50:0");
            
            names.Add(32, "1920:1080:830:45:24:0");
            names.Add(33, "1920:1080:720:45:25:0");
            names.Add(34, "1920:1080:280:45:30:0");
            names.Add(35, "2880:480:552:45:60:0");
            names.Add(36, "2880:480:552:45:60:0");
            names.Add(37, "2880:576:576:49:50:0");
            names.Add(38, "2880:576:576:49:50:0");
            names.Add(39, "1920:1080:384:85:50:1");
            names.Add(40, "1920:1080:720:22:100:1");
            names.Add(41, "1280:720:700:30:100:0");
            names.Add(42, "720:576:144:49:100:0");
            names.Add(43, "720:576:144:49:100:0");
            
            if (doubleClocked) names.Add(44, "1440:576:288:24:100:1");
            else names.Add(44, "720:576:144:24:100:1");
            
            if (doubleClocked) names.Add(45, "1440:576:288:24:100:1");
            else names.Add(45, "720:576:144:24:100:1");

            names.Add(46, "1920:1080:280:22:120:1");
            names.Add(47, "1280:720:370:30:120:0");
            
            names.Add(48, "720:480:138:45:120:p");
            names.Add(49, "720:480:138:45:120:p");
            
            if (doubleClocked) names.Add(50, "1440:480:276:22:120:1");
            else names.Add(50, "720:480:138:22:120:1");
            
            if (doubleClocked) names.Add(51, "1440:480:276:22:120:1");
            else names.Add(51, "720:480:138:22:120:1");
            

            names.Add(52, "720:576:144:49:200:0");
            names.Add(53, "720:576:144:49:200:0");
            
            if (doubleClocked) names.Add(54, "1440:576:288:24:200:1");
            else names.Add(54, "720:576:144:24:200:1");
            
            if (doubleClocked) names.Add(55, "1440:576:288:24:200:1");
            else names.Add(55, "720:576:144:24:200:1");
            

            names.Add(56, "720:480:138:45:240:0");
            names.Add(57, "720:480:138:45:240:0");
            
            if (doubleClocked) names.Add(58, "1440:480:276:22:240:1");
            else names.Add(58, "720:480:138:22:240:1");
            
            if (doubleClocked) names.Add(59, "1440:480:276:22:240:1");
            else names.Add(59, "720:480:138:22:240:1");
            

            names.Add(60, "1280:720:2020:30:24:0");
            names.Add(61, "1280:720:2680:30:25:0");
            names.Add(62, "1280:720:2020:30:30:0");
            names.Add(63, "1920:1080:280:45:120:0");
            names.Add(64, "1920:1080:720:45:100:0");
            names.Add(65, "1280:720:2020:30:24:0");
            names.Add(66, "1280:720:2680:30:25:0");
            names.Add(67, "1280:720:2020:30:30:0");
            names.Add(68, "1280:720:700:30:50:0");
            names.Add(69, "1280:720:370:30:60:0");
            names.Add(70, "1280:720:700:30:100:0");
            names.Add(71, "1280:720:370:30:120:0");
            names.Add(72, "1920:1080:830:45:24:0");
            names.Add(73, "1920:1080:720:45:25:0");
            names.Add(74, "1920:1080:280:45:30:0");
            names.Add(75, "1920:1080:720:45:50:0");
            names.Add(76, "1920:1080:280:45:60:0");
            names.Add(77, "1920:1080:720:45:100:0");
            names.Add(78, "1920:1080:280:45:120:0");
            names.Add(79, "1680:720:1620:30:24:0");
            names.Add(80, "1680:720:1488:30:25:0");
            names.Add(81, "1680:720:960:30:30:0");
            names.Add(82, "1680:720:520:30:50:0");
            names.Add(83, "1680:720:520:30:60:0");
            names.Add(84, "1680:720:320:105:100:0");
            names.Add(85, "1680:720:320:105:120:0");
            names.Add(86, "2560:1080:1190:20:24:0");
            names.Add(87, "2560:1080:640:45:25:0");
            names.Add(88, "2560:1080:960:45:30:0");
            names.Add(89, "2560:1080:740:45:50:0:");
            names.Add(90, "2560:1080:440:20:60:0");
            names.Add(91, "2560:1080:410:170:100:0");
            names.Add(92, "2560:1080:740:170:120:0");
            names.Add(93, "3840:2160:1660:90:24:0");
            names.Add(94, "3840:2160:1440:90:25:0");
            names.Add(95, "3840:2160:560:90:30:0");
            names.Add(96, "3840:2160:1440:90:50:0");
            names.Add(97, "3840:2160:560:90:60:0");
            names.Add(98, "4096:2160:1404:90:24:0");
            names.Add(99, "4096:2160:1184:90:25:0");
            names.Add(100, "4096:2160:304:90:30:0");
            names.Add(101, "4096:2160:1184:90:50:0");
            names.Add(102, "4096:2160:304:90:60:0");
            names.Add(103, "3840:2160:1660:90:24:0");
            names.Add(104, "3840:2160:1440:90:25:0");
            names.Add(105, "3840:2160:560:90:30:0");
            names.Add(106, "3840:2160:1440:90:50:0");
            names.Add(107, "3840:2160:560:90:60:0");


            // Each step parses the text before the first colon and then drops everything up to and
            // including that colon, consuming the fields left to right.
            string tmpString = names[vicSelection];
            int horizontalPixel;
            int.TryParse(tmpString.Remove(tmpString.IndexOf(":")), out horizontalPixel);
            tmpString = tmpString.Remove(0, tmpString.IndexOf(":")+ 1);
            int verticalPixel;
            int.TryParse(tmpString.Remove(tmpString.IndexOf(":")), out verticalPixel);
            tmpString = tmpString.Remove(0, tmpString.IndexOf(":") + 1);
            int horizontalBlanking;
            int.TryParse(tmpString.Remove(tmpString.IndexOf(":")), out horizontalBlanking);
            tmpString = tmpString.Remove(0, tmpString.IndexOf(":") + 1);
            int verticalBlanking;
            int.TryParse(tmpString.Remove(tmpString.IndexOf(":")), out verticalBlanking);
            tmpString = tmpString.Remove(0, tmpString.IndexOf(":") + 1);
            int refreshRate;
            int.TryParse(tmpString.Remove(tmpString.IndexOf(":")), out refreshRate); 
            tmpString = tmpString.Remove(0, tmpString.IndexOf(":") + 1);
            int interlaced;
            // The last field is whatever remains after the fifth colon. If it is not an integer,
            // TryParse leaves interlaced at 0.
            int.TryParse(tmpString, out interlaced);

            // For example, vic 16 yields {1920, 1080, 280, 45, 60, 0}, ready to pass to
            // create_timing and create_second_block.
            int[] returnList = new int[6] {horizontalPixel, verticalPixel, horizontalBlanking, verticalBlanking , refreshRate, interlaced };

            return returnList;

       } 


		/*
		 * Write both 128 byte blocks
		 * in packets of 32 bytes
		 */
        public static void send_created_Edid(byte[] edid, byte[] secondEdid)
        {
            byte[] x = null;
            x = new byte[35];
            
            int k = 0;
            // Each 35-byte packet holds 48, then 48 plus a running packet number, then the payload
            // length 32, then 32 data bytes. Four packets cover one 128-byte block.
            for (int i = 0; i < 128; i = i + 32)
            {
                x[0] = asciiDiff;
                // k is not reset between the two loops, so the first block's packets are numbered
                // 48 to 51 and the second block's 52 to 55.
                x[1] = (byte)(asciiDiff + k);
                x[2] = 32;
                k++;
                for (int j = 0; j < 32; j++)
                {
                    // Both arrays must hold at least 128 bytes; shorter arrays throw
                    // IndexOutOfRangeException partway through sending.
                    x[j + 3] = edid[j + i];
                }

                serialPort1.Write(x, 0, 35);
            }

            byte[] y = null;
            y = new byte[35];
            for (int i = 0; i < 128; i = i + 32)
            {
                y[0] = asciiDiff;
                y[1] = (byte)(asciiDiff + k);
                y[2] = 0x20;
                k++;
                for (int j = 0; j < 32; j++)
                {
                    y[j + 3] = secondEdid[j + i];
                }
               
                serialPort1.Write(y, 0, 35);
            }
            // The text command follows all eight packets.
            serialPort1.Write("09 ");
        }
 

        public static void voltage_provider_off()
        {
            serialPort1.Write("21");
        }
		/*
		 * Also voltage function to sett the
		 * input TTL level and raise 
		 * whole system power to defined value
		 */
		public static string set_voltage_provider(int volts)
		{

			// Only values from 126 to 499 are sent, since both bounds are exclusive; anything else
			// returns "nack" without touching the port.
			if ( volts > 125 && volts < 500)
			{
			// The value is appended as decimal text, so 330 is sent as the string "22330".
			serialPort1.Write("22" + volts );
				
				return "ack";
			}
			else
			{
				return "nack";
			}


		}

		/*
		 * Array to have a 
		 * global string to 
		 * byte translation
		 * 56 8F -> 0x56 0x8F
		 */
		private static byte[] HexStringToByteArray(string s)
		{
			// Spaces are removed first, so "56 8F" and "568F" both parse to two bytes.
			s = s.Replace(" ", "");
			byte[] buffer = new byte[s.Length / 2];
			// An odd number of hex digits makes the final Substring throw
			// ArgumentOutOfRangeException, and any non-hex pair throws FormatException.
			for (int i = 0; i < s.Length; i += 2)
				buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
			return buffer;
		}

		private string ByteArrayToHexString(byte[] data)
		{
			// Each byte becomes two uppercase hex digits plus a space, e.g. {0x05, 0xAF} gives "05
			// AF ".
			StringBuilder sb = new StringBuilder(data.Length * 3);
			foreach (byte b in data)
				sb.Append(Convert.ToString(b, 16).PadLeft(2, '0').PadRight(3, ' '));
			return sb.ToString().ToUpper();
		}



		private string HexStringToBinaryString(string s)
		{
			byte[] hex = HexStringToByteArray(s);
			StringBuilder bin = new StringBuilder(hex.Length * 3);
			foreach (byte b in hex)
			{
				// Each byte becomes eight binary digits plus a space, e.g. 0x05 gives "00000101 ".
				bin.Append(Convert.ToString(b, 2).PadLeft(8, '0').PadRight(9, ' '));
			}

			return bin.ToString().ToUpper();

		}

		private int[] HexStringToDecimalString(string s)
		{
			s= s.Replace(" ", "");
			int[] number = new int[11];
			// Reads eleven 16-bit values from the first 44 hex digits, each stored low byte first.
			// "3412" gives 0x1234 = 4660, and input with fewer than 44 digits throws.
			for (int i = 0; i < 44; i += 4)
			{
				number[i / 4] = Convert.ToInt32(s.Substring(i + 2, 2) + s.Substring(i, 2), 16);
			}

 			return number;
					
		}
		
		/*
		 * Very trivial function to check the data isn't
		 * changed between transition. 
		 * Sum all bytes and return the value that makes the total zero.
		 */
		private static int ComputeAdditionChecksum(byte[] data)
		{
	
		// The sum is kept in a byte, so it wraps modulo 256.
		byte total = 0;
		foreach (byte b in data)
		total += b;
		byte max = 0xFF;
		// The result is the value that brings the byte sum to zero. A total of 0x30 gives 0xFF -
		// 0x30 + 1 = 0xD0, and 0x30 + 0xD0 wraps to 0; a total of 0 gives 0x100, which the cast
		// turns into 0.
		int returnValue = (byte)(max - total + 1);
		return returnValue;
   
		}

	}
}
