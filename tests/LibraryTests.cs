/*
 * Checks the libraries the program builds on without starting it. It covers EDID parsing of a base
 * block and a CEA extension from data/edid_mtx24.bin beside the test assembly, and the board's own
 * generated extension. It also covers CVT timing, the front-panel packet CRC and key names, the
 * message format, and the TCP communicator. The tests share nothing but the EDID file, which each
 * one reads fresh.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ElbeLix;
using STATICS = Meltenex.DRADARIO_S.TCP.STATICS;
using Meltenex.GenericTCP;
using Meltenex.VESACVT;
using Xunit;

namespace GALTETIX.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Reads the file anew on each call, so a test can change its copy without affecting the
        /// next read.
        /// </summary>
        static byte[] Edid() { return File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(typeof(LibraryTests).Assembly.Location), "data", "edid_mtx24.bin")); }

        [Fact]
        public void VesaEdidParsesTheBaseBlock()
        {
            var edid = new VESA_FullEDID();
            edid.setRawEDID(Edid());

            Assert.True(edid.edidValid);
            Assert.True(edid.checksumValid);
            Assert.Equal("MTX", edid.manufacturer);
            Assert.Equal(0x2401, edid.productCode);
            Assert.Equal(2015, edid.yearNumber);
            // One extension block follows the 128-byte base block; it is the CEA block that the
            // next test reads from offset 128.
            Assert.Equal(1, edid.numExtensions);
            Assert.Equal(VESA_FullEDID.EstablishedTimings._720x400_70 | VESA_FullEDID.EstablishedTimings._640x480_60
                | VESA_FullEDID.EstablishedTimings._800x600_60 | VESA_FullEDID.EstablishedTimings._1024x768_60, edid.establishedTimings);
            Assert.Equal(new[] { "1280x1024@60", "1680x1050@60", "1920x1080@60" },
                edid.getStandardTimingCopy().Select(t => t.hResolution + "x" + t._vRes + "@" + t.vFreq));
            var descriptors = edid.getDetailedTimingListCopy();
            var timing = descriptors[0];
            // The first detailed timing spans 1920 + 280 = 2200 pixels by 1080 + 45 = 1125 lines.
            Assert.Equal(new[] { 14850, 1920, 280, 1080, 45 }, new[] { timing.pixelClock, timing.hActive, timing.hBlanking, timing.vActive, timing.vBlanking });
            Assert.Contains(descriptors, d => d.descriptorType == VESA_FullEDID.DetailedDescriptor.DescriptorType.MONITOR_NAME && d.text.Trim() == "MTX VIEW 24");

            // Feature byte of the first timing with stereo bits 6-5-0 = 0-1-0: field sequential, right image on sync.
            byte[] stereo = Edid();
            // The first detailed descriptor starts at byte 54, and its feature byte is the
            // eighteenth, 54 + 17 = 71; OR-ing 0x20 sets bit 5 alone.
            stereo[71] |= 0x20;
            // The same object is fed again, and the assert shows that the new bytes replace the
            // earlier parse.
            edid.setRawEDID(stereo);
            Assert.True(edid.getDetailedTimingListCopy()[0].features.HasFlag(VESA_FullEDID.DetailedDescriptor.Features.SM_Field_Sequential_Sync_Right));
        }

        [Fact]
        public void CeaEdidGivesVicCodesAndTheirTimings()
        {
            var cea = new CEA_FullEDID();
            cea.setRawEDID(Edid().Skip(128).ToArray());
            // Set twice on purpose: the single detailed timing and four codes asserted below show
            // that a second call replaces, rather than adds to, the first parse.
            cea.setRawEDID(Edid().Skip(128).ToArray());

            Assert.True(cea.edidValid);
            Assert.True(cea.checksumValid);
            Assert.Equal(new[] { 16, 4, 3, 2 }, cea.getVICCodesCopy());
            Assert.Single(cea.getDetailedTimingListCopy());
            Assert.Equal(1280, cea.getDetailedTimingListCopy()[0].hActive);
            // vicID returns width, height, horizontal blanking, vertical blanking and rate, then a
            // last flag; code 16 gives 1920x1080 at 60 with the flag 0.
            Assert.Equal(new[] { 1920, 1080, 280, 45, 60, 0 }, elbelix_loader.vicID(16));
            Assert.Equal(new[] { 1440, 480, 276, 22, 60, 1 }, elbelix_loader.vicID(6));
            // With false, code 6 halves its width and horizontal blanking, from 1440 to 720 and
            // from 276 to 138, and leaves the rest unchanged.
            Assert.Equal(new[] { 720, 480, 138, 22, 60, 1 }, elbelix_loader.vicID(6, false));
            // A code outside those shown still returns an array, with 25 in the rate slot.
            Assert.Equal(25, elbelix_loader.vicID(99)[4]);

            // Offset 0: neither data blocks nor timings.
            var empty = new byte[128];
            // 0x02 + 0x03 + 0xFB = 0x100, so the 128 bytes sum to 0 modulo 256 and the checksum
            // holds, while byte 2 stays 0.
            empty[0] = 0x02; empty[1] = 0x03; empty[127] = 0xFB;
            cea.setRawEDID(empty);
            Assert.Empty(cea.getVICCodesCopy());
            Assert.Empty(cea.getDetailedTimingListCopy());

            // The board's own second block, read back as a sink reads it.
            cea.setRawEDID(elbelix_loader.create_second_block(1920, 1080, 280, 45, 60));
            Assert.Equal(new[] { 5, 4, 3, 2, 7, 6 }, cea.getVICCodesCopy());
            var made = cea.getDetailedTimingListCopy()[0];
            Assert.Equal(new[] { 1920, 1080, 280, 45 }, new[] { made.hActive, made.vActive, made.hBlanking, made.vBlanking });
            // The rate is compared at zero decimal places, so any value that rounds to 60 passes.
            Assert.Equal(60, made.vFreq, 0);
        }

        [Fact]
        public void CvtTimingFollowsTheVesaFormula()
        {
            var cvt = VESACVT.calculateTiming(1920, 1080, 60, false, false);
            Assert.Equal(2576, cvt.hTotal);
            Assert.Equal(1120, cvt.vTotal);

            // Reduced blanking narrows the horizontal total to 2080; 2080 × 1111 × 60 =
            // 138,652,800 Hz, the 138.65 MHz checked to two decimal places.
            var reduced = VESACVT.calculateTiming(1920, 1080, 60, false, true);
            Assert.Equal(2080, reduced.hTotal);
            Assert.Equal(1111, reduced.vTotal);
            Assert.Equal(138.65, reduced.pixelClock, 2);
        }

        [Fact]
        public void LcdPacketCrcIsTheX25Crc()
        {
            byte[] check = System.Text.Encoding.ASCII.GetBytes("123456789");
            // Only the low 16 bits of the returned value are compared.
            Assert.Equal(0x906Eu, TestFrontPanel._DRADARIO2200_LCDControl.CalculateCRC(check, 0, 9) & 0xFFFF);
            // The same digits after a leading zero, read from index 1 with 10 as the second bound,
            // must give the same value, so the start offset is honoured and the second bound marks
            // the end.
            Assert.Equal(0x906Eu, TestFrontPanel._DRADARIO2200_LCDControl.CalculateCRC(new byte[] { 0, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39 }, 1, 10) & 0xFFFF);
        }

        [Fact]
        public void PanelKeyMasksNameOneKeyEach()
        {
            // Each single-bit mask names one key; 0b0 sets three bits, 0x080, 0x020 and 0x010, and
            // is still reported as OK.
            Assert.Equal(new[] { "NOTHING", "UP", "DOWN", "LEFT", "RIGHT", "OK", "PLUS", "MINUS", "F1", "F2", "F3", "F4", "F5", "OK" },
                new[] { "000", "001", "002", "004", "008", "010", "020", "040", "080", "100", "200", "400", "800", "0b0" }.Select(LCDCONTROL.getStringFromLCDHex));
        }

        [Fact]
        public void MessagesAreBuiltAndParsed()
        {
            var bytes = STATICS.createDRADARIOMessage("update", new List<object> { "display1", 60, "generated" });
            // The command and text arguments are upper-cased, numbers are written as text, fields
            // are joined by '|' and the message ends with one NUL byte.
            Assert.Equal("UPDATE|DISPLAY1|60|GENERATED\0", new string(bytes.Select(b => (char)b).ToArray()));
            Assert.Equal(new[] { "UPDATE", "DISPLAY1", "60", "GENERATED" }, STATICS.parseDRADARIOMessage(bytes));
            // Parsing stops at the first NUL, so of two messages in one string only the first
            // comes back, upper-cased.
            Assert.Equal(new[] { "PING" }, STATICS.parseDRADARIOMessage("ping\0ENUMERATE|DISPLAYS\0"));
            // With no arguments, no separator is written.
            Assert.Equal("PING\0", new string(STATICS.createDRADARIOMessage("ping", new List<object>()).Select(b => (char)b).ToArray()));
        }

        [Fact]
        public void TcpCommunicatorCarriesAMessageEachWayOverLoopback()
        {
            var client = new TCPCommunicator(TCPCommunicator.CLIENT);
            // Nothing listens yet; a listener is no client.
            Assert.Equal(-1, client.client_awaitConnection("localhost"));
            var listen = new TCPCommunicator(TCPCommunicator.LISTEN);
            try
            {
                Assert.Equal(-1, listen.client_awaitConnection("localhost"));
                client.client_awaitConnection("localhost");
                // Polls up to 100 times, 50 ms apart (about five seconds), until the listener
                // reports 2; the asserts then confirm the connection.
                for (int i = 0; i < 100 && listen.listen_awaitConnection() != 2; i++) Thread.Sleep(50);
                Assert.True(listen.connectionMade);
                Assert.True(client.localConnection);

                // Two messages in one write: each is taken in turn.
                client.client_writeToStream(STATICS.createDRADARIOMessage("PING", new List<object>()).Concat(STATICS.createDRADARIOMessage("ENUMERATE", new List<object> { "DISPLAYS" })).ToList());
                List<string> received;
                // Of the two messages written together, receive returns only the first; the second
                // stays buffered on the listener for the read after the client closes.
                Assert.True(STATICS.receiveDRADARIOMessage(listen, out received));
                Assert.Equal(new[] { "PING" }, received);

                listen.listen_writeToStream(STATICS.createDRADARIOMessage("ACK", new List<object>()));
                var reply = new List<byte>();
                int n = 0;
                client.client_readFromStream(reply, ref n);
                Assert.Equal(new[] { "ACK" }, STATICS.parseDRADARIOMessage(reply));

                // A lone zero byte is sent so that dataAvailable can be polled for exactly one
                // pending byte.
                listen.listen_writeToStream(new List<byte> { 0 });
                for (int i = 0; i < 100 && client.client_dataAvailable() != 1; i++) Thread.Sleep(20);
                Assert.Equal(1, client.client_dataAvailable());

                client.client_closeConnection();
                // The buffered second message is still delivered after the client has closed its
                // side.
                Assert.True(STATICS.receiveDRADARIOMessage(listen, out received));
                Assert.Equal(new[] { "ENUMERATE", "DISPLAYS" }, received);
            }
            finally
            {
                // Runs even after the close above on the normal path, so both ends are closed when
                // an assert fails as well.
                client.client_closeConnection();
                listen.listen_closeConnection();
            }
        }
    }
}
