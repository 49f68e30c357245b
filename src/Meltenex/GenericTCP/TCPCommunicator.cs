using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Sockets;

namespace Meltenex.GenericTCP
{
    /// <summary>
    /// Wraps either a TcpListener or a TcpClient on a fixed port. Most calls return the
    /// ERROR/FALSE/TRUE/OK ints instead of throwing.
    /// </summary>
    public class TCPCommunicator
    { 
        // Structure that supplies an entry from the ARP table.
        // SEE: http://msdn.microsoft.com/en-us/library/aa363992(VS.85).aspx
        [StructLayout(LayoutKind.Sequential)]
        private struct MIB_IPNETROW
        {
            [MarshalAs(UnmanagedType.U4)]
            public Int32 dwIndex;
            [MarshalAs(UnmanagedType.U4)]
            public int dwPhysAddrLen;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac0;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac1;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac2;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac3;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac4;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac5;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac6;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac7;
            [MarshalAs(UnmanagedType.U4)]
            public Int32 dwAddr;
            [MarshalAs(UnmanagedType.U4)]
            public int dwType;
        };

        [DllImport("IpHlpApi.dll")]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern int GetIpNetTable(
            IntPtr pIpNetTable,
            [MarshalAs(UnmanagedType.U4)]
          ref int pdwSize,
            bool bOrder);
        private const int ERROR_INSUFFICIENT_BUFFER = 122; //or 0x7A. 

        private const int MAXLEN_PHYSADDR = 8;

        /* Return values */
        private static int ERROR = -1;
        private static int FALSE = 0;
        private static int TRUE = 1;
        private static int OK = 2;

        /* Port that the listener opens and the client connects to */
        private int port = 13000;

        /* Class types, reserved numbers */
        public const int UNINITIALIZED = -10;
        public const int LISTEN = 10;
        public const int CLIENT = 11;

        /// <summary>
        /// Constructing with LISTEN starts listening immediately on port 13000.
        /// </summary>
        public TCPCommunicator(int TCPCommunicatorType = UNINITIALIZED)
        {
            setCommunicator(TCPCommunicatorType);
        }

        /***
         * TCPClient Specific
         * Tries a possility connect to TCP stream.
         ***/
        public int client_awaitConnection(string IP)
        {
            if ((this.communicatorType != CLIENT) || (this.connectionMade != false))
                return ERROR;

            // A refused connection, or a closed instance, returns ERROR as the other branch does.
            if (IP.ToLower() == "localhost" || IP == "127.0.0.1")
            {
                try
                {
                    this.TCPClient.ReceiveTimeout = 1000;
                    this.TCPClient.Connect(IPAddress.Loopback, this.port);
                    this.stream = this.TCPClient.GetStream();
                    this.connectionMade = true;
                    System.Net.EndPoint localEP = this.TCPClient.Client.LocalEndPoint;
                    if (localEP.ToString().Contains("127.0.0.1"))
                        this.localConnection = true;
                    else
                        this.localConnection = false;
                    return OK;
                }
                catch (Exception exp)
                {
                    return ERROR;
                }
            }
            else
            {
                try
                {
                    List<IPAddress> arrIP = new List<IPAddress>();
                    // An ARP table that cannot be read leaves the literal address to be used.
                    try { this.acquireIPAddress(arrIP, IP); } catch { }
                    this.TCPClient.ReceiveTimeout = 1000;
                    this.TCPClient.SendTimeout = 1000;
                    List<byte> ipSeparated = new List<byte>();
                    // The parsed address is only a fallback for when no ARP entry matches. A parse
                    // failure leaves a short byte list, and the IPAddress constructor then rejects
                    // it inside the outer try.
                    try
                    {
                        string[] splits = IP.Split('.');
                        for (int i = 0; i < splits.Length; i++)
                        {
                            string element = splits[i];
                            ipSeparated.Add(byte.Parse(element));
                        }
                    }
                    catch { }

                    IPAddress returnIP = new IPAddress(ipSeparated.ToArray());
                    try
                    {
                        // The ARP entry of exactly this address wins over the literal address; an
                        // address that only starts with it, such as .10 for .1, is passed over.
                        returnIP = arrIP.First(a => a.ToString() == IP);
                    }
                    catch { }

                    this.TCPClient.Connect(returnIP, this.port);
                    this.stream = this.TCPClient.GetStream();
                    this.connectionMade = true;
                    System.Net.EndPoint localEP = this.TCPClient.Client.LocalEndPoint;
                    if (localEP.ToString().Contains("127.0.0.1"))
                        this.localConnection = true;
                    else
                        this.localConnection = false;
                    return OK;
                }
                catch (Exception exp)
                {
                    return ERROR;
                }
            }
        }

        /* Connects to a host with a link-local address found in the ARP table (crossover cable) */
        public int client_awaitConnectionCrossover()
        {
            if ((this.communicatorType != CLIENT) || (this.connectionMade != false))
                return ERROR;
            try
            {
                List<IPAddress> arrIP = new List<IPAddress>();
                this.acquireIPAddress(arrIP, "169.254");
                // The first 169.254 entry in ARP order is used. If there is none, the index throws
                // and ERROR is returned.
                this.TCPClient.Connect(arrIP[0], this.port);
                this.TCPClient.ReceiveTimeout = 1000;
                this.stream = this.TCPClient.GetStream();
                this.connectionMade = true;
                return OK;
            }
            catch (Exception exp)
            {
                return ERROR;
            }
        }

        /* Simple acquire arp function to read IP addresses in the ARP table */
        public void acquireIPAddress(List<IPAddress> addresses, string contains = null)
        {
            int bytesNeeded = 0;

            // The first call with a null buffer only asks for the required size. Any result other
            // than "insufficient buffer" (including an empty table) throws here.
            int result = GetIpNetTable(IntPtr.Zero, ref bytesNeeded, false);

            if (result != ERROR_INSUFFICIENT_BUFFER) {
                throw new Exception();
            }
            IntPtr buffer = IntPtr.Zero;

            try
            {
                buffer = Marshal.AllocCoTaskMem(bytesNeeded);
                result = GetIpNetTable(buffer, ref bytesNeeded, false);

                if (result != 0)
                {
                    throw new Exception();
                }

                // The table starts with a 4-byte row count, followed by the rows.
                int count = Marshal.ReadInt32(buffer);

                IntPtr currentBuffer = new IntPtr(buffer.ToInt64() + 4);
                MIB_IPNETROW[] arrIPAddrRow = new MIB_IPNETROW[count];
                for (int i = 0; i < count; i++)
                {
                    arrIPAddrRow[i] = (MIB_IPNETROW)Marshal.PtrToStructure(new IntPtr(currentBuffer.ToInt64() + (i * Marshal.SizeOf(typeof(MIB_IPNETROW)))), typeof(MIB_IPNETROW));

                    // dwAddr holds the address in network byte order. BitConverter on a
                    // little-endian machine yields the octets in dotted order.
                    IPAddress ipAddress = new IPAddress(BitConverter.GetBytes(arrIPAddrRow[i].dwAddr));

                    if (contains != null)
                    {
                        if (!ipAddress.ToString().Contains(contains))
                            continue;
                    }
                    addresses.Add(ipAddress);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(buffer);
            }
        } 	
		
		/* Very simplified return list */	
		public int client_dataAvailable(){
			if ((this.communicatorType != CLIENT) || (this.connectionMade != true))
				return ERROR;

			// Returns TRUE when at least one byte is waiting.
			if (!(this.TCPClient.Available > 0)){
				return FALSE;
			}

			return TRUE;
		}

		/* Function to read data from TCP stream that client has connected to */
		public int client_readFromStream(List<byte> bufferList, ref int appendLength){
			if ((this.communicatorType != CLIENT) || (this.connectionMade != true))
				return ERROR;
			try
			{
				byte[] buffer = new byte[256];    /// buffer for read
				// Blocks until data arrives or ReceiveTimeout elapses; a timeout is caught and
				// returns ERROR. A return of 0 means the peer closed the connection; it appends
				// nothing and still returns OK.
				appendLength = this.stream.Read(buffer, 0, buffer.Length);

				byte[] returnBuffer = new byte[appendLength];

				Array.Copy(buffer, returnBuffer, appendLength);
				bufferList.AddRange(returnBuffer);
				return OK;
			}
			catch (Exception exp)
			{
				return ERROR;
			}
		}

		/* A simple write stream that writes data in raw format to long as it takes */
		public int client_writeToStream(List<byte> bufferList){
			if ((this.communicatorType != CLIENT) || (this.connectionMade != true))
				return ERROR;
			try
			{
				Byte[] _bufferList = bufferList.ToArray();
				this.stream.Write(_bufferList , 0, _bufferList.Length);
				return OK;
			}
			catch (Exception exp)
			{
				return ERROR;
			}
		}
		public int listen_connectionPending(){
			if ((this.communicatorType != LISTEN) || (this.connectionMade != false))
				return ERROR;
			if (this.TCPListen.Pending()){
				return TRUE;
			}
			else{
				return FALSE;
			}
		}

		public System.Net.EndPoint listen_getEndPoint(){
			return this.TCPListen.LocalEndpoint;
		}

		/* listen_awaitConnection waits the incoming connections from hosts. client side is given a port where
		to connect */
		public int listen_awaitConnection(){
			if ((this.communicatorType != LISTEN) || (this.connectionMade != false))
				return ERROR;
			try
			{
				// Never blocks. When nothing is pending it returns FALSE, so callers must poll.
				if (this.TCPListen.Pending()){
					// The previous connection, if any, is closed before the new one replaces it.
					this.uninitializeClient();
					this.TCPClient = this.TCPListen.AcceptTcpClient();
				}
				else return FALSE;
				this.stream = this.TCPClient.GetStream();
				this.connectionMade = true;
				System.Net.EndPoint localEP = this.TCPClient.Client.LocalEndPoint;
				if (localEP.ToString().Contains("127.0.0.1"))
					this.localConnection = true;
				else
					this.localConnection = false;
				return OK;
			}
			catch (Exception exp)
			{
				return ERROR;
			}
		}

		/* This is intended to be used in LISTEN type class. Software will close psysically
		connection between endpoints */
		public int listen_closeConnection(){
			this.uninitializeStream();
			this.uninitializeListen();
			this.uninitializeClient();
			return OK;
		}
		/* Simple close connection method. There are more steps to shutdown client */
		public int client_closeConnection(){
			this.uninitializeClient();
			this.uninitializeListen();
			this.uninitializeStream();
			return OK;
		}

		public int listen_readFromStream(List<byte> bufferList, ref int appendLength){
			if ((this.communicatorType != LISTEN) || (this.connectionMade != true))
				return ERROR;
			try {
				byte[] buffer = new byte[256];    // buffer for read

				appendLength = this.stream.Read(buffer, 0, buffer.Length);

				byte[] returnBuffer = new byte[appendLength];

				Array.Copy(buffer, returnBuffer, appendLength);
				bufferList.AddRange(returnBuffer);

				return OK;
			}
			catch (Exception exp)
			{
				// Unlike the client read, a failure here clears connectionMade. The listener stays
				// active and the stream is kept until a new accept closes it.
				this.connectionMade = false;
				return ERROR;
			}
		}

		/* Function to write data streams */
		public int listen_writeToStream(List<byte> bufferList){
			if ((this.communicatorType != LISTEN) || (this.connectionMade != true))
				return ERROR;
			try
			{
				Byte[] _bufferList = bufferList.ToArray();

				this.stream.Write(_bufferList, 0, _bufferList.Length);

				return OK;
			}
			catch (Exception exp)
			{
				return ERROR;
			}

		}

		public int isConnectionMade(){
			if (this.communicatorType == UNINITIALIZED)
				return ERROR;
			else if (this.connectionMade == false)
				return FALSE;
			return TRUE;
		}

		public int dataAvailable(){
			if ((this.communicatorType == UNINITIALIZED) || (this.connectionMade != true))
				return ERROR;
			try {
				if (this.stream.DataAvailable)
					return TRUE;
				return FALSE;

			}
			catch (Exception exp)
			{
				return ERROR;
			}
		}

        public bool connectionMade = false;
        public bool localConnection = false;
        /* Text read after the last message taken, kept for the next one */
        public string unreadMessages = "";
        /* Now, public member variables */
        public int communicatorType = UNINITIALIZED;
        /* Listen mode to open up the TCP stream. That is a simple socket as well */
        private TcpListener TCPListen = null;
        /* TCPClient object to transfer and receive data trough TCP stream using socket. */
        private System.Net.Sockets.TcpClient TCPClient = null;
        /* Main object to transfer and receive data. Data transmission done this class object simply. */
        private System.Net.Sockets.NetworkStream stream = null;
        /// <summary>
        /// When generic TCPCommunicator is deleted than the function cleanup is called
        /// </summary>
        ~TCPCommunicator()
        {
            this.uninitializeTCPCommunicator();
        }
        /// Function to set the class type to Listen or Client
        public int setCommunicator(int TCPCommunicatorType)
        {
            // Any previous client or listener is torn down first, so switching modes releases port
            // 13000 before it is reused.
            this.uninitializeTCPCommunicator();
            switch (TCPCommunicatorType)
            {
                case LISTEN:
                    this.initializeListen();
                    return OK;
                case CLIENT:
                    this.initializeClient();
                    return OK;
                default:
                    return ERROR;
            }
        }

        /// Uniltialize should be clear ready for another connection to be made
        public int uninitializeTCPCommunicator()
        {
            try
            {
                this.uninitializeClient();
                this.uninitializeListen();
                this.uninitializeStream();
                this.uninitializeValues();
                return OK;
            }
            catch (Exception exp)
            {
                return ERROR;
            }
        }

        /// Function to initialize client.
        private int initializeClient()
        {
            this.TCPClient = new System.Net.Sockets.TcpClient();
            this.communicatorType = CLIENT;
            return OK;
        }

	/* intialize listener. Port must be given.
	According to IANA 1024-49151 are free to use but reserved ports.
	Windows uses port range from 49152-65535 that are dynamically allocated.
	By default the port is 13000 - so windows is path safe.
	*/
        private int initializeListen()
        {
            try
            {
                // If construction fails, TCPListen stays null and Start throws a
                // NullReferenceException.
                this.TCPListen = new TcpListener(IPAddress.Any, this.port);
            }
            catch { }
            this.TCPListen.Start();
            this.communicatorType = LISTEN;
            return OK;
        }

        /// Function to uninitialize client object.
        private void uninitializeClient()
        {
            if (this.TCPClient != null)
            {
                try
                {
                    // Shutdown fails on a socket that never connected. That exception is swallowed
                    // so that Close below still runs.
                    this.TCPClient.GetStream().Close();
                    this.TCPClient.Client.Shutdown(SocketShutdown.Both);
                }
                catch { }
                this.TCPClient.Close();
            }
            this.TCPClient = null;
        }

        /// Function to uninitialize listener object.
        private void uninitializeListen()
        {
            if (this.TCPListen != null)
            {
                try
                {
                    this.TCPListen.Server.Shutdown(SocketShutdown.Both);
                }
                catch { }
                this.TCPListen.Stop();
            }
            this.TCPListen = null;  
        }

        /// Stream class Close wrapper
        private void uninitializeStream()
        {
            if (this.stream != null)
            {
                this.stream.Close();
            }
            this.stream = null;
            this.connectionMade = false;
        }

        /// <summary>
        /// Clears the object if it is reinitialized.
        /// CLIENT, LISTEN, UNINITIALIZED values are
        /// TCPCommunicatorType object values.
        /// </summary>
        private void uninitializeValues()
        {
            this.connectionMade = false;
            this.communicatorType = UNINITIALIZED;
        }
    }
}
