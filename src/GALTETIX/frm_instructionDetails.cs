using System;
using System.Windows.Forms;

namespace GALTETIX {
  /// <summary>
  /// The details pane shown over a pattern window: force mode, display, resolution, pattern mode
  /// and pattern file. It hides itself delayMs after it is shown, unless disableTimer was called.
  /// </summary>
  public partial class frm_instructionDetails : Form {
    public frm_instructionDetails(string forceMode, string displayName, string resolution, string patternMode, string resourceFile, int delayMs) {
      InitializeComponent();
      this.label_forceMode.Text = forceMode;
      this.label_displayName.Text = displayName;
      this.label_resolution.Text = resolution;
      this.label_patternMode.Text = patternMode;
      this.label_resourceFile.Text = resourceFile;
      this.timer_hide.Interval = Math.Max(1, delayMs);
    }

    public void disableTimer() {
      this.timer_hide.Enabled = false;
      this.timerDisabled = true;
    }

    private bool timerDisabled = false;

    private void frm_instructionDetails_Shown(object sender, EventArgs e) {
      if (!this.timerDisabled) this.timer_hide.Start();
    }

    private void timer_hide_Tick(object sender, EventArgs e) {
      this.timer_hide.Stop();
      this.Hide();
    }
  }
}
