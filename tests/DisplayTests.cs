/*
 * Starts the program against a simulated machine description through RunningProgram and checks
 * display discovery, timing forcing and pattern stepping. It reads the program's replies and the
 * state file that the simulation writes. Two tests write a changed copy of machine.txt and run
 * against that copy. In finally they delete both the copy and its state file, so later runs start
 * from the stock description. The last test builds a display object directly and steps through its
 * generated patterns.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using GALTETIX.STRUCTS;
using Xunit;

namespace GALTETIX.Tests
{
    /// <summary>
    /// The displays of the simulated machine, found and driven through the display stand-in.
    /// </summary>
    public class DisplayTests
    {
        [Fact]
        public void InitializationFindsBothDisplaysWithTheirEdidNamesAndTimings()
        {
            using (var program = new RunningProgram())
            {
                // Element 0 of the reply's first list is the reply word, so the first display's
                // name sits at index 1; display 2 is found by its prefix because each entry spans
                // several fields.
                var displays = RunningProgram.Expect("ACK", program.Request("ENUMERATE", "DISPLAYS"))[0];
                Assert.Equal("1: MTX VIEW 24", displays[1].Trim());
                Assert.Equal("2: MTX VIEW 22", displays.First(v => v.StartsWith("2: ")).Trim());

                var supported = RunningProgram.Expect("ACK", program.Request("ENUMERATE", "SUPPORTED", "1"))[0];
                // After the reply word, each supported timing takes six fields, and the second to
                // fifth are width, height, rate and depth; 43 fields give (43 - 1) / 6 = 7
                // timings.
                var timings = Enumerable.Range(0, (supported.Count - 1) / 6).Select(i => string.Join(" ", supported.Skip(2 + i * 6).Take(4))).ToList();
                Assert.Equal(new[] { "720 400 70 32", "640 480 60 32", "800 600 60 32", "1024 768 60 32", "1280 1024 60 32", "1680 1050 60 32", "1920 1080 60 32" }, timings);
                // Joining with '|' lets one substring check find four adjacent fields in display
                // 2's list.
                Assert.Contains("1152|864|60|32", string.Join("|", RunningProgram.Expect("ACK", program.Request("ENUMERATE", "SUPPORTED", "2"))[0]));
            }

            // A monitor with no EDID in the registry is passed over; the display after it is still found.
            string machine = Path.Combine(RunningProgram.Folder, "machine_noedid.txt");
            // Copies machine.txt and inserts a third adapter, plus a monitor with no EDID, ahead
            // of DISPLAY2's adapter line, so the EDID-less display lies between the two that have
            // one.
            File.WriteAllLines(machine, File.ReadAllLines(Path.Combine(RunningProgram.Folder, "machine.txt")).SelectMany(l => l.StartsWith(@"adapter \\.\DISPLAY2")
                ? new[] { @"adapter \\.\DISPLAY3 Simulated Display Adapter C", @"monitor \\.\DISPLAY3 VRT0001 5&1a2b3c4d&0&UID4355", l } : new[] { l }));
            try
            {
                using (var program = new RunningProgram("machine_noedid.txt"))
                    Assert.Contains("2: MTX VIEW 22", RunningProgram.Expect("ACK", program.Request("ENUMERATE", "DISPLAYS"))[0].Select(v => v.Trim()));
            }
            finally
            {
                File.Delete(machine);
                // The simulation writes a state file for each machine description, and removing it
                // keeps this run's modes out of other tests.
                File.Delete(RunningProgram.StateFile("machine_noedid.txt"));
            }
        }

        [Fact]
        public void ForcingAListedTimingMakesItCurrentAndARefusedOneIsABadMode()
        {
            string machine = Path.Combine(RunningProgram.Folder, "machine_refusing.txt");
            // Dropping DISPLAY2's 1024x768 mode line makes the simulated second display refuse
            // that timing, while the program still accepts it as an EDID timing for that display.
            File.WriteAllLines(machine, File.ReadAllLines(Path.Combine(RunningProgram.Folder, "machine.txt"))
                .Where(l => l != @"mode \\.\DISPLAY2 1024 768 60 32"));
            try
            {
                using (var program = new RunningProgram("machine_refusing.txt"))
                {
                    foreach (string display in new[] { "1", "2" })
                    {
                        RunningProgram.Expect("ACK", program.Request("UPDATE", display, "ENABLED", "TRUE"));
                        RunningProgram.Expect("ACK", program.Request("UPDATE", display, "EDID", 1024, 768, 60, 32));
                    }
                    // With display 2 disabled, FORCE sets only display 1, so it succeeds.
                    RunningProgram.Expect("ACK", program.Request("UPDATE", "2", "ENABLED", "FALSE"));
                    RunningProgram.Expect("ACK", program.Request("FORCE"));
                    Assert.Contains(@"current \\.\DISPLAY1 1024 768 60 32", File.ReadAllLines(RunningProgram.StateFile("machine_refusing.txt")));

                    RunningProgram.Expect("ACK", program.Request("UPDATE", "2", "ENABLED", "TRUE"));
                    // Re-enabling display 2 makes FORCE try the refused mode, which gives NACK,
                    // and display 2 stays at 1680x1050.
                    RunningProgram.Expect("NACK", program.Request("FORCE"));
                    Assert.Contains(@"current \\.\DISPLAY2 1680 1050 60 32", File.ReadAllLines(RunningProgram.StateFile("machine_refusing.txt")));
                }
            }
            finally
            {
                File.Delete(machine);
                File.Delete(RunningProgram.StateFile("machine_refusing.txt"));
            }
        }

        [Fact]
        public void SteppingGeneratedPatternsWrapsAtBothEnds()
        {
            string folder = Environment.CurrentDirectory;
            // Switched to the program's folder for the display code and restored in finally, so
            // other tests keep their working directory.
            Environment.CurrentDirectory = RunningProgram.Folder;
            try
            {
                // Creates the control form without running its constructor and stores it in the
                // static field, so display code reaching ControlForm.theControlForm finds an
                // instance.
                ControlForm.theControlForm = (ControlForm)FormatterServices.GetUninitializedObject(typeof(ControlForm));
                var display = new DISPLAYINFO();
                display.patternStructure_current = new PATTERNSTRUCTURE_GENERATED("GENERATED\\DETAILS");

                // Stepping back from DETAILS wraps to YELLOW_GRADIENT, and stepping forward from
                // there returns to DETAILS, so DETAILS is first in the order and YELLOW_GRADIENT
                // last.
                display.displayForm.iterateGenMode(false);
                Assert.Equal("GENERATED\\YELLOW_GRADIENT", display.displayForm.resourceFile);
                display.displayForm.iterateGenMode(true);
                Assert.Equal("GENERATED\\DETAILS", display.displayForm.resourceFile);
                display.displayForm.iterateGenMode(true);
                // Stepping also updates the display's current pattern structure, not only the
                // form's file name.
                Assert.Equal("GENERATED\\GRAYSCALE", display.patternStructure_current.FILENAME);
                // Its finalizer would close the form from the finalizer thread, through a message
                // loop this test does not run.
                display.displayForm.Dispose();
                GC.SuppressFinalize(display);
            }
            finally
            {
                Environment.CurrentDirectory = folder;
            }
        }
    }
}
