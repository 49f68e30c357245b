namespace GALTETIX {
  partial class frm_instructionDetails {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.label_forceMode = new System.Windows.Forms.Label();
      this.label_displayName = new System.Windows.Forms.Label();
      this.label_resolution = new System.Windows.Forms.Label();
      this.label_patternMode = new System.Windows.Forms.Label();
      this.label_resourceFile = new System.Windows.Forms.Label();
      this.label_generatedarrows = new System.Windows.Forms.Label();
      this.timer_hide = new System.Windows.Forms.Timer(this.components);
      this.SuspendLayout();
      // 
      // label_forceMode
      // 
      this.label_forceMode.Location = new System.Drawing.Point(12, 9);
      this.label_forceMode.Name = "label_forceMode";
      this.label_forceMode.Size = new System.Drawing.Size(376, 20);
      this.label_forceMode.TabIndex = 0;
      // 
      // label_displayName
      // 
      this.label_displayName.Location = new System.Drawing.Point(12, 33);
      this.label_displayName.Name = "label_displayName";
      this.label_displayName.Size = new System.Drawing.Size(376, 20);
      this.label_displayName.TabIndex = 1;
      // 
      // label_resolution
      // 
      this.label_resolution.Location = new System.Drawing.Point(12, 57);
      this.label_resolution.Name = "label_resolution";
      this.label_resolution.Size = new System.Drawing.Size(376, 20);
      this.label_resolution.TabIndex = 2;
      // 
      // label_patternMode
      // 
      this.label_patternMode.Location = new System.Drawing.Point(12, 81);
      this.label_patternMode.Name = "label_patternMode";
      this.label_patternMode.Size = new System.Drawing.Size(376, 20);
      this.label_patternMode.TabIndex = 3;
      // 
      // label_resourceFile
      // 
      this.label_resourceFile.Location = new System.Drawing.Point(12, 105);
      this.label_resourceFile.Name = "label_resourceFile";
      this.label_resourceFile.Size = new System.Drawing.Size(376, 20);
      this.label_resourceFile.TabIndex = 4;
      // 
      // label_generatedarrows
      // 
      this.label_generatedarrows.Location = new System.Drawing.Point(12, 129);
      this.label_generatedarrows.Name = "label_generatedarrows";
      this.label_generatedarrows.Size = new System.Drawing.Size(376, 20);
      this.label_generatedarrows.TabIndex = 5;
      this.label_generatedarrows.Text = "Use the left and right arrow keys to step through the generated patterns.";
      // 
      // timer_hide
      // 
      this.timer_hide.Tick += new System.EventHandler(this.timer_hide_Tick);
      // 
      // frm_instructionDetails
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.White;
      this.ClientSize = new System.Drawing.Size(400, 158);
      this.Controls.Add(this.label_forceMode);
      this.Controls.Add(this.label_displayName);
      this.Controls.Add(this.label_resolution);
      this.Controls.Add(this.label_patternMode);
      this.Controls.Add(this.label_resourceFile);
      this.Controls.Add(this.label_generatedarrows);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.KeyPreview = true;
      this.Name = "frm_instructionDetails";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "DRADARIO Details";
      this.TopMost = true;
      this.Shown += new System.EventHandler(this.frm_instructionDetails_Shown);
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Label label_forceMode;
    private System.Windows.Forms.Label label_displayName;
    private System.Windows.Forms.Label label_resolution;
    private System.Windows.Forms.Label label_patternMode;
    private System.Windows.Forms.Label label_resourceFile;
    public System.Windows.Forms.Label label_generatedarrows;
    private System.Windows.Forms.Timer timer_hide;
  }
}
