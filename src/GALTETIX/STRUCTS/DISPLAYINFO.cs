/*
 * Holds the state of one display output: identity fields filled in from outside, the modes the
 * display reports, and a current/update pair for both the forced timing and the shown pattern.
 * Callers stage a change with updateForceMode, updatePatternMode or the EDID stepping methods.
 * force_forceSelf then promotes each *_update value that differs from its *_current twin, applying
 * timing through forceTiming and pattern through forcePattern. redrawSelf shows the result on the
 * owned frm_displayImage and rebuilds this display's front-panel menu entry. Front-panel handlers
 * change state, force the timing, then redraw every display in
 * ControlForm.disps_displayInformationList.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using static GALTETIX.ENUMS.FORCEMODES;
using static GALTETIX.ENUMS.PATTERNMODES;
using static GALTETIX.GRAPHICS.GENERATED;
using System.IO;

namespace GALTETIX.STRUCTS
{
    public class DISPLAYINFO
    {
        #region debug
        /// <summary>
        /// When true, redrawSelf hides the form even for an enabled display.
        /// </summary>
        static Boolean DEBUG_NO_DISPLAY = false;
        /// <summary>
        /// When true, forceTiming shows a message box before each apply attempt and another when
        /// the result code is negative.
        /// </summary>
        static Boolean DEBUG_MESSAGE_WINDOWS_FORCE = false;
        /// <summary>
        /// When true, setTheStructure_Nvidia ignores the CEA flag and always uses EIA861x;
        /// DEBUG_VESA_ONLY is checked after it, so with both set CVT wins.
        /// </summary>
        private Boolean DEBUG_CEA_ONLY = false;
        private Boolean DEBUG_VESA_ONLY = false;
        #endregion


        #region display information
        // This section represents the enumeration data, which can be retrieved
        // through enumeration of the GPUs and Displays, which is accomplished
        // externally to this class, and provided in the constructors.
        //
        // (necessary information to know)


        public string nvid_name = "";
        public Boolean nvid_initialized = false;
        /// <summary>
        /// Gates updateForceMode(FORCESTRUCTURE_NVIDIA) and makes updateMenuItem title the entry
        /// with nvid_name instead of wind_name.
        /// </summary>
        public Boolean nvid_attached;
        public string nvid_theHandle = "";
        public string nvid_displayMask;
        public string nvid_gpuHandle;
        public Boolean wind_initialized = false;
        public Boolean wind_attached;
        public string wind_name;



        /// <summary>
        /// addEDIDToList reads entries 0 and 1, so at least two blocks must be present before it is
        /// called.
        /// </summary>
        public List<byte[]> nvid_EDID = new List<Byte[]>();
        /// <summary>
        /// Stored in gpu_connectionType and written out by addDisplayEnumToList; NONE until
        /// enumeration sets it.
        /// </summary>
        public enum GPUType
        {
            NONE = -1,
            WINDOWS = 0,
            NVIDIA = 1,
            AMD = 2
        };
        public GPUType gpu_connectionType = GPUType.NONE;

        public struct _NV_TIMING
        {
            public int HVisible;
            public int HBorder;
            public int HFrontPorch;
            public int HSyncWidth;
            public int HTotal;
            public int HSyncPol;
            public int VVisible;
            public int VBorder;
            public int VFrontPorch;
            public int VSyncWidth;
            public int VTotal;
            public int VSyncPol;
            public int interlaced;
            public int pclk;
        }
        #endregion

        #region Internal state variables
        // This section represents the internal state of the program.
        // This is the stuff that can be done entirely internally,
        // without the need to interact with an external instance,
        // which would depend on the appropriate state knowledge.
        //
        public Boolean isDisabled = true;

        /// <summary>
        /// Chooses the BITMAPS_C or VIDEOS_C folder over BITMAPS or VIDEOS in
        /// processPatternScrollMenu_NAME. The scrollMenuPatternMode setter resets it to false, so
        /// it must be set after the mode.
        /// </summary>
        internal Boolean isUsingCustomLibrary = false;


        /// <summary>
        /// Scanned in list order by forceTiming and indexed by currentEDIDTimingIndex; the
        /// resolution scroll menu shows it in the same order so a selection index maps straight
        /// onto it.
        /// </summary>
        public List<WindowsMode.DeviceMode> supportedTimings;
        /// <summary>
        /// setTheStructure_Nvidia reads this list at the same index as supportedTimings, so both
        /// lists must have the same length.
        /// </summary>
        public List<Boolean> supportedTImings_isCEATiming; // maintains order with supportedTimings
        public WindowsMode.DeviceMode preferredTiming;
        public _NV_TIMING NV_TIMING;
        public Screen theScreen;
        public frm_displayImage displayForm;

        /// <summary>
        /// Each *_current field is what was last applied and each *_update field is what is staged;
        /// force_forceSelf copies update to current only where they differ.
        /// </summary>
        public FORCEMODE forceMode_current = FORCEMODE.NONE;
        public FORCEMODE forceMode_update = FORCEMODE.NONE;
        public FORCESTRUCTURE forceStructure_current;
        /// <summary>
        /// Starts as an empty Windows structure so force_forceSelf can call equalTo on it before
        /// anything is staged, while forceStructure_current stays null until
        /// setDefaultWindowsForceMode or a stepping method assigns it.
        /// </summary>
        public FORCESTRUCTURE forceStructure_update = new FORCESTRUCTURE_WINDOWS();

        public PATTERNMODE patternMode_current = PATTERNMODE.NONE;
        public PATTERNMODE patternMode_update = PATTERNMODE.NONE;
        public PATTERNSTRUCTURE patternStructure_current;
        public PATTERNSTRUCTURE patternStructure_update;

        /// <summary>
        /// Rebuilt by resetDetails on each redraw of an enabled, working mode unless the
        /// SUPPRESSDETAILSPANE setting is on.
        /// </summary>
        public frm_instructionDetails detailsPanel;

        /// <summary>
        /// The category this display last placed in the front panel; updateMenuItem swaps it for a
        /// new one and removeMenuItem takes it out.
        /// </summary>
        private FrontPanelGUI.MenuCategory menuItem;
        /// <summary>
        /// Set by forceTiming when the mode is rejected or the screen size afterwards differs from
        /// the request; redrawSelf then draws the bad-mode screen instead of the pattern.
        /// </summary>
        private Boolean badMode;

        private List<FrontPanelGUI.MinDetailMenuItem> minDetailMenuItems = new List<FrontPanelGUI.MinDetailMenuItem>();
        private PATTERNMODE _scrollMenuPatternMode;
        /// <summary>
        /// True when the requested size is under 300 wide or 200 high; passed to drawBadMode.
        /// </summary>
        private bool resTooSmall;

        /// <summary>
        /// Position in supportedTimings of the active timing: forceTiming sets it to the matched
        /// entry, the next/prev methods step it and the resolution scroll menu sets it to the
        /// chosen row.
        /// </summary>
        private int currentEDIDTimingIndex = 0;

        #endregion


        /// <summary>
        /// The form gets this instance and exists from construction on; most methods use
        /// displayForm without a null check, and clear sets it to null, so clear belongs at the end
        /// of this object's use.
        /// </summary>
        public DISPLAYINFO()
        {
            displayForm = new frm_displayImage(this);
        }

        /// <summary>
        /// Takes this display's category out of the front panel and closes its form.
        /// </summary>
        ~DISPLAYINFO()
        {
            removeMenuItem();
            clear();
        }

        /// <summary>
        /// When called off the form's thread it re-enters itself through Invoke; the re-entered
        /// call sees InvokeRequired false, closes the form and drops the reference.
        /// </summary>
        public void clear()
        {
            // A form already disposed (init_AllDisplays disposes the old ones) has no thread to
            // marshal to; under Mono InvokeRequired would still be true for it.
            if (displayForm != null && !displayForm.IsDisposed && displayForm.InvokeRequired)
            {
                displayForm.Invoke(new Action(clear));
            }
            else
            {
                if (displayForm != null)
                {
                    displayForm.Close();
                    displayForm = null;
                }
            }
        }

        /// <summary>
        /// Appends in a fixed order: name, enabled flag, connection type, the force-structure
        /// fields written by addToEnumList, pattern mode, resource file, and the tile flag only for
        /// bitmap patterns, so the count of values differs by pattern type. forceStructure_current
        /// must be set first.
        /// </summary>
        internal void addDisplayEnumToList(List<object> enumValues)
        {
            addName(enumValues);
            // Negated so an enabled display gives "TRUE"; Boolean.ToString gives "True" or "False"
            // and ToUpper makes it all caps.
            enumValues.Add((!isDisabled).ToString().ToUpper());
            enumValues.Add(gpu_connectionType);

            forceStructure_current.addToEnumList(enumValues);

            enumValues.Add(displayForm.patternMode);
            enumValues.Add(displayForm.resourceFile);

            if (patternStructure_current is PATTERNSTRUCTURE_BITMAP)
            {
                enumValues.Add(((PATTERNSTRUCTURE_BITMAP)patternStructure_current).tiled_Enabled);
            }
        }

        internal void addSupportedEnumToList(List<object> enumValues)
        {
            // Six values per timing: index, width, height, refresh, bits per pixel and scan word,
            // so three timings add eighteen entries.
            for (int i=0; i<supportedTimings.Count; i++)
            {
                enumValues.Add(i);
                enumValues.Add(supportedTimings[i].dmPelsWidth);
                enumValues.Add(supportedTimings[i].dmPelsHeight);
                enumValues.Add(supportedTimings[i].dmDisplayFrequency);
                enumValues.Add(supportedTimings[i].dmBitsPerPel);

                string scan = "PROGRESSIVE";
                if(supportedTimings[i].isInterlaced())
                {
                    scan = "INTERLACED";
                }
                enumValues.Add(scan);
            }
        }

        /// <summary>
        /// BitConverter.ToString writes each block as dash-separated hex pairs, and the added dash
        /// keeps the two blocks one sequence: blocks {0x00,0xFF} and {0x12} give "00-FF-12".
        /// </summary>
        internal void addEDIDToList(List<Object> enumValues)
        {
            string temp = "";
            temp += BitConverter.ToString(nvid_EDID[0]);
            temp += "-";
            temp += BitConverter.ToString(nvid_EDID[1]);
            enumValues.Add(temp);
        }

        private void addName(List<object> enumValues)
        {
            enumValues.Add(wind_name);
        }

        /// <summary>
        /// Turned into a string and passed to the NVidiaHandle calls in forceTiming to name this
        /// display.
        /// </summary>
        public int listIndex
        {
            get;
            set;
        }

        #region internal state handling functions
        /// <summary>
        /// Current and update get the same object, so force_forceSelf sees no force change until
        /// something new is staged. Because they share it, a later in-place change such as
        /// nextEDIDTimingBPP setting BPP shows through both.
        /// </summary>
        internal void setDefaultWindowsForceMode(int hres, int vres, double refr, int bpp)
        {
            forceMode_current = FORCEMODE.EDID;

            forceStructure_current = new FORCESTRUCTURE_WINDOWS();

            forceStructure_current.HRES = hres;
            forceStructure_current.VRES = vres;
            forceStructure_current.REFR = refr;
            forceStructure_current.BPP = bpp;

            forceStructure_update = forceStructure_current;
            forceMode_update = forceMode_current;
        }


        /// <summary>
        /// A Windows structure is always staged under EDID mode; nothing is applied until
        /// force_forceSelf runs.
        /// </summary>
        public void updateForceMode(FORCESTRUCTURE_WINDOWS forceStructure)
        {
            forceMode_update = FORCEMODE.EDID;
            forceStructure_update = forceStructure;
        }

        public void updateForceMode(FORCESTRUCTURE_NVIDIA forceStructure)
        {
            // Ignored unless the display is nvid_attached, in which case the previously staged
            // mode and structure stay in place.
            if (nvid_attached)
            {
                forceMode_update = FORCEMODE.DEFINED;
                forceStructure_update = forceStructure;
            }
        }

        /// <summary>
        /// Only stages the values; force_forceSelf applies them.
        /// </summary>
        public void updatePatternMode(PATTERNMODE patternMode, PATTERNSTRUCTURE structure)
        {
            patternMode_update = patternMode;
            patternStructure_update = structure;
        }

        public Boolean force_forceSelf()
        {
            // A disabled display reports success without applying anything.
            if (isDisabled) return true;

            // Any exception, including one from a null structure or from forceTiming's unhandled
            // mode, makes the whole call return false.
            try
            {
                Boolean forceMode_changed = false;
                Boolean patternMode_changed = false;

                if (forceMode_update != forceMode_current)
                {
                    forceMode_changed = true;
                    forceMode_current = forceMode_update;
                }
                if (!forceStructure_update.equalTo(forceStructure_current))
                {
                    forceMode_changed = true;
                    forceStructure_current = forceStructure_update;
                }

                // updatePatternAnyway lets the form ask for the pattern to be applied again even
                // when the mode has not changed.
                if (patternMode_update != patternMode_current || displayForm.updatePatternAnyway)
                {
                    patternMode_changed = true;
                    patternMode_current = patternMode_update;
                }
                // A null staged structure counts as a change and is copied into current.
                if (patternStructure_update == null || 
                    ( !patternStructure_update.equalTo(patternStructure_current)) || 
                    displayForm.updatePatternAnyway)
                {
                    patternMode_changed = true;
                    patternStructure_current = patternStructure_update;
                }


                patternMode_changed = true;
                patternStructure_current = patternStructure_update;

                // Timing is applied before the pattern, and the pattern is still applied when
                // timing fails; either failure makes the result false.
                Boolean noError = true;
                if (forceMode_changed)
                {
                    if (!forceTiming())
                    {
                        noError = false;
                    }
                }
                if(patternMode_changed)
                {
                    if (!forcePattern())
                        noError = false;
                }

                return noError;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Resets the form's position and size to match the new timing, then sets tiling, resource
        /// file and mode. Always returns true; failures arrive as exceptions caught by
        /// force_forceSelf.
        /// </summary>
        private Boolean forcePattern()
        {
            displayForm.resetPosition();
            displayForm.resetSize();

            // The cast throws for generated and video structures, and the catch turns that into
            // tiling off, so only bitmap patterns can tile.
            try
            {
                displayForm.image_tile_enabled = ((PATTERNSTRUCTURE_BITMAP)patternStructure_current).tiled_Enabled;
            }
            catch
            {
                displayForm.image_tile_enabled = false;
            }

            displayForm.resourceFile = patternStructure_current.FILENAME;
            displayForm.updatePatternMode(patternMode_current);

            return true;
        }

        /// <summary>
        /// Number of applyResolution calls per EDID force, each after a 200 ms sleep, so a matched
        /// mode takes at least 800 ms.
        /// </summary>
        int FORCE_REPETITIONS = 4;

        /// <summary>
        /// Returns true when the screen ends up at the requested width and height, or when the
        /// DEFINED non-custom call succeeds even with a different size (then flagged bad). Returns
        /// false when no listed mode matches, when the size check fails after an EDID force, or
        /// when the vendor call fails and the size is not already right. Throws
        /// NotImplementedException for any other mode, including NONE.
        /// </summary>
        private Boolean forceTiming()
        {
            // Worked out before forcing and kept whatever the outcome: a 640x180 request sets it
            // because 180 is under 200.
            resTooSmall = false;
            if (forceStructure_current.HRES < 300) resTooSmall = true;
            if (forceStructure_current.VRES < 200) resTooSmall = true;

            // Cleared on each attempt so a failure from an earlier force does not carry over.
            badMode = false;

            switch (forceMode_current)
            {
                case FORCEMODE.EDID:
                    if (forceStructure_current is FORCESTRUCTURE_WINDOWS)
                    {
                        FORCESTRUCTURE_WINDOWS write = (FORCESTRUCTURE_WINDOWS)forceStructure_current;
                        // The first list entry with the same bits per pixel, refresh within one
                        // hertz and exact width and height wins: a request for 1920x1080 at 60 Hz
                        // matches a 59 Hz or 61 Hz entry but not a 58 Hz one.
                        foreach (WindowsMode.DeviceMode dm in supportedTimings)
                        {
                            if (dm.dmBitsPerPel == write.BPP)
                                if (withinOneHz(write, dm))
                                if (dm.dmPelsWidth == write.HRES)
                                if (dm.dmPelsHeight == write.VRES)
                                {
                                    // All repetitions run whether or not an earlier one succeeded,
                                    // and a BadMode result from any of them leaves badMode set
                                    // even if the size check below then returns true.
                                    for (int i = 0; i < FORCE_REPETITIONS; i++) { 
                                        System.Threading.Thread.Sleep(200);
                                        if (DEBUG_MESSAGE_WINDOWS_FORCE) MessageBox.Show("Attempting to force resolution: " + dm.dmPelsWidth + "x" + dm.dmPelsHeight + "@" + dm.dmDisplayFrequency);

                                        WindowsMode.DISP_CHANGE sucess = WindowsMode.applyResolution(wind_screenName, dm);

                                        if (sucess < 0)
                                        {
                                            if(DEBUG_MESSAGE_WINDOWS_FORCE) MessageBox.Show(sucess.ToString());
                                        }

                                        if (sucess == WindowsMode.DISP_CHANGE.BadMode)
                                        {
                                            badMode = true;
                                        }

                                        // Records the matched entry's position so later next/prev
                                        // steps continue from this timing.
                                        currentEDIDTimingIndex = supportedTimings.IndexOf(dm);
                                    }


                                    // The enumerated name drops four leading characters and
                                    // wind_screenName three before comparing, and width and height
                                    // are compared as decimal strings, e.g. "1920" against HRES
                                    // 1920.
                                    foreach (RealScreen.DisplayEnumeration win in RealScreen.AllScreens)
                                    {
                                        if (win.DeviceName.Substring(4) == wind_screenName.Substring(3)) // trim off preceding "\\.\"
                                            if (win.ScreenWidth == forceStructure_current.HRES.ToString())
                                                if (win.ScreenHeight == forceStructure_current.VRES.ToString())
                                                    return true;
                                    }

                                    // No enumerated screen showed the requested size, so the mode
                                    // counts as rejected.
                                    badMode = true;
                                    return false;
                                }
                        }
                    }

                    // Reached when the structure is not a Windows one or no supported timing
                    // matched; falls through to return false.
                    break;
                case FORCEMODE.DEFINED:
                    if (forceStructure_current is FORCESTRUCTURE_NVIDIA)
                    {
                        FORCESTRUCTURE_NVIDIA write = (FORCESTRUCTURE_NVIDIA)forceStructure_current;

                        // CUSTOM hands the whole structure to the driver call; any other method
                        // sends only size, refresh, depth, scan and method for the timing to be
                        // calculated.
                        if (write.METHOD == FORCESTRUCTURE_NVIDIA.TimingCalculationMethods.CUSTOM)
                        {
                            if ( NVidiaHandle.forceDefinedTiming(listIndex.ToString(), write))
                                return true;
                            else
                                return false;
                        }
                        else
                        {
                            if (NVidiaHandle.forceResolution(listIndex.ToString(), write.HRES, write.VRES, (int)write.REFR, write.BPP, write.SCAN, write.METHOD))
                            {
                                // Timing is read back through enum_NV_TIMING before the size
                                // check.
                                NVidiaHandle.enum_NV_TIMING(listIndex.ToString());
                                foreach (RealScreen.DisplayEnumeration win in RealScreen.AllScreens)
                                {
                                    if (win.DeviceName.Substring(4) == wind_screenName.Substring(3)) // trim off preceding "\\.\"
                                    {
                                        if (win.ScreenWidth == forceStructure_current.HRES.ToString())
                                            if (win.ScreenHeight == forceStructure_current.VRES.ToString())
                                                return true;
                                    }
                                }

                                // The call was accepted but the screen size differs, so the
                                // bad-mode screen is shown while success is still returned.
                                badMode = true;
                                return true;
                            }
                            else
                            {
                                // The call failed, yet a screen already at the requested size
                                // still counts as success.
                                foreach (RealScreen.DisplayEnumeration win in RealScreen.AllScreens)
                                {
                                    if (win.DeviceName.Substring(4) == wind_screenName.Substring(3)) // trim off preceding "\\.\"
                                    {
                                        if (win.ScreenWidth == forceStructure_current.HRES.ToString())
                                            if (win.ScreenHeight == forceStructure_current.VRES.ToString())
                                                return true;
                                    }
                                }

                                badMode = true;
                                return false;
                            }
                        }
                    }
                    break;
                default:
                    // NONE and any other mode land here.
                    throw new NotImplementedException();
            }

            return false;
        }

        /// <summary>
        /// Inclusive tolerance of one hertz either side: request 59.94 with mode 60 gives 60 within
        /// 58.94..60.94, true; mode 61 lies above 60.94, false.
        /// </summary>
        private static Boolean withinOneHz(FORCESTRUCTURE_WINDOWS theStruct, WindowsMode.DeviceMode dm)
        {
            double modeRate = dm.dmDisplayFrequency;
            double requestedRate = theStruct.REFR;

            if (modeRate >= requestedRate - 1 && modeRate <= requestedRate + 1)
                return true;
            else if (requestedRate >= modeRate - 1 && requestedRate <= modeRate + 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Read from application settings on each access; true skips the details overlay in
        /// redrawSelf.
        /// </summary>
        public Boolean disableDetailForm
        {
            get
            {
                return GALTETIX.Properties.Settings.Default.SUPPRESSDETAILSPANE;
            }
        }

        /// <summary>
        /// Hides the form when disabled, draws the bad-mode screen after a failed force, or shows
        /// the pattern and rebuilds the details overlay; every path ends by rebuilding the menu
        /// entry.
        /// </summary>
        internal void redrawSelf()
        {
            if (isDisabled || DEBUG_NO_DISPLAY)
            {
                displayForm.hideSelf();
            }
            else
            {
                if (badMode)
                {
                    displayForm.drawBadMode(resTooSmall);
                }
                else
                {
                    displayForm.redrawSelf();
                    if (!disableDetailForm)
                    {
                        // The old panel is closed on its own thread before a new one is built.
                        if (detailsPanel != null) detailsPanel.Invoke(new Action(detailsPanel.Close));
                        resetDetails();
                    }
                }
            }

            // Passing isDisabled makes the menu show the DISABLED entry for a disabled display and
            // the resolution and pattern entries otherwise.
            updateFrontPanelGUI(isDisabled);
        }

        /// <summary>
        /// Builds the overlay inside Invoke on the display form's thread so the new panel belongs
        /// to that thread. It is titled with nvid_name when set, else wind_name, and shows text
        /// such as "1920x1080@60Hz32bpp".
        /// </summary>
        private void resetDetails()
        {
            displayForm.Invoke((new Action(() =>
            {
                if (detailsPanel != null)
                {
                    detailsPanel.Dispose();
                    detailsPanel.Close();
                }

                detailsPanel = new frm_instructionDetails(
                    forceMode_current.ToString(),
                    string.IsNullOrEmpty(nvid_name) ? wind_name : nvid_name,
                    forceStructure_current.HRES + "x" + forceStructure_current.VRES + "@" + forceStructure_current.REFR + "Hz" + forceStructure_current.BPP + "bpp",
                    patternMode_current.ToString(),
                    displayForm.resourceFile,
                    ControlForm.theControlForm.infoPanelDelay);
                detailsPanel.Show();
                // Centers the panel on the form: form at X 0, width 1920 and panel width 400 give
                // X = 0 + 960 - 200 = 760.
                detailsPanel.Location = new Point(
                    displayForm.Location.X + displayForm.Width/2 - detailsPanel.Width/2,
                    displayForm.Location.Y + displayForm.Height / 2 - detailsPanel.Height /2);

                // The generated-pattern arrow hint is only meaningful for generated patterns, so
                // it is hidden for the rest.
                if (!(patternMode_current == PATTERNMODE.GENERATED))
                    detailsPanel.label_generatedarrows.Hide();

                // Key presses while the panel has focus still reach the control form's handler.
                detailsPanel.KeyPress += ControlForm.theControlForm.ControlForm_KeyPress;

            })));
        }

        /// <summary>
        /// Moves to the next supportedTimings entry whose bits per pixel match the current
        /// structure, wrapping to the start, and stages a FORCESTRUCTURE_NVIDIA built from it. With
        /// depths [32,16,32] at index 0 and 32 bpp it skips index 1 and stops at 2; from 2, index 3
        /// is out of range and the scan restarts at 0.
        /// </summary>
        internal Boolean nextEDIDTiming()
        {
            if (isDisabled) return false;
            forceMode_current = FORCEMODE.DEFINED;
            forceMode_update = FORCEMODE.DEFINED; // we do this because it's a new timing

            // The outer catch yields false when no entry has the wanted depth, when
            // forceStructure_current is null or when the CEA list is shorter.
            try
            {
                currentEDIDTimingIndex++;
                try
                {
                    while (!(forceStructure_current.BPP == supportedTimings[currentEDIDTimingIndex].dmBitsPerPel))
                    {
                        currentEDIDTimingIndex++;
                    }

                    setTheStructure_Nvidia();
                    

                    // Current and update are the same object, so callers apply the timing with
                    // forceTiming directly rather than through force_forceSelf.
                    forceStructure_update = forceStructure_current;
                    
                    return true;
                }
                catch
                {
                    // ran past the end of the list, so wrap around to the start
                    currentEDIDTimingIndex = 0;

                    while (!(forceStructure_current.BPP == supportedTimings[currentEDIDTimingIndex].dmBitsPerPel))
                    {
                        currentEDIDTimingIndex++;
                    }

                    setTheStructure_Nvidia();

                    forceStructure_update = forceStructure_current;

                    return true;
                }
            }
            catch
            {
                
            }

            return false;
        }

        /// <summary>
        /// Builds a Windows structure from the entry at currentEDIDTimingIndex, passing each field
        /// as a string.
        /// </summary>
        private void setTheStructure_Windows()
        {
            forceStructure_current = new FORCESTRUCTURE_WINDOWS(
                    supportedTimings[currentEDIDTimingIndex].dmPelsWidth.ToString(),
                    supportedTimings[currentEDIDTimingIndex].dmPelsHeight.ToString(),
                    supportedTimings[currentEDIDTimingIndex].dmDisplayFrequency.ToString(),
                    supportedTimings[currentEDIDTimingIndex].dmBitsPerPel.ToString()
                    );
        }

        /// <summary>
        /// A dmDisplayFlags of zero gives PROGRESSIVE and any other value INTERLACED; the CEA flag
        /// picks EIA861x, else CVT. An index outside either list throws to the caller.
        /// </summary>
        private void setTheStructure_Nvidia()
        {
            Boolean isCEATiming = supportedTImings_isCEATiming[currentEDIDTimingIndex];

            forceStructure_current = new FORCESTRUCTURE_NVIDIA(
                    supportedTimings[currentEDIDTimingIndex].dmPelsWidth.ToString(),
                    supportedTimings[currentEDIDTimingIndex].dmPelsHeight.ToString(),
                    supportedTimings[currentEDIDTimingIndex].dmDisplayFrequency.ToString(),
                    supportedTimings[currentEDIDTimingIndex].dmBitsPerPel.ToString(),
                    supportedTimings[currentEDIDTimingIndex].dmDisplayFlags == 0 ? "PROGRESSIVE" : "INTERLACED",
                    (isCEATiming ? FORCESTRUCTURE_NVIDIA.TimingCalculationMethods.EIA861x : FORCESTRUCTURE_NVIDIA.TimingCalculationMethods.CVT).ToString()
                    );

            if (DEBUG_CEA_ONLY)
            {
                forceStructure_current = new FORCESTRUCTURE_NVIDIA(
                        supportedTimings[currentEDIDTimingIndex].dmPelsWidth.ToString(),
                        supportedTimings[currentEDIDTimingIndex].dmPelsHeight.ToString(),
                        supportedTimings[currentEDIDTimingIndex].dmDisplayFrequency.ToString(),
                        supportedTimings[currentEDIDTimingIndex].dmBitsPerPel.ToString(),
                        supportedTimings[currentEDIDTimingIndex].dmDisplayFlags == 0 ? "PROGRESSIVE" : "INTERLACED",
                        FORCESTRUCTURE_NVIDIA.TimingCalculationMethods.EIA861x.ToString()
                        );
            }

            if (DEBUG_VESA_ONLY)
            {
                forceStructure_current = new FORCESTRUCTURE_NVIDIA(
                        supportedTimings[currentEDIDTimingIndex].dmPelsWidth.ToString(),
                        supportedTimings[currentEDIDTimingIndex].dmPelsHeight.ToString(),
                        supportedTimings[currentEDIDTimingIndex].dmDisplayFrequency.ToString(),
                        supportedTimings[currentEDIDTimingIndex].dmBitsPerPel.ToString(),
                        supportedTimings[currentEDIDTimingIndex].dmDisplayFlags == 0 ? "PROGRESSIVE" : "INTERLACED",
                        FORCESTRUCTURE_NVIDIA.TimingCalculationMethods.CVT.ToString()
                        );
            }
        }

        /// <summary>
        /// Halves the current depth and wraps 4 back to 32, giving the cycle 32, 16, 8, 32. A depth
        /// outside that cycle keeps halving, e.g. 24 gives 12. The structure is changed in place
        /// and mode set to EDID; a null structure makes it return false.
        /// </summary>
        internal Boolean nextEDIDTimingBPP()
        {
            if (isDisabled) return false;
            forceMode_current = FORCEMODE.EDID;
            forceMode_update = FORCEMODE.EDID; // we do this because it's a new timing

            try
            {
                int temp = forceStructure_current.BPP;
                temp /= 2;
                if (temp == 4) temp = 32;
                forceStructure_current.BPP = temp;
                    
                forceStructure_update = forceStructure_current;
                return true;
            }
            catch
            {

            }

            return false;
        }

        /// <summary>
        /// Mirror of nextEDIDTiming going backwards: stepping below index 0 throws, and the scan
        /// restarts from the last entry and walks down to the first one with the current depth.
        /// </summary>
        internal Boolean prevEDIDTiming()
        {
            if (isDisabled) return false;
            forceMode_current = FORCEMODE.DEFINED;
            forceMode_update = FORCEMODE.DEFINED; // we do this because it's a new timing

            try
            {
                currentEDIDTimingIndex--;
                try
                {
                    while (!(forceStructure_current.BPP == supportedTimings[currentEDIDTimingIndex].dmBitsPerPel))
                    {
                        currentEDIDTimingIndex--;
                    }

                    setTheStructure_Nvidia();

                    forceStructure_update = forceStructure_current;

                    return true;
                }
                catch
                {
                    // ran past the start of the list, so wrap around to the end
                    currentEDIDTimingIndex = supportedTimings.Count-1;

                    while (!(forceStructure_current.BPP == supportedTimings[currentEDIDTimingIndex].dmBitsPerPel))
                    {
                        currentEDIDTimingIndex--;
                    }

                    setTheStructure_Nvidia();

                    forceStructure_update = forceStructure_current;

                    return true;
                }
            }
            catch
            {

            }

            return false;
        }


        /// <summary>
        /// Steps the form's selection backwards within the current pattern type and rebuilds the
        /// structure from the form's new resourceFile, setting current and update to the same
        /// object. Returns false for NONE.
        /// </summary>
        internal Boolean prevPattern()
        {
            if (isDisabled) return false;
            if (patternMode_current == PATTERNMODE.GENERATED)
            {
                displayForm.iterateGenMode(false);

                patternStructure_current = new PATTERNSTRUCTURE_GENERATED(displayForm.resourceFile);
                patternStructure_update = patternStructure_current;
                return true;
            }
            else if (patternMode_current == PATTERNMODE.BITMAP)
            {
                displayForm.iterateBitMode(false);

                // Bitmap tiling follows the global ControlForm.bitmaps_tileAllBitmaps flag, not
                // the previous structure.
                patternStructure_current = new PATTERNSTRUCTURE_BITMAP(displayForm.resourceFile, ControlForm.bitmaps_tileAllBitmaps);
                patternStructure_update = patternStructure_current;
                return true;
            }
            else if (patternMode_current == PATTERNMODE.VIDEO)
            {
                displayForm.iterateVidMode(false);

                patternStructure_current = new PATTERNSTRUCTURE_VIDEO(displayForm.resourceFile);
                patternStructure_update = patternStructure_current;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Same as prevPattern but steps the form's selection forwards.
        /// </summary>
        internal Boolean nextPattern()
        {
            if (isDisabled) return false;
            if (patternMode_current == PATTERNMODE.GENERATED)
            {
                displayForm.iterateGenMode(true);

                patternStructure_current = new PATTERNSTRUCTURE_GENERATED(displayForm.resourceFile);
                patternStructure_update = patternStructure_current;
                return true;
            }
            else if (patternMode_current == PATTERNMODE.BITMAP)
            {
                displayForm.iterateBitMode(true);

                patternStructure_current = new PATTERNSTRUCTURE_BITMAP(displayForm.resourceFile, ControlForm.bitmaps_tileAllBitmaps);
                patternStructure_update = patternStructure_current;
                return true;
            }
            else if (patternMode_current == PATTERNMODE.VIDEO)
            {
                displayForm.iterateVidMode(true);

                patternStructure_current = new PATTERNSTRUCTURE_VIDEO(displayForm.resourceFile);
                patternStructure_update = patternStructure_current;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Update fields are copied only after defaultBitmap returns, so a failure there leaves
        /// them as they were while the current fields already hold the generated default.
        /// </summary>
        internal void setDefaultPattern()
        {
            try
            {
                patternMode_current = PATTERNMODE.GENERATED;
                patternStructure_current = new PATTERNSTRUCTURE_GENERATED("GENERATED\\DETAILS");
                displayForm.defaultBitmap("Meltenex Logo Final.bmp");
                patternMode_update = patternMode_current;
                patternStructure_update = patternStructure_current;
            }
            catch
            {

            }
        }
        #endregion

        #region control center menu handling

        /// <summary>
        /// Rebuilds this display's front-panel entry in the place of its old one, under the GUI's
        /// update mutex. The catch removes the old entry and swallows build failures so that
        /// ReleaseMutex is always reached. An exception thrown
        /// before the try would leave the mutex held. NVIDIA-attached displays are named with
        /// nvid_name, and line breaks are stripped from the menu title.
        /// </summary>
        private void updateMenuItem(Boolean disabled)
        {
            ControlForm.fpgui.updateMutex.WaitOne();
            
            FrontPanelGUI.MenuCategory oldItem = menuItem;

            try
            {
                if(nvid_attached)
                    menuItem = new FrontPanelGUI.MenuCategory(nvid_name.Replace("\n",""));
                else
                    menuItem = new FrontPanelGUI.MenuCategory(wind_name.Replace("\n", ""));

                if (disabled)
                {
                    FrontPanelGUI.MenuDetail disabledItem = new FrontPanelGUI.MenuDetail("DISABLED", true, false, false);
                    disabledItem.addDelegate_OK(enableOK);
                    menuItem.addDetail(disabledItem);
                }
                else
                {
                    // Gives text such as "1920x1080p@60Hz 32bpp", with "i" instead of "p" for
                    // interlaced.
                    string resMenuString = forceStructure_current.HRES + "x" + forceStructure_current.VRES +
                        (forceStructure_current.IsInterlaced ? "i" : "p") +
                        "@" + forceStructure_current.REFR + "Hz " + forceStructure_current.BPP + "bpp";
                    FrontPanelGUI.MenuDetail resMenuItem = new FrontPanelGUI.MenuDetail(resMenuString, true, true, true);
                    // Minus, plus and OK all open the resolution scroll menu rather than stepping
                    // directly.
                    resMenuItem.addDelegate_Minus(resolutionScrollMenu);
                    resMenuItem.addDelegate_Plus(resolutionScrollMenu);
                    resMenuItem.addDelegate_OK(resolutionScrollMenu);
                    menuItem.addDetail(resMenuItem);

                    // Path separators show as ": ", so "BITMAPS\\a.bmp" reads "BITMAPS: a.bmp".
                    FrontPanelGUI.MenuDetail patMenuItem = new FrontPanelGUI.MenuDetail(patternStructure_current.FILENAME.Replace("\\", ": "), true, true, true);
                    patMenuItem.addDelegate_Minus(patternScrollMenu_MODE);
                    patMenuItem.addDelegate_Plus(patternScrollMenu_MODE);
                    patMenuItem.addDelegate_OK(patternScrollMenu_MODE);
                    menuItem.addDetail(patMenuItem);
                }

                ControlForm.fpgui.replaceCategory(oldItem, menuItem);
            }
            catch
            {
                ControlForm.FPGUI_removeMenuItem(oldItem);
            }

            ControlForm.fpgui.updateMutex.ReleaseMutex();
            
        }

        /// <summary>
        /// Handler for OK on the DISABLED entry: marks the display enabled, applies the current
        /// forced timing directly, waits 100 ms and redraws only this display. setBusy and
        /// memorize/recallLocation bracket the change so the front panel returns to where it was.
        /// </summary>
        void enableOK()
        {
            ControlForm.fpgui.setBusy(true);
            ControlForm.fpgui.memorizeLocation();

                isDisabled = false;

                forceTiming();
                System.Threading.Thread.Sleep(100);
                redrawSelf();
                ControlForm.theControlForm.fpgui_setFrontPanelDisplayInfo();
    
            ControlForm.fpgui.recallLocation();
            ControlForm.fpgui.setBusy(false);
        }

        static void unfreezeAutoDetect()
        {
        }

        static void freezeAutoDetect()
        {
        }

        /// <summary>
        /// Steps the depth, applies it, then redraws every display in the list; the front-panel
        /// info is refreshed even when stepping fails.
        /// </summary>
        void resolutionOK()
        {
            ControlForm.fpgui.setBusy(true);
            ControlForm.fpgui.memorizeLocation();

            if (nextEDIDTimingBPP() )
            {
                forceTiming();
                System.Threading.Thread.Sleep(100);
                freezeAutoDetect();
                foreach (DISPLAYINFO dispInfo in ControlForm.disps_displayInformationList)
                {
                    dispInfo.redrawSelf();
                }
                unfreezeAutoDetect();
            }

            ControlForm.theControlForm.fpgui_setFrontPanelDisplayInfo();

            ControlForm.fpgui.recallLocation();
            ControlForm.fpgui.setBusy(false);
        }

        /// <summary>
        /// Steps to the next timing of the same depth, applies it and redraws every display;
        /// front-panel info is refreshed whether or not the step succeeded.
        /// </summary>
        internal void resolutionPlus()
        {
            ControlForm.fpgui.setBusy(true);
            ControlForm.fpgui.memorizeLocation();

            if (nextEDIDTiming())
            {
                forceTiming();
                System.Threading.Thread.Sleep(100);
                freezeAutoDetect();
                foreach (DISPLAYINFO dispInfo in ControlForm.disps_displayInformationList)
                {
                    dispInfo.redrawSelf();
                }
                unfreezeAutoDetect();
            }

            ControlForm.theControlForm.fpgui_setFrontPanelDisplayInfo();

            ControlForm.fpgui.recallLocation();
            ControlForm.fpgui.setBusy(false);
        }

        /// <summary>
        /// Same as resolutionPlus but steps to the previous timing.
        /// </summary>
        internal void resolutionMinus()
        {
            ControlForm.fpgui.setBusy(true);
            ControlForm.fpgui.memorizeLocation();

            if (prevEDIDTiming())
            {
                forceTiming();
                System.Threading.Thread.Sleep(100);
                freezeAutoDetect();
                foreach (DISPLAYINFO dispInfo in ControlForm.disps_displayInformationList)
                {
                    dispInfo.redrawSelf();
                }
                unfreezeAutoDetect();
            }

            ControlForm.theControlForm.fpgui_setFrontPanelDisplayInfo();

            ControlForm.fpgui.recallLocation();
            ControlForm.fpgui.setBusy(false);
        }

        /// <summary>
        /// Returns the first file name in BITMAPS, relative to the working directory, after
        /// removing one Thumbs.db entry compared case-insensitively; the order is whatever GetFiles
        /// returns, and an empty folder makes images[0] throw.
        /// </summary>
        static private string getFirstBitmapFile()
        {
            string resourceFile;
            DirectoryInfo theDir = new DirectoryInfo("BITMAPS\\");
            List<FileInfo> images = theDir.GetFiles().ToList();
            foreach (FileInfo file in images)
            {
                if (file.Name.ToUpper() == "THUMBS.DB")
                {
                    images.Remove(file);
                    break;
                }
            }
            resourceFile = images[0].Name;
            return resourceFile;
        }

        /// <summary>
        /// Same as getFirstBitmapFile but reads the VIDEOS folder.
        /// </summary>
        static private string getFirstVideoFile()
        {
            string resourceFile;
            DirectoryInfo theDir = new DirectoryInfo("VIDEOS\\");
            List<FileInfo> images = theDir.GetFiles().ToList();
            foreach (FileInfo file in images)
            {
                if (file.Name.ToUpper() == "THUMBS.DB")
                {
                    images.Remove(file);
                    break;
                }
            }
            resourceFile = images[0].Name;
            return resourceFile;
        }

        /// <summary>
        /// Steps to the next pattern and, only if that succeeded, redraws every display.
        /// </summary>
        void patternPlus()
        {
            ControlForm.fpgui.setBusy(true);
            ControlForm.fpgui.memorizeLocation();

            freezeAutoDetect();
            if (nextPattern())
            {
                foreach (DISPLAYINFO dispInfo in ControlForm.disps_displayInformationList)
                {
                    dispInfo.redrawSelf();
                }
            }
            ControlForm.theControlForm.fpgui_setFrontPanelDisplayInfo();

            ControlForm.fpgui.recallLocation();
            ControlForm.fpgui.setBusy(false);
            unfreezeAutoDetect();
        }

        /// <summary>
        /// Same as patternPlus but steps to the previous pattern.
        /// </summary>
        void patternMinus()
        {
            ControlForm.fpgui.setBusy(true);
            ControlForm.fpgui.memorizeLocation();

            freezeAutoDetect();
            if (prevPattern())
            {
                foreach (DISPLAYINFO dispInfo in ControlForm.disps_displayInformationList)
                {
                    dispInfo.redrawSelf();
                }
            }
            ControlForm.theControlForm.fpgui_setFrontPanelDisplayInfo();

            ControlForm.fpgui.recallLocation();
            ControlForm.fpgui.setBusy(false);
            unfreezeAutoDetect();
        }
        #endregion

        #region Scroll Menus

        #region Resolution Scroll Menu

        /// <summary>
        /// Lists timings in supportedTimings order so the chosen row index can be used directly as
        /// currentEDIDTimingIndex.
        /// </summary>
        void resolutionScrollMenu()
        {
            List<string> theList = new List<string>();

            foreach (WindowsMode.DeviceMode dm in supportedTimings)
            {
                theList.Add(dm.ToOptionString());
            }

            ControlForm.fpgui.startScrollMenuMode(theList, FrontPanelGUI.SCROLLMENU.SCROLLMENU_TYPES.RESOLUTION, processResolutionScrollMenu);
        }

        /// <summary>
        /// Jumps straight to the chosen timing, stages a FORCESTRUCTURE_NVIDIA built from it,
        /// forces it and redraws every display. Returns false only when disabled; the outcome of
        /// forceTiming is not reflected in the result.
        /// </summary>
        bool processResolutionScrollMenu(string selection, int selectionIndex)
        {
            if (isDisabled) return false;
            forceMode_current = FORCEMODE.DEFINED;
            forceMode_update = FORCEMODE.DEFINED; // we do this because it's a new timing

            currentEDIDTimingIndex = selectionIndex;

            setTheStructure_Nvidia();

            forceStructure_update = forceStructure_current;

            forceTiming();
            System.Threading.Thread.Sleep(100);
            freezeAutoDetect();
            foreach (DISPLAYINFO dispInfo in ControlForm.disps_displayInformationList)
            {
                dispInfo.redrawSelf();
            }
            unfreezeAutoDetect();

            return true;
        }

        #endregion
        #region Pattern Scroll Mode Menu
        /// <summary>
        /// These five strings must match the case labels in processPatternScrollMenu_MODE, which
        /// chooses the second-stage list from them.
        /// </summary>
        void patternScrollMenu_MODE()
        {
            List<String> theList = new List<string>();

            theList.Add("GENERATED");
            theList.Add("BITMAPS");
            theList.Add("BITMAPS_C");
            theList.Add("VIDEOS");
            theList.Add("VIDEOS_C");

            ControlForm.fpgui.startScrollMenuMode(theList, FrontPanelGUI.SCROLLMENU.SCROLLMENU_TYPES.PATTERN_MODE, processPatternScrollMenu_MODE);
        }

        internal PATTERNMODE scrollMenuPatternMode
        {
            get { return _scrollMenuPatternMode; }
            // Selecting any mode clears the custom-library flag, so the _C cases set it again
            // afterwards.
            set
            {
                _scrollMenuPatternMode = value;
                isUsingCustomLibrary = false;
            }
        }

        /// <summary>
        /// First stage of a two-stage menu: picks the library, lists its entries and opens a second
        /// scroll menu whose handler reads scrollMenuPatternMode and isUsingCustomLibrary. Returns
        /// false for an unknown selection without opening it.
        /// </summary>
        Boolean processPatternScrollMenu_MODE(string selection, int selectionIndex)
        {
            List<String> theList = new List<string>();

            switch (selection)
            {
                case "GENERATED":
                    // Offers the name of each GeneratedModes value.
                    theList.AddRange((from v in Enum.GetValues(typeof(GeneratedModes)).Cast<GeneratedModes>() select v.ToString()).ToList());
                    scrollMenuPatternMode = PATTERNMODE.GENERATED;
                    break;
                case "BITMAPS":
                    DirectoryInfo theDir = new DirectoryInfo("BITMAPS\\");
                    List<FileInfo> images = theDir.GetFiles().ToList();
                    // Only the first Thumbs.db match is removed; the break is needed because
                    // removing from a list while iterating over it with foreach would throw.
                    foreach (FileInfo file in images)
                    {
                        if (file.Name.ToUpper() == "THUMBS.DB")
                        {
                            images.Remove(file);
                            break;
                        }
                    }
                    foreach (FileInfo image in images)
                    {
                        theList.Add(image.Name);
                    }
                    scrollMenuPatternMode = PATTERNMODE.BITMAP;
                    break;
                case "BITMAPS_C":
                    theDir = new DirectoryInfo("BITMAPS_C\\");
                    images = theDir.GetFiles().ToList();
                    foreach (FileInfo file in images)
                    {
                        if (file.Name.ToUpper() == "THUMBS.DB")
                        {
                            images.Remove(file);
                            break;
                        }
                    }
                    foreach (FileInfo file in images)
                    {
                        // Drops the folder's description text file from the custom library list.
                        if (file.Name.ToUpper() == "ABOUT_THIS_FOLDER.TXT")
                        {
                            images.Remove(file);
                            break;
                        }
                    }
                    foreach (FileInfo image in images)
                    {
                        theList.Add(image.Name);
                    }
                    scrollMenuPatternMode = PATTERNMODE.BITMAP;
                    // Set after scrollMenuPatternMode because that setter clears it.
                    isUsingCustomLibrary = true;
                    break;
                case "VIDEOS":
                    theDir = new DirectoryInfo("VIDEOS\\");
                    images = theDir.GetFiles().ToList();
                    // Video thumbnails are any file whose name contains "thumb.bmp", matched
                    // case-sensitively.
                    images.RemoveAll(isVideoThumbnail());
                    foreach (FileInfo file in images)
                    {
                        if (file.Name.ToUpper() == "THUMBS.DB")
                        {
                            images.Remove(file);
                            break;
                        }
                    }
                    foreach (FileInfo file in images)
                    {
                        // A file named just "_" is dropped from the list.
                        if (file.Name.ToUpper() == "_")
                        {
                            images.Remove(file);
                            break;
                        }
                    }
                    foreach (FileInfo image in images)
                    {
                        theList.Add(image.Name);
                    }
                    scrollMenuPatternMode = PATTERNMODE.VIDEO;
                    break;
                case "VIDEOS_C":
                    theDir = new DirectoryInfo("VIDEOS_C\\");
                    images = theDir.GetFiles().ToList();
                    images.RemoveAll(isVideoThumbnail());
                    foreach (FileInfo file in images)
                    {
                        if (file.Name.ToUpper() == "THUMBS.DB")
                        {
                            images.Remove(file);
                            break;
                        }
                    }
                    foreach (FileInfo file in images)
                    {
                        if (file.Name.ToUpper() == "_")
                        {
                            images.Remove(file);
                            break;
                        }
                    }
                    foreach (FileInfo file in images)
                    {
                        if (file.Name.ToUpper() == "ABOUT_THIS_FOLDER.TXT")
                        {
                            images.Remove(file);
                            break;
                        }
                    }
                    foreach (FileInfo image in images)
                    {
                        theList.Add(image.Name);
                    }
                    scrollMenuPatternMode = PATTERNMODE.VIDEO;
                    isUsingCustomLibrary = true;
                    break;
                default:
                    return false;
            }

            ControlForm.fpgui.startScrollMenuMode(theList, FrontPanelGUI.SCROLLMENU.SCROLLMENU_TYPES.PATTERN_NAME, processPatternScrollMenu_NAME);
            return true;
        }

        /// <summary>
        /// Case-sensitive match, so "Thumb.bmp" is kept in the list.
        /// </summary>
        private static Predicate<FileInfo> isVideoThumbnail()
        {
            return fi => fi.Name.Contains("thumb.bmp");
        }

        /// <summary>
        /// Builds the resource path from the folder and selection, e.g. BITMAPS_C with "x.bmp"
        /// gives "BITMAPS_C\\x.bmp", stages the new mode, applies it through force_forceSelf and
        /// redraws every display. Always returns true.
        /// </summary>
        bool processPatternScrollMenu_NAME(string selection, int selectionIndex)
        {
            switch (scrollMenuPatternMode)
            {
                case PATTERNMODE.GENERATED:
                    patternMode_update = PATTERNMODE.GENERATED;
                    displayForm.resourceFile = "GENERATED\\" + selection;
                    // Writes the path into the existing structure before replacing it, so
                    // patternStructure_current must not be null here.
                    patternStructure_current.FILENAME = displayForm.resourceFile;
                    patternStructure_current = new PATTERNSTRUCTURE_GENERATED(displayForm.resourceFile);
                    patternStructure_update = patternStructure_current;
                    break;
                case PATTERNMODE.BITMAP:
                    patternMode_update = PATTERNMODE.BITMAP;
                    if (!isUsingCustomLibrary)
                        displayForm.resourceFile = "BITMAPS\\" + selection;
                    else
                        displayForm.resourceFile = "BITMAPS_C\\" + selection;
                    patternStructure_current.FILENAME = displayForm.resourceFile;
                    patternStructure_current = new PATTERNSTRUCTURE_BITMAP(displayForm.resourceFile, ControlForm.bitmaps_tileAllBitmaps);
                    patternStructure_update = patternStructure_current;
                    break;
                case PATTERNMODE.VIDEO:
                    patternMode_update = PATTERNMODE.VIDEO;
                    if (!isUsingCustomLibrary)
                        displayForm.resourceFile = "VIDEOS\\" + selection;
                    else
                        displayForm.resourceFile = "VIDEOS_C\\" + selection;
                    patternStructure_current.FILENAME = displayForm.resourceFile;
                    patternStructure_current = new PATTERNSTRUCTURE_VIDEO(displayForm.resourceFile);
                    patternStructure_update = patternStructure_current;
                    break;
            }

            // The mode is staged and the structure set in both fields, so force_forceSelf sees the
            // mode change and applies the pattern.
            force_forceSelf();
            foreach (DISPLAYINFO dispInfo in ControlForm.disps_displayInformationList)
            {
                dispInfo.redrawSelf();
            }

            return true;
        }
        #endregion
        #endregion

        /// <summary>
        /// Any exception from removing the entry is ignored.
        /// </summary>
        internal void removeMenuItem()
        {
            try
            {
                ControlForm.FPGUI_removeMenuItem(menuItem);
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Called by redrawSelf with isDisabled after each redraw.
        /// </summary>
        internal void updateFrontPanelGUI(Boolean disabled = false)
        {
            updateMenuItem(disabled);
        }


        /// <summary>
        /// Passed to applyResolution and, with three leading characters dropped, compared with
        /// enumerated device names in forceTiming.
        /// </summary>
        public string wind_screenName
        {
            get;
            set;
        }

        /// <summary>
        /// Needs an exact match on width, height, integer refresh and depth, unlike the one-hertz
        /// tolerance in forceTiming. Scan is checked case-insensitively: "interlaced" matches
        /// interlaced modes and any other string matches progressive ones. A null timing list gives
        /// false.
        /// </summary>
        internal Boolean containsTiming(int hres, int vres, int freq, int bpp = 32, string scan = "PROGRESSIVE")
        {
            try
            {
                foreach (WindowsMode.DeviceMode dm in supportedTimings)
                {
                    if (dm.dmPelsWidth == hres)
                        if (dm.dmPelsHeight == vres)
                            if (dm.dmDisplayFrequency == freq)
                                if (dm.dmBitsPerPel == bpp)
                                    if ((scan.ToUpper() == "INTERLACED") == dm.isInterlaced())
                                        return true;
                }
            }
            catch
            {

            }

            return false;
        }

        /// <summary>
        /// Parses every field as an integer; a value such as "59.94" fails to parse and gives
        /// false.
        /// </summary>
        internal Boolean containsTiming(string hres, string vres, string refr, string bpp, string scan)
        {
            try
            {
                return containsTiming(int.Parse(hres), int.Parse(vres), int.Parse(refr), int.Parse(bpp), scan);
            }
            catch
            {
            }

            return false;
        }
    }
}
