/*
 * Exercises the running program through its TCP command protocol, one command at a time, and
 * checks both the replies and the side effects: windows seen through xwininfo, the sound card
 * file, files in the build folder and the error log. Ok and Refused send a command and fail unless
 * the last reply is ACK or NACK respectively. Every test shares one process through the fixture,
 * so display, hotkey and audio state carries over between tests, and each test first sets the
 * state it relies on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace GALTETIX.Tests
{
    /// <summary>
    /// The command protocol over TCP, against one running program shared by these tests.
    /// </summary>
    public class ProtocolTests : IClassFixture<RunningProgram>
    {
        /// <summary>
        /// Created once for the class by xUnit and handed to each test through the constructor, so
        /// all tests talk to the same process and connection.
        /// </summary>
        private readonly RunningProgram program;

        public ProtocolTests(RunningProgram program)
        {
            this.program = program;
        }

        List<string> Ok(string command, params object[] parameters)
        {
            // Request returns every message up to and including the ACK, and index 0 is the first
            // of them: the data message for ENUMERATE or STATUS, or the ACK itself when a command
            // returns no data.
            return RunningProgram.Expect("ACK", program.Request(command, parameters))[0];
        }

        void Refused(string command, params object[] parameters)
        {
            RunningProgram.Expect("NACK", program.Request(command, parameters));
        }

        /// <summary>
        /// How many windows of that title are on screen.
        /// </summary>
        static int Shown(string title)
        {
            // Gives the program time to map or unmap its windows before xwininfo is read.
            Thread.Sleep(500);
            // A window counts only when its xwininfo output reports it as viewable, so an unmapped
            // window of the same title is ignored.
            return RunningProgram.Windows(title).Count(w => w.Contains("Map State: IsViewable"));
        }

        static int ShownPatterns()
        {
            return Shown("DRADARIO Pattern");
        }

        void ShowFirstDisplay()
        {
            // Leaves exactly one enabled display, showing generated colour bars; nothing changes
            // on screen until FORCE applies the updates.
            Ok("UPDATE", "1", "ENABLED", "TRUE");
            Ok("UPDATE", "2", "ENABLED", "FALSE");
            Ok("UPDATE", "1", "GENERATED", "COLORBARS");
            Ok("FORCE");
        }

        [Fact]
        public void PingIsAcknowledgedAndOtherCommandsAnsweredAsWritten()
        {
            Ok("PING");
            Refused("BOGUS");
            Refused("VERSION");
            Refused("PROJECT", "SHOW.BIN");
            // STATUS answers with a data message ahead of the ACK, holding the lock state.
            Assert.Equal(new[] { "STATUS", "LOCKAVAILABLE", "TRUE" }, Ok("STATUS"));
        }

        /// <summary>
        /// The tone lands in the sound card stand-in's file: 16-bit samples at 44.1 kHz.
        /// </summary>
        [Fact]
        public void AudioPlaysATestToneUntilDisabled()
        {
            // Removes the file so that it holds only what this test plays.
            File.Delete(RunningProgram.SoundFile);
            Ok("AUDIO", "FREQUENCY", 1000);
            Ok("AUDIO", "VOLUME", 50);
            Ok("AUDIO", "ENABLE");
            Thread.Sleep(2000);
            byte[] sound = File.ReadAllBytes(RunningProgram.SoundFile);
            // Reads the file as 16-bit samples in machine byte order, two bytes per sample.
            short[] samples = Enumerable.Range(0, sound.Length / 2).Select(i => BitConverter.ToInt16(sound, i * 2)).ToArray();
            // 8820 samples is 0.2 seconds at 44100 Hz.
            Assert.True(samples.Length > 8820);
            // Counts upward zero crossings, which occur once per cycle of the tone.
            int upward = Enumerable.Range(1, samples.Length - 1).Count(i => samples[i - 1] < 0 && samples[i] >= 0);
            // Crossings times 44100 over the sample count gives the frequency: for example, 2000
            // crossings in 88200 samples is 1000 Hz.
            Assert.InRange(upward * 44100.0 / samples.Length, 980, 1020);
            // At volume 50 the peak is expected near half of full scale, which is 32767 / 2, or
            // about 16384.
            Assert.InRange(samples.Max(), 16000, 16500);

            Ok("AUDIO", "DISABLE");
            long before = -1, now = 0;
            // Polls the file size once a second, up to ten times, and stops once two reads match.
            // The starting values -1 and 0 guarantee at least one pass.
            for (int i = 0; i < 10 && now != before; i++)
            {
                before = now;
                Thread.Sleep(1000);
                now = new FileInfo(RunningProgram.SoundFile).Length;
            }
            Assert.Equal(before, now);
            Refused("AUDIO", "VOLUME", "LOUD");
            Refused("AUDIO", "BOGUS");
        }

        [Fact]
        public void HotkeysHideShowAndToggleThePatterns()
        {
            ShowFirstDisplay();
            Assert.Equal(1, ShownPatterns());
            Assert.NotEqual(0, Shown("DRADARIO Details"));
            // Each Shown call sleeps 500 ms, so this waits up to about ten seconds for the details
            // window to close on its own.
            for (int i = 0; i < 20 && Shown("DRADARIO Details") > 0; i++) { }
            Assert.Equal(0, Shown("DRADARIO Details"));
            Ok("HOTKEY", "HIDE");
            Assert.Equal(0, ShownPatterns());
            Ok("HOTKEY", "SHOW");
            // SHOW brings up two pattern windows, even though display 2 was disabled in
            // ShowFirstDisplay.
            Assert.Equal(2, ShownPatterns());
            Ok("HOTKEY", "EXIT");
            Assert.Equal(0, ShownPatterns());
            Ok("HOTKEY", "TOGGLEPATTERN");
            Assert.Equal(0, ShownPatterns());
            // The first TOGGLEPATTERN after EXIT leaves nothing shown, and the second shows one
            // pattern.
            Ok("HOTKEY", "TOGGLEPATTERN");
            Assert.Equal(1, ShownPatterns());
            Ok("HOTKEY", "TOGGLEINFO");
            Ok("HOTKEY", "DISABLEINFO");
            // Sending DISABLEINFO a second time is still acknowledged.
            Ok("HOTKEY", "DISABLEINFO");
            Refused("HOTKEY", "BOGUS");

            Ok("HOTKEY", "INITIALIZE");
            Assert.Equal(0, ShownPatterns());
            // Field 2 of the DISPLAYS reply is display 1's enabled flag. Field 1 identifies
            // display 1, and field 0 is the header.
            Assert.Equal("FALSE", Ok("ENUMERATE", "DISPLAYS")[2]);
        }

        [Fact]
        public void InitializeFindsTheDisplaysAgain()
        {
            Ok("UPDATE", "1", "ENABLED", "TRUE");
            Assert.Equal("TRUE", Ok("ENUMERATE", "DISPLAYS")[2]);
            Ok("INITIALIZE");
            var displays = Ok("ENUMERATE", "DISPLAYS");
            Assert.Equal("FALSE", displays[2]);
            // Display 2 appears as its own field, starting with its number, and is found again
            // after INITIALIZE.
            Assert.Equal("2: MTX VIEW 22", displays.First(v => v.StartsWith("2: ")).Trim());
        }

        [Fact]
        public void EnumerateListsEachCategory()
        {
            var displays = Ok("ENUMERATE", "DISPLAYS");

            var generated = Ok("ENUMERATE", "FILES", "GENERATED");
            Assert.Equal(26, generated.Count);
            Assert.Contains("GENERATED\\COLORBARS", generated);
            // The generated files also appear, in the same order, in the ALL listing.
            Assert.Equal(generated.Skip(1), Ok("ENUMERATE", "FILES", "ALL").Skip(1).Where(f => f.StartsWith("GENERATED")));
            Assert.Equal(new[] { "FILES" }, Ok("ENUMERATE", "FILES", "VIDEOS"));

            string edid = Ok("ENUMERATE", "EDID", displays[1])[1];
            byte[] registry = RunningProgram.RegistryEdid("mtx2401");
            // BitConverter.ToString renders the bytes as hyphen-separated hex pairs, which is the
            // form the EDID reply is compared in.
            Assert.Equal(BitConverter.ToString(registry), edid);

            Assert.Equal(new[] { "UPDATES" }, Ok("ENUMERATE", "UPDATES"));
            Refused("ENUMERATE", "BOGUS");
        }

        /// <summary>
        /// SYNCHRONIZE: the program answers SYNCHRONIZE when it wants the file's bytes.
        /// </summary>
        string Synchronize(string file, string content, string rule)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(content);
            // The header announces the target path, the byte count and the rule. The program
            // replies SYNCHRONIZE only when it wants the content.
            program.Send(Meltenex.DRADARIO_S.TCP.STATICS.createDRADARIOMessage("SYNCHRONIZE", new List<object> { file, bytes.Length, rule }));
            List<string> reply = program.Await();
            // Any other reply, such as ACK under NEVER or NACK for a refused path, ends the
            // exchange without sending the content.
            if (reply[0] != "SYNCHRONIZE") return reply[0];
            // The content follows as raw bytes, without message framing.
            program.Send(bytes.ToList());
            return program.Await()[0];
        }

        [Fact]
        public void SynchronizeReceivesOrKeepsAFileByItsRule()
        {
            string landed = Path.Combine(RunningProgram.Folder, "BITMAPS_C", "SYNC.TXT");
            try
            {
                Assert.Equal("ACK", Synchronize("BITMAPS_C\\SYNC.TXT", "first", "ALWAYS"));
                Assert.Equal("first", File.ReadAllText(landed));
                Assert.Equal("ACK", Synchronize("BITMAPS_C\\SYNC.TXT", "other", "NEVER"));
                Assert.Equal("first", File.ReadAllText(landed));
                // "equal" has five bytes, like "first", so SIZE keeps the existing file. "longer",
                // at six bytes, replaces it on the next step.
                Assert.Equal("ACK", Synchronize("BITMAPS_C\\SYNC.TXT", "equal", "SIZE"));
                Assert.Equal("first", File.ReadAllText(landed));
                Assert.Equal("ACK", Synchronize("BITMAPS_C\\SYNC.TXT", "longer", "SIZE"));
                Assert.Equal("longer", File.ReadAllText(landed));
                Assert.Equal("ACK", Synchronize("BITMAPS_C\\SYNC.TXT", "again", "ALWAYS"));
                Assert.Equal("again", File.ReadAllText(landed));

                // A path that climbs out of the build folder is refused, and no file appears above
                // the folder.
                Assert.Equal("NACK", Synchronize("..\\OUTSIDE.TXT", "x", "ALWAYS"));
                Assert.False(File.Exists(Path.Combine(RunningProgram.Folder, "..", "OUTSIDE.TXT")));
            }
            finally
            {
                File.Delete(landed);
            }
        }

        [Fact]
        public void UpdateThenForceAppliesEachSetting()
        {
            // Copies the logo so that the BITMAP setting names a file that exists.
            File.WriteAllBytes(Path.Combine(RunningProgram.Folder, "BITMAPS", "UPDATE.BMP"), File.ReadAllBytes(Path.Combine(RunningProgram.Folder, "Meltenex Logo Final.bmp")));
            try
            {
                Ok("UPDATE", "1", "ENABLED", "TRUE");
                Ok("UPDATE", "2", "ENABLED", "TRUE");
                Ok("UPDATE", "1", "EDID", 1280, 1024, 60, 32);
                Ok("UPDATE", "1", "BITMAP", "BITMAPS\\UPDATE.BMP", "FALSE");
                Ok("UPDATE", "2", "DEFINED", 1280, 1024, 60, 32, "PROGRESSIVE", "CVT");
                Ok("UPDATE", "2", "INDEX", 0);
                Ok("UPDATE", "2", "VIDEO", "VIDEOS\\CLIP.AVI");
                Refused("UPDATE", "1", "BOGUS");
                Ok("FORCE");

                var displays = Ok("ENUMERATE", "DISPLAYS");
                // Display 2's fields follow the field that starts with its number.
                int second = displays.FindIndex(v => v.StartsWith("2: "));
                // Display 1's fields in order: enabled, two mode fields, width, height, rate,
                // depth, source kind, path and flag.
                Assert.Equal(new[] { "TRUE", "WINDOWS", "WINDOWS", "1280", "1024", "60", "32", "BITMAP", "BITMAPS\\UPDATE.BMP", "FALSE" }, displays.Skip(2).Take(10));
                // Display 2 reads back 640x480 and AUTO, with the video source.
                Assert.Equal(new[] { "TRUE", "NVIDIA", "NVIDIA", "640", "480", "60", "32", "PROGRESSIVE", "AUTO", "VIDEO", "VIDEOS\\CLIP.AVI" }, displays.Skip(second + 1).Take(11));
                // A bitmap that cannot be decoded is logged.
                File.WriteAllText(Path.Combine(RunningProgram.Folder, "BITMAPS", "BROKEN.BMP"), "not a bitmap");
                Ok("UPDATE", "1", "BITMAP", "BITMAPS\\BROKEN.BMP", "FALSE");
                Ok("FORCE");
                // The update is still acknowledged, but the decoding failure is logged with the
                // full path.
                Assert.Contains("Error loading bitmap " + Path.Combine(RunningProgram.Folder, "BITMAPS", "BROKEN.BMP"), File.ReadAllText(Path.Combine(RunningProgram.Folder, "_DEBUG", "ERROR.VPLOG")));
                Ok("UPDATE", "1", "GENERATED", "DETAILS");
                Ok("FORCE");
                // Field 9 is display 1's source kind, the position that read BITMAP above.
                Assert.Equal("GENERATED", Ok("ENUMERATE", "DISPLAYS")[9]);
            }
            finally
            {
                File.Delete(Path.Combine(RunningProgram.Folder, "BITMAPS", "UPDATE.BMP"));
                File.Delete(Path.Combine(RunningProgram.Folder, "BITMAPS", "BROKEN.BMP"));
            }
        }

        [Fact]
        public void SystemImportsWipesAndRefusesAnUnknownPackage()
        {
            string custom = Path.Combine(RunningProgram.Folder, "VIDEOS_C", "OLD.AVI");
            File.WriteAllText(custom, "x");
            // IMPORT followed by DELETE removes a file placed in the custom videos folder.
            Ok("SYSTEM", "IMPORT");
            Ok("SYSTEM", "DELETE");
            Assert.False(File.Exists(custom));
            Refused("SYSTEM", "UPDATE", "FW_9.BIN");
            // The refusal is also written to the error log, naming the package.
            Assert.Contains("No update packages were found connected to the system (FW_9.BIN)", File.ReadAllText(Path.Combine(RunningProgram.Folder, "_DEBUG", "ERROR.VPLOG")));
            Refused("SYSTEM", "BOGUS");
        }
    }
}
