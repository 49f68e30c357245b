namespace GALTETIX_GUI._FORMS
{
  partial class frm_TimingControls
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
      this.ctrl_EDID_TIMING_SELECT1 = new GALTETIX_GUI._FORMS.ctrl_EDID_TIMING_SELECT(this._theGUI);
      this.label_width = new System.Windows.Forms.Label();
      this.numericUpDown_width = new System.Windows.Forms.NumericUpDown();
      this.label_height = new System.Windows.Forms.Label();
      this.numericUpDown_height = new System.Windows.Forms.NumericUpDown();
      this.label_refresh = new System.Windows.Forms.Label();
      this.numericUpDown_refresh = new System.Windows.Forms.NumericUpDown();
      this.label_bpp = new System.Windows.Forms.Label();
      this.comboBox_bpp = new System.Windows.Forms.ComboBox();
      this.label_scan = new System.Windows.Forms.Label();
      this.comboBox_scan = new System.Windows.Forms.ComboBox();
      this.label_method = new System.Windows.Forms.Label();
      this.comboBox_method = new System.Windows.Forms.ComboBox();
      this.button_ok = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_width)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_height)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_refresh)).BeginInit();
      this.SuspendLayout();
      // 
      // ctrl_EDID_TIMING_SELECT1
      // 
      this.ctrl_EDID_TIMING_SELECT1.Location = new System.Drawing.Point(6, 6);
      this.ctrl_EDID_TIMING_SELECT1.Name = "ctrl_EDID_TIMING_SELECT1";
      this.ctrl_EDID_TIMING_SELECT1.TabIndex = 0;
      // 
      // label_width
      // 
      this.label_width.Location = new System.Drawing.Point(240, 12);
      this.label_width.Name = "label_width";
      this.label_width.Size = new System.Drawing.Size(60, 13);
      this.label_width.TabIndex = 1;
      this.label_width.Text = "Width";
      // 
      // numericUpDown_width
      // 
      this.numericUpDown_width.Location = new System.Drawing.Point(310, 10);
      this.numericUpDown_width.Maximum = new decimal(new int[] {
            16384,
            0,
            0,
            0});
      this.numericUpDown_width.Name = "numericUpDown_width";
      this.numericUpDown_width.Size = new System.Drawing.Size(80, 20);
      this.numericUpDown_width.TabIndex = 2;
      // 
      // label_height
      // 
      this.label_height.Location = new System.Drawing.Point(240, 38);
      this.label_height.Name = "label_height";
      this.label_height.Size = new System.Drawing.Size(60, 13);
      this.label_height.TabIndex = 3;
      this.label_height.Text = "Height";
      // 
      // numericUpDown_height
      // 
      this.numericUpDown_height.Location = new System.Drawing.Point(310, 36);
      this.numericUpDown_height.Maximum = new decimal(new int[] {
            16384,
            0,
            0,
            0});
      this.numericUpDown_height.Name = "numericUpDown_height";
      this.numericUpDown_height.Size = new System.Drawing.Size(80, 20);
      this.numericUpDown_height.TabIndex = 4;
      // 
      // label_refresh
      // 
      this.label_refresh.Location = new System.Drawing.Point(240, 64);
      this.label_refresh.Name = "label_refresh";
      this.label_refresh.Size = new System.Drawing.Size(60, 13);
      this.label_refresh.TabIndex = 5;
      this.label_refresh.Text = "Refresh";
      // 
      // numericUpDown_refresh
      // 
      this.numericUpDown_refresh.Location = new System.Drawing.Point(310, 62);
      this.numericUpDown_refresh.Maximum = new decimal(new int[] {
            480,
            0,
            0,
            0});
      this.numericUpDown_refresh.Name = "numericUpDown_refresh";
      this.numericUpDown_refresh.Size = new System.Drawing.Size(80, 20);
      this.numericUpDown_refresh.TabIndex = 6;
      // 
      // label_bpp
      // 
      this.label_bpp.Location = new System.Drawing.Point(240, 90);
      this.label_bpp.Name = "label_bpp";
      this.label_bpp.Size = new System.Drawing.Size(60, 13);
      this.label_bpp.TabIndex = 7;
      this.label_bpp.Text = "BPP";
      // 
      // comboBox_bpp
      // 
      this.comboBox_bpp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_bpp.FormattingEnabled = true;
      this.comboBox_bpp.Items.AddRange(new object[] {
            "32", "16", "8"});
      this.comboBox_bpp.Location = new System.Drawing.Point(310, 87);
      this.comboBox_bpp.Name = "comboBox_bpp";
      this.comboBox_bpp.Size = new System.Drawing.Size(80, 21);
      this.comboBox_bpp.TabIndex = 8;
      // 
      // label_scan
      // 
      this.label_scan.Location = new System.Drawing.Point(240, 117);
      this.label_scan.Name = "label_scan";
      this.label_scan.Size = new System.Drawing.Size(60, 13);
      this.label_scan.TabIndex = 9;
      this.label_scan.Text = "Scan";
      // 
      // comboBox_scan
      // 
      this.comboBox_scan.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_scan.FormattingEnabled = true;
      this.comboBox_scan.Items.AddRange(new object[] {
            "PROGRESSIVE", "INTERLACED"});
      this.comboBox_scan.Location = new System.Drawing.Point(310, 114);
      this.comboBox_scan.Name = "comboBox_scan";
      this.comboBox_scan.Size = new System.Drawing.Size(110, 21);
      this.comboBox_scan.TabIndex = 10;
      // 
      // label_method
      // 
      this.label_method.Location = new System.Drawing.Point(240, 144);
      this.label_method.Name = "label_method";
      this.label_method.Size = new System.Drawing.Size(60, 13);
      this.label_method.TabIndex = 11;
      this.label_method.Text = "Method";
      // 
      // comboBox_method
      // 
      this.comboBox_method.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_method.FormattingEnabled = true;
      this.comboBox_method.Location = new System.Drawing.Point(310, 141);
      this.comboBox_method.Name = "comboBox_method";
      this.comboBox_method.Size = new System.Drawing.Size(110, 21);
      this.comboBox_method.TabIndex = 12;
      // 
      // button_ok
      // 
      this.button_ok.Location = new System.Drawing.Point(345, 180);
      this.button_ok.Name = "button_ok";
      this.button_ok.Size = new System.Drawing.Size(75, 23);
      this.button_ok.TabIndex = 13;
      this.button_ok.Text = "OK";
      this.button_ok.UseVisualStyleBackColor = true;
      this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
      // 
      // frm_TimingControls
      // 
      this.AcceptButton = this.button_ok;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(432, 215);
      this.Controls.Add(this.ctrl_EDID_TIMING_SELECT1);
      this.Controls.Add(this.label_width);
      this.Controls.Add(this.numericUpDown_width);
      this.Controls.Add(this.label_height);
      this.Controls.Add(this.numericUpDown_height);
      this.Controls.Add(this.label_refresh);
      this.Controls.Add(this.numericUpDown_refresh);
      this.Controls.Add(this.label_bpp);
      this.Controls.Add(this.comboBox_bpp);
      this.Controls.Add(this.label_scan);
      this.Controls.Add(this.comboBox_scan);
      this.Controls.Add(this.label_method);
      this.Controls.Add(this.comboBox_method);
      this.Controls.Add(this.button_ok);
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_width)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_height)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_refresh)).EndInit();
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frm_TimingControls";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Timing";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private GALTETIX_GUI._FORMS.ctrl_EDID_TIMING_SELECT ctrl_EDID_TIMING_SELECT1;
    private System.Windows.Forms.Label label_width;
    private System.Windows.Forms.NumericUpDown numericUpDown_width;
    private System.Windows.Forms.Label label_height;
    private System.Windows.Forms.NumericUpDown numericUpDown_height;
    private System.Windows.Forms.Label label_refresh;
    private System.Windows.Forms.NumericUpDown numericUpDown_refresh;
    private System.Windows.Forms.Label label_bpp;
    private System.Windows.Forms.ComboBox comboBox_bpp;
    private System.Windows.Forms.Label label_scan;
    private System.Windows.Forms.ComboBox comboBox_scan;
    private System.Windows.Forms.Label label_method;
    private System.Windows.Forms.ComboBox comboBox_method;
    private System.Windows.Forms.Button button_ok;
  }
}
