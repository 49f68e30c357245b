namespace GALTETIX_GUI
{
  partial class frm_VPGGUI
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.listBox_displays = new System.Windows.Forms.ListBox();
      this.label_displays = new System.Windows.Forms.Label();
      this.checkBox_enabled = new System.Windows.Forms.CheckBox();
      this.label_timingTitle = new System.Windows.Forms.Label();
      this.label_timing = new System.Windows.Forms.Label();
      this.button_timing = new System.Windows.Forms.Button();
      this.label_pattern = new System.Windows.Forms.Label();
      this.comboBox_pattern = new System.Windows.Forms.ComboBox();
      this.checkBox_tiled = new System.Windows.Forms.CheckBox();
      this.button_apply = new System.Windows.Forms.Button();
      this.button_importBitmap = new System.Windows.Forms.Button();
      this.button_importVideo = new System.Windows.Forms.Button();
      this.button_reinitialize = new System.Windows.Forms.Button();
      this.label_status = new System.Windows.Forms.Label();
      this.openFileDialog_import = new System.Windows.Forms.OpenFileDialog();
      this.SuspendLayout();
      // 
      // listBox_displays
      // 
      this.listBox_displays.FormattingEnabled = true;
      this.listBox_displays.Location = new System.Drawing.Point(12, 25);
      this.listBox_displays.Name = "listBox_displays";
      this.listBox_displays.Size = new System.Drawing.Size(250, 186);
      this.listBox_displays.TabIndex = 0;
      this.listBox_displays.SelectedIndexChanged += new System.EventHandler(this.listBox_displays_SelectedIndexChanged);
      // 
      // label_displays
      // 
      this.label_displays.Location = new System.Drawing.Point(12, 9);
      this.label_displays.Name = "label_displays";
      this.label_displays.Size = new System.Drawing.Size(150, 13);
      this.label_displays.TabIndex = 1;
      this.label_displays.Text = "Displays";
      // 
      // checkBox_enabled
      // 
      this.checkBox_enabled.AutoSize = true;
      this.checkBox_enabled.Location = new System.Drawing.Point(275, 25);
      this.checkBox_enabled.Name = "checkBox_enabled";
      this.checkBox_enabled.Size = new System.Drawing.Size(150, 17);
      this.checkBox_enabled.TabIndex = 2;
      this.checkBox_enabled.Text = "Enabled";
      this.checkBox_enabled.UseVisualStyleBackColor = true;
      this.checkBox_enabled.CheckedChanged += new System.EventHandler(this.checkBox_enabled_CheckedChanged);
      // 
      // label_timingTitle
      // 
      this.label_timingTitle.Location = new System.Drawing.Point(275, 52);
      this.label_timingTitle.Name = "label_timingTitle";
      this.label_timingTitle.Size = new System.Drawing.Size(60, 13);
      this.label_timingTitle.TabIndex = 3;
      this.label_timingTitle.Text = "Timing:";
      // 
      // label_timing
      // 
      this.label_timing.Location = new System.Drawing.Point(335, 52);
      this.label_timing.Name = "label_timing";
      this.label_timing.Size = new System.Drawing.Size(180, 13);
      this.label_timing.TabIndex = 4;
      this.label_timing.Text = "";
      // 
      // button_timing
      // 
      this.button_timing.Location = new System.Drawing.Point(520, 47);
      this.button_timing.Name = "button_timing";
      this.button_timing.Size = new System.Drawing.Size(75, 23);
      this.button_timing.TabIndex = 5;
      this.button_timing.Text = "Timing...";
      this.button_timing.UseVisualStyleBackColor = true;
      this.button_timing.Click += new System.EventHandler(this.button_timing_Click);
      // 
      // label_pattern
      // 
      this.label_pattern.Location = new System.Drawing.Point(275, 82);
      this.label_pattern.Name = "label_pattern";
      this.label_pattern.Size = new System.Drawing.Size(60, 13);
      this.label_pattern.TabIndex = 6;
      this.label_pattern.Text = "Pattern:";
      // 
      // comboBox_pattern
      // 
      this.comboBox_pattern.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_pattern.FormattingEnabled = true;
      this.comboBox_pattern.Location = new System.Drawing.Point(335, 79);
      this.comboBox_pattern.Name = "comboBox_pattern";
      this.comboBox_pattern.Size = new System.Drawing.Size(260, 21);
      this.comboBox_pattern.TabIndex = 7;
      this.comboBox_pattern.SelectedIndexChanged += new System.EventHandler(this.comboBox_pattern_SelectedIndexChanged);
      // 
      // checkBox_tiled
      // 
      this.checkBox_tiled.AutoSize = true;
      this.checkBox_tiled.Location = new System.Drawing.Point(335, 106);
      this.checkBox_tiled.Name = "checkBox_tiled";
      this.checkBox_tiled.Size = new System.Drawing.Size(150, 17);
      this.checkBox_tiled.TabIndex = 8;
      this.checkBox_tiled.Text = "Tile bitmap";
      this.checkBox_tiled.UseVisualStyleBackColor = true;
      this.checkBox_tiled.CheckedChanged += new System.EventHandler(this.checkBox_tiled_CheckedChanged);
      // 
      // button_apply
      // 
      this.button_apply.Location = new System.Drawing.Point(520, 188);
      this.button_apply.Name = "button_apply";
      this.button_apply.Size = new System.Drawing.Size(75, 23);
      this.button_apply.TabIndex = 9;
      this.button_apply.Text = "Apply";
      this.button_apply.UseVisualStyleBackColor = true;
      this.button_apply.Click += new System.EventHandler(this.button_apply_Click);
      // 
      // button_importBitmap
      // 
      this.button_importBitmap.Location = new System.Drawing.Point(12, 220);
      this.button_importBitmap.Name = "button_importBitmap";
      this.button_importBitmap.Size = new System.Drawing.Size(120, 23);
      this.button_importBitmap.TabIndex = 10;
      this.button_importBitmap.Text = "Import Bitmap...";
      this.button_importBitmap.UseVisualStyleBackColor = true;
      this.button_importBitmap.Click += new System.EventHandler(this.button_importBitmap_Click);
      // 
      // button_importVideo
      // 
      this.button_importVideo.Location = new System.Drawing.Point(138, 220);
      this.button_importVideo.Name = "button_importVideo";
      this.button_importVideo.Size = new System.Drawing.Size(120, 23);
      this.button_importVideo.TabIndex = 11;
      this.button_importVideo.Text = "Import Video...";
      this.button_importVideo.UseVisualStyleBackColor = true;
      this.button_importVideo.Click += new System.EventHandler(this.button_importVideo_Click);
      // 
      // button_reinitialize
      // 
      this.button_reinitialize.Location = new System.Drawing.Point(475, 220);
      this.button_reinitialize.Name = "button_reinitialize";
      this.button_reinitialize.Size = new System.Drawing.Size(120, 23);
      this.button_reinitialize.TabIndex = 12;
      this.button_reinitialize.Text = "Re-Initialize";
      this.button_reinitialize.UseVisualStyleBackColor = true;
      this.button_reinitialize.Click += new System.EventHandler(this.button_reinitialize_Click);
      // 
      // label_status
      // 
      this.label_status.Location = new System.Drawing.Point(12, 252);
      this.label_status.Name = "label_status";
      this.label_status.Size = new System.Drawing.Size(583, 13);
      this.label_status.TabIndex = 13;
      this.label_status.Text = "Connecting...";
      // 
      // frm_VPGGUI
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(607, 274);
      this.Controls.Add(this.listBox_displays);
      this.Controls.Add(this.label_displays);
      this.Controls.Add(this.checkBox_enabled);
      this.Controls.Add(this.label_timingTitle);
      this.Controls.Add(this.label_timing);
      this.Controls.Add(this.button_timing);
      this.Controls.Add(this.label_pattern);
      this.Controls.Add(this.comboBox_pattern);
      this.Controls.Add(this.checkBox_tiled);
      this.Controls.Add(this.button_apply);
      this.Controls.Add(this.button_importBitmap);
      this.Controls.Add(this.button_importVideo);
      this.Controls.Add(this.button_reinitialize);
      this.Controls.Add(this.label_status);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.Name = "frm_VPGGUI";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "DRADARIO";
      this.Load += new System.EventHandler(this.frm_VPGGUI_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.ListBox listBox_displays;
    private System.Windows.Forms.Label label_displays;
    private System.Windows.Forms.CheckBox checkBox_enabled;
    private System.Windows.Forms.Label label_timingTitle;
    private System.Windows.Forms.Label label_timing;
    private System.Windows.Forms.Button button_timing;
    private System.Windows.Forms.Label label_pattern;
    private System.Windows.Forms.ComboBox comboBox_pattern;
    private System.Windows.Forms.CheckBox checkBox_tiled;
    private System.Windows.Forms.Button button_apply;
    private System.Windows.Forms.Button button_importBitmap;
    private System.Windows.Forms.Button button_importVideo;
    private System.Windows.Forms.Button button_reinitialize;
    private System.Windows.Forms.Label label_status;
    private System.Windows.Forms.OpenFileDialog openFileDialog_import;
  }
}
