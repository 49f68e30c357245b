using System;
using System.Windows.Forms;

namespace GALTETIX.FORMS
{
    /// <summary>
    /// Help > About: the product's name, version and description.
    /// </summary>
    public class frm_AboutForm : Form
    {
        private Label label_name;
        private Label label_version;
        private Label label_description;
        private Button button_ok;

        public frm_AboutForm(string name, string version, string description, Form owner)
        {
            InitializeComponent();
            // StartPosition is CenterParent, so the owner passed in decides where the dialog
            // opens.
            this.Owner = owner;
            this.Text = "About " + name;
            label_name.Text = name;
            label_version.Text = "Version " + version;
            label_description.Text = description;
        }

        /// <summary>
        /// button_ok also carries DialogResult OK. The explicit Close makes it close the form when
        /// the form is shown without ShowDialog too.
        /// </summary>
        private void button_ok_Click(object sender, EventArgs e)
        { Close(); }

        #region InitializeComponent()
        private void InitializeComponent()
        {
            this.label_name = new System.Windows.Forms.Label();
            this.label_version = new System.Windows.Forms.Label();
            this.label_description = new System.Windows.Forms.Label();
            this.button_ok = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_name
            // 
            this.label_name.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.label_name.Location = new System.Drawing.Point(12, 9);
            this.label_name.Name = "label_name";
            this.label_name.Size = new System.Drawing.Size(360, 24);
            this.label_name.TabIndex = 0;
            // 
            // label_version
            // 
            this.label_version.Location = new System.Drawing.Point(12, 40);
            this.label_version.Name = "label_version";
            this.label_version.Size = new System.Drawing.Size(360, 20);
            this.label_version.TabIndex = 1;
            // 
            // label_description
            // 
            this.label_description.Location = new System.Drawing.Point(12, 66);
            this.label_description.Name = "label_description";
            this.label_description.Size = new System.Drawing.Size(360, 60);
            this.label_description.TabIndex = 2;
            // 
            // button_ok
            // 
            this.button_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_ok.Location = new System.Drawing.Point(297, 132);
            this.button_ok.Name = "button_ok";
            this.button_ok.Size = new System.Drawing.Size(75, 23);
            this.button_ok.TabIndex = 3;
            this.button_ok.Text = "OK";
            this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
            // 
            // frm_AboutForm
            // 
            this.AcceptButton = this.button_ok;
            this.ClientSize = new System.Drawing.Size(384, 167);
            this.Controls.Add(this.label_name);
            this.Controls.Add(this.label_version);
            this.Controls.Add(this.label_description);
            this.Controls.Add(this.button_ok);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_AboutForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
