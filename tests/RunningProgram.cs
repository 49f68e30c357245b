using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Meltenex.GenericTCP;
using STATICS = Meltenex.DRADARIO_S.TCP.STATICS;

namespace GALTETIX.Tests
{
    /// <summary>
    /// The whole program as a child process (mono GALTETIX.exe DEBUG_DISABLEAUTHENTICATION true)
    /// in its build folder, on the simulated machine, talked to over TCP as a client would. The
    /// test connects before the program's own GUI does, so the program serves the test.
    /// </summary>
    public sealed class RunningProgram : IDisposable
    {
        public static readonly string Folder = Path.GetFullPath(Path.Combine(
            Path.GetDirectoryName(typeof(RunningProgram).Assembly.Location), "..", "..", "..", "..", "src", "bin", "Debug", "net48"));

        /// <summary>
        /// Where the sound card stand-in keeps what the program plays.
        /// </summary>
        public static readonly string SoundFile = Path.Combine(Folder, "soundcard.raw");

        private readonly Process process;
        private readonly TCPCommunicator client = new TCPCommunicator(TCPCommunicator.CLIENT);
        private readonly List<byte> received = new List<byte>();

        public RunningProgram() : this(null) { }

        /// <summary>
        /// connect false leaves the connection to another client, such as the GUI's own code.
        /// </summary>
        internal RunningProgram(string machine, bool connect = true)
        {
            File.Delete(StateFile(machine));
            var start = new ProcessStartInfo("mono", "GALTETIX.exe DEBUG_DISABLEAUTHENTICATION true")
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Folder, "registry");
            start.EnvironmentVariables["ALSA_CONFIG_PATH"] = Path.Combine(Folder, "asound.conf");
            start.EnvironmentVariables["SIMULATED_SOUNDCARD"] = SoundFile;
            if (machine != null) start.EnvironmentVariables["SIMULATED_MACHINE"] = machine;
            process = Process.Start(start);
            if (!connect) return;
            for (int i = 0; i < 200 && !client.connectionMade; i++)
                if (client.client_awaitConnection("localhost") != 2) Thread.Sleep(100);
            Expect("ACK", Request("PING"));
        }

        /// <summary>
        /// The EDID the simulated registry holds for a monitor, e.g. "mtx2401".
        /// </summary>
        public static byte[] RegistryEdid(string monitor)
        {
            string values = Directory.GetFiles(Path.Combine(Folder, "registry"), "values.xml", SearchOption.AllDirectories).First(f => f.Contains(monitor));
            return Convert.FromBase64String(File.ReadAllText(values).Split('>')[2].Split('<')[0]);
        }

        /// <summary>
        /// What a command such as xwininfo prints.
        /// </summary>
        public static string Run(string file, string arguments)
        {
            var p = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        /// <summary>
        /// What xwininfo says of each window of that title, a trimmed line each.
        /// </summary>
        public static IEnumerable<string[]> Windows(string title)
        {
            return Run("xwininfo", "-root -children").Split('\n').Where(l => l.Contains("\"" + title + "\""))
                .Select(l => Run("xwininfo", "-id " + l.Trim().Split(' ')[0]).Split('\n').Select(i => i.Trim()).ToArray());
        }

        public static string StateFile(string machine)
        {
            return Path.Combine(Folder, (machine ?? "machine.txt") + ".state");
        }

        /// <summary>
        /// Every message up to and including the ACK or NACK.
        /// </summary>
        public List<List<string>> Request(string command, params object[] parameters)
        {
            client.client_writeToStream(STATICS.createDRADARIOMessage(command, new List<object>(parameters)));
            var replies = new List<List<string>>();
            while (true)
            {
                List<string> reply = Await();
                replies.Add(reply);
                if (reply[0] == "ACK" || reply[0] == "NACK") return replies;
            }
        }

        public List<string> Await()
        {
            DateTime giveUp = DateTime.Now.AddSeconds(60);
            while (!received.Contains(0))
            {
                if (DateTime.Now > giveUp || process.HasExited) throw new TimeoutException("no reply");
                int count = 0;
                client.client_readFromStream(received, ref count);
            }
            int end = received.IndexOf(0);
            List<string> message = STATICS.parseDRADARIOMessage(received.GetRange(0, end + 1));
            received.RemoveRange(0, end + 1);
            return message;
        }

        public void Send(List<byte> bytes)
        {
            client.client_writeToStream(bytes);
        }

        public static List<List<string>> Expect(string reply, List<List<string>> replies)
        {
            if (replies[replies.Count - 1][0] != reply)
                throw new Xunit.Sdk.XunitException("expected " + reply + ", got " + string.Join("|", replies[replies.Count - 1]));
            return replies;
        }

        public void Dispose()
        {
            try { client.client_closeConnection(); } catch { }
            try { if (!process.HasExited) process.Kill(); process.WaitForExit(5000); } catch { }
        }
    }
}
