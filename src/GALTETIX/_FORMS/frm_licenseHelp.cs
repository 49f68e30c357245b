using System;
using System.Windows.Forms;

namespace GALTETIX._FORMS
{
    /// <summary>
    /// Help for the licence dialog.
    /// </summary>
    public class frm_licenseHelp : Form
    {
        private Label label_help;
        private Button button_close;

        public frm_licenseHelp()
        { InitializeComponent(); }

        private void button_close_Click(object sender, EventArgs e)
        { Close(); }

        #region InitializeComponent()
        private void InitializeComponent()
        {
            this.label_help = new System.Windows.Forms.Label();
            this.button_close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_help
            // 
            this.label_help.Location = new System.Drawing.Point(12, 9);
            this.label_help.Name = "label_help";
            this.label_help.Size = new System.Drawing.Size(360, 110);
            this.label_help.TabIndex = 0;
            this.label_help.Text = "Enter the email address used to purchase the DRADARIO-S software and the license key " +
                "that was sent to it, then press Verify/Save License. Spaces and letter case do not matter.\n\n" +
                "Reset clears both boxes and restores the default settings.";
            // 
            // button_close
            // 
            this.button_close.Location = new System.Drawing.Point(297, 126);
            this.button_close.Name = "button_close";
            this.button_close.Size = new System.Drawing.Size(75, 23);
            this.button_close.TabIndex = 1;
            this.button_close.Text = "Close";
            this.button_close.Click += new System.EventHandler(this.button_close_Click);
            // 
            // frm_licenseHelp
            // 
            this.AcceptButton = this.button_close;
            this.ClientSize = new System.Drawing.Size(384, 161);
            this.Controls.Add(this.label_help);
            this.Controls.Add(this.button_close);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_licenseHelp";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "License Help";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
