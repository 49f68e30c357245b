/*
 * Runs a separate helper process and talks to it over two named pipes, using space-separated text
 * commands that each get one reply. The replies give display handles, GPU handles, display masks,
 * names and EDID blocks, and the commands also force a given timing onto a display. initialize
 * must run first. It kills any running helper, starts fresh pipe servers, launches the helper and
 * does the setup handshake. Each request holds NvidiaPipeMutex for its whole send-and-wait
 * exchange. Replies land in one shared slot that the parseDisplayForceMessage overloads fill and
 * awaitPipeMessage drains. If the helper exits or stops answering, awaitPipeMessage re-runs
 * initialize and aborts the request with a "RE-INIT-COMPLETE" exception, which callers check for
 * by message text.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using GALTETIX.STRUCTS;
using GALTETIX.DEBUG;

namespace GALTETIX
{
    public static class NVidiaHandle
    {
        /// <summary>
        /// When true, forceResolution picks "FORCE_SET" over plain "FORCE". DEBUG_FORCE_CONFIG is
        /// checked after it and wins whenever both are set.
        /// </summary>
        static bool DEBUG_FORCE_SET = false;
        /// <summary>
        /// Makes forceResolution send "FORCE_CONFIG". It is tested after DEBUG_FORCE_SET, so with
        /// the current values every forceResolution call sends FORCE_CONFIG.
        /// </summary>
        static bool DEBUG_FORCE_CONFIG = true;
        /// <summary>
        /// Gates every diagnostic MessageBox in this class. Leave it false outside interactive
        /// debugging, because each box blocks the calling thread, and often that thread holds the
        /// pipe mutex.
        /// </summary>
        static bool DEBUGMESSAGES = false;
        /// <summary>
        /// True means initialize launches the helper executable itself. False means initialize
        /// shows a prompt and polls the process list until a process named PipeMode appears.
        /// </summary>
        internal static bool DEBUG_STARTPIPEMODEPROCESS = true;
        /// <summary>
        /// An unnamed mutex, so it only serialises threads of this process. System.Threading.Mutex
        /// is re-entrant for the owning thread, and each WaitOne needs its own ReleaseMutex. That
        /// lets the restart path call initialize while the waiting request still holds the mutex.
        /// </summary>
        private static System.Threading.Mutex NvidiaPipeMutex = new System.Threading.Mutex();

        /// <summary>
        /// PServer_Read is created on the "...CPP" pipe and PServer_Write on the "...CS" pipe.
        /// Every request in this class goes out through PServer_Write.client. No reply is read from
        /// PServer_Read here; replies reach the parseDisplayForceMessage overloads instead.
        /// </summary>
        private static NamedPipeServer PServer_Read = null, PServer_Write = null;

        /// <summary>
        /// The helper process. awaitPipeMessage checks HasExited on it to detect a crash, and its
        /// timeout countdown only runs while this field is non-null.
        /// </summary>
        public static Process pipeModeProcess;

        /// <summary>
        /// Set once the handshake completes. It is also set after the last failed start attempt, so
        /// it means initialization is over, not that the pipes work.
        /// </summary>
        public static bool pipesReady = false;

        /// <summary>
        /// attempt counts recursive retries from the catch block. Outside callers leave it at 0.
        /// </summary>
        internal static void initialize(int attempt = 0)
        {
            // The one mutex is kept across restarts: the thread restarting from awaitPipeMessage
            // already holds it, and threads waiting on it go on once the restart lets go of it.
            NvidiaPipeMutex.WaitOne();
            try
            {
                //Kill all other pipemodes
                Process[] processes = Process.GetProcesses();
                // Compared case-insensitively against every running process. Each Process object
                // is closed and disposed whether or not it matched, so no handles pile up.
                string name = "PipeMode";
                foreach (Process process in processes)
                {
                    if (process.ProcessName.ToUpper() == name.ToUpper())
                        process.Kill();
                    // Kill does not wait for the process to end. The fresh helper started below
                    // may briefly overlap with an old one that is still shutting down.
                    process.Close();
                    process.Dispose();
                }

                if (DEBUGMESSAGES)
                    MessageBox.Show("DEBUG MESSAGE Killed old PipeMode");

                // An older read server is torn down before it is replaced. Every teardown step
                // sits in one swallowed try, so the first step that throws skips the rest.
                if (PServer_Read != null)
                {
                    try
                    {
                        PServer_Read.StopServer();
                        PServer_Read.Dispose();
                        PServer_Read.client.handle.Dispose();
                        PServer_Read.client.stream.Dispose();
                    }
                    catch
                    {
                    }
                }
                // "\\\\.\\pipe\\..." in C# source is the local named-pipe path
                // \\.\pipe\DisplayForcePipeCPP. The numeric second argument differs between the
                // two servers.
                PServer_Read = new NamedPipeServer("\\\\.\\pipe\\DisplayForcePipeCPP", 0);

                if (PServer_Write != null)
                {
                    try
                    {
                        PServer_Write.StopServer();
                        PServer_Write.Dispose();
                        PServer_Write.client.handle.Dispose();
                        PServer_Write.client.stream.Dispose();
                    }
                    catch
                    {
                    }
                }
                // Both servers are created before either is started, and both run before the
                // helper launches, so the helper finds both pipe endpoints when it connects.
                PServer_Write = new NamedPipeServer("\\\\.\\pipe\\DisplayForcePipeCS", 1);
                PServer_Read.Start();
                PServer_Write.Start();

                if (DEBUGMESSAGES)
                    MessageBox.Show("DEBUG MESSAGE Pipes are ready");
                // The previous Process object is closed and disposed before being replaced. Its
                // process was already killed by name above.
                if (DEBUG_STARTPIPEMODEPROCESS)
                {
                    if (pipeModeProcess != null)
                    {
                        pipeModeProcess.Close();
                        pipeModeProcess.Dispose();
                    }
                    pipeModeProcess = new Process();
                    // A relative path, so it resolves against the current working directory and
                    // not the executable's own folder.
                    pipeModeProcess.StartInfo.FileName = "_PROCS\\PipeMode.exe";
                    pipeModeProcess.StartInfo.CreateNoWindow = true;
                    // UseShellExecute must be false for CreateNoWindow to take effect.
                    pipeModeProcess.StartInfo.UseShellExecute = false;
                    pipeModeProcess.Start();
                }
                else
                {
                    // Manual mode waits here. The loop polls the process list every 100 ms and
                    // keeps the first PipeMode process it finds. The loop has no timeout.
                    MessageBox.Show("Start Nvidia Pipemode manually");
                    List<Process> ps = new List<Process>();
                    // Unlike the first scan, the matched process is kept undisposed, because it
                    // becomes pipeModeProcess.
                    while (pipeModeProcess == null)
                    {
                        System.Threading.Thread.Sleep(100);
                        GC.Collect();
                        ps = Process.GetProcesses().ToList();
                        foreach (Process process in ps)
                        {
                            if (process.ProcessName.ToUpper() == name.ToUpper())
                                pipeModeProcess = process;
                            else
                            {
                                process.Close();
                                process.Dispose();
                            }
                        }
                    }
                }
                if (DEBUGMESSAGES)
                    MessageBox.Show("DEBUG MESSAGE Process started");
                // Gives the helper 200 ms to connect before the first wait. If the helper dies
                // during the handshake, awaitPipeMessage can re-enter initialize from inside this
                // call.
                System.Threading.Thread.Sleep(200);
                string rec;
                // Handshake order: wait for the helper's first message, then send "SETUP RDF" over
                // and over until SendMessage reports success. If that first message was "RDY", one
                // more reply is awaited, which is the answer to SETUP.
                awaitPipeMessage(out rec);
                while (!(PServer_Write.SendMessage("SETUP RDF", PServer_Write.client))) ;
                if (rec == "RDY")
                    awaitPipeMessage(out rec);
                pipesReady = true;
                if (DEBUGMESSAGES)
                    MessageBox.Show("DEBUG MESSAGE Pipe connection made");

                NvidiaPipeMutex.ReleaseMutex();
            }
            catch (Exception e)
            {
                // A nested restart that already completed ends this attempt. Any other error
                // lets go of the mutex and retries initialization from the start, ten attempts
                // in all; then the error is logged and the start goes on without the helper.
                if (e.Message == "RE-INIT-COMPLETE")
                    return;
                // Releases this call's own hold before recursing. Each retry then takes the mutex
                // afresh at its WaitOne.
                NvidiaPipeMutex.ReleaseMutex();
                // Retries recurse, so at the tenth failure the stack holds ten initialize frames,
                // each unwinding after its successor returns.
                if (attempt < 9) initialize(attempt + 1);
                else
                {
                    GALTETIX.DEBUG.ELog.SaveException(e, "Error starting the display-force helper");
                    // Lets startup continue without a working helper. Later requests then run
                    // against whatever pipe servers the last attempt left behind.
                    pipesReady = true;
                }
            }
        }

        /// <summary>
        /// Stops both servers but does not dispose them or touch the helper process.
        /// </summary>
        private static void closePipes()
        {
            PServer_Read.StopServer();
            PServer_Write.StopServer();
        }

        /// <summary>
        /// Fills in helper handles, GPU handles, names and masks for the displays in
        /// disps_displayInformationList. It returns false after logging on any error. It releases
        /// the mutex on both paths, except after a helper restart, which has released it.
        /// </summary>
        public static bool enumDisplays()
        {
            // Held until the end of the method. The one exception is "RE-INIT-COMPLETE":
            // awaitPipeMessage has already released the mutex, so the catch returns without
            // releasing it.
            NvidiaPipeMutex.WaitOne();
            try
            {
                string oPipeMessage;
                string pipeMessage = "";
                DISPLAYINFO dispInfo = new DISPLAYINFO();

                //Get names of all the displays
                foreach (DISPLAYINFO d in ControlForm.disps_displayInformationList)
                {
                    dispInfo = d;
                    if (dispInfo.nvid_attached)
                    {
                        // Drops the first three characters of wind_name and puts the `\\.\` device
                        // prefix in front. The helper answers with the display's handle string, or
                        // with "ERROR", which leaves nvid_theHandle as it was.
                        pipeMessage = "NAME \\\\.\\" + dispInfo.wind_name.Substring(3);
                        PServer_Write.SendMessage(pipeMessage, PServer_Write.client);
                        awaitPipeMessage(out oPipeMessage);
                        if (oPipeMessage != "ERROR")
                        {
                            dispInfo.nvid_theHandle = oPipeMessage;
                        }
                    }
                }

                //Get handles
                pipeMessage = "ENUM ATT";
                // "ENUM ATT" asks for the attached displays. The first character of the reply is
                // their count, and then each "NXT" returns one record.
                PServer_Write.SendMessage(pipeMessage, PServer_Write.client);
                awaitPipeMessage(out oPipeMessage);
                int resultLength = 0;
                // Only the first character is parsed, so the count must be one digit. For example,
                // a reply starting "3" gives three NXT rounds. A non-digit first character throws
                // FormatException, which goes to the catch below.
                resultLength = Convert.ToInt32(oPipeMessage.Substring(0, 1));
                for (int i = 0; i < resultLength; i++)
                {
                    pipeMessage = "NXT";
                    PServer_Write.SendMessage(pipeMessage, PServer_Write.client);
                    awaitPipeMessage(out oPipeMessage);


                    // A record holds a header, a display handle, a display mask and a GPU handle,
                    // then the name words. For example, "H 0x11 0x1 0x22 DELL U24" gives handle
                    // "0x11", mask "0x1", GPU "0x22" and name "DELL U24 ". The name keeps one
                    // trailing space.
                    List<string> results = oPipeMessage.Split(' ').ToList();
                    string nvidHeader = results[0];
                    string nvidHandle = results[1];
                    string nvidMask = results[2];
                    string gpuHandle = results[3];
                    string name = "";
                    // Name words are collected until the first empty token. Two spaces in a row
                    // therefore end the name, and any words after them are dropped.
                    for (int n = 4; n < results.Count; n++)
                    {
                        if (results[n] == "")
                            break;
                        name += results[n] + " ";
                    }
                    foreach (DISPLAYINFO d in ControlForm.disps_displayInformationList)
                    {
                        dispInfo = d;
                        // Records are matched to displays by exact handle text. This is why the
                        // NAME pass above has to run before this loop.
                        if (dispInfo.nvid_theHandle == nvidHandle)
                        {
                            dispInfo.nvid_gpuHandle = gpuHandle;
                            // wind_name[0] is only the first character of the Windows name. For
                            // example, a name starting "2" gives "2: DELL U24 ".
                            dispInfo.nvid_name = dispInfo.wind_name[0] + ": " + name;
                            dispInfo.nvid_displayMask = nvidMask;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure is logged, including a helper restart, before the restart case is
                // told apart.
                GALTETIX.DEBUG.ELog.SaveException(e, "Error enumerating displays");
                // The restart has already released this thread's hold on the mutex, so releasing
                // it again here would throw.
                if (e.Message == "RE-INIT-COMPLETE")
                    return false;
                NvidiaPipeMutex.ReleaseMutex();
                return false;
            }
            NvidiaPipeMutex.ReleaseMutex();
            return true;
        }

        /// <summary>
        /// Builds a fresh list with one DISPLAYINFO per display the helper reports, filled only
        /// from the EDID data. Unlike enumDisplays_EDID, it does not touch
        /// ControlForm.disps_displayInformationList or set any handles.
        /// </summary>
        public static List<DISPLAYINFO> enumDisplays_EDID_quickList()
        {
            List<DISPLAYINFO> result = new List<DISPLAYINFO>();
            try
            {
                // Sleeps 100 ms after taking the mutex, before the first command, giving the
                // helper a short gap after any earlier exchange.
                NvidiaPipeMutex.WaitOne();
                System.Threading.Thread.Sleep(100);
                string pipeMessage;
                string oPipeMessage;
                pipeMessage = "ENUM_EDID ATT";
                PServer_Write.SendMessage(pipeMessage, PServer_Write.client);
                // The reply's first character is the display count, as with "ENUM ATT". Here a
                // parse failure is logged with the raw reply and leaves the count at 0, so the
                // method returns an empty list.
                awaitPipeMessage(out oPipeMessage);

                int resultLength = 0;
                try
                {
                    resultLength = Convert.ToInt32(oPipeMessage.Substring(0, 1));
                }
                catch (Exception e)
                {
                    GALTETIX.DEBUG.ELog.SaveException(e, "PIPERESULT: " + oPipeMessage + "\nSUB(0,1): " + oPipeMessage.Substring(0, 1));
                }
                for (int i = 0; i < resultLength; i++)
                {
                    // The first NXT reply is the general record (handle, mask, GPU handle, name).
                    // This quick list does not use it and overwrites it at once.
                    pipeMessage = "NXT";
                    PServer_Write.SendMessage(pipeMessage, PServer_Write.client);
                    awaitPipeMessage(out oPipeMessage);

                    // The second NXT starts the EDID stream. Every "EDID" reply means msg_EDID now
                    // holds one decoded block, and the first reply that is anything else ends the
                    // stream for this display.
                    PServer_Write.SendMessage("NXT", PServer_Write.client);
                    awaitPipeMessage(out oPipeMessage);

                    List<byte[]> edids = new List<byte[]>();
                    while (oPipeMessage == "EDID")
                    {
                        if (DEBUGMESSAGES)
                            MessageBox.Show("DEBUG MESSAGE  edid length" + msg_EDID.Length);
                        // ToArray copies the block, because the next EDID message replaces
                        // msg_EDID.
                        edids.Add(msg_EDID.ToArray());

                        PServer_Write.SendMessage("NXT", PServer_Write.client);
                        awaitPipeMessage(out oPipeMessage);
                    }
                    DISPLAYINFO dispInfo = new DISPLAYINFO();
                    dispInfo.nvid_EDID = edids;
                    // Block 0 is read as the VESA base block and block 1 as the CEA extension.
                    // With fewer than two blocks, indexing throws, and the catch below ends the
                    // whole enumeration.
                    ElbeLix.VESA_FullEDID theDevEDID = new ElbeLix.VESA_FullEDID();
                    theDevEDID.setRawEDID(dispInfo.nvid_EDID[0]);
                    ElbeLix.CEA_FullEDID theDevEDID_CEA = new ElbeLix.CEA_FullEDID();
                    theDevEDID_CEA.setRawEDID(dispInfo.nvid_EDID[1]);
                    // When the base block does not validate, the i-th EDID held by WindowsMode
                    // takes its place. A failed lookup is ignored and leaves the invalid data in
                    // place.
                    if (!theDevEDID.edidValid)
                    {
                        try
                        {
                            theDevEDID.setRawEDID(WindowsMode.rawEDIDs[i]);
                        }
                        catch { }
                    }
                    // Starts as the bare index, so wind_name[0] below is the index digit. For
                    // example, display 0 with monitor name "ABC" becomes "0: ABC".
                    dispInfo.wind_name = i.ToString();
                    foreach (ElbeLix.VESA_FullEDID.DetailedDescriptor dd in theDevEDID.getDetailedTimingListCopy())
                    {
                        if (dd.descriptorType == ElbeLix.VESA_FullEDID.DetailedDescriptor.DescriptorType.MONITOR_NAME)
                        {
                            if (dd.text.Trim() == "")
                                continue;
                            // If several MONITOR_NAME descriptors are present, the last one that
                            // is not blank wins. Each one rebuilds the name from wind_name[0], so
                            // the index digit is kept.
                            dispInfo.wind_name = dispInfo.wind_name[0] + ": " + dd.text;
                            dispInfo.nvid_name = dispInfo.wind_name;
                        }
                    }
                    // An empty name means no monitor name was found. The manufacturer and
                    // product code are used instead.
                    if (dispInfo.nvid_name == "")
                    {
                        // For example, index 1 with manufacturer "ABC" and product code 1234 gives
                        // "1: ABC 1234".
                        dispInfo.wind_name = i + ": " + theDevEDID.manufacturer + " " + theDevEDID.productCode;
                        dispInfo.nvid_name = dispInfo.wind_name;
                    }

                    result.Add(dispInfo);
                }
            }
            catch (Exception e)
            {
                // On a helper restart the mutex has already been released, and the method starts
                // over from the top with a new WaitOne.
                GALTETIX.DEBUG.ELog.SaveException(e, "Error enumerating displays");
                if (e.Message == "RE-INIT-COMPLETE")
                    return enumDisplays_EDID_quickList();
            }
            // Reached both after success and after a non-restart error logged above, so the
            // partial list built so far is returned.
            NvidiaPipeMutex.ReleaseMutex();
            return result;
        }

        /// <summary>
        /// Does the same NAME and record passes as enumDisplays, but with "ENUM_EDID ATT", which
        /// also streams EDID blocks per display. For each matched display it then derives the name,
        /// the supported timing list with its VESA/CEA flags, and the preferred timing.
        /// </summary>
        public static bool enumDisplays_EDID()
        {
            try
            {
                NvidiaPipeMutex.WaitOne();
                System.Threading.Thread.Sleep(100);
                if (DEBUGMESSAGES)
                    MessageBox.Show("DEBUG MESSAGE get names and handles");

                string oPipeMessage;
                string pipeMessage = "";
                DISPLAYINFO dispInfo = new DISPLAYINFO();

                //Get names of all the displays
                foreach (DISPLAYINFO d in ControlForm.disps_displayInformationList)
                {
                    dispInfo = d;
                    if (dispInfo.nvid_attached)
                    {
                        // Builds the device name from wind_screenName, whereas enumDisplays uses
                        // wind_name. The first three characters are dropped and `\\.\` is put in
                        // front.
                        pipeMessage = "NAME \\\\.\\" + dispInfo.wind_screenName.Substring(3);
                        PServer_Write.SendMessage(pipeMessage, PServer_Write.client);
                        awaitPipeMessage(out oPipeMessage);
                        if (oPipeMessage != "ERROR")
                        {
                            dispInfo.nvid_theHandle = oPipeMessage;
                        }
                    }
                }

                //Get handles
                if (DEBUGMESSAGES)
                    MessageBox.Show("DEBUG MESSAGE get attached and other info");
                // Each display answers with two NXT stages: the general record first, then a run
                // of "EDID" replies ended by any other message.
                pipeMessage = "ENUM_EDID ATT";
                if (DEBUGMESSAGES)
                    MessageBox.Show("Break Here? send message");
                PServer_Write.SendMessage(pipeMessage, PServer_Write.client);
                if (DEBUGMESSAGES)
                    MessageBox.Show("Break Here? await message");
                awaitPipeMessage(out oPipeMessage);
                int resultLength = 0;
                // A single-digit count, as in enumDisplays. A non-digit first character throws
                // FormatException, which goes to the catch below.
                resultLength = Convert.ToInt32(oPipeMessage.Substring(0, 1));
                for (int i = 0; i < resultLength; i++)
                {
                    if (DEBUGMESSAGES)
                        MessageBox.Show("Break Here? send nxt");
                    pipeMessage = "NXT";
                    PServer_Write.SendMessage(pipeMessage, PServer_Write.client);
                    if (DEBUGMESSAGES)
                        MessageBox.Show("Break Here? await nxt");
                    awaitPipeMessage(out oPipeMessage);
                    if (DEBUGMESSAGES)
                        MessageBox.Show("Break Here? parse results");
                    // Same record layout as in enumDisplays: header, handle, mask, GPU handle,
                    // then name words up to the first empty token.
                    List<string> results = oPipeMessage.Split(' ').ToList();
                    string nvidHeader = results[0];
                    string nvidHandle = results[1];
                    string nvidMask = results[2];
                    string gpuHandle = results[3];
                    string name = "";
                    if (DEBUGMESSAGES)
                        MessageBox.Show("Break Here? make name");
                    for (int n = 4; n < results.Count; n++)
                    {
                        if (results[n] == "")
                            break;
                        name += results[n] + " ";
                    }
                    if (DEBUGMESSAGES)
                        MessageBox.Show(nvidHeader + nvidHandle + nvidMask + gpuHandle + name);
                    if (DEBUGMESSAGES)
                        MessageBox.Show("DEBUG MESSAGE got general nvidia info");
                    // Asks for the first EDID block of this display. The reply that ends the loop
                    // below is not an EDID block, and it is thrown away.
                    PServer_Write.SendMessage("NXT", PServer_Write.client);
                    awaitPipeMessage(out oPipeMessage);

                    List<byte[]> edids = new List<byte[]>();
                    // Each EDID reply is copied out of msg_EDID before the next NXT replaces it.
                    // Block order follows arrival, so index 0 is the base block and index 1 the
                    // first extension.
                    while (oPipeMessage == "EDID")
                    {
                        if (DEBUGMESSAGES)
                            MessageBox.Show("DEBUG MESSAGE  edid length" + msg_EDID.Length);
                        edids.Add(msg_EDID.ToArray());

                        PServer_Write.SendMessage("NXT", PServer_Write.client);
                        awaitPipeMessage(out oPipeMessage);
                    }
                    if (DEBUGMESSAGES)
                        MessageBox.Show("DEBUG MESSAGE got EDID blocks");
                    // Every display whose handle contains the record's handle gets the record.
                    // This is a substring match, unlike the exact match in enumDisplays, so a
                    // handle "0x1" would also match a display holding "0x11".
                    foreach (DISPLAYINFO d in ControlForm.disps_displayInformationList)
                    {
                        dispInfo = d;
                        if (dispInfo.nvid_theHandle.Contains(nvidHandle))
                        {
                            dispInfo.nvid_gpuHandle = gpuHandle;
                            dispInfo.nvid_name = dispInfo.wind_name[0] + ": " + name;
                            dispInfo.nvid_EDID = edids;
                            dispInfo.nvid_displayMask = nvidMask;
                            if (DEBUGMESSAGES)
                                MessageBox.Show("DEBUG MESSAGE get name from edid");
                            ElbeLix.VESA_FullEDID theDevEDID = new ElbeLix.VESA_FullEDID();
                            theDevEDID.setRawEDID(dispInfo.nvid_EDID[0]);
                            ElbeLix.CEA_FullEDID theDevEDID_CEA = new ElbeLix.CEA_FullEDID();
                            theDevEDID_CEA.setRawEDID(dispInfo.nvid_EDID[1]);
                            // With an invalid base block, the first character of wind_screenName
                            // is taken as a 1-based index into WindowsMode.rawEDIDs. For example,
                            // "2..." reads rawEDIDs[1]. A non-digit first character throws and
                            // ends the enumeration.
                            if (!theDevEDID.edidValid)
                            {
                                int windowsModeID = int.Parse(dispInfo.wind_screenName.First().ToString());
                                theDevEDID.setRawEDID(WindowsMode.rawEDIDs[windowsModeID - 1]);
                            }
                            if (DEBUGMESSAGES)
                                MessageBox.Show("DEBUG MESSAGE  running through the detailed descriptors");

                            // Writes the first 128 bytes of blocks 0 and 1 as two-digit uppercase
                            // hex, each followed by a space. For example, byte 10 becomes "0A "
                            // and byte 255 becomes "FF ". A block shorter than 128 bytes throws.
                            string hexdata = "";
                            // The padding below is what makes every byte exactly two digits, since
                            // ToString("X") gives just "A" for 10.
                            for (int n = 0; n < 128; n++)
                            {
                                string s = dispInfo.nvid_EDID[0][n].ToString("X");
                                if (s.Length == 1)
                                    s = "0" + s;
                                hexdata += s + " ";
                            }
                            for (int n = 0; n < 128; n++)
                            {
                                string s = dispInfo.nvid_EDID[1][n].ToString("X");
                                if (s.Length == 1)
                                    s = "0" + s;
                                hexdata += s + " ";
                            }

                            // Each non-blank MONITOR_NAME descriptor replaces the name from the
                            // helper. The first character of wind_name is kept as the prefix.
                            foreach (ElbeLix.VESA_FullEDID.DetailedDescriptor dd in theDevEDID.getDetailedTimingListCopy())
                            {
                                if (DEBUGMESSAGES)
                                    MessageBox.Show("DEBUG MESSAGE This dd type is: " + dd.descriptorType.ToString());
                                if (dd.descriptorType == ElbeLix.VESA_FullEDID.DetailedDescriptor.DescriptorType.MONITOR_NAME)
                                {
                                    if (dd.text.Trim() == "")
                                        continue;
                                    dispInfo.wind_name = dispInfo.wind_name[0] + ": " + dd.text;
                                    dispInfo.nvid_name = dispInfo.wind_name;

                                    if (DEBUGMESSAGES)
                                        MessageBox.Show("DEBUG MESSAGE " + dispInfo.wind_name);
                                }
                            }
                            // Length 3 means only the prefix is left, as in "2: ". Then the
                            // manufacturer and product code from the base block fill the name, for
                            // example "2: ABC 1234".
                            if (dispInfo.nvid_name.Length == 3)
                            {
                                dispInfo.wind_name = dispInfo.wind_name[0] + ": " + theDevEDID.manufacturer + " " + theDevEDID.productCode;
                                dispInfo.nvid_name = dispInfo.wind_name;
                            }

                            if (DEBUGMESSAGES)
                                MessageBox.Show("DEBUG MESSAGE start removing modes");
                            // Runs parallel to enumeratedTimings: entry n is true when timing n
                            // first came from the CEA block.
                            List<bool> isCEATimingList = new List<bool>();

                            List<WindowsMode.DeviceMode> enumeratedTimings = new List<WindowsMode.DeviceMode>();
                            bool foundPrefTiming = false;
                            WindowsMode.DeviceMode prefTiming = new WindowsMode.DeviceMode();
                            // Sources are added in a fixed order: established, standard,
                            // base-block detailed, then CEA VIC, then CEA detailed. The list keeps
                            // this order, and a mode seen twice stays at its first position.
                            addEstablishedTimings(theDevEDID, enumeratedTimings);
                            try
                            {
                                if (!foundPrefTiming)
                                {
                                    // First() throws on an empty list. The empty catch then leaves
                                    // foundPrefTiming false, so a later step can choose.
                                    prefTiming = enumeratedTimings.First();
                                    foundPrefTiming = true;
                                }
                            }
                            catch { }
                            addStandardTimings(theDevEDID, enumeratedTimings);
                            try
                            {
                                if (!foundPrefTiming)
                                {
                                    prefTiming = enumeratedTimings.First();
                                    foundPrefTiming = true;
                                }
                            }
                            catch { }
                            // The out argument always overwrites prefTiming. From here on it is
                            // the first detailed timing of the base block, or an all-zero default
                            // when the block has none, whatever the blocks above picked.
                            addDetailedTimings(theDevEDID, enumeratedTimings, out prefTiming);
                            try
                            {
                                if (!foundPrefTiming)
                                {
                                    prefTiming = enumeratedTimings.First();
                                    foundPrefTiming = true;
                                }
                            }
                            catch { }
                            // Every entry so far came from the base block. Its count marks where
                            // the CEA-sourced entries will start.
                            foreach (WindowsMode.DeviceMode v in enumeratedTimings)
                                isCEATimingList.Add(false);
                            int countVesafoundModes = isCEATimingList.Count;

                            // CEA entries that equal a mode already listed are dropped by
                            // addEnumeratedTimingIfNew. They stay marked as VESA.
                            addVICTimings(theDevEDID_CEA, enumeratedTimings);
                            try
                            {
                                if (!foundPrefTiming)
                                {
                                    prefTiming = enumeratedTimings.First();
                                    foundPrefTiming = true;
                                }
                            }
                            catch { }
                            addDetailedTimings(theDevEDID_CEA, enumeratedTimings);
                            try
                            {
                                if (!foundPrefTiming)
                                {
                                    prefTiming = enumeratedTimings.First();
                                    foundPrefTiming = true;
                                }
                            }
                            catch { }
                            // For example, with 6 VESA modes and 3 new CEA modes, the flags end as
                            // six false followed by three true.
                            for (int n = countVesafoundModes; n < enumeratedTimings.Count; n++)
                                isCEATimingList.Add(true);
                            // Both lists are copied, so the caller's lists do not share storage
                            // with the locals.
                            dispInfo.supportedTimings = new List<WindowsMode.DeviceMode>(enumeratedTimings);
                            dispInfo.supportedTImings_isCEATiming = new List<bool>(isCEATimingList);
                            // Catches the all-zero default left when the base block has no
                            // detailed timing, falling back to the first listed mode. An empty
                            // timing list makes the index throw, which the catch below turns into
                            // a false result.
                            if (prefTiming.dmPelsWidth == 0 || prefTiming.dmPelsHeight == 0)
                                prefTiming = dispInfo.supportedTimings[0];
                            dispInfo.preferredTiming = prefTiming;
                        }
                    }
                }
                if (DEBUGMESSAGES)
                    MessageBox.Show("DEBUG MESSAGE done nvid edid enum");
            }
            catch (Exception e)
            {
                GALTETIX.DEBUG.ELog.SaveException(e, "Error enumerating displays");
                if (e.Message == "RE-INIT-COMPLETE")
                    return false;
                NvidiaPipeMutex.ReleaseMutex();
                return false;
            }
            if (DEBUGMESSAGES)
                MessageBox.Show("DEBUG MESSAGE returning out of nvidia enum");
            NvidiaPipeMutex.ReleaseMutex();
            return true;
        }

        /// <summary>
        /// The CEA overload adds the extension block's detailed timings but reports no preferred
        /// timing. It has to run after the VESA overload so the VESA entries come first in the
        /// list.
        /// </summary>
        private static void addDetailedTimings(ElbeLix.CEA_FullEDID theDevEDID_CEA, List<WindowsMode.DeviceMode> enumeratedTimings)
        {
            foreach (ElbeLix.VESA_FullEDID.DetailedDescriptor dd in theDevEDID_CEA.getDetailedTimingListCopy())
            {
                if (dd.descriptorType == ElbeLix.VESA_FullEDID.DetailedDescriptor.DescriptorType.DETAILED_TIMING)
                {
                    // Starts from dmDefaults, so dmFields already marks orientation, bpp, width,
                    // height, flags and frequency as set.
                    WindowsMode.DeviceMode reqRes = dmDefaults();
                    reqRes.dmPelsWidth = dd.hActive;
                    reqRes.dmPelsHeight = dd.vActive;
                    reqRes.dmDisplayFrequency = (int)dd.vFreq;
                    reqRes.dmBitsPerPel = 32;
                    // Uses the DM_INTERLACED flag from WindowsMode for interlaced descriptors.
                    reqRes.dmDisplayFlags = dd.features.HasFlag(ElbeLix.VESA_FullEDID.DetailedDescriptor.Features.Interlaced) ? WindowsMode.DM_INTERLACED : 0;
                    // In EDID, the vertical active count of an interlaced detailed timing is per
                    // field, so it is doubled to the frame height. For example, 540 lines per
                    // field becomes 1080.
                    if (reqRes.dmDisplayFlags != 0)
                        reqRes.dmPelsHeight = reqRes.dmPelsHeight * 2;

                    addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
                }
            }
        }

        /// <summary>
        /// Turns each short video code of the CEA block into a mode through the vicID table. Codes
        /// whose lookup or indexing throws are skipped one by one.
        /// </summary>
        private static void addVICTimings(ElbeLix.CEA_FullEDID theDevEDID_CEA, List<WindowsMode.DeviceMode> enumeratedTimings)
        {
            foreach (int vic in theDevEDID_CEA.getVICCodesCopy())
            {
                try
                {
                    // The result array is read as index 0 width, 1 height, 4 refresh and 5
                    // interlaced flag. Indices 2 and 3 are not used here.
                    int[] ti = ElbeLix.elbelix_loader.vicID(vic, false);
                    WindowsMode.DeviceMode reqRes = dmDefaults();
                    reqRes.dmPelsWidth = ti[0];
                    reqRes.dmPelsHeight = ti[1];
                    reqRes.dmDisplayFrequency = ti[4];
                    reqRes.dmBitsPerPel = 32;
                    // Unlike detailed timings, the VIC height is used as returned, with no
                    // doubling for interlaced modes.
                    reqRes.dmDisplayFlags = ti[5] != 0 ? WindowsMode.DM_INTERLACED : 0;

                    addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
                }
                catch { continue; }
            }
        }

        /// <summary>
        /// Adds the base block's detailed timings and reports the first one as prefTiming. That is
        /// the first DETAILED_TIMING descriptor, even when it duplicates a listed mode and is not
        /// added. With no such descriptor, prefTiming stays the all-zero default.
        /// </summary>
        internal static void addDetailedTimings(ElbeLix.VESA_FullEDID theDevEDID_VESA, List<WindowsMode.DeviceMode> enumeratedTimings, out WindowsMode.DeviceMode prefTiming)
        {
            bool firstTiming = true;
            prefTiming = default(WindowsMode.DeviceMode);
            foreach (ElbeLix.VESA_FullEDID.DetailedDescriptor dd in theDevEDID_VESA.getDetailedTimingListCopy())
            {
                if (dd.descriptorType == ElbeLix.VESA_FullEDID.DetailedDescriptor.DescriptorType.DETAILED_TIMING)
                {
                    WindowsMode.DeviceMode reqRes = dmDefaults();
                    reqRes.dmPelsWidth = dd.hActive;
                    reqRes.dmPelsHeight = dd.vActive;
                    reqRes.dmDisplayFrequency = (int)dd.vFreq;
                    reqRes.dmBitsPerPel = 32;
                    reqRes.dmDisplayFlags = dd.features.HasFlag(ElbeLix.VESA_FullEDID.DetailedDescriptor.Features.Interlaced) ? WindowsMode.DM_INTERLACED : 0;
                    if (reqRes.dmDisplayFlags != 0)
                        reqRes.dmPelsHeight = reqRes.dmPelsHeight * 2;

                    addEnumeratedTimingIfNew(enumeratedTimings, reqRes);

                    // Takes the first detailed descriptor, which EDID treats as the preferred
                    // timing. This happens after the dedupe call, so a duplicate can still be
                    // chosen.
                    if (firstTiming)
                    {
                        firstTiming = false;
                        prefTiming = reqRes;
                    }
                }
            }
        }

        /// <summary>
        /// Adds each standard timing as a progressive 32-bit mode at its stored refresh rate.
        /// </summary>
        internal static void addStandardTimings(ElbeLix.VESA_FullEDID theDevEDID_VESA, List<WindowsMode.DeviceMode> enumeratedTimings)
        {
            var theDevEDIDStandardTimings = theDevEDID_VESA.getStandardTimingCopy();
            foreach (ElbeLix.VESA_FullEDID.StandardTimingInfo v in theDevEDIDStandardTimings)
            {
                WindowsMode.DeviceMode reqRes = dmDefaults();
                reqRes.dmPelsWidth = v.hResolution;
                // Reads _vRes directly for the height. The standard timing record holds that
                // height.
                reqRes.dmPelsHeight = v._vRes;
                reqRes.dmDisplayFrequency = v.vFreq;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = 0;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }
        }

        /// <summary>
        /// Turns each bit set in the established-timings flags into one mode, in a fixed order.
        /// Only the bits tested below are mapped.
        /// </summary>
        internal static void addEstablishedTimings(ElbeLix.VESA_FullEDID theDevEDID_VESA, List<WindowsMode.DeviceMode> enumeratedTimings)
        {
            //necessary modes
            ElbeLix.VESA_FullEDID.EstablishedTimings theDevEDIDEstablishedTimings = theDevEDID_VESA.establishedTimings;

            WindowsMode.DeviceMode reqRes;
            // For example, when both 720x400 bits are set, the list gains 720x400 at 70 Hz and
            // then 720x400 at 88 Hz.
            if (theDevEDIDEstablishedTimings.HasFlag(ElbeLix.VESA_FullEDID.EstablishedTimings._720x400_70))
            {
                reqRes = dmDefaults();
                reqRes.dmPelsWidth = 720;
                reqRes.dmPelsHeight = 400;
                reqRes.dmDisplayFrequency = 70;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = 0;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }
            if (theDevEDIDEstablishedTimings.HasFlag(ElbeLix.VESA_FullEDID.EstablishedTimings._720x400_88))
            {
                reqRes = dmDefaults();
                reqRes.dmPelsWidth = 720;
                reqRes.dmPelsHeight = 400;
                reqRes.dmDisplayFrequency = 88;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = 0;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }

            if (theDevEDIDEstablishedTimings.HasFlag(ElbeLix.VESA_FullEDID.EstablishedTimings._640x480_60))
            {
                reqRes = dmDefaults();
                reqRes.dmPelsWidth = 640;
                reqRes.dmPelsHeight = 480;
                reqRes.dmDisplayFrequency = 60;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = 0;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }
            if (theDevEDIDEstablishedTimings.HasFlag(ElbeLix.VESA_FullEDID.EstablishedTimings._640x480_67))
            {
                reqRes = dmDefaults();
                reqRes.dmPelsWidth = 640;
                reqRes.dmPelsHeight = 480;
                reqRes.dmDisplayFrequency = 67;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = 0;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }
            if (theDevEDIDEstablishedTimings.HasFlag(ElbeLix.VESA_FullEDID.EstablishedTimings._640x480_72))
            {
                reqRes = dmDefaults();
                reqRes.dmPelsWidth = 640;
                reqRes.dmPelsHeight = 480;
                reqRes.dmDisplayFrequency = 72;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = 0;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }
            if (theDevEDIDEstablishedTimings.HasFlag(ElbeLix.VESA_FullEDID.EstablishedTimings._640x480_75))
            {
                reqRes = dmDefaults();
                reqRes.dmPelsWidth = 640;
                reqRes.dmPelsHeight = 480;
                reqRes.dmDisplayFrequency = 75;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = 0;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }
            if (theDevEDIDEstablishedTimings.HasFlag(ElbeLix.VESA_FullEDID.EstablishedTimings._800x600_56))
            {
                reqRes = dmDefaults();
                reqRes.dmPelsWidth = 800;
                reqRes.dmPelsHeight = 600;
                reqRes.dmDisplayFrequency = 56;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = 0;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }
            if (theDevEDIDEstablishedTimings.HasFlag(ElbeLix.VESA_FullEDID.EstablishedTimings._800x600_60))
            {
                reqRes = dmDefaults();
                reqRes.dmPelsWidth = 800;
                reqRes.dmPelsHeight = 600;
                reqRes.dmDisplayFrequency = 60;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = 0;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }
            if (theDevEDIDEstablishedTimings.HasFlag(ElbeLix.VESA_FullEDID.EstablishedTimings._800x600_72))
            {
                reqRes = dmDefaults();
                reqRes.dmPelsWidth = 800;
                reqRes.dmPelsHeight = 600;
                reqRes.dmDisplayFrequency = 72;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = 0;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }
            if (theDevEDIDEstablishedTimings.HasFlag(ElbeLix.VESA_FullEDID.EstablishedTimings._800x600_75))
            {
                reqRes = dmDefaults();
                reqRes.dmPelsWidth = 800;
                reqRes.dmPelsHeight = 600;
                reqRes.dmDisplayFrequency = 75;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = 0;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }
            if (theDevEDIDEstablishedTimings.HasFlag(ElbeLix.VESA_FullEDID.EstablishedTimings._832x624_75))
            {
                reqRes = dmDefaults();
                reqRes.dmPelsWidth = 832;
                reqRes.dmPelsHeight = 624;
                reqRes.dmDisplayFrequency = 75;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = 0;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }
            // The one interlaced established timing. Unlike detailed timings, its height is
            // already the full frame height of 768, so it is not doubled.
            if (theDevEDIDEstablishedTimings.HasFlag(ElbeLix.VESA_FullEDID.EstablishedTimings._1024x768i_87))
            {
                reqRes = dmDefaults();
                reqRes.dmPelsWidth = 1024;
                reqRes.dmPelsHeight = 768;
                reqRes.dmDisplayFrequency = 87;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = WindowsMode.DM_INTERLACED;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }
            if (theDevEDIDEstablishedTimings.HasFlag(ElbeLix.VESA_FullEDID.EstablishedTimings._1024x768_60))
            {
                reqRes = dmDefaults();
                reqRes.dmPelsWidth = 1024;
                reqRes.dmPelsHeight = 768;
                reqRes.dmDisplayFrequency = 60;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = 0;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }
            if (theDevEDIDEstablishedTimings.HasFlag(ElbeLix.VESA_FullEDID.EstablishedTimings._1024x768_72))
            {
                reqRes = dmDefaults();
                reqRes.dmPelsWidth = 1024;
                reqRes.dmPelsHeight = 768;
                reqRes.dmDisplayFrequency = 72;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = 0;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }
            if (theDevEDIDEstablishedTimings.HasFlag(ElbeLix.VESA_FullEDID.EstablishedTimings._1024x768_75))
            {
                reqRes = dmDefaults();
                reqRes.dmPelsWidth = 1024;
                reqRes.dmPelsHeight = 768;
                reqRes.dmDisplayFrequency = 75;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = 0;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }
            // This flag member is spelled with an underscore instead of "x" between width and
            // height, unlike the others.
            if (theDevEDIDEstablishedTimings.HasFlag(ElbeLix.VESA_FullEDID.EstablishedTimings._1280_1024_75))
            {
                reqRes = dmDefaults();
                reqRes.dmPelsWidth = 1280;
                reqRes.dmPelsHeight = 1024;
                reqRes.dmDisplayFrequency = 75;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = 0;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }
            if (theDevEDIDEstablishedTimings.HasFlag(ElbeLix.VESA_FullEDID.EstablishedTimings._1152x870_75))
            {
                reqRes = dmDefaults();
                reqRes.dmPelsWidth = 1152;
                reqRes.dmPelsHeight = 870;
                reqRes.dmDisplayFrequency = 75;
                reqRes.dmBitsPerPel = 32;
                reqRes.dmDisplayFlags = 0;

                addEnumeratedTimingIfNew(enumeratedTimings, reqRes);
            }
        }
        /// <summary>
        /// alreadyListed is true when an identical entry already exists, comparing width, height,
        /// frequency, bpp and flags. The mode is appended only when it is false, so the list keeps
        /// first-seen order without duplicates.
        /// </summary>
        private static void addEnumeratedTimingIfNew(List<WindowsMode.DeviceMode> enumeratedTimings, WindowsMode.DeviceMode dm)
        {
            // Checks every entry with no early exit. The cost is linear in the list length for
            // each insertion.
            bool alreadyListed = false;
            foreach (WindowsMode.DeviceMode d in enumeratedTimings)
                if (dm.dmPelsWidth == d.dmPelsWidth)
                    if (dm.dmPelsHeight == d.dmPelsHeight)
                        if (dm.dmDisplayFrequency == d.dmDisplayFrequency)
                            if (dm.dmBitsPerPel == d.dmBitsPerPel)
                                if (dm.dmDisplayFlags == d.dmDisplayFlags)
                                    alreadyListed = true;
            if (!alreadyListed)
                enumeratedTimings.Add(dm);
        }

        /// <summary>
        /// dmFields marks which DEVMODE members are set: display orientation, bits per pixel,
        /// width, height, display flags and frequency. Callers fill those members after this
        /// returns. The other values are fixed constants.
        /// </summary>
        private static WindowsMode.DeviceMode dmDefaults()
        {
            return new WindowsMode.DeviceMode
            {
                dmFormName = "",
                dmSize = 124,
                dmSpecVersion = 0x0401,
                dmDeviceName = "cdd",
                dmDriverVersion = 0x0401,
                dmFields = WindowsMode.DM.DisplayOrientation | WindowsMode.DM.BitsPerPixel | WindowsMode.DM.PelsWidth | WindowsMode.DM.PelsHeight | WindowsMode.DM.DisplayFlags | WindowsMode.DM.DisplayFrequency,
            };
        }

        /// <summary>
        /// Is the timing listed as an established, standard, or detailed timing in the EDID
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="theDevEDID"></param>
        /// <returns></returns>
        private static bool timingExistsInEDID_VESA(WindowsMode.DeviceMode mode, ElbeLix.VESA_FullEDID theDevEDID)
        {
            // Matching is done in landscape orientation.
            int cw = mode.dmPelsWidth;
            int ch = mode.dmPelsHeight;
            // Swaps so the larger side is always taken as width. For example, a portrait mode of
            // 1080x1920 is checked as 1920x1080.
            if (ch > cw)
            {
                int temp = ch;
                ch = cw;
                cw = temp;
            }
            int mf = mode.dmDisplayFrequency;

            ElbeLix.VESA_FullEDID.EstablishedTimings _found_established_res = ElbeLix.VESA_FullEDID.EstablishedTimings.NONE;
            // Builds the enum member name from the mode. For example, 800x600 at 60 Hz gives
            // "_800x600_60", which parses to that established flag, and the method returns true
            // only if the EDID has it set. Names with no matching member fail TryParse and move on
            // to the standard timings.
            if (Enum.TryParse(("_" + cw + "x" + ch + "_" + mf), out _found_established_res))
                if (theDevEDID.establishedTimings.HasFlag(_found_established_res))
                    return true;

            foreach (ElbeLix.VESA_FullEDID.StandardTimingInfo s in theDevEDID.getStandardTimingCopy())
            {
                if (s.vFreq == mf)
                    if (s.hResolution == cw)
                        if (s._vRes == ch)
                            return true;
            }
            foreach (ElbeLix.VESA_FullEDID.DetailedDescriptor dd in theDevEDID.getDetailedTimingListCopy())
            {
                if (dd.descriptorType == ElbeLix.VESA_FullEDID.DetailedDescriptor.DescriptorType.DETAILED_TIMING)
                {
                    // Accepts the exact refresh rate or the truncated rate plus one. For example,
                    // a descriptor refresh of 59.94 matches a mode at 60, because (int)59.94 + 1 =
                    // 60.
                    if (dd.vFreq == mf || ((int)dd.vFreq + 1) == mf)
                        if (dd.hActive == cw)
                            if (dd.vActive == ch)
                                return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Is the timing listed as a short video descriptor in the EDID
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="theDevEDID"></param>
        /// <returns></returns>
        private static bool timingExistsInEDID_CEA(WindowsMode.DeviceMode mode, ElbeLix.CEA_FullEDID theDevEDID)
        {
            // Uses the same landscape swap as the VESA check before matching.
            int cw = mode.dmPelsWidth;
            int ch = mode.dmPelsHeight;
            if (ch > cw)
            {
                int temp = ch;
                ch = cw;
                cw = temp;
            }
            int mf = mode.dmDisplayFrequency;

            foreach (int n in theDevEDID.getVICCodesCopy())
            {
                // Matches VIC entries on width (index 0), height (index 1) and refresh (index 4).
                // The interlaced flag is not compared.
                int[] T = ElbeLix.elbelix_loader.vicID(n, false);
                // Unlike addVICTimings, a vicID call that throws is not caught here.
                if (cw == T[0]) if (ch == T[1]) if (mf == T[4]) return true;
            }

            foreach (ElbeLix.VESA_FullEDID.DetailedDescriptor dd in theDevEDID.getDetailedTimingListCopy())
            {
                if (dd.descriptorType == ElbeLix.VESA_FullEDID.DetailedDescriptor.DescriptorType.DETAILED_TIMING)
                {
                    // The CEA detailed check has the same refresh tolerance as the VESA one, so
                    // 59.94 matches 60.
                    if (dd.vFreq == mf || ((int)dd.vFreq + 1) == mf)
                        if (dd.hActive == cw)
                            if (dd.vActive == ch)
                                return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends a fully specified timing to the helper for the display at index dispName in the
        /// display list. It returns true on "ACK" and false otherwise, with the helper's reply
        /// saved in forceErrorMessage.
        /// </summary>
        internal static bool forceDefinedTiming( string dispName, FORCESTRUCTURE_NVIDIA theStruct)
        {
            // Taken before the index conversion. If Convert.ToInt32 or the list index throws, the
            // exception leaves this method with the mutex still held.
            NvidiaPipeMutex.WaitOne();

            // dispName must be the decimal index into ControlForm.disps_displayInformationList.
            // For example, "0" picks the first entry.
            int nDispMapped = Convert.ToInt32(dispName);
            string message = "";
            message += theStruct.HRES + " ";
            message += theStruct.VRES + " ";
            message += theStruct.REFR + " ";
            message += theStruct.BPP + " ";
            // Any SCAN value other than the exact text "PROGRESSIVE" is sent as 1.
            message += (theStruct.SCAN == "PROGRESSIVE") ? "0 " : "1 ";
            message += (int)theStruct.METHOD + " ";

            message += theStruct._hvisible + " ";
            message += theStruct._hborder + " ";
            message += theStruct._hfrontporch + " ";
            message += theStruct._hsyncwidth + " ";
            message += theStruct._htotal + " ";
            message += (theStruct._hsyncpolarity != 0) ? 0 : 1;
            message += " ";

            message += theStruct._vvisible + " ";
            message += theStruct._vborder + " ";
            message += theStruct._vfrontporch + " ";
            message += theStruct._vsyncwidth + " ";
            message += theStruct._vtotal + " ";
            message += (theStruct._vsyncpolarity != 0) ? 0 : 1;
            message += " ";

            message += theStruct._pixelClock + " ";
            message += theStruct._refr_1k + " ";

            string pipeMessage = "TIMING ";
            // The display needs handles from the enumeration passes. With empty handle text, the
            // command gets blank fields next to each other.
            pipeMessage += ControlForm.disps_displayInformationList[nDispMapped].nvid_theHandle + " ";
            pipeMessage += ControlForm.disps_displayInformationList[nDispMapped].nvid_gpuHandle + " ";
            pipeMessage += ControlForm.disps_displayInformationList[nDispMapped].nvid_displayMask + " ";
            pipeMessage += message;

            PServer_Write.SendMessage(pipeMessage, PServer_Write.client);
            string answer;
            awaitPipeMessage(out answer);
            // Any reply other than the exact text "ACK" counts as failure, and it is kept as the
            // error message.
            if (answer != "ACK")
            {
                ControlForm.forceErrorMessage = answer;
                NvidiaPipeMutex.ReleaseMutex();
                return false;
            }
            else
            {
                NvidiaPipeMutex.ReleaseMutex();
                // Sleeps 2 s after releasing the mutex, so other threads can use the pipe while
                // this caller waits for the mode change.
                System.Threading.Thread.Sleep(2000);
                return true;
            }
        }

        /// <summary>
        /// Asks the helper for a display's current timing and, when the reply is "NV_TIMING",
        /// stores the decoded fields on that display's entry. It returns true for any reply.
        /// </summary>
        public static bool enum_NV_TIMING(string dispName)
        {
            NvidiaPipeMutex.WaitOne();

            int nDispMapped = Convert.ToInt32(dispName);

            string pipeMessage = "ENUM_NV_TIMING ";
            pipeMessage += ControlForm.disps_displayInformationList[nDispMapped].nvid_theHandle + " ";
            pipeMessage += ControlForm.disps_displayInformationList[nDispMapped].nvid_gpuHandle + " ";
            pipeMessage += ControlForm.disps_displayInformationList[nDispMapped].nvid_displayMask + " ";

            PServer_Write.SendMessage(pipeMessage, PServer_Write.client);
            string oPipeMessage = "";
            awaitPipeMessage(out oPipeMessage);
            if (oPipeMessage == "NV_TIMING")
            {
                // msg_NV_TIMING holds the decoded bytes of the parseDisplayForceMessage_NV_TIMING
                // call that came just before.
                byte[] byteArray = msg_NV_TIMING;
                int start = 0;
                DISPLAYINFO._NV_TIMING NV_TIMING = new DISPLAYINFO._NV_TIMING();
                // Every 16-bit field takes two bytes: start++ inside the call and the next start++
                // move start forward by 2. HVisible is read at offset 0, HBorder at 2 and so on,
                // up to interlaced at 24. Values use the machine's byte order.
                NV_TIMING.HVisible = BitConverter.ToInt16(byteArray, start++);//hVisible;
                start++;
                NV_TIMING.HBorder = BitConverter.ToInt16(byteArray, start++);//hBorder;
                start++;
                NV_TIMING.HFrontPorch = BitConverter.ToInt16(byteArray, start++);//hFrontPorch;
                start++;
                NV_TIMING.HSyncWidth = BitConverter.ToInt16(byteArray, start++);//hSyncWidth;
                start++;
                NV_TIMING.HTotal = BitConverter.ToInt16(byteArray, start++);//hTotal;
                start++;
                NV_TIMING.HSyncPol = BitConverter.ToInt16(byteArray, start++);// hpolarity;
                start++;
                NV_TIMING.VVisible = BitConverter.ToInt16(byteArray, start++);//vVisible;
                start++;
                NV_TIMING.VBorder = BitConverter.ToInt16(byteArray, start++);//vBorder;
                start++;
                NV_TIMING.VFrontPorch = BitConverter.ToInt16(byteArray, start++);//vFrontPorch;
                start++;
                NV_TIMING.VSyncWidth = BitConverter.ToInt16(byteArray, start++);//vSyncWidth;
                start++;
                NV_TIMING.VTotal = BitConverter.ToInt16(byteArray, start++);//vTotal;
                start++;
                NV_TIMING.VSyncPol = BitConverter.ToInt16(byteArray, start++);//vpolarity;
                start++;
                NV_TIMING.interlaced = BitConverter.ToInt16(byteArray, start++);
                // After interlaced, start is 25 and +=3 moves it to 28, so bytes 26–27 are
                // skipped. pclk is read from bytes 28–31.
                start += 3;
                NV_TIMING.pclk = BitConverter.ToInt32(byteArray, start++);
                start += 3;
                // Assigning through the list indexer works because DISPLAYINFO is a reference
                // type. The display's own entry is updated.
                ControlForm.disps_displayInformationList[nDispMapped].NV_TIMING = NV_TIMING;
            }
            // Released on both paths. Any other reply leaves NV_TIMING unchanged, and the 100 ms
            // sleep runs after release.
            NvidiaPipeMutex.ReleaseMutex();
            System.Threading.Thread.Sleep(100);
            return true;
        }

        /// <summary>
        /// Sends a mode by resolution, refresh rate, depth, scan type and calculation method, and
        /// the helper computes the timing. It returns true on "ACK". The fields are width, height,
        /// rate, depth, scan flag, then the method number.
        /// </summary>
        public static bool forceResolution(string dispName, int width, int height, int frameRate, int colorDepth, string scan, FORCESTRUCTURE_NVIDIA.TimingCalculationMethods method)
        {
            NvidiaPipeMutex.WaitOne();

            int nDispMapped = Convert.ToInt32(dispName);

            string message = "";
            message += width + " ";
            message += height + " ";
            message += frameRate + " ";
            message += colorDepth + " ";
            message += (scan == "PROGRESSIVE") ? "0 " : "1 ";
            message += (int)method + " ";

            string pipeMessage = "FORCE ";
            if (DEBUG_FORCE_SET)
                pipeMessage = "FORCE_SET ";
            if (DEBUG_FORCE_CONFIG)
                pipeMessage = "FORCE_CONFIG ";
            pipeMessage += ControlForm.disps_displayInformationList[nDispMapped].nvid_theHandle + " ";
            pipeMessage += ControlForm.disps_displayInformationList[nDispMapped].nvid_gpuHandle + " ";
            pipeMessage += ControlForm.disps_displayInformationList[nDispMapped].nvid_displayMask + " ";
            pipeMessage += message;

            PServer_Write.SendMessage(pipeMessage, PServer_Write.client);
            string answer;
            awaitPipeMessage(out answer);
            // On failure the reply text becomes ControlForm.forceErrorMessage. On success the
            // thread waits 2 s after releasing the mutex.
            if (answer != "ACK")
            {
                ControlForm.forceErrorMessage = answer;
                NvidiaPipeMutex.ReleaseMutex();
                return false;
            }
            else
            {
                NvidiaPipeMutex.ReleaseMutex();
                System.Threading.Thread.Sleep(2000);
                return true;
            }
        }

        /// <summary>
        /// At 100 ms per poll, this gives about 100 s before awaitPipeMessage restarts the helper.
        /// </summary>
        private static int MAX_AWAIT_ATTEMPTS = 1000;
        /// <summary>
        /// True while the reply slot is empty. The parse methods set it false after storing a
        /// reply, and awaitPipeMessage sets it back to true once it has read that reply. The slot
        /// holds one reply, so a second reply arriving before the first is read replaces it.
        /// </summary>
        private static bool displayForcePipe_noMessage = true;
        /// <summary>
        /// The text of the last reply, or "EDID" or "NV_TIMING" when a binary payload was stored in
        /// msg_EDID or msg_NV_TIMING.
        /// </summary>
        private static string displayForcePipe_message = null;
        /// <summary>
        /// The last decoded EDID block. It is replaced by each EDID message, so readers copy it
        /// before asking for the next one.
        /// </summary>
        public static byte[] msg_EDID = new byte[1];

        /// <summary>
        /// Blocks until one of the parseDisplayForceMessage overloads clears
        /// displayForcePipe_noMessage, polling every 100 ms. The countdown only runs while
        /// pipeModeProcess is set, so with it null it keeps waiting without limit. Once it exists,
        /// the limit is MAX_AWAIT_ATTEMPTS polls, roughly 1000 × 100 ms, about 100 s.
        /// </summary>
        private static void awaitPipeMessage(out string rec)
        {
            // The countdown restarts at every call. A slow reply affects only the request it
            // belongs to.
            int wait_count = MAX_AWAIT_ATTEMPTS;
            while (displayForcePipe_noMessage)
            {
                // With no helper process known there is no exit check, no sleep and no countdown,
                // so the loop spins until a reply arrives.
                if (pipeModeProcess == null){}
                else
                {
                    // wait_count < 0 means more than MAX_AWAIT_ATTEMPTS polls have passed. For
                    // example, 1000 gives 1001 sleeps of 100 ms before the restart.
                    if (pipeModeProcess.HasExited || (wait_count) < 0)
                    {
                        // Runs initialize on the waiting thread while that thread still holds the
                        // mutex. Thanks to re-entrancy, initialize's own WaitOne and ReleaseMutex
                        // pair up on top of the caller's hold.
                        System.Threading.Thread.Sleep(500);
                        initialize();
                        System.Threading.Thread.Sleep(500);
                        // The caller's hold on the mutex ends here, so callers do not release it
                        // on "RE-INIT-COMPLETE".
                        NvidiaPipeMutex.ReleaseMutex();
                        throw new Exception("RE-INIT-COMPLETE");
                    }
                    System.Threading.Thread.Yield();
                    System.Threading.Thread.Sleep(100);
                    wait_count--;
                }
            }
            // Keeps only the text before the first NUL character. For example, "ACK\0\0\0" becomes
            // "ACK". A slot still null throws here.
            rec = displayForcePipe_message.Split(new char[] { '\0' }).First();
            // Marks the slot empty again so the next request waits for a fresh reply and does not
            // re-read this one.
            displayForcePipe_noMessage = true;
            // Waits 110 ms after every reply before the caller can send again.
            System.Threading.Thread.Sleep(110);
        }

        /// <summary>
        /// Stores a text reply and marks the slot full. The text is stored before the flag changes,
        /// so a waiting reader never sees the flag without the text.
        /// </summary>
        public static void parseDisplayForceMessage(string msg)
        {
            displayForcePipe_message = msg;
            displayForcePipe_noMessage = false;
        }

        /// <summary>
        /// Decodes a payload sent as ASCII hex digit pairs into bytes, stores it in msg_EDID and
        /// marks the slot as an "EDID" reply.
        /// </summary>
        public static void parseDisplayForceMessage(byte[] msg)
        {
            displayForcePipe_message = "EDID";
            List<byte> decoded = new List<byte>();
            // Each pair becomes one byte. For example, the characters "3F" give (3 << 4) + 15 =
            // 63. The input must hold an even number of digits, because msg[i + 1] is read for
            // every i.
            for (int i = 0; i < msg.Length; i += 2)
                decoded.Add((byte)((getHex(msg[i]) << 4) + getHex(msg[i + 1])));
            // The array is replaced, not filled in place, so a copy a reader took earlier is not
            // changed.
            msg_EDID = decoded.ToArray();
            displayForcePipe_noMessage = false;
        }
        /// <summary>
        /// The last decoded timing payload, read by enum_NV_TIMING at fixed byte offsets.
        /// </summary>
        public static byte[] msg_NV_TIMING = new byte[1];
        /// <summary>
        /// Uses the same hex-pair decoding as the EDID overload, but stores into msg_NV_TIMING and
        /// tags the reply "NV_TIMING".
        /// </summary>
        public static void parseDisplayForceMessage_NV_TIMING(byte[] msg)
        {
            displayForcePipe_message = "NV_TIMING";
            List<byte> decoded = new List<byte>();
            for (int i = 0; i < msg.Length; i += 2)
                decoded.Add((byte)((getHex(msg[i]) << 4) + getHex(msg[i + 1])));
            msg_NV_TIMING = decoded.ToArray();
            displayForcePipe_noMessage = false;
        }

        /// <summary>
        /// Maps one ASCII hex digit to its value.
        /// </summary>
        private static byte getHex(byte hexDigit)
        {
            byte result = 0;
            // Only '0'–'9' and uppercase 'A'–'F' are recognised. Lowercase or any other character
            // gives 0, so "af" would decode as byte 0.
            switch ((char)hexDigit)
            {
                case '0': result = 0; break;
                case '1': result = 1; break;
                case '2': result = 2; break;
                case '3': result = 3; break;
                case '4': result = 4; break;
                case '5': result = 5; break;
                case '6': result = 6; break;
                case '7': result = 7; break;
                case '8': result = 8; break;
                case '9': result = 9; break;
                case 'A': result = 10; break;
                case 'B': result = 11; break;
                case 'C': result = 12; break;
                case 'D': result = 13; break;
                case 'E': result = 14; break;
                case 'F': result = 15; break;
            }
            return result;
        }
    }
}
