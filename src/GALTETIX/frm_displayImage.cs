/*
 * Shows a test pattern in a borderless, topmost window that fills one monitor, in one of four
 * modes: a drawn pattern, a bitmap from disk, a looping muted video, or a numbered bitmap
 * sequence. updatePatternMode stores the drawing routine for the chosen mode in rm, and reShow or
 * redrawSelf then move and size the window to the monitor's current area, show it and call rm. The
 * public entry points move themselves onto the window's thread with Invoke. In sequence mode a
 * System.Timers timer only raises the updateSequence flag, and the worker loop reads that flag,
 * advances the frame index and swaps the shown bitmap through Invoke. The iterate methods step
 * resourceFile to the next or previous pattern and write it into the display info, set
 * updatePatternAnyway and leave drawing to the next re-show.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using static GALTETIX.ENUMS.PATTERNMODES;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.ComponentModel;
using GENERATED = GALTETIX.GRAPHICS.GENERATED;
using GALTETIX.STRUCTS;

namespace GALTETIX
{
    /// <summary>
    /// Each instance is tied to one monitor through the DISPLAYINFO passed to the constructor,
    /// whose Windows screen name is matched against the enumerated monitors whenever the window is
    /// placed or sized.
    /// </summary>
    public class frm_displayImage : Form
    {
        /// <summary>
        /// Docked to fill the form, it carries bitmaps, generated images and sequence frames.
        /// </summary>
        public System.Windows.Forms.PictureBox pb_image;
        /// <summary>
        /// Hidden at start and shown only by the video routine, with its own UI turned off.
        /// </summary>
        private AxWMPLib.AxWindowsMediaPlayer wmp_videoPlayer;
        public System.ComponentModel.BackgroundWorker backgroundWorker_sequenceWorker;
        private System.Windows.Forms.Screen theScreen;
        private STRUCTS.DISPLAYINFO theDisplayInfo;
        public float refreshRate;
        /// <summary>
        /// The bitmap the generated mode draws into; it is sized to the form and then handed to
        /// pb_image as both Image and BackgroundImage.
        /// </summary>
        private Image generatedImage;
        /// <summary>
        /// The drawing routine for the current pattern mode, set only by updatePatternMode. Until
        /// that call it is null, so reShow and redrawSelf need a mode to be chosen first.
        /// </summary>
        private reShowMode rm;
        private DirectoryInfo sequenceDirectory;
        private ForceSelfTiming forceSelfTiming;
        private System.ComponentModel.IContainer components = null;

        public DRADARIOTiming wantedTiming = new DRADARIOTiming();
        /// <summary>
        /// Filled by setFormSize with the matched monitor's width, height and refresh rate, with
        /// the colour depth fixed at 32.
        /// </summary>
        public DRADARIOTiming currentTiming = new DRADARIOTiming();
        public bool updateNeeded = false;
        /// <summary>
        /// Path of the current pattern. In generated mode the last segment without its extension
        /// names the pattern, so GENERATED\DETAILS draws DETAILS. In sequence mode it is the folder
        /// that holds 0.bmp, 1.bmp and so on.
        /// </summary>
        public String resourceFile = @"GENERATED\DETAILS";
        /// <summary>
        /// The Elapsed handler of this timer runs on a thread-pool thread, so it touches no
        /// controls and only raises updateSequence.
        /// </summary>
        private System.Timers.Timer timer_sequenceTimer = new System.Timers.Timer();
        private Boolean videoShown = false;
        /// <summary>
        /// The sequence timer interval is 1000 divided by the integer part of this value. For 4
        /// that gives 250 ms, and 2.5 gives 500 ms. A value below 1 becomes 0 and makes the
        /// division throw.
        /// </summary>
        public float framesPerSecond = 0;
        /// <summary>
        /// Index of the last loaded frame. It is -1 when the folder has no 0.bmp.
        /// </summary>
        private int maxSequenceIndex = 0;
        private List<FileInfo> sequenceFiles = new List<FileInfo>();
        public PATTERNMODE patternMode = PATTERNMODE.GENERATED;
        public Boolean windowsForce = false;
        private int sequenceCurrentIndex = 0;
        /// <summary>
        /// Frames in index order. They are disposed only by loadImages, which first takes the
        /// current frame off pb_image.
        /// </summary>
        private List<Bitmap> sequenceBitmaps = new List<Bitmap>();
        /// <summary>
        /// Raised by the timer thread and cleared by the worker loop before it shows the next
        /// frame.
        /// </summary>
        private bool updateSequence = false;



        AutoResetEvent resetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Only stores the display info and creates the handle; no mode is chosen and nothing is
        /// drawn here.
        /// </summary>
        public frm_displayImage(STRUCTS.DISPLAYINFO di)
        {
            try
            {
                InitializeComponent();
                theDisplayInfo = di;
                // The handle belongs to the creating (UI) thread, so that InvokeRequired is true on
                // the command threads and their calls run where the window is painted.
                this.CreateHandle();
            }
            catch (Exception e) { DEBUG.ELog.SaveException(e, "Error creating the pattern window"); }
            // Key presses on this window are handled by the shared control form's handler.
            this.KeyPress += new KeyPressEventHandler(ControlForm.theControlForm.ControlForm_KeyPress);

            
            this.AllowTransparency = false;
            // blankCursor is a field initializer, so it already exists when the constructor body
            // runs.
            this.Cursor = blankCursor;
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
        /// The player is added before the picture box, so it lies above it in z-order, and it must
        /// stay hidden whenever a picture is meant to show.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frm_displayImage));
            this.pb_image = new System.Windows.Forms.PictureBox();
            this.backgroundWorker_sequenceWorker = new System.ComponentModel.BackgroundWorker();
            this.wmp_videoPlayer = new AxWMPLib.AxWindowsMediaPlayer();
            ((System.ComponentModel.ISupportInitialize)(this.pb_image)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.wmp_videoPlayer)).BeginInit();
            this.SuspendLayout();
            // 
            // pb_image
            // 
            this.pb_image.BackColor = System.Drawing.Color.Transparent;
            this.pb_image.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pb_image.Location = new System.Drawing.Point(0, 0);
            this.pb_image.Name = "pb_image";
            this.pb_image.Size = new System.Drawing.Size(383, 328);
            this.pb_image.TabIndex = 0;
            this.pb_image.TabStop = false;
            this.pb_image.MouseHover += new System.EventHandler(this.frm_displayImage_MouseHover);
            this.pb_image.MouseMove += new System.Windows.Forms.MouseEventHandler(this.frm_displayImage_MouseMove);
            // 
            // backgroundWorker_sequenceWorker
            // 
            this.backgroundWorker_sequenceWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker_sequenceWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_sequenceWorker_DoWork);
            // 
            // wmp_videoPlayer
            // 
            this.wmp_videoPlayer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wmp_videoPlayer.Enabled = true;
            this.wmp_videoPlayer.Location = new System.Drawing.Point(0, 0);
            this.wmp_videoPlayer.Name = "wmp_videoPlayer";
            this.wmp_videoPlayer.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("wmp_videoPlayer.OcxState")));
            this.wmp_videoPlayer.Size = new System.Drawing.Size(383, 328);
            this.wmp_videoPlayer.TabIndex = 1;
            this.wmp_videoPlayer.TabStop = false;
            this.wmp_videoPlayer.Visible = false;
            this.wmp_videoPlayer.PlayStateChange += new AxWMPLib._WMPOCXEvents_PlayStateChangeEventHandler(this.wmp_videoPlayer_PlayStateChange);
            // 
            // frm_displayImage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(383, 328);
            this.ControlBox = false;
            this.Controls.Add(this.wmp_videoPlayer);
            this.Controls.Add(this.pb_image);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "frm_displayImage";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "DRADARIO Pattern";
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.Transparent;
            this.VisibleChanged += new System.EventHandler(this.frm_displayImage_VisibleChanged);
            this.MouseHover += new System.EventHandler(this.frm_displayImage_MouseHover);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.frm_displayImage_MouseMove);
            ((System.ComponentModel.ISupportInitialize)(this.pb_image)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.wmp_videoPlayer)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Invoke blocks the calling thread until the UI thread has placed, sized and shown the
        /// window and run rm. Unlike redrawSelf, it does not hide the picture box or close a
        /// playing video first.
        /// </summary>
        public void reShow()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(reShow));
                return;
            }
            this.resetPosition();
            this.resetSize();
            this.Show();
            this.rm(this);
        }

        /// <summary>
        /// Every command key goes to the control form, and its return value tells WinForms whether
        /// the key was handled.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return ControlForm.theControlForm.key_processCommandKey(ref msg, keyData);
        }

        /// <summary>
        /// Both branches apply the same values. From another thread, Invoke runs them on the UI
        /// thread and waits for them to finish.
        /// </summary>
        public void setFormSize(int hRes, int vRes, float fr)
        {

            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                {
                    this.Size = new Size(hRes, vRes);
                    this.refreshRate = fr;
                    this.currentTiming.hres = hRes;
                    this.currentTiming.vres = vRes;
                    this.currentTiming.refr = fr;
                    // The depth is written as 32 whatever mode the monitor is in.
                    this.currentTiming.colorDepth = 32;
                }
                 ));
                return;
            }
            this.Size = new Size(hRes, vRes);
            this.refreshRate = fr;
            this.currentTiming.hres = hRes;
            this.currentTiming.vres = vRes;
            this.currentTiming.refr = fr;
            this.currentTiming.colorDepth = 32;
        }
        /// <summary>
        /// If no monitor name matches, the location is left as it was.
        /// </summary>
        public void resetPosition()
        {
            if(this.InvokeRequired)
            {
                this.Invoke(new Action(resetPosition));
                return;
            }

            RealScreen.DisplayInfoCollection monitors = RealScreen.AllScreens;
            foreach (RealScreen.DisplayEnumeration mon in monitors)
            {
                // Looks up the monitor by the display's Windows name to get its current area, so a
                // mode change is followed.
                if (mon.DeviceName.Substring(4) == this.theDisplayInfo.wind_screenName.Substring(3)) // trim off preceding "\\.\"
                {
                    
                    this.Location = mon.MonitorArea.Location;
                    // TopMost is set again after each move so the window stays above others on its
                    // monitor.
                    this.TopMost = true;
                }
            }
        }
        public void setScreen(System.Windows.Forms.Screen screen)
        {
            theScreen = screen;
        }
        /// <summary>
        /// In tile mode the file becomes the BackgroundImage, which a PictureBox tiles by default,
        /// so a small bitmap repeats across the form. Otherwise the file is the foreground Image,
        /// drawn over the backhash resource. The old images are disposed before the new file is
        /// loaded.
        /// </summary>
        private void setImage(FileInfo fi, Boolean retried = false)
        {
            // Image.FromFile needs the platform's separator, e.g. BITMAPS\x.bmp as BITMAPS/x.bmp.
            fi = new FileInfo(fi.ToString().Replace('\\', Path.DirectorySeparatorChar));
            this.Invalidate();
            this.pb_image.Invalidate();
            try
            {
                // After a generated pattern, generatedImage, Image and BackgroundImage can all be
                // one bitmap. Image.Dispose may be called on it repeatedly.
                if (this.generatedImage != null) this.generatedImage.Dispose();
                // The box is sized to the whole form before the new image is assigned.
                this.pb_image.ClientSize = this.Size;
                this.pb_image.Size = this.Size;
                if (this.pb_image.BackgroundImage != null) this.pb_image.BackgroundImage.Dispose();
                if (this.pb_image.Image != null) this.pb_image.Image.Dispose();
                if (this.image_tile_enabled)
                {
                    
                    this.pb_image.BackgroundImage = Image.FromFile(fi.FullName);
                    this.pb_image.Image = null;
                }
                else
                {
                    this.pb_image.Image = Image.FromFile(fi.FullName);
                    this.pb_image.BackgroundImage = Properties.Resources.backhash;
                }
                this.pb_image.Location = this.Location;
                this.pb_image.Show();
            }
            catch (OutOfMemoryException) when (!retried)
            {
                GC.Collect();
                // Retries once after a forced collection, because Image.FromFile can also throw
                // OutOfMemoryException for a file it cannot decode; on the retry that is handled
                // below like any other error.
                setImage(fi, true);
            }
            catch (Exception e)
            {
                // The old images are already disposed, so the box must not paint them.
                this.pb_image.Image = null;
                this.pb_image.BackgroundImage = null;
                // The error is only logged and not rethrown, so the caller carries on with an
                // empty box over the black form.
                DEBUG.ELog.SaveException(e, "Error loading bitmap " + fi.FullName);
            }
        }
        /// <summary>
        /// It does not marshal itself; setFormSize does. With no matching monitor the size stays
        /// unchanged, and if several matched, the last one would win.
        /// </summary>
        public void resetSize()
        {
            RealScreen.DisplayInfoCollection monitors = RealScreen.AllScreens;
            foreach (RealScreen.DisplayEnumeration mon in monitors)
            {
                if (mon.DeviceName.Substring(4) == this.theDisplayInfo.wind_screenName.Substring(3)) // trim off preceding "\\.\"
                {
                    setFormSize(mon.MonitorArea.Width, mon.MonitorArea.Height, mon.refreshRate);
                }
            }

        }
        /// <summary>
        /// Draws the SAFEMODE pattern whatever resourceFile names and passes tooSmall on to it. rm
        /// is left unchanged, so the next re-show returns to the chosen mode.
        /// </summary>
        public void drawBadMode(Boolean tooSmall = false)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<Boolean>(drawBadMode), tooSmall);
                return;

            }
            this.cleanImage();
            this.resetPosition();
            this.resetSize();
            this.Show();
            // Collection runs after the old images are released and before a new bitmap the size
            // of the monitor is allocated.
            GC.Collect();
            rm_drawGeneratedMode(this, true, tooSmall);

        }
        /// <summary>
        /// Like reShow, but it first hides the picture box and closes any video, so the new content
        /// starts from a clear window.
        /// </summary>
        public void redrawSelf()
        {
            if(this.InvokeRequired)
            {
                this.Invoke(new Action(redrawSelf));
                return;
            }
            this.cleanImage();
            this.resetPosition();
            this.resetSize();
            this.Show();
            GC.Collect();
            this.rm(this);
        }
        /// <summary>
        /// The player is closed only after video mode has run at least once, as marked by
        /// videoShown.
        /// </summary>
        private void cleanImage()
        {
            this.pb_image.Hide();
            if (videoShown)
            {
                this.wmp_videoPlayer.Hide();
                this.wmp_videoPlayer.close();
            }
        }

        /// <summary>
        /// Only chooses the routine and draws nothing. A value outside the four cases leaves rm
        /// unchanged. Each switch to sequence mode resets the rate to 4 frames a second.
        /// </summary>
        public void updatePatternMode(PATTERNMODE pm)
        {
            this.patternMode = pm;
            switch (this.patternMode)
            {
                case PATTERNMODE.GENERATED:
                    {
                        this.rm = this.rm_drawGeneratedMode;
                        break;
                    }
                case PATTERNMODE.BITMAP:
                    {
                        this.rm = this.rm_drawBitmapMode;
                        break;
                    }
                case PATTERNMODE.VIDEO:
                    {
                        this.rm = this.rm_playVideoMode;
                        break;
                    }
                case PATTERNMODE.SEQUENCE:
                    {
                        this.framesPerSecond = 4;
                        this.rm = this.rm_playSequenceMode;
                        break;
                    }
            }

        }
        /// <summary>
        /// If loadImages fails, the timer is neither set nor started, so any earlier timer state
        /// remains. Frames change only while the worker loop is running.
        /// </summary>
        private void rm_playSequenceMode(frm_displayImage theForm)
        {
            Boolean imagesLoaded = loadImages(this.resourceFile);

            if (imagesLoaded)
            {
                timer_sequenceTimer.AutoReset = true;
                // The handler is taken off before it is added, so each re-show in sequence mode
                // keeps one Tick handler on the timer.
                timer_sequenceTimer.Elapsed -= timer_sequenceTimer_Tick;
                timer_sequenceTimer.Elapsed += timer_sequenceTimer_Tick;
                
                // With the default 4 frames a second this gives 1000 / 4 = 250 ms between ticks.
                int initInterval = 1000 / (int)this.framesPerSecond;
                timer_sequenceTimer.Interval = initInterval;
                timer_sequenceTimer.Enabled = true;
                timer_sequenceTimer.Start();
            }



        }
        /// <summary>
        /// Loads frames named 0.bmp, 1.bmp, 2.bmp and so on, and stops at the first gap. With
        /// 0.bmp, 1.bmp and 3.bmp it loads two frames and leaves maxSequenceIndex at 1. Without
        /// 0.bmp nothing loads, but it still returns true.
        /// </summary>
        private bool loadImages(string resourceFile)
        {
            try
            {
                maxSequenceIndex = 0;
                DirectoryInfo d = new DirectoryInfo(resourceFile + @"\");

                this.sequenceDirectory = d;
                // GetFiles runs before the old frames are disposed, so a missing folder returns
                // false and leaves the current frames in place.
                List<FileInfo> files = (d.GetFiles(@"*.bmp")).ToList();
                // The box may show one of the old frames, so it lets go of it before they are
                // disposed.
                this.pb_image.Image = null;
                foreach (Bitmap b in sequenceBitmaps) b.Dispose();
                sequenceBitmaps.Clear();
                try
                {
                    sequenceFiles = new List<FileInfo>();
                    while (true)
                    {
                        Boolean found = false;
                        foreach (FileInfo fi in files)
                        {
                            // The name test is exact and case-sensitive, so a file such as 0.BMP
                            // passes the filter but is never taken as a frame.
                            if (fi.Name == (maxSequenceIndex + ".bmp"))
                            {
                                sequenceBitmaps.Add(new Bitmap(fi.FullName));
                                // The loop breaks right after Remove, so the list is not
                                // enumerated again after it has changed.
                                files.Remove(fi);
                                maxSequenceIndex += 1;
                                found = true;
                                break;
                            }
                        }
                        // Stops when every file is used or when no file carries the next index.
                        if (files.Count == 0 || !found)
                        {
                            break;
                        }
                    }
                }
                catch { return false; }


                // Turns the count into the last index, so three frames become 3 and then 2.
                maxSequenceIndex -= 1;
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// Runs on the thread that calls rm, so the two 100 ms sleeps block that thread. The player
        /// covers the form, loops muted with no controls, and plays resourceFile as its URL.
        /// </summary>
        private void rm_playVideoMode(frm_displayImage theForm)
        {
            System.Threading.Thread.Sleep(100);
            this.wmp_videoPlayer.Location = new Point(0, 0);
            this.wmp_videoPlayer.Size = theForm.Size;
            this.wmp_videoPlayer.Show();
            this.wmp_videoPlayer.uiMode = "none";
            this.wmp_videoPlayer.settings.setMode("Loop", true);
            this.wmp_videoPlayer.settings.playCount = 100000000;
            this.wmp_videoPlayer.settings.mute = true;
            this.wmp_videoPlayer.settings.volume = 0;
            this.wmp_videoPlayer.settings.autoStart = true;
            this.wmp_videoPlayer.URL = theForm.resourceFile;
            this.wmp_videoPlayer.Ctlcontrols.play();
            System.Threading.Thread.Sleep(100);
            // Setting videoShown lets cleanImage close the player on a later redraw.
            videoShown = true;
        }
        private void rm_drawBitmapMode(frm_displayImage theForm)
        {
            // resourceFile is used as the bitmap path as it stands.
            theForm.setImage(new FileInfo(theForm.resourceFile));
        }

        /// <summary>
        /// Shows the given file without changing resourceFile or the mode. It does not marshal, so
        /// the caller must already be on the window's thread.
        /// </summary>
        public void defaultBitmap(string resourceFile)
        {
            this.setImage(new FileInfo(resourceFile));
        }


        /// <summary>
        /// Finds the enum member whose name equals mode and updates the enum field and its integer
        /// copy. A name with no matching member leaves both fields as they were.
        /// </summary>
        private void setCurrentGenMode(string mode)
        {
            try
            {
                foreach (GENERATED.GeneratedModes gm in Enum.GetValues(typeof(GENERATED.GeneratedModes)))
                {
                    if(gm.ToString() == mode)
                    {
                        this.currentGenModeEnum = gm;
                        this.currentGenMode = (int)gm;
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Moves to the neighbouring integer value of the enum, and verifyGenMode wraps values
        /// outside the range. Stepping forwards from the highest value gives a value above the
        /// maximum, which becomes DETAILS.
        /// </summary>
        public void iterateGenMode(Boolean forwards)
        {
            this.updatePatternAnyway = true;
            if (forwards)
            {
                this.currentGenMode = (int)(++this.currentGenModeEnum);
            }
            else
            {
                this.currentGenMode = (int)(--this.currentGenModeEnum);
            }
            verifyGenMode();
            // The stored path, such as GENERATED\GRAYSCALE, is split back to GRAYSCALE when the
            // generated mode draws.
            this.resourceFile = @"GENERATED\" + this.currentGenModeEnum.ToString();
            this.theDisplayInfo.patternStructure_current.FILENAME = this.resourceFile;

        }

        /// <summary>
        /// Lists the BITMAPS folder under the current directory, drops the first Thumbs.db, and
        /// moves to the neighbouring file with wrap-around. With a, b and c and BITMAPS\c current,
        /// forwards gives a and backwards gives b.
        /// </summary>
        public void iterateBitMode(Boolean forwards)
        {
            this.updatePatternAnyway = true;
            String oldFilename = this.resourceFile;
            DirectoryInfo di = new DirectoryInfo(@"BITMAPS\");
            List<FileInfo> fs = di.GetFiles().ToList();
            foreach (FileInfo file in fs)
            {
                if (file.Name.ToUpper() == "THUMBS.DB")
                {
                    // Removing inside the foreach is followed at once by break, so the changed
                    // list is not enumerated again.
                    fs.Remove(file);
                    break;
                }
            }

            // With an empty folder the loop below never runs, and resourceFile keeps its old
            // value.
            int maxIndex = fs.Count;

            for (int currentIndex = 0; currentIndex < maxIndex; currentIndex++)
            {
                // Matches case-insensitively on the folder plus name. If the current file is not
                // in the folder, resourceFile keeps its full old path and no prefix is added.
                if (@"BITMAPS\"+fs[currentIndex].Name.ToUpper() == oldFilename.ToUpper())
                {
                    if (forwards)
                    {
                        if (currentIndex == (maxIndex - 1))
                        {
                            // Only the bare file name is stored here; the folder prefix is added
                            // after the loop.
                            this.resourceFile = fs[0].Name;
                        }
                        else
                        {
                            this.resourceFile = fs[currentIndex + 1].Name;
                        }
                    }
                    else
                    {
                        if (currentIndex == 0)
                        {
                            this.resourceFile = fs[maxIndex - 1].Name;
                        }
                        else
                        {
                            this.resourceFile = fs[currentIndex - 1].Name;
                        }
                    }
                    break;
                }
            }
            // For example b.bmp becomes BITMAPS\b.bmp, the form the lookup above compares against
            // on the next step.
            if (!this.resourceFile.Contains("\\")) this.resourceFile = "BITMAPS\\" + this.resourceFile;

            this.theDisplayInfo.patternStructure_current.FILENAME = this.resourceFile;
        }
        /// <summary>
        /// The match is case-sensitive and catches any name containing thumb.bmp, such as
        /// clipthumb.bmp.
        /// </summary>
        private static Predicate<FileInfo> isVideoThumbnail()
        {
            return new Predicate<FileInfo>((FileInfo fi) =>
            {
                return fi.Name.Contains("thumb.bmp");
            });
        }
        /// <summary>
        /// Works like iterateBitMode on the VIDEOS folder, but first drops thumbnails, the first
        /// Thumbs.db and a file named exactly _.
        /// </summary>
        public void iterateVidMode(Boolean forwards)
        {
            this.updatePatternAnyway = true;
            String oldFilename = this.resourceFile;
            DirectoryInfo di = new DirectoryInfo(@"VIDEOS\");
            List<FileInfo> fs = di.GetFiles().ToList();
            fs.RemoveAll(frm_displayImage.isVideoThumbnail());
            foreach (FileInfo file in fs)
            {
                if (file.Name.ToUpper() == "THUMBS.DB")
                {
                    fs.Remove(file);
                    break;
                }
            }
            foreach (FileInfo file in fs)
            {
                if (file.Name.ToUpper() == "_")
                {
                    fs.Remove(file);
                    break;
                }
            }
            int maxIndex = fs.Count;

            for (int currentIndex = 0; currentIndex < maxIndex; currentIndex++)
            {
                if (@"VIDEOS\" + fs[currentIndex].Name.ToUpper() == oldFilename.ToUpper())
                {
                    if (forwards)
                    {
                        if (currentIndex == (maxIndex - 1))
                        {
                            this.resourceFile = fs[0].Name;
                        }
                        else
                        {
                            this.resourceFile = fs[currentIndex + 1].Name;
                        }
                    }
                    else
                    {
                        if (currentIndex == 0)
                        {
                            this.resourceFile = fs[maxIndex - 1].Name;
                        }
                        else
                        {
                            this.resourceFile = fs[currentIndex - 1].Name;
                        }
                    }
                    break;
                }
            }
            if (!this.resourceFile.Contains("\\")) this.resourceFile = @"VIDEOS\" + this.resourceFile;
           
            this.theDisplayInfo.patternStructure_current.FILENAME = this.resourceFile;
        }

        /// <summary>
        /// Wraps the enum value: below zero becomes the highest member, and above the highest
        /// becomes DETAILS.
        /// </summary>
        private void verifyGenMode()
        {
            var genModeValues = Enum.GetValues(typeof(GENERATED.GeneratedModes)).Cast<GENERATED.GeneratedModes>();
            GENERATED.GeneratedModes maxMode = genModeValues.Max();
            if (this.currentGenModeEnum < 0)
            {
                this.currentGenModeEnum = maxMode;
                this.currentGenMode = (int)(maxMode);
            }
            if (this.currentGenModeEnum > maxMode)
            {
                this.currentGenModeEnum = GENERATED.GeneratedModes.DETAILS;
                this.currentGenMode = 0;
            }
        }



        /// <summary>
        /// Integer copy of currentGenModeEnum, written everywhere the enum field is written.
        /// </summary>
        private int currentGenMode;
        private GENERATED.GeneratedModes currentGenModeEnum;

        /// <summary>
        /// This overload has the single parameter that the reShowMode delegate needs, so it can be
        /// stored in rm.
        /// </summary>
        private void rm_drawGeneratedMode(frm_displayImage theForm)
        {
            rm_drawGeneratedMode(theForm, false);
        }

        /// <summary>
        /// Any exception is logged, and the picture box keeps whatever it showed before.
        /// </summary>
        private void rm_drawGeneratedMode(frm_displayImage theForm, Boolean safeMode = false, Boolean tooSmall = false)
        {
            try
            {
                // Takes the last path segment up to its first dot, so GENERATED\RED_FLAT gives
                // RED_FLAT and x\y.a.bmp gives y.
                string patternName = theForm.resourceFile.Split('\\').Last().Split('.').First();
                if (safeMode) patternName = "SAFEMODE";
                this.setCurrentGenMode(patternName);
                // The bitmap takes the form's current size, which callers have just set from the
                // monitor.
                System.Drawing.Graphics g = this.resetImageGraphics(theForm);

                switch (patternName)
                {
                    case "SAFEMODE":
                        GENERATED.drawSafeMode(g, tooSmall);
                        break;
                    case "DETAILS":
                        // The adapter name comes from nvid_name, or from wind_name when nvid_name
                        // is null or empty. The resolution, refresh, depth and interlace values
                        // come from the forced timing structure.
                        GENERATED.drawDetails(g, (theForm.theDisplayInfo.nvid_name == null || theForm.theDisplayInfo.nvid_name == "") ? theForm.theDisplayInfo.wind_name : theForm.theDisplayInfo.nvid_name, theForm.theDisplayInfo.forceStructure_current.HRES.ToString(), theForm.theDisplayInfo.forceStructure_current.VRES.ToString(), theForm.theDisplayInfo.forceStructure_current.REFR.ToString(), theForm.theDisplayInfo.forceStructure_current.BPP.ToString(),theForm.theDisplayInfo.forceStructure_current.IsInterlaced);
                        break;

                    case "GRAYSCALE":
                        GENERATED.drawGradientColor(g, GENERATED.B_WHITE, GENERATED.B_BLACK);
                        break;
                    case "SPLIT_WHITE_BLACK":
                        GENERATED.drawSplitColor(g, GENERATED.B_BLACK, GENERATED.B_WHITE);
                        break;
                    case "GRAYSCALE_LEVELS_16":
                        GENERATED.drawLevelGrayscale(g,16); 
                        break;
                    case "GRAYSCALE_LEVELS_32":
                        GENERATED.drawLevelGrayscale(g,32);
                        break;
                    case "GRAYSCALE_LEVELS_256":
                        GENERATED.drawLevelGrayscale(g,256);
                        break;
                    case "SCALEBARS_RGBW_16":
                        GENERATED.drawScaleBars(g, 16);
                        break;
                    case "SCALEBARS_RGBW_32":
                        GENERATED.drawScaleBars(g, 32);
                        break;
                    case "SCALEBARS_RGBW_256":
                        GENERATED.drawScaleBars(g, 256);
                        break;
					
					case "COLORBARS":
						GENERATED.drawColorBars(g);
						break;
                    case "BLACK_FLAT":
						GENERATED.drawFlatColor(g, GENERATED.B_BLACK);
                        break;
                    case "WHITE_FLAT":
                        GENERATED.drawFlatColor(g, GENERATED.B_WHITE);
                        break;
                    case "GRAY_FLAT":
                        GENERATED.drawFlatColor(g, GENERATED.B_GRAY);
                        break;
                    case "RED_FLAT":
                        GENERATED.drawFlatColor(g, GENERATED.B_RED);
                        break;
                    case "GREEN_FLAT":
                        GENERATED.drawFlatColor(g, GENERATED.B_GREEN);
                        break;
                    case "BLUE_FLAT":
                        GENERATED.drawFlatColor(g, GENERATED.B_BLUE);
                        break;
                    case "MAGENTA_FLAT":
                        GENERATED.drawFlatColor(g, GENERATED.B_MAGENTA);
                        break;
                    case "CYAN_FLAT":
                        GENERATED.drawFlatColor(g, GENERATED.B_CYAN);
                        break;
                    case "YELLOW_FLAT":
                        GENERATED.drawFlatColor(g, GENERATED.B_YELLOW);
                        break;
                    case "RED_GRADIENT":
                        GENERATED.drawGradientColor(g, GENERATED.B_RED, GENERATED.B_BLACK);
                        break;
                    case "GREEN_GRADIENT":
                        GENERATED.drawGradientColor(g, GENERATED.B_GREEN, GENERATED.B_BLACK);
                        break;
                    case "BLUE_GRADIENT":
                        GENERATED.drawGradientColor(g, GENERATED.B_BLUE, GENERATED.B_BLACK);
                        break;
                    case "MAGENTA_GRADIENT":
                        GENERATED.drawGradientColor(g, GENERATED.B_MAGENTA, GENERATED.B_BLACK);
                        break;
                    case "CYAN_GRADIENT":
                        GENERATED.drawGradientColor(g, GENERATED.B_CYAN, GENERATED.B_BLACK);
                        break;
                    case "YELLOW_GRADIENT":
                        GENERATED.drawGradientColor(g, GENERATED.B_YELLOW, GENERATED.B_BLACK);
                        break;
                   // Any name without a case here, including unknown file names, draws the default
                   // pattern.
                   default:
                        GENERATED.drawDefaultPattern(g);
                        break;
                     
                }
                // Only the Graphics is released; the bitmap stays alive for the picture box.
                g.Dispose();


                generated_setImageToGenerated(theForm);
            }
            catch (Exception e)
            {
                DEBUG.ELog.SaveException(e, "Error drawing generated pattern");
            }
        }

        /// <summary>
        /// The previous generated bitmap is not disposed here. The picture box still holds it, and
        /// generated_setImageToGenerated disposes it when it sets the new one.
        /// </summary>
        private System.Drawing.Graphics resetImageGraphics(frm_displayImage theForm)
        {
            theForm.generatedImage = new System.Drawing.Bitmap(theForm.Width, theForm.Height);
            System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(generatedImage);
            return gr;

        }
        /// <summary>
        /// Disposes what the box showed, then sets one bitmap as both Image and BackgroundImage.
        /// </summary>
        private void generated_setImageToGenerated(frm_displayImage theForm)
        {
            if (theForm.pb_image.BackgroundImage != null) theForm.pb_image.BackgroundImage.Dispose();
            if (theForm.pb_image.Image != null) theForm.pb_image.Image.Dispose();
            theForm.pb_image.Image = theForm.generatedImage;
            theForm.pb_image.BackgroundImage = theForm.generatedImage; 
            theForm.pb_image.Show();
        }

        private void wmp_videoPlayer_PlayStateChange(object sender, AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
        {
      
        }

        /// <summary>
        /// Raises the flag only while the form is still in sequence mode, so ticks from a timer
        /// that is still running do nothing after a mode change.
        /// </summary>
        private void timer_sequenceTimer_Tick(object sender, EventArgs e)
        {
            if (patternMode == PATTERNMODE.SEQUENCE)
            {
                try
                {
                    updateSequence = true;
                    timer_sequenceTimer.AutoReset = true;
                }
                catch { }
            }
        }

        /// <summary>
        /// Polls about once a millisecond until cancellation is requested. On each flag it advances
        /// the index and shows that frame on the UI thread, and Invoke waits until the frame is
        /// painted. Because the index is incremented first, the first tick after loading shows
        /// frame 1.
        /// </summary>
        private void backgroundWorker_sequenceWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (true)
            {
                if (this.backgroundWorker_sequenceWorker.CancellationPending) return;
                if (this.updateSequence)
                {

                    
                    try
                    {
                        updateSequence = false;
                        sequenceCurrentIndex += 1;
                        // With maxSequenceIndex 2 the indices run 1, 2, 0, 1, and so on.
                        if (!(sequenceCurrentIndex <= maxSequenceIndex)) sequenceCurrentIndex = 0;
                        MethodInvoker mi = delegate(){
                            // The stored bitmap itself is assigned, so the picture box shows the
                            // frame object held in sequenceBitmaps.
                            this.pb_image.Image = sequenceBitmaps[sequenceCurrentIndex];
                            this.pb_image.Visible = true;
                            this.pb_image.Refresh();
                        };
                        Invoke(mi);
                        
                        timer_sequenceTimer.AutoReset = true;
                    }
                    catch { }
                }
                else
                {
                    System.Threading.Thread.Sleep(1);
                    System.Threading.Thread.Yield();
                }
            }





        }
        private delegate void ForceSelfTiming();
        /// <summary>
        /// The signature of the per-mode drawing routines held in rm.
        /// </summary>
        private delegate void reShowMode(frm_displayImage theForm);

        /// <summary>
        /// Hides both content controls and the window on the UI thread. The video is not closed
        /// here.
        /// </summary>
        internal void hideSelf()
        {

            if (this.InvokeRequired) this.Invoke(new Action(() => {

                this.wmp_videoPlayer.Hide();
                this.wmp_videoPlayer.Visible = false;
                this.pb_image.Hide();
                this.pb_image.Visible= false;
                this.Hide();

            }));
            else
            {
                this.wmp_videoPlayer.Hide();
                this.wmp_videoPlayer.Visible = false;
                this.pb_image.Hide();
                this.pb_image.Visible = false;
                this.Hide();
            }
        }
        private void force_doNothing()
        {
        }

        /// <summary>
        /// Cursor.Hide and Cursor.Show change a shared display count, so they are paired as the
        /// window is shown and hidden.
        /// </summary>
        private void frm_displayImage_VisibleChanged(object sender, EventArgs e)
        {
            if(this.Visible) Cursor.Hide();
            else Cursor.Show();
        }

        /// <summary>
        /// Together with the hover handler, the pointer appears while the mouse moves and
        /// disappears once it rests.
        /// </summary>
        private void frm_displayImage_MouseMove(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Loaded from BLANK.cur in the current directory. The field initializer runs outside the
        /// constructor's try, so a missing file makes construction throw.
        /// </summary>
        private Cursor blankCursor = new Cursor("BLANK.cur");
        private void frm_displayImage_MouseHover(object sender, EventArgs e)
        {
            this.Cursor = blankCursor;
        }
        /// <summary>
        /// While true, setImage tiles bitmaps instead of drawing them once over the hash
        /// background.
        /// </summary>
        public bool image_tile_enabled = true;
        internal bool updatePatternAnyway = false;

        /// <summary>
        /// A plain holder for a resolution, refresh rate and colour depth, with no checks on the
        /// values.
        /// </summary>
        public class DRADARIOTiming
        {
            public int hres;
            public int vres;
            public float refr;
            public int colorDepth;
        }
    }
}
