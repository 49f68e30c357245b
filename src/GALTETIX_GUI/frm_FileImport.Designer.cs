namespace GALTETIX_GUI
{
  partial class frm_FileImport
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
      this.button_import = new System.Windows.Forms.Button();
      this.button_cancel = new System.Windows.Forms.Button();
      this.label_message = new System.Windows.Forms.Label();
      this.label_resolution = new System.Windows.Forms.Label();
      this.label_extension = new System.Windows.Forms.Label();
      this.textBox_filename = new System.Windows.Forms.TextBox();
      this.SuspendLayout();
      // 
      // button_import
      // 
      this.button_import.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.button_import.Location = new System.Drawing.Point(120, 59);
      this.button_import.Name = "button_import";
      this.button_import.Size = new System.Drawing.Size(75, 23);
      this.button_import.TabIndex = 0;
      this.button_import.Text = "Import";
      this.button_import.UseVisualStyleBackColor = true;
      this.button_import.Click += new System.EventHandler(this.button_import_Click);
      // 
      // button_cancel
      // 
      this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.button_cancel.Location = new System.Drawing.Point(201, 59);
      this.button_cancel.Name = "button_cancel";
      this.button_cancel.Size = new System.Drawing.Size(75, 23);
      this.button_cancel.TabIndex = 1;
      this.button_cancel.Text = "Cancel";
      this.button_cancel.UseVisualStyleBackColor = true;
      // 
      // label_message
      // 
      this.label_message.AutoSize = true;
      this.label_message.Location = new System.Drawing.Point(12, 9);
      this.label_message.Name = "label_message";
      this.label_message.Size = new System.Drawing.Size(77, 13);
      this.label_message.TabIndex = 2;
      this.label_message.Text = "label_message";
      // 
      // label_resolution
      // 
      this.label_resolution.AutoSize = true;
      this.label_resolution.Location = new System.Drawing.Point(15, 32);
      this.label_resolution.Name = "label_resolution";
      this.label_resolution.Size = new System.Drawing.Size(74, 13);
      this.label_resolution.TabIndex = 3;
      this.label_resolution.Text = "XXXXxXXXX_";
      // 
      // label_extension
      // 
      this.label_extension.AutoSize = true;
      this.label_extension.Location = new System.Drawing.Point(198, 32);
      this.label_extension.Name = "label_extension";
      this.label_extension.Size = new System.Drawing.Size(31, 13);
      this.label_extension.TabIndex = 4;
      this.label_extension.Text = ".EXT";
      // 
      // textBox_filename
      // 
      this.textBox_filename.Location = new System.Drawing.Point(92, 29);
      this.textBox_filename.Name = "textBox_filename";
      this.textBox_filename.Size = new System.Drawing.Size(100, 20);
      this.textBox_filename.TabIndex = 5;
      this.textBox_filename.Text = "FILENAME";
      // 
      // frm_FileImport
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(287, 94);
      this.ControlBox = false;
      this.Controls.Add(this.textBox_filename);
      this.Controls.Add(this.label_extension);
      this.Controls.Add(this.label_resolution);
      this.Controls.Add(this.label_message);
      this.Controls.Add(this.button_cancel);
      this.Controls.Add(this.button_import);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frm_FileImport";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.Text = "Import...";
      this.Load += new System.EventHandler(this.frm_FileImport_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.Button button_import;
    private System.Windows.Forms.Button button_cancel;
    private System.Windows.Forms.Label label_message;
    public System.Windows.Forms.TextBox textBox_filename;
    public System.Windows.Forms.Label label_resolution;
    public System.Windows.Forms.Label label_extension;
  }
}
