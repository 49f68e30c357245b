using System;
using System.Windows.Forms;

namespace GALTETIX {
  public partial class frm_controlDebugConsole : Form {
    public frm_controlDebugConsole() {
      InitializeComponent();
      this.Visible = false;
    }

    /// <summary>
    /// Closing by the user only hides the window so the same instance keeps its text and can be
    /// shown again; an application exit or a Windows shutdown closes it.
    /// </summary>
    private void frm_controlDebugConsole_FormClosing(object sender, FormClosingEventArgs e) {
      e.Cancel = (e.CloseReason == CloseReason.UserClosing);
      this.Visible = false;
    }

    /// <summary>
    /// Marshals to the UI thread when called from another thread. Errors such as posting to a
    /// disposed control are dropped so logging never throws.
    /// </summary>
    internal void addMessage(string message)
    {
      try
      {
        if (this.richTextBox1.InvokeRequired)
        {
          this.richTextBox1.BeginInvoke(new Action(() => this.richTextBox1.AppendText(message + "\n")));
        }
        else
          this.richTextBox1.AppendText(message + "\n");
      }
      catch 
      {
      }
    }

    private void frm_controlDebugConsole_VisibleChanged(object sender, EventArgs e){
    }
  }
}
