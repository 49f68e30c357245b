// Stand-in for the Windows Media Player ActiveX control (AxWMPLib), a renderer this machine
// lacks. It plays nothing: it shows the name of the file it was asked to play, with the members
// frm_displayImage uses.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AxWMPLib
{
    public class _WMPOCXEvents_PlayStateChangeEvent
    {
        public int newState;

        public _WMPOCXEvents_PlayStateChangeEvent(int newState)
        {
            this.newState = newState;
        }
    }

    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);

    public class AxWindowsMediaPlayer : Control, ISupportInitialize
    {
        public class Settings
        {
            public int playCount;
            public bool mute;
            public int volume;
            public bool autoStart;

            /// <summary>
            /// Ignores the mode and its value, unlike Windows Media Player, where a mode such as
            /// loop takes effect.
            /// </summary>
            public void setMode(string mode, bool value)
            {
            }
        }

        public class Controls
        {
            private readonly AxWindowsMediaPlayer player;

            internal Controls(AxWindowsMediaPlayer player)
            {
                this.player = player;
            }

            public void play()
            {
                // Only reports state 3, playing, at once; nothing is played.
                player.setPlayState(3);
            }
        }

        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;

        public string uiMode;
        public Settings settings = new Settings();
        public Controls Ctlcontrols;
        public AxHost.State OcxState;
        private string url = "";

        public AxWindowsMediaPlayer()
        {
            Ctlcontrols = new Controls(this);
            BackColor = Color.Black;
            ForeColor = Color.White;
        }

        public string URL
        {
            get { return url; }
            // Setting a URL only repaints; Windows Media Player with autoStart set would begin
            // playing it.
            set { url = value ?? ""; Invalidate(); }
        }

        public void close()
        {
            url = "";
            setPlayState(0);
        }

        private void setPlayState(int state)
        {
            Invalidate();
            if (PlayStateChange != null) PlayStateChange(this, new _WMPOCXEvents_PlayStateChangeEvent(state));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, "VIDEO: " + url, Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
