using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace GALTETIX
{
    /// <summary>
    /// One end of the conversation with the display-force helper (_PROCS\PipeMode.exe). The
    /// program serves two pipes: mode 0 is the pipe the helper writes and the program reads
    /// (DisplayForcePipeCPP), mode 1 the one the program writes (DisplayForcePipeCS).
    ///
    /// Framing, both ways: one message a line of ASCII text ended by '\n'. A line from the helper
    /// that starts with "EDID:" carries an EDID block, one that starts with "NV_TIMING:" an NV
    /// timing block, each as upper-case hex after the colon (two characters a byte, high nibble
    /// first); any other line is a text reply. Every message read is handed to NVidiaHandle.
    /// </summary>
    public class NamedPipeServer : IDisposable
    {
        public const string EDID_PREFIX = "EDID:";
        public const string NV_TIMING_PREFIX = "NV_TIMING:";

        public class Client
        {
            public IDisposable handle;
            public Stream stream;
        }

        /// <summary>
        /// Null until the helper has connected.
        /// </summary>
        public Client client;

        private readonly string pipeName;
        private readonly int mode;
        private NamedPipeServerStream pipe;
        private Thread listenThread;
        private volatile bool running;

        /// <summary>
        /// pipeName may carry the Windows prefix "\\.\pipe\", which is not part of the name.
        /// </summary>
        public NamedPipeServer(string pipeName, int mode)
        {
            const string prefix = "\\\\.\\pipe\\";
            this.pipeName = pipeName.StartsWith(prefix) ? pipeName.Substring(prefix.Length) : pipeName;
            this.mode = mode;
        }

        /// <summary>
        /// Opens the pipe and returns at once; the helper's connection is awaited on a background
        /// thread, which for mode 0 then reads every message.
        /// </summary>
        public void Start()
        {
            running = true;
            pipe = new NamedPipeServerStream(pipeName, mode == 0 ? PipeDirection.In : PipeDirection.Out, 1);
            listenThread = new Thread(listen);
            listenThread.IsBackground = true;
            listenThread.Start();
        }

        private void listen()
        {
            try
            {
                pipe.WaitForConnection();
                client = new Client { handle = pipe, stream = pipe };
                if (mode != 0) return;

                StreamReader reader = new StreamReader(pipe, Encoding.ASCII);
                string line;
                while (running && (line = reader.ReadLine()) != null)
                    handOn(line);
            }
            catch { }
        }

        /// <summary>
        /// Hands one message from the helper to NVidiaHandle by its kind.
        /// </summary>
        public static void handOn(string line)
        {
            if (line.StartsWith(EDID_PREFIX))
                NVidiaHandle.parseDisplayForceMessage(Encoding.ASCII.GetBytes(line.Substring(EDID_PREFIX.Length)));
            else if (line.StartsWith(NV_TIMING_PREFIX))
                NVidiaHandle.parseDisplayForceMessage_NV_TIMING(Encoding.ASCII.GetBytes(line.Substring(NV_TIMING_PREFIX.Length)));
            else
                NVidiaHandle.parseDisplayForceMessage(line);
        }

        /// <summary>
        /// False when the helper is not connected or the write fails.
        /// </summary>
        public bool SendMessage(string message, Client client)
        {
            if (client == null) return false;
            try
            {
                byte[] bytes = Encoding.ASCII.GetBytes(message + "\n");
                client.stream.Write(bytes, 0, bytes.Length);
                client.stream.Flush();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void StopServer()
        {
            running = false;
            try { pipe.Dispose(); } catch { }
        }

        public void Dispose()
        {
            StopServer();
        }
    }
}
