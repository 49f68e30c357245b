using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace GALTETIX.FORMS
{
    public static class METHODS
    {
        /// <summary>
        /// How long the splash stays up.
        /// </summary>
        public static int SPLASHTIME = 3000;

        /// <summary>
        /// Shows a splash with the product name on its own thread and returns at once; the splash
        /// closes itself after SPLASHTIME.
        /// </summary>
        public static void WAITSPLASH(string name)
        {
            // The splash has its own thread and its own Application.Run loop, so it keeps painting
            // while the calling thread carries on with startup.
            Thread splashThread = new Thread(() =>
            {
                Form splash = new Form();
                splash.FormBorderStyle = FormBorderStyle.None;
                splash.StartPosition = FormStartPosition.CenterScreen;
                splash.ClientSize = new Size(400, 150);
                splash.BackColor = Color.Black;
                splash.ShowInTaskbar = false;
                splash.TopMost = true;
                splash.Text = name;
                Label label_name = new Label();
                label_name.Dock = DockStyle.Fill;
                label_name.ForeColor = Color.White;
                label_name.Font = new Font(FontFamily.GenericSansSerif, 20F);
                label_name.TextAlign = ContentAlignment.MiddleCenter;
                label_name.Text = name + "\nStarting...";
                splash.Controls.Add(label_name);
                // A Forms timer ticks on the thread that created it, which is the splash thread
                // that owns the form. Closing the form ends Application.Run, and the thread ends
                // with it.
                System.Windows.Forms.Timer timer_close = new System.Windows.Forms.Timer();
                timer_close.Interval = SPLASHTIME;
                timer_close.Tick += (s, e) => { timer_close.Stop(); splash.Close(); };
                timer_close.Start();
                Application.Run(splash);
            });
            // A background thread does not keep the process alive if the program exits before the
            // splash closes. Windows Forms needs the STA apartment, and it must be set before
            // Start.
            splashThread.IsBackground = true;
            splashThread.SetApartmentState(ApartmentState.STA);
            splashThread.Start();
        }
    }
}
