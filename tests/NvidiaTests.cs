/*
 * Runs the program against the simulated machine and checks its second display, whose adapter is
 * of the NVIDIA kind. That display must be listed, must report the registry's EDID, and must be
 * forced through the helper process, while display 1 goes through the Windows path. PatternWidthAt
 * reads the window list to confirm that the pattern window took the forced width. The second test
 * moves the helper executable aside to check that the program still serves the displays and logs
 * the failure. It moves the helper back in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace GALTETIX.Tests
{
    /// <summary>
    /// The simulated machine's second adapter names NVIDIA: its display is driven through the
    /// display-force helper over the two named pipes.
    /// </summary>
    public class NvidiaTests
    {
        /// <summary>
        /// The width of the shown pattern window whose left edge is at x.
        /// </summary>
        static int PatternWidthAt(int x)
        {
            // Waits a second so the pattern window has been resized to the new mode before the
            // window list is read.
            Thread.Sleep(1000);
            foreach (string[] info in RunningProgram.Windows("DRADARIO Pattern"))
            {
                // Matches a viewable window whose upper-left X is exactly x, with two spaces after
                // the colon as the listing prints it; the width follows "Width: ", seven
                // characters in.
                if (info.Contains("Map State: IsViewable") && info.Contains("Absolute upper-left X:  " + x))
                    return int.Parse(info.First(l => l.StartsWith("Width: ")).Substring(7));
            }
            // 0 when no viewable pattern window starts at x, which fails the caller's range check.
            return 0;
        }

        [Fact]
        public void TheNvidiaDisplayIsEnumeratedAndForcedThroughTheHelper()
        {
            using (var program = new RunningProgram())
            {
                var displays = RunningProgram.Expect("ACK", program.Request("ENUMERATE", "DISPLAYS"))[0];
                // Display 2 is located by its prefix because each entry covers several fields.
                int second = displays.FindIndex(v => v.StartsWith("2: "));
                Assert.Equal("2: MTX VIEW 22", displays[second].Trim());
                // The two fields after the name are the enabled flag and the kind, here FALSE and
                // NVIDIA.
                Assert.Equal(new[] { "FALSE", "NVIDIA" }, displays.Skip(second + 1).Take(2));
                Assert.Contains("1280|720|60|32", string.Join("|", RunningProgram.Expect("ACK", program.Request("ENUMERATE", "SUPPORTED", "2"))[0]));

                string edid = RunningProgram.Expect("ACK", program.Request("ENUMERATE", "EDID", displays[second]))[0][1];
                byte[] registry = RunningProgram.RegistryEdid("mtx2201");
                // 256 bytes are the base block plus one 128-byte extension.
                Assert.Equal(256, registry.Length);
                // BitConverter.ToString gives upper-case hex pairs joined by dashes, the form in
                // which the program returns the EDID.
                Assert.Equal(BitConverter.ToString(registry), edid);

                // Display 1 is forced through the Windows path, then display 2 through the helper:
                // each keeps its own mode.
                RunningProgram.Expect("ACK", program.Request("UPDATE", "1", "ENABLED", "TRUE"));
                RunningProgram.Expect("ACK", program.Request("UPDATE", "1", "EDID", 1280, 1024, 60, 32));
                RunningProgram.Expect("ACK", program.Request("UPDATE", "2", "ENABLED", "TRUE"));
                // DEFINED gives the mode itself, with scan type and timing method (here CVT),
                // instead of choosing an EDID timing.
                RunningProgram.Expect("ACK", program.Request("UPDATE", "2", "DEFINED", 1280, 720, 60, 32, "PROGRESSIVE", "CVT"));
                RunningProgram.Expect("ACK", program.Request("FORCE"));
                Assert.Contains(@"current \\.\DISPLAY1 1280 1024 60 32", File.ReadAllLines(RunningProgram.StateFile(null)));
                Assert.Contains(@"current \\.\DISPLAY2 1280 720 60 32", File.ReadAllLines(RunningProgram.StateFile(null)));
                // Mono's X window for a form is a few pixels narrower than the form.
                Assert.InRange(PatternWidthAt(0), 1270, 1280);
                // Display 1 is disabled before the next force; its mode stays at 1280x1024, as the
                // check after that force shows.
                RunningProgram.Expect("ACK", program.Request("UPDATE", "1", "ENABLED", "FALSE"));

                RunningProgram.Expect("ACK", program.Request("UPDATE", "2", "DEFINED", 1280, 1024, 60, 32, "PROGRESSIVE", "CVT"));
                RunningProgram.Expect("ACK", program.Request("FORCE"));
                Assert.Contains(@"current \\.\DISPLAY2 1280 1024 60 32", File.ReadAllLines(RunningProgram.StateFile(null)));
                Assert.Contains(@"current \\.\DISPLAY1 1280 1024 60 32", File.ReadAllLines(RunningProgram.StateFile(null)));

                // CUSTOM passes the timing values directly, and the forced mode is checked by its
                // resolution, rate and depth.
                RunningProgram.Expect("ACK", program.Request("UPDATE", "2", "DEFINED", 1024, 768, 60, 32, "PROGRESSIVE", "CUSTOM",
                    1024, 0, 24, 136, 1344, 1, 768, 0, 3, 6, 806, 1, 65, 60000));
                RunningProgram.Expect("ACK", program.Request("FORCE"));
                Assert.Contains(@"current \\.\DISPLAY2 1024 768 60 32", File.ReadAllLines(RunningProgram.StateFile(null)));

                RunningProgram.Expect("ACK", program.Request("UPDATE", "2", "DEFINED", 1366, 768, 60, 32, "PROGRESSIVE", "CVT"));
                // A resolution the simulated display does not list is refused, and the reply names
                // the mode upper-cased as 1366X768@60.
                Assert.Equal(new[] { "NACK", "MODE NOT SUPPORTED: 1366X768@60" }, RunningProgram.Expect("NACK", program.Request("FORCE"))[0]);
            }
        }

        /// <summary>
        /// Without its display-force helper the program gives up on it after its attempts, logs
        /// that, and still serves the displays.
        /// </summary>
        [Fact]
        public void WithoutTheHelperTheProgramStillStarts()
        {
            string helper = Path.Combine(RunningProgram.Folder, "_PROCS", "PipeMode.exe");
            // With the helper renamed, the program cannot start it and uses up its attempts.
            File.Move(helper, helper + ".away");
            try
            {
                using (var program = new RunningProgram())
                    Assert.Equal("1: MTX VIEW 24", RunningProgram.Expect("ACK", program.Request("ENUMERATE", "DISPLAYS"))[0][1].Trim());
                // The failure is read from the error log under _DEBUG once the program has
                // stopped.
                Assert.Contains("Error starting the display-force helper", File.ReadAllText(Path.Combine(RunningProgram.Folder, "_DEBUG", "ERROR.VPLOG")));
            }
            finally
            {
                // Restores the helper even when an assert fails, because the other test starts it.
                File.Move(helper + ".away", helper);
            }
        }
    }
}
