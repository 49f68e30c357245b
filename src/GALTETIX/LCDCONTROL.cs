using System;
using System.Diagnostics;
using System.Threading;
using System.Net.Sockets;
using System.IO;
using System.Timers;
using GALTETIX.DEBUG;

namespace GALTETIX
{
    // The front panel (two-line LCD, arrow pad, OK, +, -, F1-F5, six LEDs) through the LCD server,
    // _PROCS\LCDServer.exe, one text line a message each way.
    // To the server (its stdin):
    //   LINE <line> <text>   the text of line 0 (top) or 1 (bottom)
    //   LED <six 0|1>        the LEDs of the arrow pad and of F1 to F5, e.g. LED 010000
    // From the server (its stdout), a key report:
    //   <anything> key <down> <up>   the keys pressed and released, each a 3-digit hex mask with
    //   one bit a key from bit 0: UP, DOWN, LEFT, RIGHT, OK, PLUS, MINUS, F1, F2, F3, F4, F5;
    //   e.g. "PANEL key 010 000" presses OK and "PANEL key 000 010" releases it.
    class LCDCONTROL
    {
        static readonly string[] keyNames = { "UP", "DOWN", "LEFT", "RIGHT", "OK", "PLUS", "MINUS", "F1", "F2", "F3", "F4", "F5" };
        const string errorMessage = "Meltenex   ERROR   Meltenex";
        static Process LCDProcess;
        static bool LCDReady;
        static StreamWriter _processWriter;

        public static Process LCDServerProcess
        {
            get
            {
                return LCDProcess;
            }
            private set
            {
            }
        }

        /// <summary>
        /// Starts the LCD server, its key reports handed to output. Where it cannot start (no
        /// panel), the program goes on without it.
        /// </summary>
        public static void startLCDServer(DataReceivedEventHandler output)
        {
            try
            {
                LCDProcess = new Process();
                LCDProcess.StartInfo.FileName = "_PROCS\\LCDServer.exe";
                LCDProcess.StartInfo.CreateNoWindow = true;
                LCDProcess.StartInfo.UseShellExecute = false;
                LCDProcess.StartInfo.RedirectStandardInput = true;
                LCDProcess.StartInfo.RedirectStandardOutput = true;
                LCDProcess.OutputDataReceived += output;
                LCDProcess.Start();
                LCDProcess.BeginOutputReadLine();
                processWriter = LCDProcess.StandardInput;
                processWriter.AutoFlush = true;
            }
            catch (Exception e)
            {
                LCDProcess = null;
                ELog.SaveException(e, "The LCD server could not be started.");
            }
        }

        static void startFreakout()
        {
            // Every 100 ms sets the LEDs to a new random pattern.
            System.Timers.Timer t = new System.Timers.Timer(100);
            t.Elapsed += new ElapsedEventHandler(t_Elapsed);
            t.Enabled = true;
        }
        static void t_Elapsed(object sender, ElapsedEventArgs e)
        {
            randomLEDs();
        }

        private static void randomLEDs()
        {
            Random rand = new Random();
            // rand.Next(2) gives 0 or 1, so each of the six LEDs is set on or off independently.
            setLEDs(Convert.ToBoolean(rand.Next(2)), Convert.ToBoolean(rand.Next(2)), Convert.ToBoolean(rand.Next(2)), Convert.ToBoolean(rand.Next(2)), Convert.ToBoolean(rand.Next(2)), Convert.ToBoolean(rand.Next(2)));
        }

        /// <summary>
        /// The key of a 3-digit hex mask (the lowest bit set where several are), or NOTHING.
        /// </summary>
        public static string getStringFromLCDHex(string s)
        {
            String result = "NOTHING";
            int mask = Convert.ToInt32(s, 16);
            for (int i = keyNames.Length - 1; i >= 0; i--)
                if ((mask & (1 << i)) != 0) result = keyNames[i];
            return result;
        }
        
        //lifeline data connections for going to the LCDPanel
        //server side
        static public TcpClient LCDClient { get; set; }
        
        /// <summary>
        /// Causes the LEDs to flash on the LCD Panel.
        /// </summary>
        public static void LEDFlash()
        {
            // Four off and on cycles of 100 ms each block the caller for about 800 ms and leave
            // all six LEDs on.
            for (int i=0;i<4;i++)
            {
                setLEDs(false, false, false, false, false, false);
                Thread.Sleep(100);
                setLEDs(true, true, true, true, true, true);
                Thread.Sleep(100);
            }
        }

        public static void setLEDs(bool en_arrowPad, bool en_f1, bool en_f2, bool en_f3, bool en_f4, bool en_f5)
        {
            string leds = "";
            foreach (bool on in new[] { en_arrowPad, en_f1, en_f2, en_f3, en_f4, en_f5 }) leds += on ? "1" : "0";
            send("LED " + leds);
        }

        /// <summary>
        /// One message to the server; the panel's timers and the program's threads write at once.
        /// </summary>
        static void send(string message)
        {
            if (_processWriter == null) return;
            lock (_processWriter) _processWriter.WriteLine(message);
        }

        /// <summary>
        /// Special Function mode - writes MeltenexSYSTEM ERROR to the LCDPanel
        /// </summary>
        private static void writeErrorToLCD()
        {
        	writeMessagetoLCD(0, errorMessage);
            writeMessagetoLCD(1, errorMessage);
        }
        /// <summary>
        /// Writes a message to the LCD Panel
        /// </summary>
        /// <param name="line">The line of the LCDPanel to which you want to write it</param>
        /// <param name="message">The message to write - don't need to be verbose, Width between the arrows is 18</param>
        private static void writeMessagetoLCD(int line, string message)
        {
            send("LINE " + line + " " + message);
        }
        /// <summary>
        /// writes a whole line to the LCDPanel
        /// </summary>
        /// <param name="line"></param>
        /// <param name="message"></param>
        public static bool writeLine(int line, string message)
        {
            if (line != 0 && line != 1) line = 0;
            while (message.Length < 20) message += " ";
            writeMessagetoLCD(line, message);
            return true;
        }

        public static StreamWriter processWriter
        {
            get { return _processWriter; }
            set { _processWriter = value; }
        }
    }
}
