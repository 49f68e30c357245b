/*
 * A dialog that checks a license key against an email address and stores both when they match. The
 * constructor fills the boxes from saved settings. Verify/Save normalizes both texts and asks
 * SECURITY.createHexadecimalStringKeyFromString for the key expected for that email and product.
 * On an exact match it saves the values and closes; otherwise it shows a message and keeps the
 * dialog open.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Drawing;

using Meltenex.DRADARIO_S.SECURITY;

namespace GALTETIX
{
    public class frm_licensekey : Form
    {
        private TextBox textBox_email;
        private TextBox textBox_license;
        private Label label1;
        private Label label2;
        private Button button_verifysave;
        private Button button_cancel;
        private ToolTip toolTip_license;
        private Button button_reset;
        private Label label3;
        private LinkLabel linkLabel_help_license;
        private System.ComponentModel.IContainer components = null;
        public frm_licensekey()
        { InitializeComponent();
            textBox_email.Text = Properties.Settings.Default.SERIALEMAILADDRESS;
            textBox_license.Text = Properties.Settings.Default.SERIALKEY;
        }

        private void button_cancel_Click(object sender, EventArgs e)
        { Close(); }

        private void button_verifysave_Click(object sender, EventArgs e)
        {
            // Both inputs are uppercased with spaces removed before comparing, so spaces and case
            // typed by the user never matter, and the saved email is this normalized form.
            string myEmailAddress = textBox_email.Text.ToUpper().Replace(" ", "");
            string myLicense = textBox_license.Text.ToUpper().Replace(" ", "");
            string licenseFromEmailAndKey;
            // A false return from the key function and a mismatching key both fall through to the
            // message.
            if (SECURITY.createHexadecimalStringKeyFromString(myEmailAddress, PRODUCTS.GALTETIX, out licenseFromEmailAndKey))
                if (licenseFromEmailAndKey == myLicense)
                {
                    Properties.Settings.Default.SERIALVALID = true;
                    Properties.Settings.Default.SERIALKEY = myLicense;
                    Properties.Settings.Default.SERIALEMAILADDRESS = myEmailAddress;
                    Properties.Settings.Default.Save();
                    Close();
                    return;
                }

            MessageBox.Show("Invlaid License or Email", "License...");
        }

        private void button_reset_Click(object sender, EventArgs e)
        {
            textBox_email.Clear();
            textBox_license.Clear();
            // Resets every property of the settings class to its default, not only the license
            // entries.
            Properties.Settings.Default.Reset();
        }

        /// <summary>
        /// Also wired to the license box, so pressing Enter in either field runs verification.
        /// </summary>
        private void textBox_email_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                button_verifysave.PerformClick();
        }

        private void linkLabel_help_license_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            GALTETIX._FORMS.frm_licenseHelp help = new GALTETIX._FORMS.frm_licenseHelp();
            help.ShowDialog();
        }

        #region InitializeComponent()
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frm_licensekey));
            this.textBox_email = new System.Windows.Forms.TextBox();
            this.textBox_license = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.button_verifysave = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.toolTip_license = new System.Windows.Forms.ToolTip(this.components);
            this.button_reset = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.linkLabel_help_license = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // textBox_email
            // 
            this.textBox_email.Location = new System.Drawing.Point(12, 62);
            this.textBox_email.Name = "textBox_email";
            this.textBox_email.Size = new System.Drawing.Size(456, 20);
            this.textBox_email.TabIndex = 0;
            this.toolTip_license.SetToolTip(this.textBox_email, "The email used to purchase the DRADARIO-S software");
            this.textBox_email.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_email_KeyDown);
            // 
            // textBox_license
            // 
            this.textBox_license.Location = new System.Drawing.Point(12, 101);
            this.textBox_license.Name = "textBox_license";
            this.textBox_license.Size = new System.Drawing.Size(456, 20);
            this.textBox_license.TabIndex = 1;
            this.toolTip_license.SetToolTip(this.textBox_license, "You will recieve your license key in an email sent from Meltenex");
            this.textBox_license.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_email_KeyDown);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 46);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Email";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 85);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "License Key";
            // 
            // button_verifysave
            // 
            this.button_verifysave.Location = new System.Drawing.Point(264, 139);
            this.button_verifysave.Name = "button_verifysave";
            this.button_verifysave.Size = new System.Drawing.Size(123, 23);
            this.button_verifysave.TabIndex = 4;
            this.button_verifysave.Text = "Verify/Save License";
            this.button_verifysave.UseVisualStyleBackColor = true;
            this.button_verifysave.Click += new System.EventHandler(this.button_verifysave_Click);
            // 
            // button_cancel
            // 
            this.button_cancel.Location = new System.Drawing.Point(393, 139);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(75, 23);
            this.button_cancel.TabIndex = 5;
            this.button_cancel.Text = "Cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // button_reset
            // 
            this.button_reset.Location = new System.Drawing.Point(183, 139);
            this.button_reset.Name = "button_reset";
            this.button_reset.Size = new System.Drawing.Size(75, 23);
            this.button_reset.TabIndex = 6;
            this.button_reset.Text = "Reset";
            this.button_reset.UseVisualStyleBackColor = true;
            this.button_reset.Click += new System.EventHandler(this.button_reset_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(12, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(427, 16);
            this.label3.TabIndex = 7;
            this.label3.Text = "Please input the license information provided in your email from Meltenex";
            // 
            // linkLabel_help_license
            // 
            this.linkLabel_help_license.AutoSize = true;
            this.linkLabel_help_license.Location = new System.Drawing.Point(12, 149);
            this.linkLabel_help_license.Name = "linkLabel_help_license";
            this.linkLabel_help_license.Size = new System.Drawing.Size(38, 13);
            this.linkLabel_help_license.TabIndex = 8;
            this.linkLabel_help_license.TabStop = true;
            this.linkLabel_help_license.Text = "Help...";
            this.linkLabel_help_license.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_help_license_LinkClicked);
            // 
            // frm_licensekey
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(480, 174);
            this.Controls.Add(this.linkLabel_help_license);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.button_reset);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_verifysave);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox_license);
            this.Controls.Add(this.textBox_email);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frm_licensekey";
            this.Text = "DRADARIO-S100 License...";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
