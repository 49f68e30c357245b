/*
 * Tests the program's start-up and several of its parts from inside the test process, rather than
 * over TCP. One test launches the program without the authentication switch, then reads its
 * windows and saved settings. The others reach private handlers and static fields by reflection,
 * using the Any flags, to cover authentication, the licence dialog, the debug console, NVIDIA
 * detection from a simulated machine file, update package extraction and the named pipe server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using GALTETIX.AUTH;
using GALTETIX.DEBUG.EXCEPTIONS;
using GALTETIX.UPDATE;
using Ionic.Zip;
using Xunit;

namespace GALTETIX.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Covers every visibility, both instance and static, so that GetMethod and GetField find
        /// private handlers and static fields.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// Started as the README says, without a dongle: the refusal, and no control panel. The
        /// settings it saves (in a user folder of its own here) still give the next start, and its
        /// Help > About, the defaults of those it did not set.
        /// </summary>
        [Fact]
        public void StartWithoutADongleIsRefused()
        {
            // Using a fresh folder as XDG_DATA_HOME keeps the saved user.config apart from other
            // runs.
            string user = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // Without DEBUG_DISABLEAUTHENTICATION, authentication runs and fails.
            var start = new ProcessStartInfo("mono", "GALTETIX.exe") { WorkingDirectory = RunningProgram.Folder, UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["XDG_DATA_HOME"] = user;
            using (var program = Process.Start(start))
            {
                string windows = "";
                // Polls up to 60 times at 500 ms, about 30 seconds, for the error window.
                for (int i = 0; i < 60 && !windows.Contains("Meltenex Authentication Error"); i++)
                {
                    Thread.Sleep(500);
                    windows = RunningProgram.Run("xwininfo", "-root -children");
                }
                try
                {
                    Assert.Contains("\"Meltenex Authentication Error\"", windows);
                    Assert.DoesNotContain("DRADARIO-S Control Panel", windows);
                }
                finally
                {
                    // Runs even when an assert fails, so the process never outlives the test.
                    program.Kill();
                }
            }
            try
            {
                // What the next start reads: the value saved, else the one in the program's config.
                string saved = Directory.GetFiles(user, "user.config", SearchOption.AllDirectories).Single();
                // Looks in the saved user.config first and in the program config second. First
                // takes the earliest match, so a saved value wins, and it throws if neither file
                // has the setting.
                Func<string, string> setting = name => new[] { saved, Path.Combine(RunningProgram.Folder, "GALTETIX.exe.config") }
                    .SelectMany(f => XDocument.Load(f).Descendants("setting")).First(e => (string)e.Attribute("name") == name).Element("value").Value;
                Assert.Equal("DRADARIO-S100", setting("Name"));
                Assert.Equal("v1.5", setting("Version"));
                Assert.Equal("Video Pattern Generation Software", setting("Description"));
                Assert.Equal("False", setting("SERIALVALID"));
            }
            finally
            {
                Directory.Delete(user, true);
            }
        }

        [Fact]
        public void AuthenticationWithoutADongleIsInvalid()
        {
            // Creates the form without running its constructor, so no window is built and the
            // method runs on default field values.
            var form = (ControlForm)FormatterServices.GetUninitializedObject(typeof(ControlForm));
            typeof(ControlForm).GetMethod("auth_PerformUSBLokAuthroization", Any).Invoke(form, null);
            // The field is static, hence GetValue(null).
            var auth = (AUTHENTICATION)typeof(ControlForm).GetField("auth_authentication", Any).GetValue(null);
            Assert.Equal(AUTHENTICATION.AuthenticationType.INVALID, auth.authType);
            Assert.Equal("NOKEY", auth.authKey);
        }

        [Fact]
        public void LicenseDialogRefusesAWrongPair()
        {
            // Starts from an unvalidated licence, so any change would come from the dialog.
            Properties.Settings.Default.SERIALVALID = false;
            using (var dialog = new frm_licensekey())
            {
                ((TextBox)typeof(frm_licensekey).GetField("textBox_email", Any).GetValue(dialog)).Text = "someone@example.com";
                ((TextBox)typeof(frm_licensekey).GetField("textBox_license", Any).GetValue(dialog)).Text = "0123456789ABCDEF";
                string refusal = null;
                var closer = new System.Windows.Forms.Timer { Interval = 300 };
                // The click handler opens a modal message box that blocks the call. Its message
                // loop still runs this timer, which records and closes every form other than the
                // dialog.
                closer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != dialog).ToList())
                    {
                        refusal = f.Text;
                        f.Close();
                    }
                };
                closer.Start();
                typeof(frm_licensekey).GetMethod("button_verifysave_Click", Any).Invoke(dialog, new object[] { null, EventArgs.Empty });
                closer.Stop();
                // The recorded title is the refusal box's title.
                Assert.Equal("License...", refusal);
            }
            Assert.False(Properties.Settings.Default.SERIALVALID);
        }

        [Fact]
        public void DebugConsoleHidesWhenClosedButLetsTheProgramExit()
        {
            using (var console = new frm_controlDebugConsole())
            {
                var closing = typeof(frm_controlDebugConsole).GetMethod("frm_controlDebugConsole_FormClosing", Any);
                // Both arguments start with Cancel false, so any true value comes from the
                // handler.
                var byUser = new FormClosingEventArgs(CloseReason.UserClosing, false);
                var byExit = new FormClosingEventArgs(CloseReason.ApplicationExitCall, false);
                closing.Invoke(console, new object[] { console, byUser });
                closing.Invoke(console, new object[] { console, byExit });
                // A user close is cancelled, leaving the console hidden, while an application exit
                // goes through.
                Assert.True(byUser.Cancel);
                Assert.False(byExit.Cancel);
            }
        }

        [Fact]
        public void NvidiaIsAvailableOnlyWhenAnAdapterNamesIt()
        {
            string machine = Path.GetTempFileName();
            try
            {
                // Points WindowsMode at the temp file, which describes the machine's adapters one
                // line each.
                Environment.SetEnvironmentVariable("SIMULATED_MACHINE", machine);
                File.WriteAllLines(machine, new[] { @"adapter \\.\DISPLAY1 Simulated Display Adapter A", @"adapter \\.\DISPLAY2 NVIDIA Simulated GPU" });
                Assert.True(WindowsMode.determineIfNvidiaAvailable(AUTHENTICATION.AuthenticationType.LOCKAVAILABLE));
                // An adapter that names NVIDIA is not enough when authentication is INVALID.
                Assert.False(WindowsMode.determineIfNvidiaAvailable(AUTHENTICATION.AuthenticationType.INVALID));
                File.WriteAllLines(machine, new[] { @"adapter \\.\DISPLAY1 Simulated Display Adapter A" });
                // Without an NVIDIA adapter the answer is false, even under ADVANCED.
                Assert.False(WindowsMode.determineIfNvidiaAvailable(AUTHENTICATION.AuthenticationType.ADVANCED));
            }
            finally
            {
                // Clears the variable so that later tests in this process see no simulated
                // machine.
                Environment.SetEnvironmentVariable("SIMULATED_MACHINE", null);
                File.Delete(machine);
            }
        }

        [Fact]
        public void RunUpdateExtractsAPackageAndRefusesAnythingElse()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string programFolder = STATICHELPERS.getExecutingPath();
            // The package's entry is extracted into the program's own folder.
            string extracted = Path.Combine(programFolder, "update_test.txt");
            try
            {
                string package = Path.Combine(folder, "fw_17.bin");
                using (var zip = new ZipFile())
                {
                    zip.AddEntry("update_test.txt", "new content");
                    // A zip file with a single entry, given the package name fw_17.bin.
                    zip.Save(package);
                }
                AvailableUpdates.runUpdate(package);
                Assert.Equal("new content", File.ReadAllText(extracted));

                string notAPackage = Path.Combine(folder, "fw_18.bin");
                File.WriteAllText(notAPackage, "plain text");
                Assert.Throws<NoUpdatesException>(() => AvailableUpdates.runUpdate(notAPackage));
                // A file that is not a zip and a file that does not exist both raise
                // NoUpdatesException.
                Assert.Throws<NoUpdatesException>(() => AvailableUpdates.runUpdate("FW_19.BIN"));
            }
            finally
            {
                File.Delete(extracted);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void NamedPipeServerHandsRepliesToNVidiaHandle()
        {
            // The server takes the full \\.\pipe\ name, while the client below gives the short
            // name on the local machine.
            var server = new NamedPipeServer("\\\\.\\pipe\\GaltetixTestPipe", 0);
            server.Start();
            try
            {
                using (var client = new NamedPipeClientStream(".", "GaltetixTestPipe", PipeDirection.Out))
                {
                    client.Connect(5000);
                    var message = typeof(NVidiaHandle).GetField("displayForcePipe_message", Any);
                    // Messages are terminated by a newline.
                    byte[] text = Encoding.ASCII.GetBytes("ACK\n");
                    client.Write(text, 0, text.Length);
                    // The reply lands in a static field on the server's thread, so the test polls
                    // it for up to five seconds.
                    for (int i = 0; i < 50 && (string)message.GetValue(null) != "ACK"; i++) Thread.Sleep(100);
                    Assert.Equal("ACK", message.GetValue(null));

                    byte[] edid = Encoding.ASCII.GetBytes("EDID:00FFFFFF3A\n");
                    client.Write(edid, 0, edid.Length);
                    for (int i = 0; i < 50 && (string)message.GetValue(null) != "EDID"; i++) Thread.Sleep(100);
                    Assert.Equal("EDID", message.GetValue(null));
                    // The hex after "EDID:" is decoded into bytes, and the message field keeps
                    // only "EDID".
                    Assert.Equal(new byte[] { 0x00, 0xFF, 0xFF, 0xFF, 0x3A }, NVidiaHandle.msg_EDID);
                }
            }
            finally
            {
                // Stops the server even when an assert fails.
                server.StopServer();
            }
        }
    }
}
