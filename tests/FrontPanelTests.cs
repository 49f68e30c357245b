using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace GALTETIX.Tests
{
    /// <summary>
    /// The front panel through the LCD server stand-in: keys written to frontpanel.keys and the
    /// panel's lines read from frontpanel.txt, in the program's folder.
    /// </summary>
    public class FrontPanelTests
    {
        static readonly string panelFile = Path.Combine(RunningProgram.Folder, "frontpanel.txt");

        /// <summary>
        /// Presses the keys, then waits until the panel's two lines hold the texts (a line
        /// longer than the panel scrolls).
        /// </summary>
        static void Press(string top, string bottom, params string[] keys)
        {
            File.AppendAllLines(Path.Combine(RunningProgram.Folder, "frontpanel.keys"), keys);
            string[] panel = new string[0];
            for (int i = 0; i < 200; i++)
            {
                Thread.Sleep(100);
                try { panel = File.ReadAllLines(panelFile); } catch (IOException) { continue; }
                if (panel.Length == 3 && panel[0].Contains(top) && panel[1].Contains(bottom)) return;
            }
            throw new Xunit.Sdk.XunitException("the panel shows " + string.Join(" / ", panel));
        }

        /// <summary>
        /// Waits until the simulated machine's current modes include the lines.
        /// </summary>
        static void AwaitState(params string[] lines)
        {
            string[] state = new string[0];
            for (int i = 0; i < 300 && !lines.All(state.Contains); i++)
            {
                Thread.Sleep(100);
                try { state = File.ReadAllLines(RunningProgram.StateFile(null)); } catch (IOException) { }
            }
            foreach (string line in lines) Assert.Contains(line, state);
        }

        [Fact]
        public void KeysOnThePanelEnableTimeAndPatternTheDisplays()
        {
            File.Delete(panelFile);
            using (var program = new RunningProgram())
            {
                Press("System", "Detect Displays");
                Press("1: MTX VIEW 24", "DISABLED", "RIGHT");
                Press("1: MTX VIEW 24", "1080p@60Hz", "OK");
                Assert.Equal("TRUE", RunningProgram.Expect("ACK", program.Request("ENUMERATE", "DISPLAYS"))[0][2]);
                Press("1: MTX VIEW 24", "GENERATED: DETAILS", "DOWN");
                Press("2: MTX VIEW 22", "DISABLED", "RIGHT");
                Press("2: MTX VIEW 22", "1050p@60Hz", "OK");

                Press("TO SCROLL", "(CANCEL)", "PLUS");
                Press("TO SCROLL", "800x600p@60Hz", "PLUS", "PLUS");
                Press("2: MTX VIEW 22", "800x600p@60Hz", "OK");
                AwaitState(@"current \\.\DISPLAY1 1920 1080 60 32", @"current \\.\DISPLAY2 800 600 60 32");

                // Redrawing every display rebuilds each entry in its place: the keys stay on the
                // display that the panel shows.
                Press("2: MTX VIEW 22", "800x600p@60Hz", "DOWN", "F4", "UP");
                Press("1: MTX VIEW 24", "1080p@60Hz", "LEFT");
                Press("System", "Search for Updates", "LEFT", "DOWN", "OK");
                Press("2: MTX VIEW 22", "800x600p@60Hz", "RIGHT", "RIGHT");
                Press("TO SCROLL", "(CANCEL)", "OK");
                Press("2: MTX VIEW 22", "", "PLUS", "OK");
                AwaitState(@"current \\.\DISPLAY2 640 480 60 32");
                Press("2: MTX VIEW 22", "640x480p@60Hz");

                // F1 held: safe mode forces each display to the first safe timing it supports.
                Press("", "", "F1 6000");
                AwaitState(@"current \\.\DISPLAY1 800 600 60 32", @"current \\.\DISPLAY2 1280 720 60 32");
            }
        }

        /// <summary>
        /// The entry that the panel shows goes while it is the last one (a display gone when the
        /// displays are found again): the panel shows the entry before it.
        /// </summary>
        [Fact]
        public void RemovingTheShownLastEntryShowsTheOneBefore()
        {
            var panel = new FrontPanelGUI();
            var system = new FrontPanelGUI.MenuCategory("System");
            system.addDetail(new FrontPanelGUI.MenuDetail("Detect Displays"));
            var display = new FrontPanelGUI.MenuCategory("2: MTX VIEW 22");
            display.addDetail(new FrontPanelGUI.MenuDetail("DISABLED"));
            display.addDetail(new FrontPanelGUI.MenuDetail("GENERATED: DETAILS"));
            panel.addCategory(system);
            panel.addCategory(display);
            panel.RightButton();
            panel.DownButton();

            panel.removeCategory(display);
            panel.redraw();
            Assert.Equal("System", panel._categoryText);
            Assert.Equal("Detect Displays", panel._detailText);
            panel.setBusy(true); // stops its scroll timers
        }

        /// <summary>
        /// F3 names each saved EDID file after its display, kept to the EDID folder.
        /// </summary>
        [Fact]
        public void SavedEdidFilesAreNamedWithoutFolderSeparators()
        {
            Assert.Equal("1_.DISPLAY1", DEBUG.EDIDSerializer.CleanFilename(@"1: \\.\DISPLAY1"));
        }
    }
}
