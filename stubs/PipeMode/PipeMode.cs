// Stand-in for the display-force helper (_PROCS\PipeMode.exe), which drives NVIDIA's driver, a
// device this machine lacks. It connects to the program's two pipes and speaks NamedPipeServer's
// framing: one ASCII line a message, "EDID:<hex>" and "NV_TIMING:<hex>" for the binary replies.
// It answers from the simulated machine (machine.txt, or $SIMULATED_MACHINE): the adapters whose
// description names NVIDIA are its displays, their EDIDs come from the (simulated) registry, and a
// forced mode becomes the display's current mode in "<machine file>.state", where the display
// stand-in (user32) reads it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace PipeMode
{
    class Adapter
    {
        public int Index;
        public string Name, Description, MonitorId, Instance;
        public List<int[]> Modes = new List<int[]>();
        public int[] Current;

        public bool IsNvidia { get { return Description.ToUpper().Contains("NVIDIA"); } }
        public string Handle { get { return "0x8000100" + Index; } }
        public string Mask { get { return "0x" + (1 << Index).ToString("X"); } }
        public string Gpu { get { return "0x9000100" + Index; } }

        public byte[] Edid()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\DISPLAY\" + MonitorId + @"\" + Instance + @"\Device Parameters"))
                return (byte[])key.GetValue("EDID");
        }

        /// <summary>
        /// The monitor name of the EDID, as the driver reports it.
        /// </summary>
        public string MonitorName()
        {
            byte[] edid = Edid();
            for (int d = 54; d + 18 <= 126; d += 18)
                if (edid[d] == 0 && edid[d + 1] == 0 && edid[d + 3] == 0xFC)
                    return Encoding.ASCII.GetString(edid, d + 5, 13).Split('\n')[0].Trim();
            return MonitorId;
        }
    }

    class Program
    {
        static string machinePath = Environment.GetEnvironmentVariable("SIMULATED_MACHINE");
        static List<Adapter> adapters = new List<Adapter>();
        static Queue<string> next = new Queue<string>();

        static int[] Mode(string[] words, int from)
        {
            return new[] { int.Parse(words[from]), int.Parse(words[from + 1]), int.Parse(words[from + 2]), int.Parse(words[from + 3]), words.Length > from + 4 && words[from + 4] == "i" ? 1 : 0 };
        }

        static void Load()
        {
            if (string.IsNullOrEmpty(machinePath)) machinePath = "machine.txt";
            var lines = File.ReadAllLines(machinePath).ToList();
            if (File.Exists(machinePath + ".state")) lines.AddRange(File.ReadAllLines(machinePath + ".state"));
            foreach (string line in lines)
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2) continue;
                if (words[0] == "adapter")
                {
                    adapters.Add(new Adapter { Index = adapters.Count, Name = words[1], Description = string.Join(" ", words.Skip(2)) });
                    continue;
                }
                Adapter a = adapters.FirstOrDefault(x => x.Name == words[1]);
                if (a == null) continue;
                if (words[0] == "monitor") { a.MonitorId = words[2]; a.Instance = words[3]; }
                else if (words[0] == "mode") a.Modes.Add(Mode(words, 2));
                else if (words[0] == "current") a.Current = Mode(words, 2);
            }
        }

        /// <summary>
        /// Writes the forced display's line; the others stay as the state file holds them now,
        /// for the display stand-in may have changed them since this helper started.
        /// </summary>
        static void Save(Adapter forced)
        {
            string state = machinePath + ".state";
            var lines = (File.Exists(state) ? File.ReadAllLines(state) : new string[0]).Where(l => l.Split(' ').ElementAtOrDefault(1) != forced.Name).ToList();
            lines.Add("current " + forced.Name + " " + string.Join(" ", forced.Current.Take(4)) + (forced.Current[4] == 1 ? " i" : ""));
            File.WriteAllLines(state, lines);
        }

        static IEnumerable<Adapter> Displays()
        {
            return adapters.Where(a => a.IsNvidia && a.MonitorId != null);
        }

        static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        /// <summary>
        /// A plain timing block for a mode: 12 shorts, interlaced, then the pixel clock (10 kHz).
        /// </summary>
        static byte[] NvTiming(int[] m)
        {
            // Blanking is fixed at 160 pixels and 30 lines whatever the mode, where a driver's
            // timings vary by mode; 1920x1080 at 60 Hz gives totals of 2080 by 1110 and a clock
            // field of 2080*1110*60/10000 = 13852.
            int hTotal = m[0] + 160, vTotal = m[1] + 30;
            short[] fields = { (short)m[0], 0, 48, 32, (short)hTotal, 1, (short)m[1], 0, 3, 6, (short)vTotal, 0, (short)m[4] };
            var bytes = new List<byte>();
            foreach (short f in fields) bytes.AddRange(BitConverter.GetBytes(f));
            bytes.AddRange(new byte[2]);
            bytes.AddRange(BitConverter.GetBytes(hTotal * vTotal * m[2] / 10000));
            return bytes.ToArray();
        }

        static string Answer(string message)
        {
            string[] words = message.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "ERROR";
            Adapter byHandle = words.Length > 1 ? Displays().FirstOrDefault(a => a.Handle == words[1]) : null;
            switch (words[0])
            {
                case "SETUP":
                    return "ACK";
                case "NAME":
                    Adapter named = Displays().FirstOrDefault(a => a.Name == words[1]);
                    return named == null ? "ERROR" : named.Handle;
                case "ENUM":
                case "ENUM_EDID":
                    next.Clear();
                    foreach (Adapter a in Displays())
                    {
                        next.Enqueue("DISPLAY " + a.Handle + " " + a.Mask + " " + a.Gpu + " " + a.MonitorName());
                        if (words[0] == "ENUM") continue;
                        byte[] edid = a.Edid();
                        for (int b = 0; b + 128 <= edid.Length; b += 128)
                            next.Enqueue("EDID:" + Hex(edid.Skip(b).Take(128).ToArray()));
                        next.Enqueue("END");
                    }
                    return Displays().Count().ToString();
                case "NXT":
                    return next.Count > 0 ? next.Dequeue() : "END";
                case "FORCE":
                case "FORCE_SET":
                case "FORCE_CONFIG":
                    if (byHandle == null) return "ERROR: NO SUCH DISPLAY";
                    int[] wanted = { int.Parse(words[4]), int.Parse(words[5]), int.Parse(words[6]), int.Parse(words[7]), int.Parse(words[8]) };
                    // The driver takes the listed mode within a hertz, e.g. 59 for a 59.88 Hz timing.
                    int[] listed = byHandle.Modes.FirstOrDefault(m => m[0] == wanted[0] && m[1] == wanted[1] && Math.Abs(m[2] - wanted[2]) <= 1 && m[3] == wanted[3] && m[4] == wanted[4]);
                    if (listed == null)
                        return "MODE NOT SUPPORTED: " + wanted[0] + "x" + wanted[1] + "@" + wanted[2];
                    byHandle.Current = listed;
                    Save(byHandle);
                    return "ACK";
                case "TIMING":
                    if (byHandle == null) return "ERROR: NO SUCH DISPLAY";
                    int hVisible = int.Parse(words[10]), vVisible = int.Parse(words[16]), refresh1k = int.Parse(words[23]);
                    if (hVisible <= 0 || vVisible <= 0 || refresh1k <= 0) return "INVALID TIMING";
                    // Only the visible sizes, the rounded refresh, words[7] and the interlace flag
                    // are kept, and nothing reaches a display; a refresh1k of 59940 becomes (59940
                    // + 500) / 1000 = 60.
                    byHandle.Current = new[] { hVisible, vVisible, (refresh1k + 500) / 1000, int.Parse(words[7]), words[8] == "1" ? 1 : 0 };
                    Save(byHandle);
                    return "ACK";
                case "ENUM_NV_TIMING":
                    if (byHandle == null) return "ERROR: NO SUCH DISPLAY";
                    return "NV_TIMING:" + Hex(NvTiming(byHandle.Current));
                default:
                    return "ERROR";
            }
        }

        static void Main()
        {
            Load();
            using (var toProgram = new NamedPipeClientStream(".", "DisplayForcePipeCPP", PipeDirection.Out))
            using (var fromProgram = new NamedPipeClientStream(".", "DisplayForcePipeCS", PipeDirection.In))
            {
                toProgram.Connect();
                fromProgram.Connect();
                var writer = new StreamWriter(toProgram, Encoding.ASCII) { AutoFlush = true, NewLine = "\n" };
                var reader = new StreamReader(fromProgram, Encoding.ASCII);
                writer.WriteLine("RDY");
                string message;
                while ((message = reader.ReadLine()) != null)
                {
                    string reply;
                    try { reply = Answer(message); }
                    catch (Exception e) { reply = "ERROR: " + e.Message; }
                    writer.WriteLine(reply);
                }
            }
        }
    }
}
