namespace GALTETIX_GUI._FORMS
{
  partial class ctrl_EDID_TIMING_SELECT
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
      this.radioButton_bpp_8 = new System.Windows.Forms.RadioButton();
      this.radioButton_bpp_16 = new System.Windows.Forms.RadioButton();
      this.radioButton_bpp_32 = new System.Windows.Forms.RadioButton();
      this.label_supportedTimings = new System.Windows.Forms.Label();
      this.comboBox_EDIDTimings = new System.Windows.Forms.ComboBox();
      this.comboBox_ResolutionMode = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // radioButton_bpp_8
      // 
      this.radioButton_bpp_8.AutoSize = true;
      this.radioButton_bpp_8.Location = new System.Drawing.Point(140, 95);
      this.radioButton_bpp_8.Name = "radioButton_bpp_8";
      this.radioButton_bpp_8.Size = new System.Drawing.Size(55, 17);
      this.radioButton_bpp_8.TabIndex = 9;
      this.radioButton_bpp_8.TabStop = true;
      this.radioButton_bpp_8.Text = "8 BPP";
      this.radioButton_bpp_8.UseVisualStyleBackColor = true;
      this.radioButton_bpp_8.CheckedChanged += new System.EventHandler(this.radioButton_bpp_8_CheckedChanged);
      // 
      // radioButton_bpp_16
      // 
      this.radioButton_bpp_16.AutoSize = true;
      this.radioButton_bpp_16.Location = new System.Drawing.Point(73, 95);
      this.radioButton_bpp_16.Name = "radioButton_bpp_16";
      this.radioButton_bpp_16.Size = new System.Drawing.Size(61, 17);
      this.radioButton_bpp_16.TabIndex = 8;
      this.radioButton_bpp_16.TabStop = true;
      this.radioButton_bpp_16.Text = "16 BPP";
      this.radioButton_bpp_16.UseVisualStyleBackColor = true;
      this.radioButton_bpp_16.CheckedChanged += new System.EventHandler(this.radioButton_bpp_16_CheckedChanged);
      // 
      // radioButton_bpp_32
      // 
      this.radioButton_bpp_32.AutoSize = true;
      this.radioButton_bpp_32.Location = new System.Drawing.Point(6, 95);
      this.radioButton_bpp_32.Name = "radioButton_bpp_32";
      this.radioButton_bpp_32.Size = new System.Drawing.Size(61, 17);
      this.radioButton_bpp_32.TabIndex = 7;
      this.radioButton_bpp_32.TabStop = true;
      this.radioButton_bpp_32.Text = "32 BPP";
      this.radioButton_bpp_32.UseVisualStyleBackColor = true;
      this.radioButton_bpp_32.CheckedChanged += new System.EventHandler(this.radioButton_bpp_32_CheckedChanged);
      // 
      // label_supportedTimings
      // 
      this.label_supportedTimings.AutoSize = true;
      this.label_supportedTimings.Location = new System.Drawing.Point(3, 52);
      this.label_supportedTimings.Name = "label_supportedTimings";
      this.label_supportedTimings.Size = new System.Drawing.Size(72, 13);
      this.label_supportedTimings.TabIndex = 6;
      this.label_supportedTimings.Text = "EDID Timings";
      // 
      // comboBox_EDIDTimings
      // 
      this.comboBox_EDIDTimings.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_EDIDTimings.FormattingEnabled = true;
      this.comboBox_EDIDTimings.Location = new System.Drawing.Point(6, 68);
      this.comboBox_EDIDTimings.Name = "comboBox_EDIDTimings";
      this.comboBox_EDIDTimings.Size = new System.Drawing.Size(218, 21);
      this.comboBox_EDIDTimings.TabIndex = 5;
      this.comboBox_EDIDTimings.SelectedIndexChanged += new System.EventHandler(this.comboBox_EDIDTimings_SelectedIndexChanged);
      // 
      // comboBox_ResolutionMode
      // 
      this.comboBox_ResolutionMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_ResolutionMode.FormattingEnabled = true;
      this.comboBox_ResolutionMode.Items.AddRange(new object[] {
            "EDID",
            "Define"});
      this.comboBox_ResolutionMode.Location = new System.Drawing.Point(6, 16);
      this.comboBox_ResolutionMode.Name = "comboBox_ResolutionMode";
      this.comboBox_ResolutionMode.Size = new System.Drawing.Size(218, 21);
      this.comboBox_ResolutionMode.TabIndex = 10;
      this.comboBox_ResolutionMode.SelectedIndexChanged += new System.EventHandler(this.comboBox_ResolutionMode_SelectedIndexChanged);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(3, 0);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(87, 13);
      this.label1.TabIndex = 11;
      this.label1.Text = "Resolution Mode";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(6, 119);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(208, 52);
      this.label2.TabIndex = 12;
      this.label2.Text = "Warning:\r\nInputting invalid or unsupported resolutions\r\nand timings may cause the system to\r\nbecome unresponsive.";
      this.label2.Visible = false;
      // 
      // ctrl_EDID_TIMING_SELECT
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.comboBox_ResolutionMode);
      this.Controls.Add(this.radioButton_bpp_8);
      this.Controls.Add(this.radioButton_bpp_16);
      this.Controls.Add(this.radioButton_bpp_32);
      this.Controls.Add(this.label_supportedTimings);
      this.Controls.Add(this.comboBox_EDIDTimings);
      this.Name = "ctrl_EDID_TIMING_SELECT";
      this.Size = new System.Drawing.Size(227, 171);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.RadioButton radioButton_bpp_8;
    private System.Windows.Forms.RadioButton radioButton_bpp_16;
    private System.Windows.Forms.RadioButton radioButton_bpp_32;
    private System.Windows.Forms.Label label_supportedTimings;
    private System.Windows.Forms.ComboBox comboBox_EDIDTimings;
    private System.Windows.Forms.ComboBox comboBox_ResolutionMode;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
  }
}
