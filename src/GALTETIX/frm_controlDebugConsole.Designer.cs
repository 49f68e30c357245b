namespace GALTETIX {
  partial class frm_controlDebugConsole {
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
      this.richTextBox1 = new System.Windows.Forms.RichTextBox();
      this.SuspendLayout();
      // 
      // richTextBox1
      // 
      this.richTextBox1.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
      this.richTextBox1.DetectUrls = false;
      this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.richTextBox1.Location = new System.Drawing.Point(0, 0);
      this.richTextBox1.Name = "richTextBox1";
      this.richTextBox1.ReadOnly = true;
      this.richTextBox1.Size = new System.Drawing.Size(284, 262);
      this.richTextBox1.TabIndex = 0;
      this.richTextBox1.TabStop = false;
      this.richTextBox1.Text = "DRADARIO-S100 Debug Console";
      this.richTextBox1.WordWrap = false;
      // 
      // frm_controlDebugConsole
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(284, 262);
      this.Controls.Add(this.richTextBox1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.Name = "frm_controlDebugConsole";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.Text = "Control Panel Debug Console";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frm_controlDebugConsole_FormClosing);
      this.VisibleChanged += new System.EventHandler(this.frm_controlDebugConsole_VisibleChanged);
      this.ResumeLayout(false);

    }

    #endregion

    internal System.Windows.Forms.RichTextBox richTextBox1;
  }
}
