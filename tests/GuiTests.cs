/*
 * Drives the desktop GUI's forms in this process against a running program and reads their private
 * fields by reflection to check what they loaded. Each test calls ConnectedGui first, which
 * connects the GUI and pumps the form message queue while the GUI works. One test applies a timing
 * and a pattern through the GUI, then checks the simulated machine's state and the program's
 * display list. The other imports a bitmap and a video, then checks where the files land and that
 * their sizes match.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GALTETIX_GUI;
using GALTETIX_GUI._FORMS;
using Xunit;

namespace GALTETIX.Tests
{
    /// <summary>
    /// The local GUI's own code against the running program.
    /// </summary>
    public class GuiTests
    {
        /// <summary>
        /// Covers public and private instance fields, because the GUI's controls and lists are not
        /// exposed.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// GetField returns null for an unknown name, so a renamed field fails here with a
        /// NullReferenceException rather than with an assertion.
        /// </summary>
        static T Field<T>(object o, string name) { return (T)o.GetType().GetField(name, Any).GetValue(o); }

        /// <summary>
        /// makeLocal until the program answers (it refuses connections while it starts).
        /// </summary>
        static frm_VPGGUI ConnectedGui()
        {
            var gui = new frm_VPGGUI(false);
            gui.Show();
            var status = Field<Label>(gui, "label_status");
            // Retries for up to 60 seconds: each round pumps messages while the status reads
            // Working..., then waits 300 ms before the next makeLocal if the round ended
            // unconnected.
            DateTime giveUp = DateTime.Now.AddSeconds(60);
            while (status.Text != "Connected." && DateTime.Now < giveUp)
            {
                gui.makeLocal();
                while (status.Text == "Working...") { Application.DoEvents(); Thread.Sleep(50); }
                if (status.Text != "Connected.") Thread.Sleep(300);
            }
            Assert.Equal("Connected.", status.Text);
            return gui;
        }

        [Fact]
        public void GuiLoadsTheDisplaysAndAppliesATimingAndPattern()
        {
            // RunningProgram is told not to connect, so the GUI makes its own connection in
            // ConnectedGui.
            using (new RunningProgram(null, connect: false))
            using (var gui = ConnectedGui())
            {
                var displays = Field<List<frm_VPGGUI.DisplayInfo>>(gui, "_displays");
                Assert.Equal(new[] { "1: MTX VIEW 24", "2: MTX VIEW 22" }, displays.Select(d => d.name.Trim()));
                var first = displays[0];
                // The first display offers seven timings, all at 32 bits per pixel, the same seven
                // its EDID yields in DisplayTests.
                Assert.Equal(7, first.supported_32.Count);
                Assert.Empty(first.supported_16);
                Assert.Equal("1920x1080 @60hz 32bpp", first.currentSupportedTiming.ToString());

                using (var timing = new frm_TimingControls(gui, first))
                {
                    var select = Field<ctrl_EDID_TIMING_SELECT>(timing, "ctrl_EDID_TIMING_SELECT1");
                    // Only the combo box selection changes here; the assert after the block shows
                    // that this alone updates the display's current timing.
                    Field<ComboBox>(select, "comboBox_EDIDTimings").SelectedItem = first.supported_32.First(t => t.width == 1024);
                }
                Assert.Equal("1024x768 @60hz 32bpp", first.currentSupportedTiming.ToString());
                first.enabled = true;
                first.pattern = "GENERATED\\COLORBARS";

                // apply sends the edited list to the program, and the force and pattern must be in
                // place when it returns, because the next lines read the results at once.
                gui.apply(displays);

                Assert.Contains(@"current \\.\DISPLAY1 1024 768 60 32", File.ReadAllLines(RunningProgram.StateFile(null)));
                var row = gui.request("ENUMERATE", "DISPLAYS")[0];
                // After the reply word and the name come nine fields, from the enabled flag
                // through the pattern file.
                Assert.Equal(new[] { "TRUE", "WINDOWS", "WINDOWS", "1024", "768", "60", "32", "GENERATED", "GENERATED\\COLORBARS" }, row.Skip(2).Take(9));
            }
        }

        [Fact]
        public void GuiImportsABitmapAndAVideoUnderTheDialogsName()
        {
            // A unique temporary folder keeps the source files apart from the program's folder and
            // from other runs.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string bitmapFile = Path.Combine(folder, "ramp.bmp");
            using (var bmp = new Bitmap(32, 16)) bmp.Save(bitmapFile, System.Drawing.Imaging.ImageFormat.Bmp);
            string videoFile = Path.Combine(folder, "clip.avi");
            // Makes a one-second 64x48 clip at 5 frames per second with ffmpeg, which must be on
            // the PATH; the exit code is not checked, so a failure only shows later at import.
            Process.Start(new ProcessStartInfo("ffmpeg", "-loglevel quiet -f lavfi -i testsrc=size=64x48:rate=5 -t 1 \"" + videoFile + "\"") { UseShellExecute = false }).WaitForExit();
            string working = Environment.CurrentDirectory;
            var landed = new List<string>();
            try
            {
                using (new RunningProgram(null, connect: false))
                using (var gui = ConnectedGui())
                {
                    // The import targets are relative paths under the program's folder, so the
                    // working directory is set to it after the GUI has connected.
                    Environment.CurrentDirectory = RunningProgram.Folder;
                    foreach (var import in new[] { new frm_FileImport(new FileInfo(bitmapFile), frm_FileImport.ImportType.BITMAP), new frm_FileImport(new FileInfo(videoFile), frm_FileImport.ImportType.VIDEO) })
                    {
                        Assert.False(import.error);
                        // The target gains a width-by-height prefix from the media, e.g. ramp.bmp
                        // at 32x16 lands as 32X16_RAMP.BMP under BITMAPS_C.
                        string target = frm_VPGGUI.importTarget(import, import.importType);
                        gui.synchronize(new FileInfo(import.importType == frm_FileImport.ImportType.BITMAP ? bitmapFile : videoFile), target);
                        // The target is upper-cased and its backslashes become forward slashes to
                        // build the path on this file system.
                        landed.Add(Path.Combine(RunningProgram.Folder, target.ToUpper().Replace('\\', '/')));
                    }
                    Assert.Equal(new[] { "BITMAPS_C/32X16_RAMP.BMP", "VIDEOS_C/64X48_CLIP.AVI" }, landed.Select(f => f.Substring(RunningProgram.Folder.Length + 1)));
                    // Equal lengths show that each file arrives at its full size.
                    Assert.Equal(new FileInfo(bitmapFile).Length, new FileInfo(landed[0]).Length);
                    Assert.Equal(new FileInfo(videoFile).Length, new FileInfo(landed[1]).Length);
                    // The program's own file list reports the bitmap with a backslash path, which
                    // shows that the program sees the new file.
                    Assert.Contains("BITMAPS_C\\32X16_RAMP.BMP", gui.request("ENUMERATE", "FILES", "BITMAPS")[0]);
                }
            }
            finally
            {
                // Restored before cleanup; deleting only landed files leaves the program's folder
                // as it was, even after a partial run.
                Environment.CurrentDirectory = working;
                foreach (string f in landed) File.Delete(f);
                Directory.Delete(folder, true);
            }
        }
    }
}
