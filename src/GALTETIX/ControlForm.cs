using System;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Principal;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System.IO.Ports;
using Microsoft.Win32;
using Ionic.Zip;
using System.Management;

using Meltenex.SECURITY;

using ElbeLix;
using Meltenex.GenericTCP;
using Meltenex.DRADARIO_S;
using Meltenex.DRADARIO_S.TCP;
using STATICS = Meltenex.DRADARIO_S.TCP.STATICS;

using GALTETIX;
using GALTETIX.AUTH;
using GALTETIX.CLIBS;
using GALTETIX.DEBUG;
using static GALTETIX.ENUMS.COMMANDS;
using static GALTETIX.ENUMS.FORCEMODES;
using static GALTETIX.ENUMS.PATTERNMODES;
using GALTETIX.UPDATE;
using GALTETIX.FORMS;

namespace GALTETIX
{
    public class ControlForm : Form
    {

        /// <summary>
        /// Body of the one-slot mailbox. A transport stores a parsed message here only while
        /// messageAvailable is false, and executionLoop clears that flag only after it has replied,
        /// so a stored message is not replaced before its command has finished.
        /// </summary>
        private List<string> readMessage;

        /// <summary>
        /// Product flags. They pick the splash and local GUI title, the authType and Settings name
        /// written during authentication, and which remote connections tcp_invalidConnection
        /// accepts. With ISVPG_S100 alone set, authentication yields LOCKAVAILABLE and only local
        /// connections whose first message is PING pass verification.
        /// </summary>
        private static bool ISVPG_S100 = true;
        private static bool ISVPG_2100 = false;
        private static bool ISVPG_2200 = false;
        private static bool ISVPG_2300 = false;

        // ================================
        // NO GUI MODE FOR DRADARIO-2100
        // ================================
        static bool NO_GUI = false; 
        /// <summary>
        /// ISBETA outranks the product flags in the splash text, in the authentication branch and
        /// in _CheckUSBLokCode, where a beta build accepts only the beta key code.
        /// </summary>
        static bool ISBETA = false;
        /// <summary>
        /// Computed once, when the static fields are initialised, from the value NO_GUI has just
        /// been given above; a later change to NO_GUI does not update it.
        /// </summary>
        static bool ALWAYSLOCALGUI = !NO_GUI;
        /// <summary>
        /// Copied into KEYLOK.SUPPRESSDEBUG on every auth_AUTHENTICATE call.
        /// </summary>
        public static bool SUPPRESSDEBUG = false;
        /// <summary>
        /// When true, the constructor and init_AllDisplays stop at modal checkpoint boxes, which
        /// block the calling thread until they are dismissed.
        /// </summary>
        static bool DEBUGMESSAGES = false;
        /// <summary>
        /// Read only in the NO_GUI branch of init_AllDisplays: when true the displays get their
        /// force and pattern settings staged but are neither forced nor redrawn.
        /// </summary>
        static bool DEBUG_NOPATTERN = false;
        /// <summary>
        /// Set by args_ProcessCommandLineArguments; when true, auth_AUTHENTICATE marks the session
        /// LOCKAVAILABLE without querying any dongle or taking the mutex.
        /// </summary>
        private Boolean DEBUG_DISABLEAUTHENTICATION = false;
        private Boolean DEBUG_DISABLEREPEATEDINITIALIZE = false;

        /// <summary>
        /// Shared by every thread in the class. init_AllDisplays empties and refills it on the UI
        /// thread, and each entry's listIndex equals its position; init_windowsInit also pairs
        /// entry i with WindowsMode.rawEDIDs[i], so both lists must keep the same device order.
        /// </summary>
        static public List<GALTETIX.STRUCTS.DISPLAYINFO> disps_displayInformationList = new List<GALTETIX.STRUCTS.DISPLAYINFO>();
        /// <summary>
        /// Created when the class loads; debug_addDebugMessage writes to it unless suppressDebug is
        /// set.
        /// </summary>
        private static frm_controlDebugConsole debug_debugConsole = new frm_controlDebugConsole();

        /// <summary>
        /// Created and opened in bw_TCPCommunicator_DoWork. If opening fails the object still
        /// exists but IsOpen stays false, so sendMessageToAll then writes to TCP only.
        /// </summary>
        SerialPort theSerialPort;

        /// <summary>
        /// Runs NVidiaHandle.initialize off the UI thread; the constructor starts it only when
        /// nvidiaConnected is true.
        /// </summary>
        private BackgroundWorker bw_DisplayForcePipe;
        /// <summary>
        /// Starts the execution and TCP read threads and opens the serial port; the constructor
        /// starts it once.
        /// </summary>
        private BackgroundWorker bw_TCPCommunicator;

        // ======================================
        // CONTROLS
        // ======================================
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button button_openGUI;
        private System.Windows.Forms.Button button_quitDRADARIO;
        private System.Windows.Forms.StatusStrip statusStrip_dradario;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel_info;
        private System.Windows.Forms.MenuStrip menuStrip_dradario;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem manualToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem purchaseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitApplicationToolStripMenuItem;
        private System.Windows.Forms.Button button_reinitialize;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolStripMenuItem licenseToolStripMenuItem;
        private System.Windows.Forms.Timer timer_autoGUI;
        private System.Windows.Forms.ToolStripMenuItem debugConsoleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem audioToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toggleAudioToolStripMenuItem;
        public System.Windows.Forms.Timer timer_noGUI_detectDisplays;

        public static Boolean nvidiaAvailable = false;

        /// <summary>
        /// Mailbox flag: set by a transport after it stores a message, cleared by executionLoop
        /// after the reply; both transports also spin on it before storing.
        /// </summary>
        private Boolean messageAvailable = false;
        // Held while a transport waits for the previous message to be taken and stores its own.
        private readonly object messageLock = new object();

        // ======================================
        // NETWORK
        // ======================================
        Meltenex.GenericTCP.TCPCommunicator tcp_networkCommunicator = new Meltenex.GenericTCP.TCPCommunicator(TCPCommunicator.LISTEN);
        ASCIIEncoding tcp_byteEncoder = new ASCIIEncoding();
        /// <summary>
        /// Overwritten by each ENUMERATE, STATUS and SYNCHRONIZE reply just before it is sent.
        /// </summary>
        List<byte> tcp_sendBytes = new List<byte>();
        List<byte> tcp_receiveBytes = new List<byte>();
        /// <summary>
        /// Written only by messageReadLoop_TCP: first with the verification message, then with each
        /// later message before it is handed to readMessage.
        /// </summary>
        List<String> tcp_receivedMessage;

        /// <summary>
        /// Name of the last key-down seen by reactToButtonPress, the release name included;
        /// fpgui_reactHoldTimer reads it when the 3000 ms hold timer elapses.
        /// </summary>
        private static string fpgui_heldKey;

        // ============================================
        // FPGUI
        // ============================================
        internal static FrontPanelGUI fpgui;

        /// <summary>
        /// Serial text collected across DataReceived events until a '\0' ends a message; whatever
        /// follows the last '\0' stays here for the next event.
        /// </summary>
        String theSerialPort_InputString = "";

        /// <summary>
        /// Serialises auth_AUTHENTICATE between the UI thread, where key handlers call it, and the
        /// execution thread, which calls it before every command.
        /// </summary>
        static Mutex mut = new Mutex();

        /// <summary>
        /// The two dongle kinds isUSBLokPresent can detect; None is the starting value.
        /// </summary>
        private enum USB_Security_Dongles
        {
            None,
            KEYLOK,
            MATRIX
        }

        /// <summary>
        /// Set by isUSBLokPresent and read by _CheckUSBLokCode to choose how the key data is read.
        /// </summary>
        private static USB_Security_Dongles currentSecurityDongle = USB_Security_Dongles.None;

        /// <summary>
        /// False while init_AllDisplays tears down and rebuilds the display list, true once it
        /// finishes; executionLoop waits on it before taking any command, INITIALIZE waits on it
        /// before its ACK, and the front-panel handlers ignore input while it is false.
        /// </summary>
        public static Boolean initComplete = false;

        /// <summary>
        /// Replaced with a fresh instance on every dongle check, so its authType holds only what
        /// the latest check set.
        /// </summary>
        private static AUTHENTICATION auth_authentication = new AUTHENTICATION();

        private string _NOUSBLOKDETECTED = "No license dongle detected\nProgram will now close.";
        private string _NOUSBLOKTITLE = "Meltenex Authentication Error";
        /// <summary>
        /// Once _CheckUSBLokCode sets it, later checks skip the key-code comparison; a check with a
        /// stored serial first recomputes it through doubleCheckUSBLokSerial.
        /// </summary>
        private bool _CODEVALID = false;
        /// <summary>
        /// Zero until _CheckUSBLokCode first reads a dongle serial; a non-zero value makes later
        /// checks compare the attached dongles against it.
        /// </summary>
        private int _USBLOCKSERIAL = 0;

        /// <summary>
        /// Starts at 8000 and is set to 3000 by each FORCE command.
        /// </summary>
        public int infoPanelDelay = 8000;

        /// <summary>
        /// Polls every 100 ms until a transport has stored a message. The returned list is a copy,
        /// so the caller can remove elements without changing readMessage; the flag is left set and
        /// executionLoop clears it after replying. It never returns false.
        /// </summary>
        internal bool awaitRemoteMessage(out List<String> message) 
        {
            message = new List<String>();

            while(!messageAvailable)
            {
                Thread.Yield();
                Thread.Sleep(100);
            }
            message = new List<string>(readMessage);
            return true;
        }

        /// <summary>
        /// Replies go to every open channel: the serial port when open, then the TCP client when
        /// connected. One try covers both writes, so an exception from the serial side, including
        /// theSerialPort not yet being assigned, returns false without the TCP write being tried.
        /// </summary>
        internal bool sendMessageToAll(List<byte> message) 
        {
            try
            {
                if (theSerialPort.IsOpen)
                    theSerialPort.Write(message.ToArray(), 0, message.Count);
                if (tcp_networkCommunicator.connectionMade)
                    tcp_networkCommunicator.listen_writeToStream(message);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs on the serial port's event thread for each received chunk. Each pass parses from
        /// the start of the buffer and then drops everything up to and including the first '\0', so
        /// a chunk with two terminators is handed over as two messages in turn. Because the handler
        /// waits inside the lock until the slot is empty, a serial message is held until the
        /// running command has replied.
        /// </summary>
        internal void messageReadLoop_RS232(Object port, SerialDataReceivedEventArgs args) 
        {
            SerialPort sp = (SerialPort)port;
            String buffer = sp.ReadExisting();

            theSerialPort_InputString += buffer;
            while (theSerialPort_InputString.Contains("\0"))
            {
                // As for TCP, the previous message is taken before this one replaces it, and each
                // message that came in the same chunk is taken in turn.
                lock (messageLock)
                {
                    while (messageAvailable) Thread.Sleep(10);
                    readMessage = STATICS.parseDRADARIOMessage(theSerialPort_InputString);
                    // IndexOf finds the first terminator, so exactly one message leaves the buffer
                    // per pass: "A\0B\0C" becomes "B\0C", then "C", which waits for more text.
                    theSerialPort_InputString = theSerialPort_InputString.Substring(theSerialPort_InputString.IndexOf('\0') + 1);
                    messageAvailable = true;
                }
            }
        }

        /// <summary>
        /// Waits for a network connection, verifies it and reads its messages
        /// </summary>
        internal void messageReadLoop_TCP()
        {
            // Each pass of the outer loop serves one connection: pause a second, wait for a
            // client, verify its first message, ACK it, then feed its messages to the mailbox
            // until the connection drops. A communicator that is not of LISTEN type makes every
            // pass end at the type check, so the loop idles. Failed waits, unreadable first
            // messages and rejected connections all restart the outer loop.
            while (true)
            {
                GC.Collect();
                try
                {
                    Thread.Sleep(1000);
                }
                catch { }

                if (tcp_networkCommunicator.communicatorType != TCPCommunicator.LISTEN)
                    continue;

                debug_addDebugMessage("Awaiting Connection...");
                try
                {
                    // The status strip belongs to the UI thread, so the label is set through
                    // Invoke; a failure, such as a window handle not yet created, is ignored and
                    // only the label text is lost.
                    statusStrip_dradario.Invoke(new Action(() =>
                    {
                        toolStripStatusLabel_info.Text = "Initialized... Waiting For Connection";
                    }));
                }
                catch { }

                try
                {
                    // Polls the communicator every 100 ms; any exception abandons this pass and
                    // the outer loop starts over after its one-second pause.
                    while (!tcp_networkCommunicator.connectionMade)
                    {
                        tcp_networkCommunicator.listen_awaitConnection();
                        Thread.Yield();
                        Thread.Sleep(100);
                    }
                }
                catch
                {
                    continue;
                }

                debug_addDebugMessage("Connection Aquired. Verifying...");
                // The first message of a connection is used only for verification; it is never
                // placed in the mailbox.
                if (!STATICS.receiveDRADARIOMessage(tcp_networkCommunicator, out tcp_receivedMessage))
                    continue;

                // tcp_invalidConnection returns true to reject; the client then gets no reply and
                // a new pass begins.
                if (tcp_invalidConnection(tcp_networkCommunicator, tcp_receivedMessage))
                {
                    debug_addDebugMessage("Invalid Connection.\n----------");
                    continue;
                }

                debug_addDebugMessage("Connection is valid.");
                toolStripStatusLabel_info.Text = "Valid connection made.";
                // The ACK confirms verification to the client before any command is taken from it.
                remote_sendACK();
                try
                {
                    // Nothing in this loop enables the open-GUI button again; executionLoop
                    // enables it once, when it starts.
                    button_openGUI.Invoke(new Action(() =>
                    {
                        button_openGUI.Enabled = false;
                    }));
                }
                catch { }

                // Reads until connectionMade turns false; a failed read simply tries again.
                while (!tcp_connectionDropped())
                {
                    // The stream is left to the command being executed (SYNCHRONIZE reads its file from it).
                    while (messageAvailable) Thread.Sleep(10);
                    if (STATICS.receiveDRADARIOMessage(tcp_networkCommunicator, out tcp_receivedMessage))
                    {
                        // An RS232 message may have come in during the read: it is taken first.
                        lock (messageLock)
                        {
                            while (messageAvailable) Thread.Sleep(10);
                            // The list object itself is handed over; awaitRemoteMessage copies it
                            // before the command uses it.
                            readMessage = tcp_receivedMessage;
                            messageAvailable = true;
                        }
                        Thread.Yield();
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control window, its menus and timers, and wires every event handler used
        /// below. The constructor calls it only after authentication, so no control exists during
        /// the first dongle check. timer_autoGUI is created enabled with a 300 ms interval, so its
        /// ticks begin once the message loop runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlForm));
            this.bw_DisplayForcePipe = new System.ComponentModel.BackgroundWorker();
            this.bw_TCPCommunicator = new System.ComponentModel.BackgroundWorker();
            this.button_openGUI = new System.Windows.Forms.Button();
            this.button_quitDRADARIO = new System.Windows.Forms.Button();
            this.statusStrip_dradario = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel_info = new System.Windows.Forms.ToolStripStatusLabel();
            this.menuStrip_dradario = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.licenseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitApplicationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.debugConsoleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manualToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.purchaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.audioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toggleAudioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.button_reinitialize = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.timer_autoGUI = new System.Windows.Forms.Timer(this.components);
            this.timer_noGUI_detectDisplays = new System.Windows.Forms.Timer(this.components);
            this.statusStrip_dradario.SuspendLayout();
            this.menuStrip_dradario.SuspendLayout();
            this.SuspendLayout();
            // 
            // bw_DisplayForcePipe
            // 
            this.bw_DisplayForcePipe.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_DisplayForcePipe_DoWork);
            // 
            // bw_TCPCommunicator
            // 
            this.bw_TCPCommunicator.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_TCPCommunicator_DoWork);
            // 
            // button_openGUI
            // 
            this.button_openGUI.Location = new System.Drawing.Point(12, 27);
            this.button_openGUI.Name = "button_openGUI";
            this.button_openGUI.Size = new System.Drawing.Size(103, 23);
            this.button_openGUI.TabIndex = 0;
            this.button_openGUI.Text = "Open Local &GUI";
            this.button_openGUI.UseVisualStyleBackColor = true;
            this.button_openGUI.Click += new System.EventHandler(this.button_openGUI_Click);
            // 
            // button_quitDRADARIO
            // 
            this.button_quitDRADARIO.Location = new System.Drawing.Point(247, 27);
            this.button_quitDRADARIO.Name = "button_quitDRADARIO";
            this.button_quitDRADARIO.Size = new System.Drawing.Size(75, 23);
            this.button_quitDRADARIO.TabIndex = 1;
            this.button_quitDRADARIO.Text = "&Quit DRADARIO-S";
            this.button_quitDRADARIO.UseVisualStyleBackColor = true;
            this.button_quitDRADARIO.Click += new System.EventHandler(this.button_quitDRADARIO_Click);
            // 
            // statusStrip_dradario
            // 
            this.statusStrip_dradario.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel_info});
            this.statusStrip_dradario.Location = new System.Drawing.Point(0, 57);
            this.statusStrip_dradario.Name = "statusStrip_dradario";
            this.statusStrip_dradario.Size = new System.Drawing.Size(327, 22);
            this.statusStrip_dradario.SizingGrip = false;
            this.statusStrip_dradario.TabIndex = 3;
            this.statusStrip_dradario.Text = "statusStrip1";
            // 
            // toolStripStatusLabel_info
            // 
            this.toolStripStatusLabel_info.Name = "toolStripStatusLabel_info";
            this.toolStripStatusLabel_info.Size = new System.Drawing.Size(110, 17);
            this.toolStripStatusLabel_info.Text = "Initialized... Waiting";
            // 
            // menuStrip_dradario
            // 
            this.menuStrip_dradario.BackColor = System.Drawing.SystemColors.MenuBar;
            this.menuStrip_dradario.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.helpToolStripMenuItem,
            this.audioToolStripMenuItem});
            this.menuStrip_dradario.Location = new System.Drawing.Point(0, 0);
            this.menuStrip_dradario.Name = "menuStrip_dradario";
            this.menuStrip_dradario.Size = new System.Drawing.Size(327, 24);
            this.menuStrip_dradario.TabIndex = 4;
            this.menuStrip_dradario.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.licenseToolStripMenuItem,
            this.exitApplicationToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // licenseToolStripMenuItem
            // 
            this.licenseToolStripMenuItem.Enabled = false;
            this.licenseToolStripMenuItem.Name = "licenseToolStripMenuItem";
            this.licenseToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.licenseToolStripMenuItem.Text = "License...";
            this.licenseToolStripMenuItem.Visible = false;
            this.licenseToolStripMenuItem.Click += new System.EventHandler(this.licenseToolStripMenuItem_Click);
            // 
            // exitApplicationToolStripMenuItem
            // 
            this.exitApplicationToolStripMenuItem.Name = "exitApplicationToolStripMenuItem";
            this.exitApplicationToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.exitApplicationToolStripMenuItem.Text = "E&xit Application";
            this.exitApplicationToolStripMenuItem.Click += new System.EventHandler(this.exitApplicationToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.debugConsoleToolStripMenuItem,
            this.manualToolStripMenuItem,
            this.purchaseToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // debugConsoleToolStripMenuItem
            // 
            this.debugConsoleToolStripMenuItem.Name = "debugConsoleToolStripMenuItem";
            this.debugConsoleToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.B)));
            this.debugConsoleToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.debugConsoleToolStripMenuItem.Text = "Debug &Console";
            this.debugConsoleToolStripMenuItem.Visible = false;
            this.debugConsoleToolStripMenuItem.Click += new System.EventHandler(this.debugConsoleToolStripMenuItem_Click);
            // 
            // manualToolStripMenuItem
            // 
            this.manualToolStripMenuItem.Enabled = false;
            this.manualToolStripMenuItem.Name = "manualToolStripMenuItem";
            this.manualToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.manualToolStripMenuItem.Text = "Manual";
            // 
            // purchaseToolStripMenuItem
            // 
            this.purchaseToolStripMenuItem.Enabled = false;
            this.purchaseToolStripMenuItem.Name = "purchaseToolStripMenuItem";
            this.purchaseToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.purchaseToolStripMenuItem.Text = "Purchase...";
            this.purchaseToolStripMenuItem.Visible = false;
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.aboutToolStripMenuItem.Text = "&About...";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // audioToolStripMenuItem
            // 
            this.audioToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toggleAudioToolStripMenuItem});
            this.audioToolStripMenuItem.Enabled = false;
            this.audioToolStripMenuItem.Name = "audioToolStripMenuItem";
            this.audioToolStripMenuItem.Size = new System.Drawing.Size(51, 20);
            this.audioToolStripMenuItem.Text = "Audio";
            // 
            // toggleAudioToolStripMenuItem
            // 
            this.toggleAudioToolStripMenuItem.Name = "toggleAudioToolStripMenuItem";
            this.toggleAudioToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
            this.toggleAudioToolStripMenuItem.Text = "Toggle Audio";
            this.toggleAudioToolStripMenuItem.Click += new System.EventHandler(this.toggleAudioToolStripMenuItem_Click);
            // 
            // button_reinitialize
            // 
            this.button_reinitialize.Location = new System.Drawing.Point(121, 27);
            this.button_reinitialize.Name = "button_reinitialize";
            this.button_reinitialize.Size = new System.Drawing.Size(103, 23);
            this.button_reinitialize.TabIndex = 5;
            this.button_reinitialize.Text = "Re-&Initialize DRADARIO";
            this.button_reinitialize.UseVisualStyleBackColor = true;
            this.button_reinitialize.Click += new System.EventHandler(this.button_reinitialize_Click);
            // 
            // timer_autoGUI
            // 
            this.timer_autoGUI.Enabled = true;
            this.timer_autoGUI.Interval = 300;
            this.timer_autoGUI.Tick += new System.EventHandler(this.timer_autoGUI_Tick);
            // 
            // timer_noGUI_detectDisplays
            // 
            this.timer_noGUI_detectDisplays.Interval = 1000;
            this.timer_noGUI_detectDisplays.Tick += new System.EventHandler(this.timer_noGUI_detectDisplays_Tick);
            // 
            // ControlForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(327, 79);
            this.Controls.Add(this.button_reinitialize);
            this.Controls.Add(this.statusStrip_dradario);
            this.Controls.Add(this.menuStrip_dradario);
            this.Controls.Add(this.button_quitDRADARIO);
            this.Controls.Add(this.button_openGUI);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip_dradario;
            this.Name = "ControlForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "DRADARIO-S Control Panel";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ControlForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ControlForm_FormClosed);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ControlForm_KeyPress);
            this.statusStrip_dradario.ResumeLayout(false);
            this.statusStrip_dradario.PerformLayout();
            this.menuStrip_dradario.ResumeLayout(false);
            this.menuStrip_dradario.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Backed by the persisted settings: every assignment also saves them, so each 'd' key
        /// press writes the settings file.
        /// </summary>
        public static Boolean suppressDetailsPane {
            get 
            { 
                return GALTETIX.Properties.Settings.Default.SUPPRESSDETAILSPANE;
            }
            set 
            { 
                GALTETIX.Properties.Settings.Default.SUPPRESSDETAILSPANE = value;
                GALTETIX.Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Filled from Settings.Version in the constructor; all three receive the same stored
        /// value, which authentication writes back as the version of the detected product.
        /// </summary>
        String galteTix100Version;
        String dradario2100Version;
        String dradario2200Version;
        /// <summary>
        /// Set in the constructor before the front panel starts, so the static handlers
        /// (toggleScreens, _trySafeMode, fpgui_DetectDisplays) can reach this instance.
        /// </summary>
        public static ControlForm theControlForm;

        /// <summary>
        /// Reads arguments as key/value pairs, two at a time: ["DEBUG_DISABLEAUTHENTICATION",
        /// "true"] sets that flag, and an unknown key skips its value as well. Convert.ToBoolean
        /// accepts only true or false in any letter case and throws otherwise, and a known key
        /// given last without a value throws IndexOutOfRangeException; the constructor calls this
        /// outside its try, so either ends construction.
        /// </summary>
        private void args_ProcessCommandLineArguments(String[] arguments) 
        {
            for (int i = 0; i < arguments.Length; i += 2)
            {
                String key = arguments[i];
                switch (key)
                {
                    case "DEBUG_STARTPIPEMODEPROCESS":
                        NVidiaHandle.DEBUG_STARTPIPEMODEPROCESS = Convert.ToBoolean(arguments[i + 1]);
                        break;
                    case "DEBUG_DISABLEAUTHENTICATION":
                        DEBUG_DISABLEAUTHENTICATION = Convert.ToBoolean(arguments[i + 1]);
                        break;
                    case "DEBUG_DISABLEREPEATEDINITIALIZE":
                        DEBUG_DISABLEREPEATEDINITIALIZE = Convert.ToBoolean(arguments[i + 1]);
                        break;
                }
            }
        }

        /// <summary>
        /// Gate for toggleScreens: cleared while cmd_FORCE runs and set when it ends, so screen
        /// toggling does nothing until the first FORCE completes.
        /// </summary>
        public bool toggleDisplay_enabled = false;


        /// <summary>
        /// Start-up order matters: the single-instance check and dongle authentication happen
        /// before any control exists; the front panel, LCD server and TCP worker start before the
        /// displays are initialised; and the display list is built synchronously on this thread
        /// before the local GUI opens. An exception inside the try is logged, shown twice (full
        /// text, then message) and ends the process.
        /// </summary>
        public ControlForm()
        {
            // Debug output is let through for this one message and then suppressed for the rest of
            // start-up.
            suppressDebug = false;
            debug_addDebugMessage("Initializing...");
            suppressDebug = true;

            galteTix100Version = GALTETIX.Properties.Settings.Default.Version;
            dradario2100Version = GALTETIX.Properties.Settings.Default.Version;
            dradario2200Version = GALTETIX.Properties.Settings.Default.Version;
            args_ProcessCommandLineArguments(Program.arguments);
            

            try
            {

                if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE");
                // Runs before the splash and the dongle check, so a second copy exits without
                // touching the dongle.
                preventDuplicateInstance();
                
                if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE");
                String splashVersion = "";
                // ISBETA takes precedence over the product flags; with the current flags the
                // splash reads DRADARIO-S100.
                if (ISBETA) splashVersion = "DRADARIO BETA";
                else if (ISVPG_2200) splashVersion = "DRADARIO-2200";
                else if (ISVPG_S100) splashVersion = "DRADARIO-S100";
                
                if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE");
                if (!NO_GUI)
                {
                    GALTETIX.FORMS.METHODS.WAITSPLASH(splashVersion);
                }
                
                if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE");
                // Authentication runs before InitializeComponent; an INVALID result exits the
                // process inside it.
                auth_AUTHENTICATE();

                if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE");
                InitializeComponent();
                theControlForm = this;
                // Filled once here; a second call to hotkeys_prepareHotkeys would throw, because
                // Dictionary.Add rejects existing keys.
                hotkeys_prepareHotkeys();
                fpgui = new FrontPanelGUI();
                fpgui_addSystemMenu();
                fpgui.Start();
                // Attached once here, so each Elapsed event of the hold timer calls
                // fpgui_reactHoldTimer once.
                fpgui_HOLD_TIMER.Elapsed += fpgui_reactHoldTimer;

                // Cached for start-up and init decisions; cmd_STATUS asks WindowsMode again rather
                // than using this value.
                nvidiaConnected = WindowsMode.determineIfNvidiaConnected();

                if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE");
                // The control form is hidden for every authType other than ADVANCED.
                if (auth_authentication.authType != GALTETIX.AUTH.AUTHENTICATION.AuthenticationType.ADVANCED)
                {
                    this.Visible = false;
                }

                

                // The wait loop below ends only when NVidiaHandle.pipesReady is true. Without a
                // connected GPU the flag starts true and the wait is skipped; with one it starts
                // false and the worker running NVidiaHandle.initialize is started first.
                NVidiaHandle.pipesReady = !nvidiaConnected;
                if (nvidiaConnected) bw_DisplayForcePipe.RunWorkerAsync();
                // Each output line of the LCD server process arrives in LCDServerOutput.
                LCDCONTROL.startLCDServer(LCDServerOutput);
                if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE Beginning TCP Communication");
                // The execution thread this worker starts waits on initComplete, so no remote
                // command runs before init_AllDisplays below finishes.
                bw_TCPCommunicator.RunWorkerAsync();

                while (!NVidiaHandle.pipesReady)
                {
                    Thread.Yield();
                    Thread.Sleep(100);
                }
                
                if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE init all");
                // Called on the thread that creates the form, where InvokeRequired is false, so
                // init_AllDisplays does its work inline and sets initComplete at the end.
                init_AllDisplays();

                if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE done init");



                // With the current flags (S100 set, NO_GUI clear) this is where the local GUI
                // opens; the block further down opens it instead for a 2200 build.
                if (ISVPG_S100 && !NO_GUI)
                {
                    openLocalGUI();
                }

                // In NO_GUI mode the control form is hidden and minimised and the
                // display-detection timer is started.
                if (NO_GUI)
                {
                    this.Hide();
                    this.WindowState = FormWindowState.Minimized;

                    timer_noGUI_detectDisplays.Enabled = true;
                    timer_noGUI_detectDisplays.Start();

                    

                }

                // The audio menu is offered to 2200 and NO_GUI builds only; ALWAYSLOCALGUI is
                // false exactly when NO_GUI is true, so only a 2200 build opens the local GUI
                // here.
                if (ISVPG_2200 || NO_GUI)
                {
                    audioToolStripMenuItem.Enabled = true;

                    if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE");
                    if (ALWAYSLOCALGUI) openLocalGUI();
                }
            }
            catch (Exception e)
            {
                // The exception is logged before the boxes are shown, and exit_performExit then
                // ends the process, so a failed start does not leave the form running.
                ELog.SaveExceptionNoisy(e, "Fatal error in ControlForm constructor");
                MessageBox.Show(e.ToString());
                MessageBox.Show(e.Message);
                 exit_performExit();
            }

            
            

        }

        /// <summary>
        /// Sets DontShowUI to 1 under the Windows Error Reporting key in HKLM. On a 64-bit OS the
        /// key is opened through the 64-bit registry view, so a 32-bit process writes the real key
        /// rather than the redirected one. Writing HKLM needs administrator rights, and OpenSubKey
        /// returns null for a missing key, which makes SetValue throw.
        /// </summary>
        private static void setupDisableErrorUI()
        {
            if (System.Environment.Is64BitOperatingSystem)
            {

                RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                rk = rk.OpenSubKey(@"SOFTWARE\Microsoft\Windows\Windows Error Reporting", true);
                rk.SetValue("DontShowUI", 1, RegistryValueKind.DWord);
                rk.Close();
            }
            else
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\Windows Error Reporting", true);
                rk.SetValue("DontShowUI", 1, RegistryValueKind.DWord);
                rk.Close();
            }
        }


        /// <summary>
        /// Runs devcon.exe from the _PROCS folder under the current directory twice: first to
        /// remove USB devices, then to rescan. Each reading loop runs until the tool closes its
        /// standard output, so the rescan starts only after the removal has finished writing. Each
        /// output line is followed by a blank line, both outputs are shown in message boxes, and
        /// standard error is redirected but not shown.
        /// </summary>
        private void resetAllUSBDevices()
        {
            
            Process p = new Process();
            p.StartInfo.FileName = "_PROCS\\devcon.exe";
            p.StartInfo.Arguments = "Remove @usb\\*";
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.UseShellExecute = false;
            p.Start();
            Thread.Sleep(300);
            String errors = "";

            String msg;
            while (!p.StandardOutput.EndOfStream)
            {
                msg = p.StandardOutput.ReadLine() + "\n\n";
                errors += msg;
            }

            Process p2 = new Process();
            p2.StartInfo.FileName = "_PROCS\\devcon.exe";
            p2.StartInfo.Arguments = "Rescan";
            p2.StartInfo.RedirectStandardError = true;
            p2.StartInfo.RedirectStandardOutput = true;
            p2.StartInfo.UseShellExecute = false;
            p2.Start();
            Thread.Sleep(300);
            String errors2 = "";
            while (!p2.StandardOutput.EndOfStream)
            {
                msg = p2.StandardOutput.ReadLine() + "\n\n";
                errors2 += msg;
            }

            System.Windows.Forms.MessageBox.Show(errors);
            System.Windows.Forms.MessageBox.Show(errors2);
        
        }


        /// <summary>
        /// Called on the process-output thread for each LCD server line. A null Data marks the end
        /// of the output stream and is ignored; otherwise the line goes to the scroll-menu handler
        /// while the front panel is in a scroll menu, and to the normal handler otherwise.
        /// </summary>
        private void LCDServerOutput(object o, DataReceivedEventArgs d)
        {
            if (d.Data == null) return;
            if (fpgui.isInScrollMenu) reactToButtonPressScrollMenu(d.Data);
            else reactToButtonPress(d.Data);
        }

        /// <summary>
        /// Counts processes whose name equals this one or the part of it before the first dot, so a
        /// process named "App.vshost" also counts processes named "App". The current process always
        /// matches itself, so a count above one means another copy is running.
        /// </summary>
        private void preventDuplicateInstance()
        {
            String thisprocessname = Process.GetCurrentProcess().ProcessName;
            if ((from p in Process.GetProcesses()
                 where (p.ProcessName == thisprocessname) || (p.ProcessName == thisprocessname.Split('.').First())
                 select p).Count() > 1)
            {
                MessageBox.Show("Application already running.", "Startup Error");
                exit_performExit();
            }
        }

        frm_licensekey licenseForm;

        /// <summary>
        /// An open license form is closed before a new one is shown modally. After it closes, a
        /// non-ADVANCED session without a valid stored serial ends the application.
        /// </summary>
        private void license_showLicenseForm() 
        {
            if (licenseForm != null) 
            {
                licenseForm.Close();
            }

            licenseForm = new frm_licensekey();
            licenseForm.ShowDialog();
            if (auth_authentication.authType != GALTETIX.AUTH.AUTHENTICATION.AuthenticationType.ADVANCED)
            {
                if (!GALTETIX.Properties.Settings.Default.SERIALVALID)
                {
                    exit_performExit();
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole display list. Off the UI thread it re-runs itself there through
        /// Invoke, which waits for the work to finish, so the spin on initComplete that follows
        /// normally returns at once. On the UI thread it closes the old display windows, builds new
        /// records with up to ten tries, binds them to screens, applies mosaic doubling and, in
        /// NO_GUI mode, forces each display, setting initComplete last.
        /// </summary>
        internal void init_AllDisplays() 
        {
            // Cleared first so the front-panel handlers ignore input and waiting callers keep
            // waiting while the list is torn down and rebuilt.
            initComplete = false;
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(init_AllDisplays));
                while (!initComplete)
                {
                    Thread.Yield();
                }

            }
            else
            {
                if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE clear di list");
                foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList)
                {
                    Cursor.Show();
                    debug_addDebugMessage("Closing current displays.");
                    // Windows that belong to another thread are closed and disposed on that thread
                    // through Invoke, details panel first; any failure is swallowed so the
                    // remaining displays are still torn down.
                    if (displayInformation.displayForm.InvokeRequired)
                    {
                        try
                        {
                            displayInformation.detailsPanel.Invoke(new Action(displayInformation.detailsPanel.Close));
                            displayInformation.detailsPanel.Invoke(new Action(displayInformation.detailsPanel.Dispose));

                            displayInformation.displayForm.Invoke(new Action(displayInformation.displayForm.Close));

                            displayInformation.displayForm.Invoke(new Action(displayInformation.displayForm.Dispose));
                        }
                        catch {}
                    }
                    else
                    {
                        try
                        {
                            if (displayInformation.detailsPanel != null)
                            displayInformation.detailsPanel.Close();
                            displayInformation.displayForm.Close();
                            displayInformation.displayForm.Dispose();
                            displayInformation.detailsPanel.Dispose();
                        }
                        catch {}
                    }

                    // Reached for every display whether or not closing its windows succeeded,
                    // since those failures are swallowed above.
                    displayInformation.removeMenuItem();

                }
                // Processes pending window messages so the closes take effect before the list that
                // referenced the windows is cleared.
                Application.DoEvents();
                disps_displayInformationList.Clear();

                if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE begin windows init");
                Boolean resetRequired = false;
                int initAttempts = 0;
                do
                {
                    resetRequired = false;
                    try
                    {
                        init_windowsInit();
                    }
                    catch
                    {
                        // A failed attempt's displays are dropped, so a retry does not list them
                        // twice; after ten failed attempts no display is listed.
                        disps_displayInformationList.Clear();
                        // Trace: the first failure makes initAttempts 1 (1 < 10, retry), the ninth
                        // makes it 9 (retry once more), and the tenth makes it 10, which ends the
                        // loop.
                        resetRequired = ++initAttempts < 10;
                    }
                } while (resetRequired);

                if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE begin nvidia init");
                // The GPU-specific EDID enumeration runs only when nvidiaConnected was detected at
                // start-up.
                if (nvidiaConnected) init_nvidiaInit();
                
                if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE begin audio init");

                if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE begin extra init");


                // Both steps run after the list is rebuilt, so the front panel and the display
                // windows see the new records.
                fpgui_setFrontPanelDisplayInfo();
                setScreens();

                // Mosaic mode doubles every width, in the supported list and in the preferred
                // timing: a 1920x1080 timing becomes 3840x1080. Each supported timing is copied
                // out, changed and written back by index. init_windowsInit has just replaced these
                // lists from EDID, so each rebuild doubles the fresh values once.
                if (mosaicMode) 
                {
                    foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList) 
                    {
                        for (int i = 0; i < displayInformation.supportedTimings.Count; i++) 
                        {
                            WindowsMode.DeviceMode mode = displayInformation.supportedTimings[i];
                            mode.dmPelsWidth *= 2;
                            displayInformation.supportedTimings[i] = mode;
                        }
                        displayInformation.preferredTiming.dmPelsWidth *= 2;
                        
                    }
                }

                try
                {
                    // NO_GUI start-up: every display is staged for a DEFINED force at its
                    // preferred timing, marked INTERLACED or PROGRESSIVE from that timing with
                    // technique AUTO, keeps its current pattern as a generated one, and is then
                    // forced and redrawn unless DEBUG_NOPATTERN is set. A failure building one
                    // force structure leaves that display's previous structure staged.
                    if (NO_GUI)
                    {
                        foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList)
                        {
                            displayInformation.forceMode_update = FORCEMODE.DEFINED;
                            try
                            {
                                displayInformation.forceStructure_update = new GALTETIX.STRUCTS.FORCESTRUCTURE_NVIDIA(displayInformation.preferredTiming.dmPelsWidth.ToString(), displayInformation.preferredTiming.dmPelsHeight.ToString(), displayInformation.preferredTiming.dmDisplayFrequency.ToString(), displayInformation.preferredTiming.dmBitsPerPel.ToString(), displayInformation.preferredTiming.isInterlaced() ? "INTERLACED" : "PROGRESSIVE", "AUTO");
                            }
                            catch
                            {
                                
                            }
                            displayInformation.patternMode_update = PATTERNMODE.GENERATED;
                            displayInformation.patternStructure_update = displayInformation.patternStructure_current;
                            if (!DEBUG_NOPATTERN)
                            {
                                displayInformation.force_forceSelf();
                                displayInformation.redrawSelf();
                            }
                        }
                    }
                }
                catch
                {

                }
                
                try
                {
                    // Failures here are ignored so that initComplete is still set below.
                    fpgui.setBusy(false);
                }
                catch
                {
                }

                if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE init complete");
                initComplete = true;
            }
        }

        /// <summary>
        /// Pushes each display's enabled or disabled state to the front panel.
        /// </summary>
        internal void fpgui_setFrontPanelDisplayInfo() 
        {
            foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList)
            {
                displayInformation.updateFrontPanelGUI(displayInformation.isDisabled);

            }
        }

        /// <summary>
        /// Logs the start and enumerates EDIDs through NVidiaHandle.
        /// </summary>
        static void init_nvidiaInit()
        {
            debug_addDebugMessage("Beginning Nvidia Initialization");
            
            nvidia_enumerateDisplays();



        }

        static void nvidia_enumerateDisplays()
        {
            NVidiaHandle.enumDisplays_EDID();
        }

        /// <summary>
        /// Creates one record per entry of WindowsMode.devicesAndModes, in that order, then in a
        /// second pass replaces each record's timings and names with data parsed from the raw EDID
        /// at the same index. Records start disabled, with the OS mode list as their timings and a
        /// default force mode from its first entry. An exception anywhere, such as an empty mode
        /// list or fewer raw EDIDs than devices, is caught by the retry in init_AllDisplays.
        /// </summary>
        static void init_windowsInit() 
        {
            debug_addDebugMessage("Beginning Windows Initialization");

            WindowsMode.populateDevicesList();
            WindowsMode.populateDisplaySettingsList();

            int displayNameCounter = 0;
            int displayInformationCounter = 0;

            //for each pair of device, display modes
            foreach (WindowsMode.DisplaySet ds in WindowsMode.devicesAndModes)
            {
                //initialize dradario display information
                GALTETIX.STRUCTS.DISPLAYINFO newDisplayInfo = new GALTETIX.STRUCTS.DISPLAYINFO();
                newDisplayInfo.isDisabled = true;
                newDisplayInfo.supportedTimings = ds.dmlist;



          

                //DRADARIO- S can initialize as a Windows or Nvidia device
                //this is included by default in the display's name

                //set the windows properties of the dradario display
                newDisplayInfo.wind_name = (++displayNameCounter) + ": " + ds.dd.DeviceName.Split('\\').Last();
                newDisplayInfo.wind_screenName = newDisplayInfo.wind_name;

                if (WindowsMode.deviceNames.ContainsKey(ds.dd.DeviceName))
                    newDisplayInfo.wind_name = displayNameCounter + ": " + WindowsMode.deviceNames[ds.dd.DeviceName];

                // Attached means the state flags mark the device as part of the desktop.
                newDisplayInfo.wind_attached = ds.dd.StateFlags.HasFlag(WindowsMode.DisplayDeviceStateFlags.AttachedToDesktop);
                // A device whose description names that GPU vendor is typed for the GPU path only
                // under ADVANCED or LOCKAVAILABLE authentication; otherwise its connection type
                // keeps the record's default.
                if (ds.dd.DeviceString.ToUpper().Contains("NVIDIA"))
                {
                    if (auth_authentication.authType == AUTHENTICATION.AuthenticationType.ADVANCED || auth_authentication.authType == AUTHENTICATION.AuthenticationType.LOCKAVAILABLE)
                    {
                        //check if this nvidia card is connected to a display
                        newDisplayInfo.gpu_connectionType = GALTETIX.STRUCTS.DISPLAYINFO.GPUType.NVIDIA;
                        newDisplayInfo.nvid_attached = true;
                        
                    }
                }
                else
                    newDisplayInfo.gpu_connectionType = GALTETIX.STRUCTS.DISPLAYINFO.GPUType.WINDOWS;
                newDisplayInfo.wind_initialized = true;
                // Uses the first OS mode; an empty mode list throws here and the attempt is
                // retried.
                newDisplayInfo.setDefaultWindowsForceMode(
                    newDisplayInfo.supportedTimings[0].dmPelsWidth,
                    newDisplayInfo.supportedTimings[0].dmPelsHeight,
                    newDisplayInfo.supportedTimings[0].dmDisplayFrequency,
                    newDisplayInfo.supportedTimings[0].dmBitsPerPel);
                newDisplayInfo.setDefaultPattern();

                //add this dradario display
                disps_displayInformationList.Add(newDisplayInfo);
                // Assigned after Add, so listIndex equals the record's position in the list.
                newDisplayInfo.listIndex = displayInformationCounter++;

                debug_addDebugMessage("\tAdded Display Info: " + newDisplayInfo.wind_name + " Connection Type: " + newDisplayInfo.gpu_connectionType);
            }

            for (int i = 0; i < disps_displayInformationList.Count; i++) 
            {
                List<byte> edidToProcess = WindowsMode.rawEDIDs[i];
                // Splits the raw EDID into whole 128-byte blocks: 256 bytes give two blocks, while
                // 200 bytes give one and the remaining 72 are not stored.
                for (int block = 0; block + 128 <= edidToProcess.Count; block += 128)
                    disps_displayInformationList[i].nvid_EDID.Add(edidToProcess.GetRange(block, 128).ToArray());
                // The full parse works on the unsplit bytes.
                VESA_FullEDID fullEDID = new VESA_FullEDID();
                fullEDID.setRawEDID(edidToProcess);

                List<WindowsMode.DeviceMode> devModesList = new List<WindowsMode.DeviceMode>();
                WindowsMode.DeviceMode preferredMode = new WindowsMode.DeviceMode();

                disps_displayInformationList[i].nvid_name = "";

                foreach (VESA_FullEDID.DetailedDescriptor detailDescriptor in fullEDID.getDetailedTimingListCopy()) 
                {
                    if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE This dd type is: " + detailDescriptor.descriptorType.ToString());
                    // Unspecified-text descriptors name the display only while no name has been
                    // found; a monitor-name descriptor overwrites in any case, so it wins whenever
                    // the EDID has one. Blank texts are skipped.
                    if (detailDescriptor.descriptorType == VESA_FullEDID.DetailedDescriptor.DescriptorType.UNSPECIFIED_TEXT && disps_displayInformationList[i].nvid_name == "") 
                    {
                        if (detailDescriptor.text.Trim() == "")
                            continue;

                        // Keeps only the first character of the old name, the display number: "1:
                        // DISPLAY2" with text XYZ becomes "1: XYZ".
                        disps_displayInformationList[i].wind_name = disps_displayInformationList[i].wind_name[0] + ": " + detailDescriptor.text;
                        disps_displayInformationList[i].nvid_name = disps_displayInformationList[i].wind_name;
                        if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE " + disps_displayInformationList[i].wind_name);
                    }
                    if (detailDescriptor.descriptorType == VESA_FullEDID.DetailedDescriptor.DescriptorType.MONITOR_NAME) 
                    {
                        if (detailDescriptor.text.Trim() == "")
                            continue;

                        disps_displayInformationList[i].wind_name = disps_displayInformationList[i].wind_name[0] + ": " + detailDescriptor.text;
                        disps_displayInformationList[i].nvid_name = disps_displayInformationList[i].wind_name;
                        if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE " + disps_displayInformationList[i].wind_name);
                    }
                }

                // From here on nvid_name equals wind_name, whether or not the EDID supplied a
                // name.
                disps_displayInformationList[i].nvid_name = disps_displayInformationList[i].wind_name;

                // Timings are gathered in a fixed order: established, standard, then detailed.
                // preferredMode is first taken from the established list when it has any, but
                // addDetailedTimings receives it as an out argument, so its assignment replaces
                // that value.
                NVidiaHandle.addEstablishedTimings(fullEDID, devModesList);
                try
                {
                    preferredMode = devModesList.First();
                } catch { }

                NVidiaHandle.addStandardTimings(fullEDID, devModesList);
                NVidiaHandle.addDetailedTimings(fullEDID, devModesList, out preferredMode);


                //Populate at least one mode
                if (devModesList.Count == 0)
                {
                    WindowsMode.DeviceMode defaultMode = new WindowsMode.DeviceMode();
                    defaultMode.dmPelsWidth = 800;
                    defaultMode.dmPelsHeight = 600;
                    defaultMode.dmDisplayFrequency = 60;
                    defaultMode.dmBitsPerPel = 32;
                    devModesList.Add(defaultMode);
                    preferredMode = defaultMode;
                }
                // These replace the OS mode list the first pass stored in the record.
                disps_displayInformationList[i].supportedTimings = new List<WindowsMode.DeviceMode>(devModesList);
                disps_displayInformationList[i].preferredTiming = preferredMode;

            }
        }

        /// <summary>
        /// Binds each record's window to a screen. The record's wind_screenName without its first
        /// three characters is matched against monitor device names without their first four: "1:
        /// DISPLAY2" gives DISPLAY2, and \\.\DISPLAY2 gives DISPLAY2. The screen containing that
        /// monitor's top-left corner is the one whose window is positioned, sized and set to a
        /// generated pattern. First throws when no monitor matches, and nothing here catches it.
        /// </summary>
        private void setScreens() 
        {
            foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList) 
            { 
                String dradarioName = displayInformation.wind_screenName;

                foreach (Screen screen in System.Windows.Forms.Screen.AllScreens) 
                {
                    if (screen.DeviceName == Screen.FromPoint(RealScreen.AllScreens.First(mon => mon.DeviceName.Substring(4) == dradarioName.Substring(3)).MonitorArea.Location).DeviceName) // the screen showing this display's monitor
                    {
                        displayInformation.theScreen = screen;
                        displayInformation.displayForm.setScreen(displayInformation.theScreen);
                        displayInformation.displayForm.resetPosition();
                        displayInformation.displayForm.resetSize();
                        displayInformation.displayForm.updatePatternMode(PATTERNMODE.GENERATED);
                    }
                }
            }
        }

        /// <summary>
        /// Set once in the constructor from WindowsMode.determineIfNvidiaConnected.
        /// </summary>
        Boolean nvidiaConnected;

        /// <summary>
        /// Authenticates user
        /// </summary>
        private void auth_AUTHENTICATE() 
        {
            // Debug bypass: the session is marked LOCKAVAILABLE without any dongle query and
            // without the mutex.
            if (DEBUG_DISABLEAUTHENTICATION) 
            {
                auth_authentication.authType = GALTETIX.AUTH.AUTHENTICATION.AuthenticationType.LOCKAVAILABLE;
            } else 
            {
                // Called at start-up, before every command the execution loop waits for, and on
                // every key press; the mutex keeps these checks from overlapping. An INVALID
                // result shows the error box and exits the process.
                mut.WaitOne();

                
                KEYLOK.SUPPRESSDEBUG = SUPPRESSDEBUG;
                debug_addDebugMessage("Performing Authentication...");

                // Fills auth_authentication with a fresh result; authName is then taken from the
                // Name setting that check saved.
                auth_PerformUSBLokAuthroization();

                //Authentication name for logging purposes
                auth_authentication.authName = GALTETIX.Properties.Settings.Default.Name;
                debug_addDebugMessage("\tAuthentication Determined: " + auth_authentication.authType);

                if (auth_authentication.authType == GALTETIX.AUTH.AUTHENTICATION.AuthenticationType.INVALID)
                {
                    MessageBox.Show(_NOUSBLOKDETECTED, _NOUSBLOKTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    noUSBLokDetected();
                }

                mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Ends the process through exit_performExit.
        /// </summary>
        private void noUSBLokDetected()
        {
            exit_performExit();
        }

        /// <summary>
        /// Performs authroization for USB lok
        /// </summary>
        private void auth_PerformUSBLokAuthroization() 
        {
            // Initialises the Matrix API and resets the stored Name to DRADARIO-S100, saving the
            // settings to disk on every call. It then waits for a dongle, validates its key code,
            // and sets authType, Name and Version for whichever product flag is set; any exception
            // turns the result into INVALID with NOKEY and NOUSER and releases the Matrix API.
            short status = 0;
            status = Matrix.Init_MatrixAPI();
            GALTETIX.Properties.Settings.Default.Name = "DRADARIO-S100";
            GALTETIX.Properties.Settings.Default.Save();

            auth_authentication = new GALTETIX.AUTH.AUTHENTICATION();
            try 
            {

                bool hasSecurityDongle = isUSBLokPresent();

                //if it isn't present, sleep for a bit and check again multiple times
                int attempts = 0;
                // Rechecks once a second. attempts is compared before it increments, so the
                // recheck made while it is 5 breaks out: up to six rechecks, about six seconds,
                // after the first check. Finding the dongle on any recheck ends the loop.
                while (!hasSecurityDongle)
                {
                    System.Threading.Thread.Sleep(1000);
                    hasSecurityDongle = isUSBLokPresent();
                    if (attempts++ == 5)
                        break;
                }

                //if it is still not present, we don't have a device present
                if (!hasSecurityDongle) 
                {
                    auth_authentication.authType = GALTETIX.AUTH.AUTHENTICATION.AuthenticationType.INVALID;
                    auth_authentication.authKey = "NOKEY";
                    auth_authentication.authName = "NOUSER";
                    return;
                }

                //If this is the regional attempt, do a double check because the code may be configured already
                if (_USBLOCKSERIAL != 0)
                    _CODEVALID = doubleCheckUSBLokSerial();

                //If the code isn't valid, read the authentication from it
                _CheckUSBLokCode();

                // With ISVPG_S100 set and ISBETA clear the first branch runs and yields
                // LOCKAVAILABLE; the beta branch changes the settings in memory without saving
                // them.
                if (ISVPG_S100 && !ISBETA) 
                {
                    auth_authentication.authType = GALTETIX.AUTH.AUTHENTICATION.AuthenticationType.LOCKAVAILABLE;
                    GALTETIX.Properties.Settings.Default.Name = "DRADARIO-S100";
                    GALTETIX.Properties.Settings.Default.Version = galteTix100Version;
                    GALTETIX.Properties.Settings.Default.Save();
                } else if (ISVPG_2100 && !ISBETA) 
                {
                    auth_authentication.authType = GALTETIX.AUTH.AUTHENTICATION.AuthenticationType.ADVANCED;
                    GALTETIX.Properties.Settings.Default.Name = "DRADARIO-2100";
                    GALTETIX.Properties.Settings.Default.Version = dradario2100Version;
                    GALTETIX.Properties.Settings.Default.Save();
                } else if (ISVPG_2200 && !ISBETA) 
                {
                    auth_authentication.authType = GALTETIX.AUTH.AUTHENTICATION.AuthenticationType.ADVANCED;
                    GALTETIX.Properties.Settings.Default.Name = "DRADARIO-2200";
                    GALTETIX.Properties.Settings.Default.Version = dradario2200Version;
                    GALTETIX.Properties.Settings.Default.Save();
                } else if (ISBETA) 
                {
                    auth_authentication.authType = GALTETIX.AUTH.AUTHENTICATION.AuthenticationType.ADVANCED;
                    GALTETIX.Properties.Settings.Default.Name = "DRADARIO-BETA";
                    GALTETIX.Properties.Settings.Default.Version = "BETA";
                }

                auth_authentication.authKey = Meltenex.SECURITY.KEYLOK.ReadSerialNo().ToString();
            } catch (Exception)
            {
                auth_authentication.authType = GALTETIX.AUTH.AUTHENTICATION.AuthenticationType.INVALID;
                auth_authentication.authKey = "NOKEY";
                auth_authentication.authName = "NOUSER";

                GALTETIX.Properties.Settings.Default.Name = "DRADARIO-S100";
                GALTETIX.Properties.Settings.Default.Save();
                status = Matrix.Release_MatrixAPI();
            }
        }

        /// <summary>
        /// Checks to see if a USBLok is available
        /// </summary>
        /// <returns>True if USBLok is present</returns>
        static bool isUSBLokPresent() 
        {
            // Queries both dongle kinds on every call. MATRIX is tested second, so with both
            // attached currentSecurityDongle ends as MATRIX; with neither it keeps its earlier
            // value.
            bool hasKeylok = false;
            hasKeylok = KEYLOK.IsPresent();
            if (hasKeylok)
                currentSecurityDongle = USB_Security_Dongles.KEYLOK;
            short dongleCount = Matrix.Dongle_Count(Matrix.MATRIX_USB_PORT);
            bool hasMatrix = dongleCount > 0;
            if (hasMatrix)
                currentSecurityDongle = USB_Security_Dongles.MATRIX;

            return hasKeylok || hasMatrix;
        }

        /// <summary>
        /// Checks the usb security code, and determines the authentication
        /// </summary>
        private void _CheckUSBLokCode() 
        {
            // Decides whether the attached dongle carries an accepted key code and exits the
            // application when it does not; a code accepted by an earlier call is not checked
            // again.
            if (_CODEVALID) return;


            bool validGALTETIX100_DRADARIO2100_DRADARIO2200_Code = false;
            bool validVPGBETA_Code = false;
            bool validDRADARIO2300_Code = false;

            //if security dongle is keylok
            if (currentSecurityDongle == USB_Security_Dongles.KEYLOK) 
            {
                // KEYLOK path: the serial is stored for later double checks, and the key data is
                // compared against each product code.
                _USBLOCKSERIAL = KEYLOK.ReadSerialNo();
                List<UInt16> data = new List<ushort>();
                data = KEYLOK.GetKeyLokKey();
                validGALTETIX100_DRADARIO2100_DRADARIO2200_Code = compareKeylockCode_GALTETIX100_2100_2200(data);
                validVPGBETA_Code = compareKeylockCode_BETA(data);
                validDRADARIO2300_Code = compareKeylockCode_DRADARIO2300(data);
            }

            // MATRIX path: the serial is stored, the key block is read and the same values written
            // back, and only the combined S100/2100/2200 code is compared; the beta and 2300
            // results stay false for this dongle.
            if (currentSecurityDongle == USB_Security_Dongles.MATRIX) 
            {
                //store this 
                _USBLOCKSERIAL = Matrix.Dongle_ReadSerNr(Matrix.MeltenexUserCode, Matrix.FIRSTDONGLE, Matrix.MATRIX_USB_PORT);
                
                short status = 0;
                int[] data = new int[Matrix.MeltenexKeyLength];

                status = Matrix.Dongle_ReadData(Matrix.MeltenexUserCode, data, Matrix.MeltenexKeyLength, 
                    Matrix.FIRSTDONGLE, Matrix.MATRIX_USB_PORT);

                status = Matrix.Dongle_WriteData(Matrix.MeltenexUserCode, data, Matrix.MeltenexKeyLength, 
                    Matrix.FIRSTDONGLE, Matrix.MATRIX_USB_PORT);

                validGALTETIX100_DRADARIO2100_DRADARIO2200_Code = Matrix.SoftwareCodesMatch(data,
                    Matrix.MeltenexProducts.DRADARIO_S100_2100_2200);
               
            }


            // Trace with the current flags (ISVPG_S100 set, ISBETA clear): the beta and 2300
            // branches do not apply, so the combined code decides; false shows the error and exits
            // the application, true marks the code valid.
            if (ISBETA && !validVPGBETA_Code)
            {
                MessageBox.Show(_NOUSBLOKDETECTED, _NOUSBLOKTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                noUSBLokDetected();
            }
            else if (validVPGBETA_Code && ISBETA) 
            {
                //valid for DRADARIO-BETA
                _CODEVALID = true;
            }
            else if (validDRADARIO2300_Code && ISVPG_2300)
            {
                //valid for DRADARIO-2300
                _CODEVALID = true;
            }
            else if (!validGALTETIX100_DRADARIO2100_DRADARIO2200_Code || (!ISVPG_S100 && !ISVPG_2100 && !ISVPG_2200)) 
            {
                //not valid
                MessageBox.Show(_NOUSBLOKDETECTED, _NOUSBLOKTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                noUSBLokDetected();
            }
            else 
            {
                
                _CODEVALID = true;
            }
        }

        /// <summary>
        /// True when the stored serial equals the serial of either dongle kind; both serials are
        /// read on each call.
        /// </summary>
        bool doubleCheckUSBLokSerial()
        {
            UInt16 keyLokSerial = KEYLOK.ReadSerialNo();
            int matrixSerial = Matrix.Dongle_ReadSerNr(Matrix.MeltenexUserCode, Matrix.FIRSTDONGLE, Matrix.MATRIX_USB_PORT);
            if (_USBLOCKSERIAL != keyLokSerial && _USBLOCKSERIAL != matrixSerial)
                return false;
            return true;
        }

        /// <summary>
        /// Compares the key data against the combined product code.
        /// </summary>
        bool compareKeylockCode_GALTETIX100_2100_2200(List<UInt16> data)
        {
            return KEYLOK.CompareKeyLokCodes(data, KEYLOK._KEYLOKCODE_GALTETIX100_DRADARIO2100_DRADARIO2200);
        }

        bool compareKeylockCode_DRADARIO2300(List<UInt16> data)
        {
            return KEYLOK.CompareKeyLokCodes(data, KEYLOK._KEYLOKCODE_GALTETIX100_DRADARIO2100_DRADARIO2200);
        }

        /// <summary>
        /// Compares the key data against the beta code.
        /// </summary>
        bool compareKeylockCode_BETA(List<UInt16> data) 
        {
            return KEYLOK.CompareKeyLokCodes(data, KEYLOK._KEYLOKCODE_BETA);
        }




        /// <summary>
        /// Finaliser: closes the handles of the pipe-mode and LCD server processes if it runs;
        /// ControlForm_FormClosing is the handler that kills those processes.
        /// </summary>
        ~ControlForm() 
        {
            if (NVidiaHandle.pipeModeProcess != null) NVidiaHandle.pipeModeProcess.Close();
            if (LCDCONTROL.LCDServerProcess != null) LCDCONTROL.LCDServerProcess.Close();
        }

        /// <summary>
        /// Runs NVidiaHandle.initialize on the worker thread while the constructor spins on
        /// NVidiaHandle.pipesReady. An exception is shown in full and as a message, then the
        /// process exits.
        /// </summary>
        private void bw_DisplayForcePipe_DoWork(object sender, DoWorkEventArgs e)
        {
            if (DEBUGMESSAGES) MessageBox.Show("DEBUG MESSAGE Init Pipes?");
            try
            {
                NVidiaHandle.initialize();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                MessageBox.Show(ex.Message);
                exit_performExit();
            }
            
            

        }


        /// <summary>
        /// Starts the execution thread and the TCP read thread, both STA, then opens COM1 at 9600
        /// baud, 8 data bits, no parity, one stop bit and no handshake. The threads start first, so
        /// the TCP path keeps running when the port cannot be opened; the DataReceived handler is
        /// attached only after Open succeeds.
        /// </summary>
        [STAThread]
        private void bw_TCPCommunicator_DoWork(object sender, DoWorkEventArgs e) 
        {
            Thread executionThread = new Thread(new ThreadStart(executionLoop));
            executionThread.Name = "Execution Loop";
            executionThread.SetApartmentState(System.Threading.ApartmentState.STA);
            executionThread.Start();

            Thread messageReadThread = new Thread(new ThreadStart(messageReadLoop_TCP));
            messageReadThread.Name = "TCP Message Read Loop";
            messageReadThread.SetApartmentState(System.Threading.ApartmentState.STA);
            messageReadThread.Start();


            theSerialPort = new SerialPort("COM1");
            theSerialPort.BaudRate = 9600;
            theSerialPort.Parity = System.IO.Ports.Parity.None;
            theSerialPort.StopBits = System.IO.Ports.StopBits.One;
            theSerialPort.DataBits = 8;
            theSerialPort.Handshake = System.IO.Ports.Handshake.None;
            theSerialPort.Open();
            theSerialPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(messageReadLoop_RS232);
        }

        

        /// <summary>
        /// Waits for a remote connection then waits for messages
        /// </summary>
        private void executionLoop() 
        {
            toolStripStatusLabel_info.Text = "Initializing...";

            // Waits until the first init_AllDisplays has completed before taking any command.
            while (!initComplete)
            {
                Thread.Yield();
                Thread.Sleep(100);
            }
            debug_addDebugMessage("Initialization Complete. Beginning Execution Loop\n----------");
            while (true)
            {
                try
                {
                    // Enables the open-GUI button on the UI thread without waiting. If BeginInvoke
                    // throws, for instance before the window handle exists, the outer loop retries
                    // at once.
                    button_openGUI.BeginInvoke(new Action(() =>
                    {
                        button_openGUI.Enabled = true;
                    }));
                }
                catch
                {
                    continue;
                }

                // The command loop never exits, so the button is enabled only once here.
                while (true)
                {
                    //Wait for commands to execute

                    List<string> cmdParameters = new List<string>();
                    // Each command is preceded by a dongle check with debug output suppressed. The
                    // check runs before the wait, so a dongle removed while waiting is noticed
                    // only after the awaited command has been handled.
                    debug_suppressDebugMessages();
                    auth_AUTHENTICATE();
                    debug_allowDebugMessages();

                    if (awaitRemoteMessage(out cmdParameters)) 
                    {
                        // The first element is the command name and is removed: a message parsed
                        // as ["HOTKEY", "HIDE"] leaves commandArgs as ["HIDE"]. Remove drops the
                        // first equal string, which is the element at index 0.
                        String command = cmdParameters[0];
                        cmdParameters.Remove(command);
                        List<String> commandArgs = cmdParameters;

                        debug_addDebugMessage("Recieved Command: " + command + ". Executing...");

                        switch (command)
                        {
                            case "PING":
                                try
                                {
                                    remote_sendACK();
                                }
                                catch
                                {
                                    remote_sendNACK();
                                }
                                break;
                            // The ACK goes out before the key is simulated, and only for names
                            // registered in HOTKEYS; a missing argument throws and is answered
                            // with NACK.
                            case "HOTKEY":
                                try
                                {
                                    string hotkey = commandArgs[0];
                                    if (hotkey_verifyHotkey(hotkey))
                                    {
                                        remote_sendACK();
                                        cmd_HOTKEY(hotkey);
                                    }
                                    else
                                        remote_sendNACK();
                                }
                                catch
                                {
                                    remote_sendNACK();
                                }
                                break;
                            // cmd_INITIALIZE marshals the rebuild to the UI thread and waits; the
                            // ACK follows once initComplete is set.
                            case "INITIALIZE":
                                try
                                {
                                    cmd_INITIALIZE();
                                    while (!initComplete)
                                        Thread.Yield();
                                    remote_sendACK();
                                }
                                catch
                                {
                                    remote_sendNACK();
                                }
                                break;

                            // Two messages go out: the values wrapped with the category name as
                            // header, then, after a 200 ms pause, the ACK. A failed enumeration
                            // sends only NACK.
                            case "ENUMERATE":
                                try
                                {
                                    string category = commandArgs[0];
                                    List<object> enumValues;
                                    if (cmd_ENUMERATE(commandArgs, out enumValues))
                                    {
                                        tcp_sendBytes = STATICS.createDRADARIOMessage(category, enumValues);
                                        remote_sendMessage(tcp_sendBytes);
                                        Thread.Sleep(200);
                                        remote_sendACK();
                                    }
                                    else
                                    {
                                        remote_sendNACK();
                                    }
                                }
                                catch
                                {
                                    remote_sendNACK();
                                }
                                break;
                            case "SYNCHRONIZE":
                                try
                                {
                                    // ACK means the file is in place, whether an existing copy was
                                    // kept or the file was received.
                                    if (cmd_SYNCHRONIZE(commandArgs))
                                    {
                                        remote_sendACK();
                                    }
                                    else
                                        remote_sendNACK();
                                }
                                catch
                                {
                                    remote_sendNACK();
                                }
                                break;
                            case "UPDATE":
                                try
                                {
                                    if (cmd_UPDATE(commandArgs))
                                    {
                                        remote_sendACK();
                                    }
                                    else
                                    {

                                        remote_sendNACK();
                                    }
                                }
                                catch
                                {
                                    remote_sendNACK();
                                }
                                break;
                            case "PROJECT":
                                if (auth_authentication.authType == GALTETIX.AUTH.AUTHENTICATION.AuthenticationType.ADVANCED)
                                {
                                    try
                                    {
                                        string fileName = commandArgs[0];
                                        remote_sendACK();
                                        remote_sendNACK();
                                    }
                                    catch
                                    {
                                        remote_sendNACK();
                                    }
                                }
                                else
                                    remote_sendNACK();
                                break;
                            // ACK is followed by a 300 ms pause; NACK carries the stored force
                            // error text, which the read consumes.
                            case "FORCE":
                                try
                                {
                                    if (cmd_FORCE())
                                    {
                                        remote_sendACK();
                                        Thread.Sleep(300);
                                    }
                                    else
                                        remote_sendNACK(forceErrorMessage);
                                }
                                catch
                                {
                                    remote_sendNACK(forceErrorMessage);
                                }
                                break;
                            case "VERSION":
                                remote_sendNACK();
                                break;
                            // Sends a STATUS message holding the authentication type and a fresh
                            // GPU-connection check, then ACK.
                            case "STATUS":
                                try
                                {
                                    List<object> status;
                                    if (cmd_STATUS(out status))
                                    {
                                        tcp_sendBytes = STATICS.createDRADARIOMessage("STATUS", status);
                                        remote_sendMessage(tcp_sendBytes);
                                        remote_sendACK();
                                    }
                                    else
                                        remote_sendNACK();
                                }
                                catch
                                {
                                    remote_sendNACK();
                                }
                                break;
                            case "SYSTEM":
                                try
                                {
                                    // ACK when the subcommand ran; cmd_SYSTEM logs its own
                                    // failures.
                                    if (cmd_SYSTEM(commandArgs))
                                        remote_sendACK();
                                    else
                                        remote_sendNACK();
                                }
                                catch
                                {
                                    remote_sendNACK();
                                }
                                break;
                            case "AUDIO":
                                try
                                {
                                    // cmd_AUDIO reports problems only by throwing, so a bad
                                    // subcommand or value is answered with NACK.
                                    cmd_AUDIO(commandArgs);
                                    remote_sendACK();
                                }
                                catch
                                {
                                    remote_sendNACK();
                                }
                                break;
                            default:
                                // Unknown command names get NACK.
                                remote_sendNACK();
                                break;
                        }
                        // Cleared only after the reply, so a transport waiting to store the next
                        // message resumes only now; a command that failed and was answered with
                        // NACK also frees the slot here.
                        messageAvailable = false;
                    }
                }
            }
        }

        /// <summary>
        /// The test tone: a sine of audio_frequency hertz at audio_volume percent of full scale,
        /// played looping while audio_player is set.
        /// </summary>
        int audio_frequency = 1000;
        int audio_volume = 50;
        /// <summary>
        /// Samples per second of the generated tone; cmd_AUDIO rejects frequencies above half of
        /// it, 22050 Hz.
        /// </summary>
        const int audio_sampleRate = 44100;
        /// <summary>
        /// Null while no tone plays; cmd_AUDIO and the Audio menu test it to tell whether a tone is
        /// playing.
        /// </summary>
        System.Media.SoundPlayer audio_player;

        /// <summary>
        /// Enables/disables audio according to parameters
        /// </summary>
        /// <param name="parameters">Audio Parameters</param>
        private void cmd_AUDIO(List<String> parameters)
        {
            // Subcommand names are upper-cased before matching. FREQUENCY accepts 1 to 22050
            // (30000 is refused) and VOLUME 0 to 100, and a new value restarts the tone only when
            // one is playing. Unknown subcommands, missing values and unparsable numbers all
            // throw, which the execution loop answers with NACK.
            switch (parameters[0].ToUpper())
            {
                case AUDIO.ENABLE:
                    audio_play();
                    break;
                case AUDIO.DISABLE:
                    audio_stop();
                    break;
                case AUDIO.FREQUENCY:
                    int frequency = Int32.Parse(parameters[1]);
                    if (frequency <= 0 || frequency > audio_sampleRate / 2) throw new Exception();
                    audio_frequency = frequency;
                    if (audio_player != null) audio_play();
                    break;
                case AUDIO.VOLUME:
                    int volume = Int32.Parse(parameters[1]);
                    if (volume < 0 || volume > 100) throw new Exception();
                    audio_volume = volume;
                    if (audio_player != null) audio_play();
                    break;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Starts the tone anew from one second of it, built as a 16-bit mono WAV in memory: a
        /// whole number of cycles, so it loops without a seam.
        /// </summary>
        private void audio_play()
        {
            MemoryStream wav = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(wav);
            // RIFF size is 36 header bytes plus the data: 36 + 44100 * 2 = 88236, for a stream of
            // 88244 bytes in all.
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + audio_sampleRate * 2);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            // Format chunk: 16 bytes long, PCM (1), one channel, 44100 samples/s, 88200 bytes/s,
            // 2-byte blocks, 16 bits per sample.
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(audio_sampleRate);
            writer.Write(audio_sampleRate * 2);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(audio_sampleRate * 2);
            // Each sample is sin(2 * pi * f * i / 44100) scaled to the volume percentage of 32767
            // and truncated to a short: at 50 % the largest possible value is 16383 (16383.5
            // truncated). At 1000 Hz each cycle spans 44.1 samples and the buffer holds exactly
            // 1000 cycles.
            for (int i = 0; i < audio_sampleRate; i++)
                writer.Write((short)(Math.Sin(2 * Math.PI * audio_frequency * i / audio_sampleRate) * Int16.MaxValue * audio_volume / 100));
            // Rewound so SoundPlayer reads the WAV from its header.
            wav.Position = 0;

            // The previous player is stopped first, so only one tone plays.
            audio_stop();
            audio_player = new System.Media.SoundPlayer(wav);
            audio_player.PlayLooping();
        }

        private void audio_stop()
        {
            // Setting the field to null is what marks the tone as stopped.
            if (audio_player != null) audio_player.Stop();
            audio_player = null;
        }

        /// <summary>
        /// Command to initialize dradario-s
        /// </summary>
        private void cmd_INITIALIZE()
        {
            // When called from the execution thread, init_AllDisplays marshals itself to the UI
            // thread and waits.
            init_AllDisplays();
        }

        private void debug_allowDebugMessages() 
        {
            suppressDebug = false;
        }
        private void debug_suppressDebugMessages() 
        {
            suppressDebug = true;
        }

        /// <summary>
        /// Receives a file over the network unless an existing copy may be kept
        /// </summary>
        /// <param name="parameters">File name, size in bytes and overwrite rule</param>
        /// <returns>True if the file is in place</returns>
        private bool cmd_SYNCHRONIZE(List<string> parameters) 
        {
            
            try
            {
                // Parameters are taken in order: file name, size in bytes, overwrite rule. Remove
                // drops the first equal string, which is the element just read at index 0.
                String fileName = parameters[0];
                parameters.Remove(fileName);

                String sizeInBytesStr = parameters[0];
                parameters.Remove(sizeInBytesStr);
                Int32 sizeInBytes = Convert.ToInt32(sizeInBytesStr);

                String overwriteStr = parameters[0];
                parameters.Remove(overwriteStr);
                SYNCHRONIZE.OVERWRITE overwrite = SYNCHRONIZE.OVERWRITE.NEVER;

                // Only ALWAYS and SIZE are recognised; any other text keeps NEVER.
                switch (overwriteStr)
                {
                    case "ALWAYS":
                        overwrite = SYNCHRONIZE.OVERWRITE.ALWAYS;
                        break;
                    case "SIZE":
                        overwrite = SYNCHRONIZE.OVERWRITE.SIZE;
                        break;
                }


                // Paths that resolve outside the current working folder are refused with false.
                if (!isInsideWorkingFolder(fileName))
                    return false;

                bool useNetworkFile = false;
                FileInfo fI = new FileInfo(fileName);

                // The target folder is created before the existence check, even when an existing
                // file is then kept.
                System.IO.Directory.CreateDirectory(fI.Directory.ToString());

                // doesFileExist treats any search error as absent, so the file is then received;
                // an existing file is opened only to read its length.
                if (doesFileExist(fileName))
                {
                    FileStream fs = new FileStream(fileName, FileMode.Open);
                    long fileLength = fs.Length;
                    fs.Close();
                    // NEVER keeps an existing file; SIZE keeps it when the lengths agree, so a
                    // local 1024-byte file with 2048 announced is replaced; ALWAYS replaces it.
                    switch (overwrite)
                    {
                        case SYNCHRONIZE.OVERWRITE.ALWAYS:
                            useNetworkFile = true;
                            break;
                        case SYNCHRONIZE.OVERWRITE.SIZE:
                            if (fileLength != sizeInBytes)
                                useNetworkFile = true;
                            break;
                        case SYNCHRONIZE.OVERWRITE.NEVER:
                            break;
                    }

                    

                    if (!useNetworkFile)
                        return true;
                }
                // FileMode.Create creates or truncates the file before any byte arrives, and the
                // SYNCHRONIZE message tells the sender to start.
                using (FileStream fstream = new FileStream(fileName, FileMode.Create))
                {
                    tcp_sendBytes = STATICS.createDRADARIOMessage("SYNCHRONIZE", new List<object>());
                    remote_sendMessage(tcp_sendBytes);
                    Int32 bytesRead = 0;
                    List<byte> bytes = new List<byte>();


                    // The last read count is subtracted before each test: announcing 1000 bytes
                    // with reads of 600 and 400 gives 1000 > 0, 400 > 0, then 0, and the loop
                    // ends. An announced size of 0 leaves an empty file without reading.
                    while ((sizeInBytes -= bytesRead) > 0)
                    {

                        tcp_networkCommunicator.listen_readFromStream(bytes, ref bytesRead);

                        fstream.Write(bytes.ToArray(), 0, bytesRead);

                        bytes.Clear();

                    }
                }

                 return true;
            }
            catch {
                // Any exception, including a failed read mid-file, returns false; bytes already
                // written stay in the file.
                return false;
            }
        }

        /// <summary>
        /// Force error message in the event of failed force
        /// </summary>
        public static String forceErrorMessage {
            // Reading returns the stored text and resets it to an empty string, so each failure
            // text is reported once and a second read gets nothing.
            get 
            { 
                String temp = _forceErrorMessage;
                forceErrorMessage = "";
                return temp;
            }
            set
            {
                _forceErrorMessage = value;
            }
        }
        private static String _forceErrorMessage;

        /// <summary>
        /// Toggled by toggleMosaicMode and read by init_AllDisplays when it rebuilds the timings.
        /// </summary>
        Boolean mosaicMode = false;
        /// <summary>
        /// Forces every display even after one fails, then redraws each with a 100 ms pause before
        /// it, so three displays take at least 300 ms of pauses. Toggling is disabled throughout
        /// and the toggled-on state reset, so the next Enter press starts by hiding. Returns false
        /// if any display failed.
        /// </summary>
        private bool cmd_FORCE() 
        {
            toggleDisplay_enabled = false;
            toggle_screensToggledOn = true;
            bool didAllSucceed = true; 

            foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList)
            {
                //Force the given forced timing from network
                if (!displayInformation.force_forceSelf()) 
                {
                    didAllSucceed = false;
                }
            }

            foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList) 
            {
                //Add a delay for the mode to be set, then redraw
                System.Threading.Thread.Sleep(100);
                displayInformation.redrawSelf();
            }

            infoPanelDelay = 3000;
            toggleDisplay_enabled = true;
            return didAllSucceed;
        }

       
        

        /// <summary>
        /// Command to execute system updates and importing for libraries
        /// </summary>
        /// <param name="parameters">List of arguments for the system to update</param>
        private bool cmd_SYSTEM(List<string> parameters) 
        {
            // The subcommand is upper-cased: UPDATE runs the named update file, IMPORT imports
            // custom libraries and DELETE wipes them; other names return false. Exceptions are
            // logged and return false.
            try
            {
                String systemCommand = parameters[0];
                parameters.Remove(systemCommand);
                systemCommand = systemCommand.ToUpper();

                switch (systemCommand) 
                {
                    case "UPDATE":
                        String fileName = parameters[0];
                        parameters.Remove(fileName);

                        GALTETIX.UPDATE.AvailableUpdates.runUpdate(fileName);
                        break;
                    case "IMPORT":
                        GALTETIX.CLIBS.CLibManager.Import();
                        break;
                    case "DELETE":
                        GALTETIX.CLIBS.CLibManager.Wipe();
                        break;

                    default:
                        return false;
                }

                return true;
            }
            catch (Exception e) 
            {
                ELog.SaveException(e, "System command call failed.");
                return false;
            }
        }

        /// <summary>
        /// Updates a display according to original command line specifications
        /// </summary>
        /// <param name="parameters">Command line only! Does not work with GUI specifications.</param>
        private bool cmd_UPDATE(List<string> parameters) 
        {
            //Update command should always have a reference to a display's name!
            try
            {
                // The display is chosen by its first character only: "2", "2: XYZ" and "2ABC" all
                // select the first record whose nvid_name or wind_name starts with 2. Only that
                // record is changed before the method returns, and no match returns false.
                // Subcommand names are compared as sent, without upper-casing.
                string displayName = parameters[0];
                parameters.Remove(displayName);
                displayName = displayName.ToUpper();

                foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList)
                {
                    if (displayInformation.nvid_name[0] == displayName[0] || displayInformation.wind_name[0] == displayName[0])
                    {
                        //get command
                        string command = parameters[0];
                        parameters.Remove(command);

                        switch (command)
                        {
                            case "ENABLED":
                                string enabled = parameters[0];
                                parameters.Remove(enabled);
                                // Only the exact text TRUE enables the display; any other value
                                // disables it.
                                if (enabled == "TRUE")
                                    displayInformation.isDisabled = false;
                                else
                                    displayInformation.isDisabled = true;
                                break;

                            // EDID: width, height, frequency and depth become a Windows-style
                            // force structure.
                            case "EDID":
                                string width = parameters[0];
                                parameters.Remove(width);
                                string height = parameters[0];
                                parameters.Remove(height);
                                String frequency = parameters[0];
                                parameters.Remove(frequency);
                                String depth = parameters[0];
                                parameters.Remove(depth);
                                GALTETIX.STRUCTS.FORCESTRUCTURE_WINDOWS forcing = new GALTETIX.STRUCTS.FORCESTRUCTURE_WINDOWS(width, height, frequency, depth);
                                displayInformation.updateForceMode(forcing);
                                break;
                            // DEFINED: four values and a colour-space entry, then an optional
                            // technique that defaults to AUTO when the list is exhausted. With
                            // CUSTOM the remaining parameters are handed to the structure as
                            // custom timing details before the update.
                            case "DEFINED":
                                width = parameters[0];
                                parameters.Remove(width);
                                height = parameters[0];
                                parameters.Remove(height);
                                frequency = parameters[0];
                                parameters.Remove(frequency);
                                depth = parameters[0];
                                parameters.Remove(depth);
                                string colorSpace = parameters[0];
                                parameters.Remove(colorSpace);
                                //Colorspace could be auto or completely specified
                                string colorSpaceTechnique;
                                try
                                {
                                    colorSpaceTechnique = parameters[0];
                                    parameters.Remove(colorSpaceTechnique);
                                }
                                catch
                                {
                                    colorSpaceTechnique = "AUTO";
                                }
                                GALTETIX.STRUCTS.FORCESTRUCTURE_NVIDIA forcingNV = new GALTETIX.STRUCTS.FORCESTRUCTURE_NVIDIA(width, height, frequency, depth, colorSpace, colorSpaceTechnique);

                                if (colorSpaceTechnique == "CUSTOM") 
                                {
                                    updateAsTiming(parameters, forcingNV);
                                    displayInformation.updateForceMode(forcingNV);
                                }
                                else
                                {
                                    displayInformation.updateForceMode(forcingNV);
                                }
                                break;

                            // INDEX: copies the supported timing at that position, marked
                            // INTERLACED or PROGRESSIVE with technique AUTO; an out-of-range index
                            // throws and the method returns false.
                            case "INDEX":
                                string indexStr = parameters[0];
                                parameters.Remove(indexStr);
                                Int32 index = Int32.Parse(indexStr);
                                width = displayInformation.supportedTimings[index].dmPelsWidth.ToString();
                                height = displayInformation.supportedTimings[index].dmPelsHeight.ToString();
                                frequency = displayInformation.supportedTimings[index].dmDisplayFrequency.ToString();
                                depth = displayInformation.supportedTimings[index].dmBitsPerPel.ToString();
                                colorSpace = (displayInformation.supportedTimings[index].isInterlaced() ? "INTERLACED" : "PROGRESSIVE");
                                colorSpaceTechnique = "AUTO";
                                forcingNV = new GALTETIX.STRUCTS.FORCESTRUCTURE_NVIDIA(width, height, frequency, depth, colorSpace, colorSpaceTechnique);
                                displayInformation.updateForceMode(forcingNV);
                                break;

                            case "GENERATED":
                                string pattern = parameters[0];
                                parameters.Remove(pattern);
                                GALTETIX.STRUCTS.PATTERNSTRUCTURE_GENERATED patternGenerated =
                                    new GALTETIX.STRUCTS.PATTERNSTRUCTURE_GENERATED(pattern);
                                displayInformation.updatePatternMode(PATTERNMODE.GENERATED, patternGenerated);
                                break;

                            // BITMAP: repeating defaults to TRUE when absent and must be text
                            // Convert.ToBoolean accepts; failures building or applying the pattern
                            // are caught here, and the method goes on to return true.
                            case "BITMAP":
                                pattern = parameters[0];
                                parameters.Remove(pattern);
                                string repeating = "TRUE";
                                try
                                {
                                    repeating = parameters[0];
                                    parameters.Remove(repeating);
                                }
                                catch
                                {
                                    repeating = "TRUE";
                                }
                                try
                                {
                                    GALTETIX.STRUCTS.PATTERNSTRUCTURE_BITMAP patternBitmap =
                                        new GALTETIX.STRUCTS.PATTERNSTRUCTURE_BITMAP(pattern, Convert.ToBoolean(repeating));
                                    displayInformation.updatePatternMode(PATTERNMODE.BITMAP, patternBitmap);
                                }
                                catch { };
                                break;

                            case "VIDEO":
                                pattern = parameters[0];
                                parameters.Remove(pattern);
                                GALTETIX.STRUCTS.PATTERNSTRUCTURE_VIDEO patternVideo =
                                    new GALTETIX.STRUCTS.PATTERNSTRUCTURE_VIDEO(pattern);
                                displayInformation.updatePatternMode(PATTERNMODE.VIDEO, patternVideo);
                                break;

                            default:
                                return false;
                        }
                        return true;
                    }
                }
            }
            catch
            {
            }
            // Reached when no display matched or any exception occurred.
            return false;
        }

        private void updateAsTiming(List<String> parameters, GALTETIX.STRUCTS.FORCESTRUCTURE_NVIDIA forceStructure) 
        {
            forceStructure.AddCustomTimingDetails(parameters);
        }

        /// <summary>
        /// Executes a status command
        /// </summary>
        /// <param name="statusValues">Status of DRADARIO-S</param>
        /// <returns>True if successfully called</returns>
        private bool cmd_STATUS(out List<object> statusValues) 
        {

            // Two values: the authentication type and a fresh GPU-connection check.
            statusValues = new List<object>();
            try
            {
                statusValues.Add(auth_authentication.authType);
                statusValues.Add(WindowsMode.determineIfNvidiaConnected());
                return true;
            }
            catch
            {
                return false;
            }
        }
          
        /// <summary>
        /// Enumerates the requested category
        /// </summary>
        /// <param name="parameters">Category and its arguments</param>
        /// <param name="enumeratedValues">Values found</param>
        /// <returns>True if the category was enumerated</returns>
        private bool cmd_ENUMERATE(List<String> parameters, out List<object> enumeratedValues) 
        {
            // Category names are case-sensitive. SUPPORTED fails when no display matches, while
            // EDID and FILES return a possibly empty list for unknown names. Unknown categories
            // and exceptions return false with a null list.
            try
            {
                string enumCategory = parameters[0];
                switch (enumCategory)
                {
                    case "DISPLAYS":
                        List<object> displayvalues = new List<object>();
                        foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList)
                        {
                            displayInformation.addDisplayEnumToList(displayvalues);
                        }
                        enumeratedValues = displayvalues;
                        return true;

                    case "SUPPORTED":
                        string displayName = parameters[1].ToUpper();
                        List<object> supportvalues = new List<object>();
                        addSupportedEnumToList(displayName, supportvalues);
                        enumeratedValues = supportvalues;
                        return true;

                    case "FILES":
                        string requestedLibrary = parameters[1].ToUpper();
                        List<object> filevalues = new List<object>();
                        addPatternLibraryToList(requestedLibrary, filevalues);
                        enumeratedValues = filevalues;
                        return true;

                    case "EDID":
                        displayName = parameters[1].ToUpper();
                        List<object> edidvalues = new List<object>();
                        addEDIDToList(displayName, edidvalues);
                        enumeratedValues = edidvalues;
                        return true;

                    case "UPDATES":
                        GALTETIX.UPDATE.AvailableUpdates.searchUpdates();
                        List<object> updatevalues = new List<object>();
                        addUpdateToList(GALTETIX.UPDATE.AvailableUpdates.getUpdatesStr(), updatevalues);
                        enumeratedValues = updatevalues;
                        return true;

                    default:
                        break;
                }
            }
            catch { }
            enumeratedValues = null;
            return false;
        }

        /// <summary>
        /// The caller upper-cases the library name. SEQUENCES throws and is caught here, as is a
        /// missing folder, so the request succeeds with whatever was added before the exception:
        /// for ALL without a BITMAPS folder the GENERATED entries remain and no videos are listed.
        /// </summary>
        private void addPatternLibraryToList(String requestedLibrary, List<object> enumValues) 
        {
            try
            {
                switch (requestedLibrary)
                {
                    case "GENERATED":
                        addLibrary_GENERATED(enumValues);
                        break;

                    case "BITMAPS":
                        addLibrary_BITMAPS(enumValues);
                        break;

                    case "VIDEOS":
                        addLibrary_VIDEOS(enumValues);
                        break;

                    case "SEQUENCES":
                        throw new Exception();

                    case "ALL":
                        addLibrary_GENERATED(enumValues);
                        addLibrary_BITMAPS(enumValues);
                        addLibrary_VIDEOS(enumValues);
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Lists files from VIDEOS and VIDEOS_C under the current directory as "VIDEOS\name",
        /// keeping those whose extension, lower-cased and without its dot, CLibManager.VID_EXT
        /// contains. A missing folder throws to the caller.
        /// </summary>
        private void addLibrary_VIDEOS(List<object> enumValues) 
        {
            DirectoryInfo dI = new DirectoryInfo("VIDEOS");
            DirectoryInfo dIC = new DirectoryInfo("VIDEOS_C");

            foreach (FileInfo f in dI.GetFiles()) 
            {
                if (CLibManager.VID_EXT.Contains(f.Extension.ToLower().Replace(".", "")))
                {
                    enumValues.Add(dI.Name + "\\" + f.Name);
                }
            }
            foreach (FileInfo f in dIC.GetFiles())
            {
                if (CLibManager.VID_EXT.Contains(f.Extension.ToLower().Replace(".", "")))
                {
                    enumValues.Add(dIC.Name + "\\" + f.Name);
                }
            }
        }

        /// <summary>
        /// Keeps .bmp and .jpg files, in any letter case, from BITMAPS and BITMAPS_C.
        /// </summary>
        private void addLibrary_BITMAPS(List<object> enumValues) 
        {
            DirectoryInfo dI = new DirectoryInfo("BITMAPS");
            DirectoryInfo dIC = new DirectoryInfo("BITMAPS_C");
            foreach (FileInfo f in dI.GetFiles()) 
            {
                //only add bitmaps and jpgs
                if (f.Extension.ToUpper() == ".BMP" || f.Extension.ToUpper() == ".JPG")
                {
                    enumValues.Add(dI.Name + "\\" + f.Name);
                }
            }
            foreach (FileInfo f in dIC.GetFiles())
            {
                //only add bitmaps and jpgs
                if (f.Extension.ToUpper() == ".BMP" || f.Extension.ToUpper() == ".JPG")
                {
                    enumValues.Add(dIC.Name + "\\" + f.Name);
                }
            }
        }

        /// <summary>
        /// Only files without an extension in GENERATED are listed.
        /// </summary>
        private void addLibrary_GENERATED(List<object> enumValues) 
        {
            DirectoryInfo dI = new DirectoryInfo("GENERATED");

            foreach (FileInfo f in dI.GetFiles()) 
            {
                if (f.Extension == "")
                {
                    enumValues.Add(dI.Name + "\\" + f.Name);
                }
            }
        }

        /// <summary>
        /// Unlike cmd_UPDATE, every record whose name starts with the same character adds its
        /// timings. Throws when none matched, which makes ENUMERATE answer NACK.
        /// </summary>
        private void addSupportedEnumToList(String displayName, List<object> enumValues) 
        {
            Boolean foundDisplay = false;
            foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList)
            {
                try
                {
                    if (displayInformation.wind_name[0] == displayName[0] || displayInformation.nvid_name[0] == displayName[0])
                    {
                        displayInformation.addSupportedEnumToList(enumValues);
                        foundDisplay = true;
                    }
                }
                catch {}
            }
            if (!foundDisplay)
                throw new Exception();
        }

        /// <summary>
        /// Matches whole names, upper-cased, against the request the caller already upper-cased; no
        /// match leaves the list empty without error.
        /// </summary>
        private void addEDIDToList(String displayName, List<object> enumValues) 
        {
            foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList)
            {
                try
                {
                    if (displayInformation.wind_name.ToUpper() == displayName || displayInformation.nvid_name.ToUpper() == displayName.ToUpper())
                    {
                        displayInformation.addEDIDToList(enumValues);
                    }
                }
                catch
                {
                }
            }
        }

        private void addUpdateToList(List<String> updates, List<object> enumValues) 
        {
            foreach (String update in updates) 
            {
                try
                {
                    enumValues.Add(update);
                }
                catch (Exception e)
                {

                    GALTETIX.DEBUG.ELog.SaveException(e, "Could not add update file to enumValues");
                }
            }
        }

        /// <summary>
        /// Returns true to reject. A local connection is accepted only when its first message
        /// starts with PING; a remote one only for a 2200 build, or for a 2100 build authenticated
        /// as LOCKAVAILABLE. An empty message or any other exception rejects.
        /// </summary>
        private bool tcp_invalidConnection(Meltenex.GenericTCP.TCPCommunicator tcpC, List<String> receivedMessage) 
        {
            try
            {
                Boolean localConnection = tcpC.localConnection;
                if (localConnection) 
                {
                    if (receivedMessage[0] == "PING") 
                    {
                        return false;
                    }
                } 
                else 
                {

                    if (ISVPG_2200)
                        return false;
                    if (ISVPG_2100)
                    {
                        if (auth_authentication.authType == AUTHENTICATION.AuthenticationType.LOCKAVAILABLE)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch 
            {
                return true;
            }
        }

        /// <summary>
        /// Checks hotkey names such as HIDE, not their key characters.
        /// </summary>
        private bool hotkey_verifyHotkey(string hotkey) 
        {
            return HOTKEYS.ContainsKey(hotkey);
        }
        private bool tcp_connectionDropped() 
        {
            return !tcp_networkCommunicator.connectionMade;
        }

        /// <summary>
        /// Current state of the Enter-key toggle; cmd_FORCE resets it to true.
        /// </summary>
        private static bool toggle_screensToggledOn = true;

        
        /// <summary>
        /// Shows all screens regardless of hidden/showing
        /// </summary>
        private static void showAllScreens() 
        {
            // Shows every record's window, disabled ones included, with a 100 ms pause before
            // each, and activates details panels on their own thread; errors are swallowed per
            // display.
            foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList)
            {
                try
                {
                    System.Threading.Thread.Sleep(100);
                    displayInformation.displayForm.reShow();
                    if (displayInformation.detailsPanel != null)
                    {
                        displayInformation.detailsPanel.Invoke(new Action(displayInformation.detailsPanel.Activate));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Hides all screens regardless of hidden/showing
        /// </summary>
        private static void hideAllScreens() 
        {
            // Hides every window and details panel. Only TargetInvocationException from the Invoke
            // is caught here; other exceptions leave the loop and reach the caller.
            foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList)
            {
                try
                {
                    displayInformation.displayForm.hideSelf();
                    if (displayInformation.detailsPanel != null)
                    {
                        displayInformation.detailsPanel.Invoke(new Action(displayInformation.detailsPanel.Hide));
                    }
                }
                catch (System.Reflection.TargetInvocationException) { }
            }
        }

        /// <summary>
        /// Toggles the screens according to simple Hide/show all screens guideline
        /// </summary>
        private static void toggleScreens() 
        {
            // Does nothing until cmd_FORCE has enabled toggling. The shared state flips first,
            // then only enabled displays are hidden (window and details panel) or shown again;
            // showing does not reopen the details panels.
            if (!theControlForm.toggleDisplay_enabled) return;
            toggle_screensToggledOn = !toggle_screensToggledOn;
            foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList)
            {
                if (displayInformation.isDisabled)
                {
                    continue;
                }
                try
                {
                    if (!toggle_screensToggledOn)
                    {
                        displayInformation.displayForm.hideSelf();
                        displayInformation.detailsPanel.Invoke(new Action(displayInformation.detailsPanel.Hide));
                    }
                    else
                    {
                        displayInformation.displayForm.reShow();
                    }
                }
                catch (System.Reflection.TargetInvocationException) { }
            }
        }

        /// <summary>
        /// Prepares hotkeys for the command dispatch protocol
        /// </summary>
        private static void hotkeys_prepareHotkeys() 
        {
            // Maps hotkey names to the characters ControlForm_KeyPress handles. Keys.Escape is 27
            // and Keys.Enter is 13, the '\r' case, so EXIT hides all screens and TOGGLEPATTERN
            // toggles them.
            HOTKEYS.Add("HIDE", 'H');
            HOTKEYS.Add("SHOW", 'S');
            HOTKEYS.Add("EXIT", (char)(Keys.Escape));
            HOTKEYS.Add("INITIALIZE", 'I');
            HOTKEYS.Add("TOGGLEPATTERN", (char)Keys.Enter);
            HOTKEYS.Add("TOGGLEINFO", 'z');
            HOTKEYS.Add("DISABLEINFO", 'd');
        }



        /// <summary>
        /// Simulates the key press that belongs to a hotkey
        /// </summary>
        /// <param name="hotkey">Hotkey</param>
        private void cmd_HOTKEY(string hotkey) 
        {
            // Raises the form's KeyPress event on the calling thread, here the execution loop's,
            // so a hotkey takes the same path as a key typed into the control form, dongle check
            // included.
            OnKeyPress(new KeyPressEventArgs(HOTKEYS[hotkey]));
        }

        /// <summary>
        /// Filled once by hotkeys_prepareHotkeys in the constructor.
        /// </summary>
        static Dictionary<String, char> HOTKEYS = new Dictionary<String, char>();
        
        /// <summary>
        /// Sends a negative acknowledge
        /// </summary>
        private void remote_sendNACK(String msg = "") 
        {
            // Sends "NACK|", the text and a '\0' terminator as ASCII, e.g. "NACK|bad\0";
            // characters outside ASCII become '?'.
            debug_addDebugMessage("\tReplying NACK");
            List<byte> ackMsg;
            ASCIIEncoding enc = new ASCIIEncoding();
            ackMsg = enc.GetBytes("NACK|" + msg + "\0").ToList<byte>();
            remote_sendMessage(ackMsg);
        }



        /// <summary>
        /// Recieves some file from sender
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private Int32 recieveFileTCP(String fileName, Int32 size) 
        {

            // Reads size bytes from the TCP stream into the file without sending a go-ahead,
            // refusing paths outside the working folder with UnauthorizedAccessException. The
            // return value is what remains of size after the last read: 500 with reads of 300 and
            // 300 returns -100, meaning 100 bytes beyond the announced size were written.
            if (!isInsideWorkingFolder(fileName))
                throw new UnauthorizedAccessException(fileName);

            FileInfo fI = new FileInfo(fileName);
            System.IO.Directory.CreateDirectory(fI.Directory.ToString());
            
                using (FileStream fstream = new FileStream(fileName, FileMode.Create))
                {


                    Int32 bytesRead = 0;
                    List<byte> bytes = new List<byte>();


                    while ((size -= bytesRead) > 0)
                    {

                        tcp_networkCommunicator.listen_readFromStream(bytes, ref bytesRead);

                        fstream.Write(bytes.ToArray(), 0, bytesRead);

                        bytes.Clear();
                    }
                }
          

            return size;
        }

        /// <summary>
        /// Resolves the working folder and the path to full form and requires the path to start
        /// with the folder plus a separator, ignoring case. With working folder C:\app,
        /// "BITMAPS\a.bmp" resolves inside it and is accepted, "..\other\a.bmp" resolves to
        /// C:\other\a.bmp and is refused, and the added separator keeps C:\app2 from passing as
        /// C:\app. Invalid path characters make GetFullPath throw to the caller.
        /// </summary>
        private static bool isInsideWorkingFolder(String fileName)
        {
            String baseFolder = Path.GetFullPath(Directory.GetCurrentDirectory())
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            String fullPath = Path.GetFullPath(fileName.Replace('\\', Path.DirectorySeparatorChar));
            return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Searches the executing folder and all its subfolders with the file name as search
        /// pattern; any exception counts as not found.
        /// </summary>
        private Boolean doesFileExist(String fileName)
        {
            try
            {
                List<String> getFiles = Directory.GetFiles(STATICHELPERS.getExecutingPath(""), fileName, System.IO.SearchOption.AllDirectories).ToList();
                return getFiles.Count > 0;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// Sends a Message Acknowledge
        /// </summary>
        private void remote_sendACK() 
        {
            debug_addDebugMessage("\tReplying ACK");
            List<byte> ackMsg;
            ASCIIEncoding enc = new ASCIIEncoding();
            // "ACK" with its '\0' terminator, four bytes.
            ackMsg = enc.GetBytes("ACK\0").ToList<byte>();
            remote_sendMessage(ackMsg);
        }

        /// <summary>
        /// Sends a message across a TCP Connection
        /// </summary>
        /// <param name="message">Message to send</param>
        private void sendMessageOverTCP(String message) 
        {
            // Writes the text to the TCP client only and adds no '\0' terminator, unlike the ACK
            // and NACK helpers.
            List<byte> SendBytes;
            ASCIIEncoding enc = new ASCIIEncoding();
            SendBytes = enc.GetBytes(message).ToList<byte>();
            tcp_networkCommunicator.listen_writeToStream(SendBytes);
        }

        /// <summary>
        /// Sends a message to all listening ports
        /// </summary>
        /// <param name="message">Message to send</param>
        private void remote_sendMessage(List<byte> message) 
        {
            // The success flag from sendMessageToAll is not passed on, so callers cannot tell that
            // a send failed.
            sendMessageToAll(message);
        }

        /// <summary>
        /// Closes the pipe-mode process handle and the local GUI, then kills this process, so no
        /// code runs after this handler.
        /// </summary>
        private void ControlForm_FormClosed(object sender, FormClosedEventArgs e) 
        {

            if (NVidiaHandle.pipeModeProcess != null) NVidiaHandle.pipeModeProcess.Close();
            
            if (localGUI != null) localGUI.Close();
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Reacts to hotkeys pressed on the control form
        /// </summary>
        public void ControlForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Every key press re-runs the dongle check first. Keys are case-sensitive except z and
            // Z, Escape hides like H, and exceptions from the actions are swallowed.
            auth_AUTHENTICATE();
            try
            {
                switch (e.KeyChar)
                {
                    case 'H':
                        hideAllScreens();
                        break;
                    case 'S':
                        showAllScreens();
                        break;
                    case (char)Keys.Escape:
                        hideAllScreens();
                        break;
                    case '\r':
                        toggleScreens();
                        break;
                    case 'z':
                        toggleInfoPanel();
                        break;
                    case 'Z':
                        toggleInfoPanel();
                        break;
                    case 'd':
                        suppressDetailsPane = !suppressDetailsPane;
                        break;
                    case 'I':
                        init_AllDisplays();
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Shared on/off state for all details panels; toggleInfoPanel flips it once per call.
        /// </summary>
        Boolean infoPanelsOn = false;
    
        /// <summary>
        /// Toggles info panels on/off
        /// 
        /// Infopanels display instructions on what to use to operate the device further.
        /// </summary>
        internal void toggleInfoPanel() 
        {

            // For every enabled display, on the panel's own thread: turning on disables the
            // panel's timer and shows it topmost and active; turning off hides it and activates
            // the display window. Errors are swallowed per display.
            infoPanelsOn = !infoPanelsOn;
            foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList)
            {
                try
                {
                    if (!displayInformation.isDisabled)
                    {
                        displayInformation.detailsPanel.Invoke(new Action(delegate
                        {
                            if (infoPanelsOn)
                            {
                                displayInformation.detailsPanel.disableTimer();
                                displayInformation.detailsPanel.Show();
                                displayInformation.detailsPanel.TopMost = true;
                                displayInformation.detailsPanel.Activate();
                            }
                            else
                            {
                                displayInformation.detailsPanel.Hide();
                                displayInformation.displayForm.Activate();
                            }
                        }));

                    }
                }
                catch
                {
                }
            }
        }
        
 
        /// <summary>
        /// Lets other forms hand keys to this form's command-key handling.
        /// </summary>
        public Boolean key_processCommandKey(ref Message msg, Keys keyData)
        {
            return ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Process a command key message
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override Boolean ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Each command key re-runs the dongle check. Right and Left cycle patterns on all
            // displays, and the key is passed on to the base handler in every case.
            auth_AUTHENTICATE();
            switch (keyData)
            {
                case Keys.Right:
                    cycle_patternNext();
                    break;
                case Keys.Left:
                    cycle_patternPrev();
                    break;
                case Keys.Up:
                    break;
                case Keys.Down:
                    
                    break;

            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void cycle_patternPrev() 
        {
            // A display is redrawn only when prevPattern reports that its pattern changed.
            foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList)
            {
                if (displayInformation.prevPattern())
                    displayInformation.redrawSelf();
            }

        }

        private void cycle_patternNext() 
        {
            foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList)
            {
                if (displayInformation.nextPattern())
                    displayInformation.redrawSelf();
            }
        }

        /// <summary>
        /// exits DRADARIO-S
        /// </summary>
        private void button_quitDRADARIO_Click(object sender, EventArgs e)
        {
            exit_performExit();
        }

        /// <summary>
        /// Exits the application
        /// </summary>
        private void exit_performExit()
        {
            // Off the UI thread it first runs itself there through Invoke. Environment.Exit ends
            // the process with code 0 and does not return, so Close is not reached.
            if (this.InvokeRequired)
                this.Invoke(new Action(exit_performExit));
            Application.Exit();
            Environment.Exit(0);
            Close();
        }

        private void button_openGUI_Click(object sender, EventArgs e)
        {
            openLocalGUI();
        }

        /// <summary>
        /// Checks if a valid License Key is present
        /// </summary>
        /// <returns></returns>
        private Boolean license_checkValidLicense() 
        {

            if (GALTETIX.Properties.Settings.Default.SERIALVALID) return true;
            else 
            {
                MessageBox.Show("Valid License Required");
                return false;
            }
        }

        GALTETIX_GUI.frm_VPGGUI localGUI = null;
        private void openLocalGUI()
        {
            // A previous GUI is disposed before the new one is created, so at most one exists.
            if (localGUI != null) {
                localGUI.Dispose();
                localGUI = null;
            }
          
            localGUI = new GALTETIX_GUI.frm_VPGGUI(false);
            // Closing the local GUI ends the application through localGUI_FormClosed.
            localGUI.FormClosed += new FormClosedEventHandler(localGUI_FormClosed);

            // The control form is minimised and its open button disabled before the GUI is shown;
            // makeLocal runs after Show.
            this.WindowState = FormWindowState.Minimized;
            button_openGUI.Enabled = false;

            localGUI.Show();

            localGUI.makeLocal();
            // The title follows the same precedence as the splash: beta, then S100, then 2200.
            if (ISBETA) 
                localGUI.Text = "DRADARIO BETA";
            else if (ISVPG_S100) 
                localGUI.Text = "DRADARIO-S100";
            else if (ISVPG_2200)
                localGUI.Text = "DRADARIO-2200";

            // The control form and its buttons are hidden, leaving the local GUI as the visible
            // window.
            this.Visible = false;
            button_openGUI.Visible = false;
            button_reinitialize.Visible = false;

            localGUI.Activate();

            this.Hide();
           
        }
        void localGUI_FormClosed(object sender, FormClosedEventArgs e)
        {
            button_openGUI.Enabled = true;
            localGUI.Dispose();
            
            // The TCP connection is closed before exit_performExit ends the application.
            tcp_networkCommunicator.listen_closeConnection();

            exit_performExit();
            
            if (
                auth_authentication.authType != GALTETIX.AUTH.AUTHENTICATION.AuthenticationType.ADVANCED || ISBETA) 
                exit_performExit();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shows the stored Name, Version and Description settings, which authentication keeps
            // current.
            frm_AboutForm aboutForm = new frm_AboutForm(GALTETIX.Properties.Settings.Default.Name,
                GALTETIX.Properties.Settings.Default.Version,
                GALTETIX.Properties.Settings.Default.Description, this);
            aboutForm.Show();
        }

        private void exitApplicationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Goes through the quit button so both paths share exit_performExit.
            button_quitDRADARIO.PerformClick();
        }

        private void button_reinitialize_Click(object sender, EventArgs e)
        {
            // A click handler already runs on the UI thread, so the rebuild happens inline.
            init_AllDisplays();
        }

        private void licenseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The auto-GUI timer is restarted so the local GUI opens once a valid serial is
            // stored.
            license_showLicenseForm();
            timer_autoGUI.Enabled = true;
        }

        /// <summary>
        /// Runs every 300 ms while enabled. An ADVANCED session just stops the timer; otherwise,
        /// once SERIALVALID is set, the open-GUI button is clicked and the timer stops. Any
        /// exception also stops it.
        /// </summary>
        private void timer_autoGUI_Tick(object sender, EventArgs e)
        {
            try
            {
                if (auth_authentication.authType == GALTETIX.AUTH.AUTHENTICATION.AuthenticationType.ADVANCED)
                {
                    timer_autoGUI.Enabled = false;
                }
                else
                {
                    if (GALTETIX.Properties.Settings.Default.SERIALVALID)
                    {
                        button_openGUI.PerformClick();
                        timer_autoGUI.Enabled = false;
                    }
                }
            }
            catch
            {
                timer_autoGUI.Enabled = false;
            }
        }

        private void debugConsoleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shows and activates the console; the text box is made visible through Invoke only
            // when it belongs to another thread.
            debug_debugConsole.Visible = true;
            debug_debugConsole.Activate();
            if (debug_debugConsole.richTextBox1.InvokeRequired)
            {
                debug_debugConsole.richTextBox1.Invoke(new Action(() => 
                {
                    debug_debugConsole.richTextBox1.Visible = true;
                }));
            }
        }

        /// <summary>
        /// True at start; the constructor lets one message through, and the execution loop turns
        /// output off for each dongle check and back on after it.
        /// </summary>
        static Boolean suppressDebug = true;
        /// <summary>
        /// Blocks on Invoke when the console belongs to another thread, so the caller waits until
        /// the message is added.
        /// </summary>
        public static void debug_addDebugMessage(String message)
        {
            if (suppressDebug) return;

            if (debug_debugConsole.InvokeRequired)
                debug_debugConsole.Invoke(new Action(delegate
                {
                    debug_debugConsole.addMessage(message);
                }));
            else
                debug_debugConsole.addMessage(message);
        }

        /// <summary>
        /// Kills the pipe-mode and LCD server processes; errors, such as a process that already
        /// exited, are ignored.
        /// </summary>
        private void ControlForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (NVidiaHandle.pipeModeProcess != null)
                {
                    NVidiaHandle.pipeModeProcess.Kill();
                }
                if (LCDCONTROL.LCDServerProcess != null)
                {
                    LCDCONTROL.LCDServerProcess.Kill();
                }
            }
            catch { };
            
        }

        /// <summary>
        /// Parses one LCD server line split on spaces: the second token must be "key", and the
        /// first three characters of the third and fourth tokens go to
        /// LCDCONTROL.getStringFromLCDHex for the key-down and key-up names. When the key-up side
        /// is NOTHING the key-down button acts and the 3 s hold timer starts; a key-down of
        /// NOTHING, or a pair with neither side NOTHING, stops the timer. Input before initComplete
        /// is ignored, and parse errors are logged.
        /// </summary>
        internal static void reactToButtonPress(String s) 
        {
            if (!initComplete) return;

            try 
            {
                List<String> split = s.Split(' ').ToList<String>();
                if (split[1] == "key") 
                {
                    s = split[2].Substring(0, 3);

                    String keyDown = LCDCONTROL.getStringFromLCDHex(s);

                    s = split[3].Substring(0, 3);

                    String keyUp = LCDCONTROL.getStringFromLCDHex(s);

                    if (keyDown == "NOTHING" || keyUp == "NOTHING") 
                    {
                        fpgui_heldKey = keyDown;
                        switch (keyDown) 
                        {
                            case "DOWN":
                                fpgui.DownButton();
                                break;
                            case "UP":
                                fpgui.UpButton();
                                break;
                            case "LEFT":
                                fpgui.LeftButton();
                                break;
                            case "RIGHT":
                                fpgui.RightButton();
                                break;
                            case "OK":
                                fpgui.OKButton();
                                break;
                            case "PLUS":
                                fpgui.PlusButton();
                                break;
                            case "MINUS":
                                fpgui.MinusButton();
                                break;
                            // F1 has no press action; it acts only through the hold timer.
                            case "F1":
                                break;
                            case "F2":
                                fpgui.F2Button();
                                break;
                            case "F3":
                                fpgui.F3Button();
                                break;
                            case "F4":
                                fpgui.F4Button();
                                break;
                            case "F5":
                                fpgui.F5Button();
                                break;
                            case "NOTHING":
                                fpgui_HOLD_TIMER.Enabled = false;
                                fpgui_HOLD_TIMER.Stop();
                                return;
                        }
                        fpgui_HOLD_TIMER.Enabled = true;
                        fpgui_HOLD_TIMER.Start();
                    }
                    else 
                    {
                        fpgui_HOLD_TIMER.Enabled = false;
                        fpgui_HOLD_TIMER.Stop();
                    }
                }
            }
            catch(Exception e)
            {
                ELog.SaveException(e);
            }
        }

        /// <summary>
        /// Same parsing as reactToButtonPress, but in a scroll menu only OK, PLUS and MINUS act.
        /// After any line except a key-down of NOTHING, one that failed to parse included, the hold
        /// timer is stopped; errors here are not logged.
        /// </summary>
        internal static void reactToButtonPressScrollMenu(String s)
        {
            if (!initComplete) return;

            try
            {
                List<String> split = s.Split(' ').ToList<String>();
                if (split[1] == "key")
                {
                    s = split[2].Substring(0, 3);

                    String keyDown = LCDCONTROL.getStringFromLCDHex(s);

                    s = split[3].Substring(0, 3);

                    String keyUp = LCDCONTROL.getStringFromLCDHex(s);

                    if (keyDown == "NOTHING" || keyUp == "NOTHING")
                    {
                        switch (keyDown)
                        {
                            case "DOWN":
                                break;
                            case "UP":
                                break;
                            case "LEFT":
                                break;
                            case "RIGHT":
                                break;
                            case "OK":
                                fpgui.OKButtonScrollMenu();
                                break;
                            case "PLUS":
                                fpgui.PlusButtonScrollMenu();
                                break;
                            case "MINUS":
                                fpgui.MinusButtonScrollMenu();
                                break;
                            case "F1":
                                break;
                            case "F2":
                                break;
                            case "F3":
                                break;
                            case "F4":
                                break;
                            case "F5":
                                break;
                            case "NOTHING":
                                return;
                        }
                    }
                    else
                    {

                    }
                }
            }
            catch { }
            fpgui_HOLD_TIMER.Enabled = false;
            fpgui_HOLD_TIMER.Stop();
        }

        //The HOLD functionality is tied exclusively to the F1-F5 keys which are more resilient.
        //The rest of the keys might trip up due to the front panel parsing mechanism.
        static System.Timers.Timer fpgui_HOLD_TIMER = new System.Timers.Timer(3000);
        /// <summary>
        /// Elapsed fires on a thread-pool thread 3000 ms after the timer starts; the timer is
        /// stopped first so it fires once per hold. Only a held F1 acts, by calling _trySafeMode.
        /// </summary>
        private static void fpgui_reactHoldTimer(Object sender, EventArgs e) 
        {
            fpgui_HOLD_TIMER.Enabled = false;
            fpgui_HOLD_TIMER.Stop();
            switch (fpgui_heldKey)
            {
                case "F1":
                    _trySafeMode();
                    break;
                case "F2":break;
                case "F3":break;
                case "F4":break;
                case "F5":break;
                
            }
        }

        /// <summary>
        /// Re-initialises all displays, which init_AllDisplays marshals to the UI thread, then
        /// enables every display, disabled ones included, stages the DETAILS generated pattern and
        /// forces fallback resolutions, moving to the next size only when the previous force
        /// failed.
        /// </summary>
        private static void _trySafeMode()
        {
            //Re-initialize everything
            theControlForm.init_AllDisplays();
            foreach (GALTETIX.STRUCTS.DISPLAYINFO displayInformation in disps_displayInformationList)
            {
                displayInformation.patternMode_update = PATTERNMODE.GENERATED;
                displayInformation.patternStructure_update = new GALTETIX.STRUCTS.PATTERNSTRUCTURE_GENERATED("DETAILS");

                //Issue a force command. Try 1280x720, 720x1280, 800x600 and 600x800
                displayInformation.isDisabled = false;
                displayInformation.forceMode_update = FORCEMODE.EDID;
                displayInformation.forceStructure_update = new GALTETIX.STRUCTS.FORCESTRUCTURE_WINDOWS("1280", "720", "60", "32");
                if (!displayInformation.force_forceSelf())
                {
                    displayInformation.forceMode_update = FORCEMODE.EDID;
                    displayInformation.forceStructure_update = new GALTETIX.STRUCTS.FORCESTRUCTURE_WINDOWS("720", "1280", "60", "32");
                    if (!displayInformation.force_forceSelf())
                    {
                        displayInformation.forceMode_update = FORCEMODE.EDID;
                        displayInformation.forceStructure_update = new GALTETIX.STRUCTS.FORCESTRUCTURE_WINDOWS("800", "600", "60", "32");
                        if (!displayInformation.force_forceSelf())
                        {
                            displayInformation.forceMode_update = FORCEMODE.EDID;
                            displayInformation.forceStructure_update = new GALTETIX.STRUCTS.FORCESTRUCTURE_WINDOWS("600", "800", "60", "32");
                            displayInformation.force_forceSelf();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Static wrapper over fpgui.addCategory; FPGUI_removeMenuItem below wraps removeCategory
        /// the same way.
        /// </summary>
        internal static void FPGUI_addMenuItem(FrontPanelGUI.MenuCategory mc)
        {
            fpgui.addCategory(mc);
        }

        internal static void FPGUI_removeMenuItem(FrontPanelGUI.MenuCategory mc)
        {
            fpgui.removeCategory(mc);
        }

        /// <summary>
        /// One hidden, windowless process object for DisplaySwitch.exe /extend, started again on
        /// each detection.
        /// </summary>
        private static Process DisplayChanger = new Process()
        {
            StartInfo =
            {
                CreateNoWindow = true, 
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden, 
                FileName = "DisplaySwitch.exe", 
                Arguments = "/extend", 
            } 
        };

        /// <summary>
        /// Marks the panel busy, starts DisplaySwitch without waiting for it to finish, then
        /// rebuilds the display list; any exception is swallowed and the busy mark cleared.
        /// </summary>
        internal static void fpgui_DetectDisplays()
        {
            fpgui.setBusy(true);
            freezeAutoDetect();

            try
            {
                DisplayChanger.Start();
                theControlForm.init_AllDisplays();
            }
            catch
            {
            }
            unfreezeAutoDetect();
            fpgui.setBusy(false);
        }

        /// <summary>
        /// Unfreezes autodetection
        /// </summary>
        private static void unfreezeAutoDetect()
        {
        }

        /// <summary>
        /// Freezes autodetection
        /// </summary>
        private static void freezeAutoDetect()
        {
        }

        /// <summary>
        /// The panel's system entries, first among its categories, ahead of the displays' entries.
        /// </summary>
        private static void fpgui_addSystemMenu()
        {
            // Four entries, each bound through addDelegate_OK to a static handler below: detect
            // displays, search for updates, import libraries and clear custom libraries.
            FrontPanelGUI.MenuCategory system = new FrontPanelGUI.MenuCategory("System");
            FrontPanelGUI.MenuDetail detect = new FrontPanelGUI.MenuDetail("Detect Displays", true);
            detect.addDelegate_OK(fpgui_DetectDisplays);
            system.addDetail(detect);
            FrontPanelGUI.MenuDetail updates = new FrontPanelGUI.MenuDetail("Search for Updates", true);
            updates.addDelegate_OK(fpgui_searchForUpdates);
            system.addDetail(updates);
            FrontPanelGUI.MenuDetail import = new FrontPanelGUI.MenuDetail("Import Libraries", true);
            import.addDelegate_OK(fpgui_searchforLibraries);
            system.addDetail(import);
            FrontPanelGUI.MenuDetail clear = new FrontPanelGUI.MenuDetail("Clear Custom Libraries", true);
            clear.addDelegate_OK(fpgui_clearCustomLibs);
            system.addDetail(clear);
            FPGUI_addMenuItem(system);
        }

        /// <summary>
        /// The previous Launch Update category is removed first, so repeated searches replace the
        /// list rather than add another. Each update found gets an entry whose OK runs it; with
        /// none, a single No Updates Found entry is added.
        /// </summary>
        private static void fpgui_searchForUpdates()
        {
            fpgui.setBusy(true);
            fpgui.removeCategory("Launch Update");
            FrontPanelGUI.MenuCategory updatesList = new FrontPanelGUI.MenuCategory("Launch Update");

            AvailableUpdates.searchUpdates();
            if (AvailableUpdates.hasUpdates())
            {
                foreach (UpdateFile uf in AvailableUpdates.getUpdates())
                {
                    FrontPanelGUI.MenuDetail updateFile = new FrontPanelGUI.MenuDetail(uf.name, true, true, true);
                    updateFile.addDelegate_OK(uf.runUpdate);
                    updatesList.addDetail(updateFile);
                }
            }
            else
            {
                FrontPanelGUI.MenuDetail none = new FrontPanelGUI.MenuDetail("No Updates Found", false, false, false);
                updatesList.addDetail(none);
            }
            fpgui.addCategory(updatesList);
            fpgui.setBusy(false);
        }

        private static void fpgui_searchforLibraries()
        {
            // Imports custom libraries with the panel marked busy; fpgui_clearCustomLibs below
            // wipes them the same way.
            fpgui.setBusy(true);
            CLibManager.Import();
            fpgui.setBusy(false);
        }

        private static void fpgui_clearCustomLibs()
        {
            fpgui.setBusy(true);
            CLibManager.Wipe();
            fpgui.setBusy(false);
        }

        internal static void fpgui_writeDefaultMessage()
        {
        }

        /// <summary>
        /// Returns the first IPv4 address in this host's DNS entry, skipping IPv6 entries listed
        /// before it, or an empty string when there is none; a DNS failure shows a message box and
        /// returns null.
        /// </summary>
        public static string LocalIPAddress()
        {
            try
            {
                IPHostEntry host;
                string localIP = "";
                string hostname = Dns.GetHostName();
                host = Dns.GetHostEntry(hostname);
                foreach (IPAddress ip in host.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        localIP = ip.ToString();
                        break;
                    }
                }
                return localIP;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString() + "\nVerify Device DNS Registration");
                return null;
            }
        }

        private void toggleAudioToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Toggles the test tone at the current frequency and volume; a null player marks it as
            // off.
            if (audio_player == null) audio_play();
            else audio_stop();
        }

        private void timer_noGUI_detectDisplays_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Starts true. The setter pushes the new value to every display currently showing a
        /// bitmap, updating both the pattern structure and its window's tiling flag; displays on
        /// other patterns are left unchanged.
        /// </summary>
        static Boolean _forceTiling = true;
        public static Boolean bitmaps_tileAllBitmaps {
            get 
            {
                return _forceTiling;
            }
            set 
            {
                _forceTiling = value;
                foreach (GALTETIX.STRUCTS.DISPLAYINFO dradarioDisplayInfo in disps_displayInformationList)
                {
                    if (dradarioDisplayInfo.patternStructure_current is GALTETIX.STRUCTS.PATTERNSTRUCTURE_BITMAP) 
                    {
                        ((GALTETIX.STRUCTS.PATTERNSTRUCTURE_BITMAP)dradarioDisplayInfo.patternStructure_current).tiled_Enabled = value;
                        dradarioDisplayInfo.displayForm.image_tile_enabled = value;
                    }
                }
            }
        }

        internal void toggleMosaicMode()
        {
            // Flips mosaic mode and rebuilds every display, so widths come fresh from EDID and are
            // doubled once while mosaic is on.
            mosaicMode = !mosaicMode;
            init_AllDisplays();
        }
    }
}
