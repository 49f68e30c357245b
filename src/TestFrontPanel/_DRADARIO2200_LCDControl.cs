using System;
using System.Text;
using System.IO.Ports;

/// <summary>
/// Function library for plug-and-play communication with VP2200 LCD Panel
/// </summary>
namespace TestFrontPanel
{
    class _DRADARIO2200_LCDControl
    {
        /// <summary>
        /// Lookup table for the byte-wise CRC below.
        /// </summary>
        private static uint[] crcLookupTable = { 
                                          0x0000, 0x1189, 0x2312, 0x329B, 0x4624, 0x57AD, 0x6536, 0x74BF, 
                                          0x8C48, 0x9DC1, 0xAF5A, 0xBED3, 0xCA6C, 0xDBE5, 0xE97E, 0xF8F7,
                                          0x1081, 0x0108, 0x3393, 0x221A, 0x56A5, 0x472C, 0x75B7, 0x643E,
                                          0x9CC9, 0x8D40, 0xBFDB, 0xAE52, 0xDAED, 0xCB64, 0xF9FF, 0xE876,
                                          0x2102, 0x308B, 0x0210, 0x1399, 0x6726, 0x76AF, 0x4434, 0x55BD, 
                                          0xAD4A, 0xBCC3, 0x8E58, 0x9FD1, 0xEB6E, 0xFAE7, 0xC87C, 0xD9F5,
                                          0x3183, 0x200A, 0x1291, 0x0318, 0x77A7, 0x662E, 0x54B5, 0x453C,
                                          0xBDCB, 0xAC42, 0x9ED9, 0x8F50, 0xFBEF, 0xEA66, 0xD8FD, 0xC974,
                                          0x4204, 0x538D, 0x6116, 0x709F, 0x0420, 0x15A9, 0x2732, 0x36BB, 
                                          0xCE4C, 0xDFC5, 0xED5E, 0xFCD7, 0x8868, 0x99E1, 0xAB7A, 0xBAF3,
                                          0x5285, 0x430C, 0x7197, 0x601E, 0x14A1, 0x0528, 0x37B3, 0x263A,
                                          0xDECD, 0xCF44, 0xFDDF, 0xEC56, 0x98E9, 0x8960, 0xBBFB, 0xAA72, 
                                          0x6306, 0x728F, 0x4014, 0x519D, 0x2522, 0x34AB, 0x0630, 0x17B9,
                                          0xEF4E, 0xFEC7, 0xCC5C, 0xDDD5, 0xA96A, 0xB8E3, 0x8A78, 0x9BF1,
                                          0x7387, 0x620E, 0x5095, 0x411C, 0x35A3, 0x242A, 0x16B1, 0x0738,
                                          0xFFCF, 0xEE46, 0xDCDD, 0xCD54, 0xB9EB, 0xA862, 0x9AF9, 0x8B70,
                                          0x8408, 0x9581, 0xA71A, 0xB693, 0xC22C, 0xD3A5, 0xE13E, 0xF0B7,
                                          0x0840, 0x19C9, 0x2B52, 0x3ADB, 0x4E64, 0x5FED, 0x6D76, 0x7CFF, 
                                          0x9489, 0x8500, 0xB79B, 0xA612, 0xD2AD, 0xC324, 0xF1BF, 0xE036,
                                          0x18C1, 0x0948, 0x3BD3, 0x2A5A, 0x5EE5, 0x4F6C, 0x7DF7, 0x6C7E, 
                                          0xA50A, 0xB483, 0x8618, 0x9791, 0xE32E, 0xF2A7, 0xC03C, 0xD1B5,
                                          0x2942, 0x38CB, 0x0A50, 0x1BD9, 0x6F66, 0x7EEF, 0x4C74, 0x5DFD,
                                          0xB58B, 0xA402, 0x9699, 0x8710, 0xF3AF, 0xE226, 0xD0BD, 0xC134,
                                          0x39C3, 0x284A, 0x1AD1, 0x0B58, 0x7FE7, 0x6E6E, 0x5CF5, 0x4D7C,
                                          0xC60C, 0xD785, 0xE51E, 0xF497, 0x8028, 0x91A1, 0xA33A, 0xB2B3, 
                                          0x4A44, 0x5BCD, 0x6956, 0x78DF, 0x0C60, 0x1DE9, 0x2F72, 0x3EFB,
                                          0xD68D, 0xC704, 0xF59F, 0xE416, 0x90A9, 0x8120, 0xB3BB, 0xA232, 
                                          0x5AC5, 0x4B4C, 0x79D7, 0x685E, 0x1CE1, 0x0D68, 0x3FF3, 0x2E7A,
                                          0xE70E, 0xF687, 0xC41C, 0xD595, 0xA12A, 0xB0A3, 0x8238, 0x93B1,
                                          0x6B46, 0x7ACF, 0x4854, 0x59DD, 0x2D62, 0x3CEB, 0x0E70, 0x1FF9, 
                                          0xF78F, 0xE606, 0xD49D, 0xC514, 0xB1AB, 0xA022, 0x92B9, 0x8330,
                                          0x7BC7, 0x6A4E, 0x58D5, 0x495C, 0x3DE3, 0x2C6A, 0x1EF1, 0x0F78};

        public SerialPort Port;
        /// <summary>
        /// data_length must not exceed data's length or 22. crc is filled in by Send_Packet and
        /// written back through ref.
        /// </summary>
        public struct PACKET_STRUCT {
            public byte command;
            public byte data_length;
            public byte[] data;
            public uint crc;
            /// <summary>
            /// Constructor for PACKET_STRUCT
            /// </summary>
            /// <param name="byteArray">A static byte array to be sent</param>
            /// <param name="c">The command to be sent</param>
            /// <param name="length">The length to be sent</param>
            public PACKET_STRUCT(byte[] byteArray, byte c, byte length)
            {
                command = c;
                data_length = length;
                data = byteArray;
                crc = 0;
            }
        }

        /// <summary>
        /// Standard CRC function
        /// </summary>
        public static  uint CalculateCRC(byte[] data, int offset, int length)
        {
            // length is the end index, not a count. With offset 0, as Send_Packet passes, it
            // equals the byte count. The register stays within 16 bits, so after the final
            // complement the upper 16 bits are all ones and only the low 16 are sent.
            uint nCRC = 0xffff;
            for (int i = offset; i < length; i++)
            {
                // The index is the low byte of register xor data, so the table must keep all 256
                // entries.
                uint temp = crcLookupTable[(nCRC ^ data[i]) & 0xff];
                nCRC >>= 8;  //shift the variable right by 8 bits
                nCRC = nCRC ^ temp;//B is equal to B xor (STT [A xor * (P ++)] value)
            }
            return ~nCRC;
        }
        /// <summary>
        /// Has the LCDPanel send a Packet with the data, length, and command specified in the packet.
        /// </summary>
        public void Send_Packet(ref PACKET_STRUCT packet)
        {
            //Copy in command and length
            byte[] arrayToSend = new byte[26];
            arrayToSend[0] = packet.command;
            arrayToSend[1] = packet.data_length;
            //Copy in Data
            if (packet.data_length > 0)
            {
                // The buffer holds command, length, up to 22 data bytes and 2 CRC bytes. A
                // data_length over 22 makes this copy throw ArgumentException.
                Array.Copy(packet.data, 0, arrayToSend, 2, packet.data_length);
            }
            //Copy in CRC
            packet.crc = CalculateCRC(arrayToSend, 0, packet.data_length + 2);
            //String of bytes...
            byte[] LilCRCArray = BitConverter.GetBytes((UInt16)packet.crc);
            //Copy in the two bytes...
            Array.Copy(LilCRCArray, 0, arrayToSend, packet.data_length + 2, 2);
            //Send the packet...
            Port.Open();
            // Sends command, length, data and the two CRC bytes, where the CRC covers command,
            // length and data. BitConverter puts the CRC low byte first on little-endian Windows.
            // Example: command 6 with no data goes out as 4 bytes: 6, 0 and the two CRC bytes. The
            // port is opened and closed around each packet, so Open throws if it is already open.
            Port.Write(arrayToSend, 0, packet.data_length + 4); //Must send over the entire packet, so command+length+data+crc
            Port.Close();
        }

        /// <summary>
        /// LCDPanel constructor
        /// </summary>
        /// <param name="sport">The PortName to which the LCDPanel belongs</param>
        public _DRADARIO2200_LCDControl(string sport)
        {
            // 115200 baud, 8 data bits, no parity, one stop bit, no handshake. The packet below is
            // sent at once, so the port must exist and be free when this runs.
            Port = new SerialPort(sport);
            Port.BaudRate = 115200;
            Port.Parity = Parity.None;
            Port.StopBits = StopBits.One;
            Port.DataBits = 8;
            Port.Handshake = Handshake.None;

            //LCDPanel must be put in character mode automatically.
            PACKET_STRUCT s = new PACKET_STRUCT();
            s.command = 6;
            s.data_length = 0; //just a command so not length at all
            s.data = null;
            Send_Packet(ref s);

        }
    }
}
