using System;
using System.Diagnostics;
using System.Threading;
using System.Net.Sockets;
using System.IO;
using System.Timers;

namespace GALTETIX
{
    class LCDCONTROL
    {
        const string errorMessage = "Meltenex   ERROR   Meltenex";
        static Process LCDProcess;
        static bool LCDReady;
        static StreamWriter _processWriter;

        public static Process p
        {
            get
            {
                return LCDProcess;
            }
            private set
            {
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

        public static string getStringFromLCDHex(string s)
        {
            String result = "";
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
