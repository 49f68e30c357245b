/*
 * Discovers the attached displays and their usable modes through the Win32 display API, and
 * applies a chosen mode. populateDevicesList must run first: it fills devices with each
 * desktop-attached adapter whose monitor has an EDID in the registry, and fills rawEDIDs with
 * those EDID bytes. populateDisplaySettingsList then walks devices, asks each one for every mode,
 * filters and de-duplicates them into devicesAndModes, and getDisplaySetStrings turns that list
 * into string snapshots. applyResolution hands a DeviceMode back to ChangeDisplaySettingsEx, and a
 * separate WMI query, gated by the authentication type, reports whether any video controller is
 * described as NVIDIA. The lists are public static state shared by these methods, and each
 * populate call replaces them rather than clearing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace GALTETIX
{
    public class WindowsMode
    {
        #region Imports
        [DllImport("User32.dll")]
        static extern long ChangeDisplaySettings(ref DeviceMode lpDevMode, int dwflags);
        
        /// <summary>
        /// The call applyResolution uses; its int result maps straight onto DISP_CHANGE.
        /// </summary>
        [DllImport("user32.dll")]
        static extern DISP_CHANGE ChangeDisplaySettingsEx
            (string lpszDeviceName, ref DeviceMode lpDevMode, IntPtr hwnd,
            uint dwflags, IntPtr lParam);

        /// <summary>
        /// Returns nonzero while iModeNum names a mode and 0 past the last one, and
        /// populateDisplaySettingsList stops on that 0.
        /// </summary>
        [DllImport("User32.dll")]
        static extern int EnumDisplaySettings(string lpszDeviceName, int iModeNum, ref DeviceMode lpDevMode);


        /// <summary>
        /// Used two ways in populateDevicesList: with a null device name and an index to list
        /// adapters, and with an adapter name to list that adapter's monitors; 0 means nothing
        /// exists at that index.
        /// </summary>
        [DllImport("User32.dll")]
        static extern int EnumDisplayDevices(string lpDevice, int iDevNum,
             ref DisplayDevice lpDisplayDevice, int dwFlags);


        #endregion

        #region Enums
        /// <summary>
        /// Result codes of ChangeDisplaySettingsEx, which applyResolution returns unchanged, so
        /// callers compare against these names.
        /// </summary>
        public enum DISP_CHANGE : int
        {
            Successful = 0,
            Restart = 1,
            Failed = -1,
            BadMode = -2,
            NotUpdated = -3,
            BadFlags = -4,
            BadParam = -5,
            BadDualView = -6
        }

        [FlagsAttribute]
        public enum DM : int
        {
            Orientation = 0x00000001,
            PaperSize = 0x00000002,
            PaperLength = 0x00000004,
            PaperWidth = 0x00000008,
            Scale = 0x00000010,
            Position = 0x00000020,
            NUP = 0x00000040,
            DisplayOrientation = 0x00000080,
            Copies = 0x00000100,
            DefaultSource = 0x00000200,
            PrintQuality = 0x00000400,
            Color = 0x00000800,
            Duplex = 0x00001000,
            YResolution = 0x00002000,
            TTOption = 0x00004000,
            Collate = 0x00008000,
            FormName = 0x00010000,
            LogPixels = 0x00020000,
            BitsPerPixel = 0x00040000,
            PelsWidth = 0x00080000,
            PelsHeight = 0x00100000,
            DisplayFlags = 0x00200000,
            DisplayFrequency = 0x00400000,
            ICMMethod = 0x00800000,
            ICMIntent = 0x01000000,
            MediaType = 0x02000000,
            DitherType = 0x04000000,
            PanningWidth = 0x08000000,
            PanningHeight = 0x10000000,
            DisplayFixedOutput = 0x20000000
        }

        [FlagsAttribute]
        public enum DisplayDeviceStateFlags : int
        {
            /// <summary>The device is part of the desktop.</summary>
            AttachedToDesktop = 0x1,
            MultiDriver = 0x2,
            /// <summary>The device is the primary display device.</summary>
            PrimaryDevice = 0x4,
            /// <summary>Represents a pseudo device used to mirror application drawing for remoting or other purposes.</summary>
            MirroringDriver = 0x8,
            /// <summary>The device is VGA compatible.</summary>
            VGACompatible = 0x10,
            /// <summary>The device is removable; it cannot be the primary display.</summary>
            Removable = 0x20,
            /// <summary>The device has more display modes than its output devices support.</summary>
            ModesPruned = 0x8000000,
            Remote = 0x4000000,
            Disconnect = 0x2000000
        }
        #endregion

        #region Structs
        public struct POINTL
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// Hand-laid copy of the Win32 DEVMODE structure in its ANSI form: each 32-character name
        /// field takes 32 bytes, which places dmSpecVersion at 32. Offsets 44 to 59 form a union,
        /// read here either as printer fields or as display fields, and offset 116 is shared by
        /// dmDisplayFlags and dmNup.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct DeviceMode
        {
            public const int CCHDEVICENAME = 32;
            public const int CCHFORMNAME = 32;

            [FieldOffset(0)]
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
            public string dmDeviceName;
            [FieldOffset(32)]
            public Int16 dmSpecVersion;
            [FieldOffset(34)]
            public Int16 dmDriverVersion;
            [FieldOffset(36)]
            public Int16 dmSize;
            [FieldOffset(38)]
            public Int16 dmDriverExtra;
            [FieldOffset(40)]
            public DM dmFields;

            /// <summary>
            /// Private and never read, these printer members only give the union its printer view;
            /// the display members below read the same bytes.
            /// </summary>
            [FieldOffset(44)]
            Int16 dmOrientation;
            [FieldOffset(46)]
            Int16 dmPaperSize;
            [FieldOffset(48)]
            Int16 dmPaperLength;
            [FieldOffset(50)]
            Int16 dmPaperWidth;
            [FieldOffset(52)]
            Int16 dmScale;
            [FieldOffset(54)]
            Int16 dmCopies;
            [FieldOffset(56)]
            Int16 dmDefaultSource;
            [FieldOffset(58)]
            Int16 dmPrintQuality;

            /// <summary>
            /// Eight bytes from offset 44, covering the same bytes as dmOrientation, dmPaperSize,
            /// dmPaperLength and dmPaperWidth.
            /// </summary>
            [FieldOffset(44)]
            public POINTL dmPosition;
            /// <summary>
            /// Shares its bytes with dmScale and dmCopies; its value is compared across modes so
            /// that a device keeps a single orientation.
            /// </summary>
            [FieldOffset(52)]
            public int dmDisplayOrientation;
            /// <summary>
            /// Overlaps dmDefaultSource and dmPrintQuality, and means something only when dmFields
            /// has DisplayFixedOutput.
            /// </summary>
            [FieldOffset(56)]
            public int dmDisplayFixedOutput;

            [FieldOffset(60)]
            public short dmColor;
            [FieldOffset(62)]
            public short dmDuplex;
            [FieldOffset(64)]
            public short dmYResolution;
            [FieldOffset(66)]
            public short dmTTOption;
            [FieldOffset(68)]
            public short dmCollate;
            [FieldOffset(72)]
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
            public String dmFormName;
            [FieldOffset(102)]
            public Int16 dmLogPixels;
            [FieldOffset(104)]
            public Int32 dmBitsPerPel;
            [FieldOffset(108)]
            public Int32 dmPelsWidth;
            [FieldOffset(112)]
            public Int32 dmPelsHeight;
            /// <summary>
            /// dmDisplayFlags and dmNup read the same four bytes at 116; ToOptionString and
            /// isInterlaced compare this value with DM_INTERLACED.
            /// </summary>
            [FieldOffset(116)]
            public Int32 dmDisplayFlags;
            [FieldOffset(116)]
            public Int32 dmNup;
            [FieldOffset(120)]
            public Int32 dmDisplayFrequency;

            /// <summary>
            /// Formats a mode as width x height, i or p, rate and depth: for example, 1920, 1080,
            /// flags 0, 60 Hz and 32 bpp give "1920x1080p@60Hz 32bpp". Only a flags value equal to
            /// DM_INTERLACED prints i; any other value, even one with that bit among others, prints
            /// p.
            /// </summary>
            internal string ToOptionString()
            { return (this.dmPelsWidth + "x" + this.dmPelsHeight + (this.dmDisplayFlags == WindowsMode.DM_INTERLACED ? "i" : "p") + "@" + this.dmDisplayFrequency + "Hz " + this.dmBitsPerPel + "bpp"); }
            /// <summary>
            /// Uses the same exact-equality test as ToOptionString, so a flags value of 2 is
            /// interlaced and a value of 3 is not.
            /// </summary>
            internal bool isInterlaced()
            { return (this.dmDisplayFlags == WindowsMode.DM_INTERLACED); }
        }
        /// <summary>
        /// Pairs one adapter with its accepted modes. Because the struct holds a List reference,
        /// every copy of a DisplaySet shares one dmlist, so addDisplayMode on a copy still reaches
        /// the list stored in devicesAndModes.
        /// </summary>
        public struct DisplaySet 
        {
            public DisplayDevice dd;
            public List<DeviceMode> dmlist;
            public DisplaySet(DisplayDevice dispDev)
            { 
                this.dd = dispDev; this.dmlist = new List<DeviceMode>(); 
            }
            public void addDisplayMode(DeviceMode devMode)
            { this.dmlist.Add(devMode); }
        }
        /// <summary>
        /// Marshalled form of the Win32 DISPLAY_DEVICE. cb must hold Marshal.SizeOf of this struct
        /// before each EnumDisplayDevices call, and the fixed-size strings are limited to 32 or 128
        /// characters.
        /// </summary>
        public struct DisplayDevice
        {
            [MarshalAs(UnmanagedType.U4)]
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            [MarshalAs(UnmanagedType.U4)]
            public DisplayDeviceStateFlags StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        /// <summary>
        /// String copy of a DisplayDevice for presentation; StateFlags becomes the enum's text, for
        /// example "AttachedToDesktop, PrimaryDevice" for flags 0x5.
        /// </summary>
        public struct DisplayDeviceStrings
        {
            public int index;
            public string DeviceName;
            public string DeviceString;
            public string StateFlags;

            /// <summary>
            /// index defaults to -1, which is also the value DisplaySetStrings passes.
            /// </summary>
            public DisplayDeviceStrings(DisplayDevice dd, int i = -1)
            {
                this.index = i;
                this.DeviceName = dd.DeviceName.ToString();
                this.DeviceString = dd.DeviceString.ToString();
                this.StateFlags = dd.StateFlags.ToString();
            }
        }
        
        /// <summary>
        /// String copy of the fields that identify a mode. It backs both the de-duplication in
        /// populateDisplaySettingsList and the snapshots from getDisplaySetStrings. Interlacing,
        /// orientation and fixed output are not kept, so modes that differ only in those compare
        /// equal.
        /// </summary>
        public struct DeviceModeStrings
        {
            public int index;
            public string deviceName;
            public string bitsPerPixel;
            public string width;
            public string height;
            public string frequency;

            public DeviceModeStrings(DeviceMode dm, int i = -1)
            {
                this.index = i;
                // Under Mono the mode comes back without its device name (null), hence the concatenation.
                this.deviceName = "" + dm.dmDeviceName;
                this.bitsPerPixel = dm.dmBitsPerPel.ToString();
                this.width = dm.dmPelsWidth.ToString();
                this.height = dm.dmPelsHeight.ToString();
                this.frequency = dm.dmDisplayFrequency.ToString();
            }
            /// <summary>
            /// True when any of the five strings differs. Two 1920x1080 32bpp 60Hz modes on the
            /// same device, one interlaced and one not, are therefore not unique to each other, and
            /// the second one seen is dropped.
            /// </summary>
            internal bool uniqueTo(DeviceModeStrings other)
            {
                return !(this.deviceName == other.deviceName
                        && this.bitsPerPixel == other.bitsPerPixel
                        && this.width == other.width
                        && this.height == other.height
                        && this.frequency == other.frequency);
            }
        }

        /// <summary>
        /// Snapshot of one DisplaySet as strings; every device and mode entry gets index -1.
        /// </summary>
        public struct DisplaySetStrings
        {
            public DisplayDeviceStrings ddstrings;
            public List<DeviceModeStrings> dmstrings;
            public DisplaySetStrings(DisplaySet ds)
            { this.ddstrings = new DisplayDeviceStrings(ds.dd, -1);
            this.dmstrings = new List<DeviceModeStrings>();
            foreach (DeviceMode dm in ds.dmlist)
                this.dmstrings.Add(new DeviceModeStrings(dm, -1));
            }
        }
        #endregion

        #region Constants

        /// <summary>
        /// Compared by equality, not as a bit test, against dmDisplayFlags in DeviceMode.
        /// </summary>
        public static int DM_INTERLACED = 0x0002;
        #endregion

        #region Collections

        #endregion

        #region Lists
        /// <summary>
        /// Adapters kept by populateDevicesList. They hold adapter fields, not monitor fields, and
        /// populateDisplaySettingsList reads their DeviceName.
        /// </summary>
        public static List<DisplayDevice> devices = new List<DisplayDevice>();
        /// <summary>
        /// One EDID byte list per kept adapter, added in the same pass as that adapter's entry in
        /// devices.
        /// </summary>
        public static List<List<byte>> rawEDIDs = new List<List<byte>>();
        public static Dictionary<string, string> deviceNames = new Dictionary<string, string>();
        /// <summary>
        /// Built by populateDisplaySettingsList with one DisplaySet per entry of devices, in the
        /// same order; it stays empty until that method runs.
        /// </summary>
        public static List<DisplaySet> devicesAndModes = new List<DisplaySet>();
        #endregion
        

        #region Strings

        #endregion


        #region Functions
        /// <summary>
        /// Rebuilds devices and rawEDIDs from scratch, one adapter per pass, until
        /// EnumDisplayDevices returns 0 or cannot be called. An adapter is kept only if it or its
        /// first monitor is attached to the desktop and the monitor has an EDID value in the
        /// registry.
        /// </summary>
        public static void populateDevicesList()
        {
            // Fresh lists are assigned instead of calling Clear, so a caller still holding the old
            // lists keeps their contents.
            rawEDIDs = new List<List<byte>>();
            devices = new List<DisplayDevice>();
            bool end = false;
            List<string> deviceIDs = new List<string>();
            
            int devNum = 0;
            while(!end)
            {
                try { 
                    DisplayDevice dd = new DisplayDevice();
                    dd.cb = Marshal.SizeOf(typeof(DisplayDevice));

                    bool flaggedAsValidDev = false;

                    // A 0 result means no adapter exists at devNum. end is set, but this pass
                    // still runs to its close, and the loop stops before the next index.
                    end = (EnumDisplayDevices(null, devNum, ref dd, 0) == 0);
                    
                    if (dd.StateFlags.HasFlag(DisplayDeviceStateFlags.AttachedToDesktop))
                        flaggedAsValidDev = true;

                    ControlForm.debug_addDebugMessage("Enumerated Display Device: " + dd.DeviceName + " @" + dd.DeviceString);
                    
                    // Reuses dd for the adapter's first monitor (index 0), overwriting the adapter
                    // fields; flag 1 asks for the monitor's DeviceID in the '#'-separated form
                    // split below.
                    bool noMoreMonitors = (EnumDisplayDevices(dd.DeviceName, 0, ref dd, 1) == 0);
                    
                    if (!noMoreMonitors)
                    {
                        // Either attachment flag is enough: an attached adapter stays valid even
                        // if its monitor lacks the flag.
                        if (dd.StateFlags.HasFlag(DisplayDeviceStateFlags.AttachedToDesktop))
                            flaggedAsValidDev = true;
                        
                        if (flaggedAsValidDev)
                        {
                            // Takes the second '#'-separated segment of the interface name, for
                            // example "\\?\DISPLAY#ABC1234#..." gives "ABC1234". An ID with no '#'
                            // throws here and passes over this adapter.
                            string deviceID = dd.DeviceID.Split('#')[1];
                            string deviceKey = "SYSTEM\\CurrentControlSet\\Enum\\DISPLAY\\" + deviceID;

                            ControlForm.debug_addDebugMessage("Searching registry at: " + deviceKey);
                            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(deviceKey);
                            RegistryKey modelKey = regKey;
                        
                            // The instance subkey is the third segment of the interface name, so a
                            // monitor model with several registry instances gets the EDID of the
                            // one attached.
                            regKey = regKey.OpenSubKey(dd.DeviceID.Split('#')[2] + "\\Device Parameters");
                            // modelKey keeps the model key only so that it can be closed once the
                            // instance key is open.
                            modelKey.Close();
                            
                            byte[] rawEDIDbytes = (byte[])regKey.GetValue("EDID");
                            regKey.Close();
                            
                            List<byte> rawEDIDlist = new List<byte>();
                            rawEDIDlist.AddRange( rawEDIDbytes );
                            rawEDIDs.Add(rawEDIDlist);

                            // Hex dump for the debug log; for example, bytes 0x0A and 0x1B give
                            // "0A 1B".
                            string rawEDIDstring = BitConverter.ToString(rawEDIDbytes).Replace('-', ' ');

                            ControlForm.debug_addDebugMessage("\n\nEDID:\n"+rawEDIDstring+"\n\n");
 
                            ControlForm.debug_addDebugMessage("\tInitializing device "+ devNum + " with name: " + dd.DeviceString + "...");

                            // Re-reads the adapter into dd, because the monitor query above
                            // replaced its fields. The stored entry therefore carries the adapter
                            // DeviceName that EnumDisplaySettings needs later.
                            EnumDisplayDevices(null, devNum, ref dd, 0);
                            devices.Add(dd);

                            ControlForm.debug_addDebugMessage("\t\tAdded device: " + dd.DeviceName + " Attached to: " + dd.DeviceString);
                        }
                    }
                } catch (Exception e)
                {
                    // A failure such as a missing registry key or EDID value passes over this
                    // adapter only; a display API that cannot be called ends the enumeration.
                    ControlForm.debug_addDebugMessage("Exception during initialization");
                    end = end || e is TypeLoadException;
                }
                // Every pass, including one that threw, moves on to the next adapter index.
                devNum++;
            }
        }

        public static List<DisplaySetStrings> getDisplaySetStrings()
        {
            List<DisplaySetStrings> displaySetStrings = new List<DisplaySetStrings>();
            foreach (DisplaySet displaySet in WindowsMode.devicesAndModes)
                displaySetStrings.Add(new DisplaySetStrings(displaySet));

            return displaySetStrings;
        }

        /// <summary>
        /// Must follow populateDevicesList, since it walks devices. Each device gets a DisplaySet
        /// even if no modes survive the filters.
        /// </summary>
        public static void populateDisplaySettingsList()
        {
            devicesAndModes = new List<DisplaySet>();
            int displaysetID = -1;
            foreach (DisplayDevice dd in devices)
            {
                displaysetID++;
                // Per-device record of modes already accepted, used only for de-duplication.
                List<DeviceModeStrings> DMScache = new List<DeviceModeStrings>();
                
                WindowsMode.DisplaySet ds = new WindowsMode.DisplaySet(dd);
                        
                bool reachedFinalMode = false;
                
                int wantedOrientation = -1;

                // modeNum counts up until a call reports no more modes or any step throws.
                for(int modeNum=0; !reachedFinalMode; modeNum++)
                {
                    try{
                        DeviceMode newDM = new DeviceMode();
                        newDM.dmSize = (short)Marshal.SizeOf(typeof(DeviceMode));
                        // modeNum-1 makes the first call ask for mode -1, the current settings,
                        // and later calls ask for modes 0, 1, 2 and on; for example, modeNum 3
                        // requests mode 2.
                        reachedFinalMode = (EnumDisplaySettings(dd.DeviceName, modeNum-1, ref newDM) == 0);

                        // The current mode's orientation, read on the first pass, becomes the only
                        // orientation accepted for this device; for example, a current orientation
                        // of 0 drops every mode reported at 1.
                        if (wantedOrientation == -1) wantedOrientation = newDM.dmDisplayOrientation;
                        //here we force-disable display orientation variations
                        if (newDM.dmDisplayOrientation != wantedOrientation)
                            continue;

                        // When the driver marks dmDisplayFixedOutput as valid, only modes with the
                        // value 0 are kept.
                        if (newDM.dmFields.HasFlag(WindowsMode.DM.DisplayFixedOutput))
                        {
                            if (newDM.dmDisplayFixedOutput != 0) { continue; }
                        }

                        // Example: a mode reported as 1080 wide and 1920 high is stored as
                        // 1920x1080, so it can then collapse with a landscape duplicate.
                        if (newDM.dmPelsHeight > newDM.dmPelsWidth)
                        {
                            //EnumDisplaySettings doesn't list correct width and height / rotation for those with the monitor turned on their side at startup
                            //So we flip them here!
                            int heightCache = newDM.dmPelsHeight;
                            newDM.dmPelsHeight = newDM.dmPelsWidth;    
                            newDM.dmPelsWidth = heightCache; 
                        }

                        // The stored index is modeNum, one above the number passed to
                        // EnumDisplaySettings.
                        DeviceModeStrings cachableMode = new DeviceModeStrings(newDM, modeNum);

                        bool uniqueToDMSCache = true;
                        // Linear scan over all accepted modes, so each check costs as many
                        // comparisons as there are modes already kept.
                        foreach (DeviceModeStrings cache in DMScache)
                        {
                            if (!cachableMode.uniqueTo(cache))
                                uniqueToDMSCache = false;
                        }

                        if (uniqueToDMSCache) 
                        {
                            DMScache.Add(cachableMode);
                            // The call that returned 0 may still enter the cache, but its struct
                            // is never added as a mode.
                            if (!reachedFinalMode) ds.addDisplayMode(newDM);
                        }
                                                                            
                    } catch (Exception)
                    { reachedFinalMode = true; }

                }
                devicesAndModes.Add(ds);
                
            }
        }

        /// <summary>
        /// Builds the device path by dropping the first three characters of windowsName and
        /// prefixing \\.\, so "abcDISPLAY1" becomes "\\.\DISPLAY1"; a name shorter than three
        /// characters throws.
        /// </summary>
        public static DISP_CHANGE applyResolution(string windowsName, DeviceMode newRes)
        {

            // Only this flag bit is passed to ChangeDisplaySettingsEx; the set-primary flag (0x10)
            // is not, so forcing a mode leaves the primary display as it is.
            uint setBits = 
                0x20000000;

            // A 59 Hz request is sent as 60 Hz; newRes is a struct copy, so the caller's
            // DeviceMode keeps 59.
            if (newRes.dmDisplayFrequency == 59) newRes.dmDisplayFrequency = 60;

            return ChangeDisplaySettingsEx("\\\\.\\" + windowsName.Substring(3), ref newRes, IntPtr.Zero, setBits, IntPtr.Zero);
        }

        /// <summary>
        /// Passes ADVANCED, so the authentication gate in determineIfNvidiaAvailable always passes
        /// and the answer depends only on the WMI query.
        /// </summary>
        internal static bool determineIfNvidiaConnected()
        { return determineIfNvidiaAvailable(GALTETIX.AUTH.AUTHENTICATION.AuthenticationType.ADVANCED); }

        internal static bool determineIfNvidiaAvailable( GALTETIX.AUTH.AUTHENTICATION.AuthenticationType auth )
        {
            // Any other authentication type returns false without querying WMI.
            if ( auth != GALTETIX.AUTH.AUTHENTICATION.AuthenticationType.ADVANCED
                && auth != GALTETIX.AUTH.AUTHENTICATION.AuthenticationType.LOCKAVAILABLE)             
                return false;

            bool nvidiaFound = false;
            // Both the searcher and the result collection are disposed when the block ends, even
            // if the loop throws.
            using (System.Management.ManagementObjectSearcher searcher
                = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_VideoController"))
            using (System.Management.ManagementObjectCollection videoControllers = searcher.Get())
            {
                ControlForm.debug_addDebugMessage("Searching through management objects for video controller configuration...");
                string DisplayName = "";
                foreach (System.Management.ManagementObject mo in videoControllers)
                {
                    foreach (System.Management.PropertyData property in mo.Properties)
                    {
                        // Only the Description property is examined, and the match is made on the
                        // lowercased text, so "NVIDIA GeForce" and "nvidia" both count.
                        if (property.Name == "Description")
                        {
                            ControlForm.debug_addDebugMessage("\tFound Management object: " + property.Value.ToString());
                            DisplayName = property.Value.ToString();
                            if (DisplayName.ToLower().Contains("nvidia"))
                            {
                                ControlForm.debug_addDebugMessage("\t\tNVidia Card Connected");
                                // The loop does not stop at the first match; a match on any one of
                                // several controllers makes the result true.
                                nvidiaFound = true;
                            }
                        }
                    }
                }
            }
            return nvidiaFound;
        }
    }
#endregion

}
