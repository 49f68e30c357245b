/*
 * A user control for picking a display timing: a resolution mode (EDID or Define), a colour depth,
 * and one of the timings listed for that depth. _SetDisplayInfo stores a DisplayInfo and resets
 * the depth radio buttons. Checking a depth fills the timing list from that depth's supported
 * list, and picking an entry writes the matching SupportedTiming into the stored DisplayInfo's
 * currentSupportedTiming. Changing the mode writes forceMode and switches the timing and depth
 * controls on or off. Every enable change ends in the owner form's determineEnabledControls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GALTETIX_GUI._FORMS
{
  public partial class ctrl_EDID_TIMING_SELECT : UserControl
  {
    private bool _Enabled = false;
    private bool _ValidDisplayInfo = false;
    /// <summary>
    /// Read only for its _SUPPRESSCHANGES flag, which stops timing selections from being written
    /// back.
    /// </summary>
    private frm_VPGGUI _theGUI;
    private frm_TimingControls _OWNER;
    private frm_VPGGUI.DisplayInfo _TheDisplayInfo;

    public ctrl_EDID_TIMING_SELECT(frm_VPGGUI gui)
    {
      InitializeComponent();
      _theGUI = gui;
    }
    internal void _SetEnable(bool ENABLE)
    {
      _Enabled = ENABLE;
      // Radio buttons are skipped because their enabled state is set per depth by
      // _ManageRadioButtonsEnabled and the mode handler; a blanket enable here would also turn on
      // depths that have no timings.
      foreach ( Control ctrl in this.Controls )
      {
        if ( ctrl is RadioButton ) continue;
        ctrl.Enabled = _Enabled;
      }
      manageControlsEnabled();
    }
    /// <summary>
    /// _ValidDisplayInfo is false only while the controls are being refilled. _OWNER is assigned
    /// before the controls are refilled, since refilling reaches manageControlsEnabled, which
    /// dereferences it; so _SetEnable must not run before the first call here.
    /// </summary>
    internal void _SetDisplayInfo(frm_VPGGUI.DisplayInfo di, frm_TimingControls timingForm)
    {
      _ValidDisplayInfo = false;
      _TheDisplayInfo = di;
      _OWNER =  timingForm;
      _ApplyDisplayInfoToControls(di);
      _ValidDisplayInfo = true;
      manageControlsEnabled();
    }
    private void _ApplyDisplayInfoToControls(frm_VPGGUI.DisplayInfo di)
    {
      _TheDisplayInfo = di;
      // Unchecking all three first means the later Checked = true raises CheckedChanged even when
      // the depth is unchanged, so the timing list is always refilled; the unchecking events
      // themselves are ignored by the handlers.
      radioButton_bpp_32.Checked = radioButton_bpp_16.Checked = radioButton_bpp_8.Checked = false;
      // All three are enabled first because _ManageRadioButtonsEnabled only disables.
      radioButton_bpp_8.Enabled = radioButton_bpp_16.Enabled = radioButton_bpp_32.Enabled = true;

      // Enable state is settled before checking, since checking starts the list refill and mode
      // sync.
      _ManageRadioButtonsEnabled(_TheDisplayInfo);
      _ManageRadioButtonsChecked(_TheDisplayInfo);
    }

    private void _ManageRadioButtonsChecked(frm_VPGGUI.DisplayInfo di)
    {
      // A depth other than 32, 16 or 8 leaves every button unchecked, so the timing list is not
      // refilled.
      switch (di.currentSupportedTiming.bpp)
      {
        case 32:
          radioButton_bpp_32.Checked = true;
          break;
        case 16:
          radioButton_bpp_16.Checked = true;
          break;
        case 8:
          radioButton_bpp_8.Checked = true;
          break;
      }
    }

    private void _ManageRadioButtonsEnabled(frm_VPGGUI.DisplayInfo di)
    {
      if (di.supported_32.Count == 0) radioButton_bpp_32.Enabled = false;
      if (di.supported_16.Count == 0) radioButton_bpp_16.Enabled = false;
      if (di.supported_8.Count == 0) radioButton_bpp_8.Enabled = false;
    }

    /// <summary>
    /// Unchecking the previous button also raises this event; only the newly checked one acts.
    /// </summary>
    private void radioButton_bpp_32_CheckedChanged(object sender, EventArgs e)
    {
      if (radioButton_bpp_32.Checked)
        _ManageComboBoxContents(32);
    }

    private void radioButton_bpp_16_CheckedChanged(object sender, EventArgs e)
    {
      if (radioButton_bpp_16.Checked)
        _ManageComboBoxContents(16);
    }

    private void radioButton_bpp_8_CheckedChanged(object sender, EventArgs e)
    {
      if(radioButton_bpp_8.Checked)
        _ManageComboBoxContents(8);
    }

    private void _ManageComboBoxContents(int bpp)
    {
      // Syncs the mode combo with the stored forceMode. Changing the index raises
      // comboBox_ResolutionMode_SelectedIndexChanged, which re-enables the radio buttons of the
      // depths that have modes, or disables them all.
      if (_TheDisplayInfo.forceMode == GALTETIX.ENUMS.FORCEMODES.FORCEMODE.EDID)
        comboBox_ResolutionMode.SelectedIndex = 0;
      else
        comboBox_ResolutionMode.SelectedIndex = 1;

      comboBox_EDIDTimings.Items.Clear();
      switch ( bpp )
      {
        case 32:
          comboBox_EDIDTimings.Items.AddRange(_TheDisplayInfo.supported_32.ToArray());
          try
          {
            // Builds text such as "1920x1080 @60hz 32bpp"; on a DropDownList combo this selects
            // the item with that exact text, if one exists, which raises
            // comboBox_EDIDTimings_SelectedIndexChanged.
            comboBox_EDIDTimings.Text = _TheDisplayInfo.hres + "x" + _TheDisplayInfo.vres + " @" +
                _TheDisplayInfo.refr + "hz " + _TheDisplayInfo.bpp + "bpp";
          }
          catch { }
          break;
        case 16:
          comboBox_EDIDTimings.Items.AddRange(_TheDisplayInfo.supported_16.ToArray());
          try
          {
            comboBox_EDIDTimings.Text = _TheDisplayInfo.hres + "x" + _TheDisplayInfo.vres + " @" +
                _TheDisplayInfo.refr + "hz " + _TheDisplayInfo.bpp + "bpp";
          }
          catch { }
          break;
        case 8:
          comboBox_EDIDTimings.Items.AddRange(_TheDisplayInfo.supported_8.ToArray());
          try
          {
            comboBox_EDIDTimings.Text = _TheDisplayInfo.hres + "x" + _TheDisplayInfo.vres + " @" +
                _TheDisplayInfo.refr + "hz " + _TheDisplayInfo.bpp + "bpp";
          }
          catch { }
          break;
      }
      // Applied last, so when a current timing exists its text wins over the one built above.
      if (_TheDisplayInfo.currentSupportedTiming!=null)
      {
        comboBox_EDIDTimings.Text = _TheDisplayInfo.currentSupportedTiming.ToString();
      }     
    }

    private void comboBox_EDIDTimings_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Selections are not written back while the main GUI's flag is set.
      if ( _theGUI._SUPPRESSCHANGES) return;
      // The entry's display text is the lookup key, compared with each SupportedTiming's ToString.
      string theTiming = comboBox_EDIDTimings.Text;
      if (radioButton_bpp_32.Checked)
      {
        findDesiredTiming(theTiming, 32);
      }
      else if (radioButton_bpp_16.Checked)
      {
        findDesiredTiming(theTiming, 16);
      }
      else if (radioButton_bpp_8.Checked)
      {
        findDesiredTiming(theTiming, 8);
      }
    }

    private void findDesiredTiming(string timing, int bpp)
    {
      // The whole list is scanned, so if two timings share a text the last one wins; no match
      // leaves currentSupportedTiming as it was.
      switch (bpp)
      {
        case 32:
          foreach (frm_VPGGUI.SupportedTiming st in _TheDisplayInfo.supported_32)            
          {
            if (st.ToString() == timing)
            {
              _TheDisplayInfo.currentSupportedTiming = st;
            }
          }
          break;
        case 16:
          foreach (frm_VPGGUI.SupportedTiming st in _TheDisplayInfo.supported_16)
          {
            if (st.ToString() == timing)
            {
              _TheDisplayInfo.currentSupportedTiming = st;
            }
          }
          break;
        case 8:
          foreach (frm_VPGGUI.SupportedTiming st in _TheDisplayInfo.supported_8)
          {
            if (st.ToString() == timing)
            {
              _TheDisplayInfo.currentSupportedTiming = st;
            }
          }
          break;
      }
    }

    private void comboBox_ResolutionMode_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Index 0 is "EDID" and 1 is "Define", in the designer's item order. EDID re-enables
      // everything and then narrows the depths to those with timings; Define disables them all and
      // shows the warning label.
      if (comboBox_ResolutionMode.SelectedIndex == 0)
      {
        _TheDisplayInfo.forceMode = GALTETIX.ENUMS.FORCEMODES.FORCEMODE.EDID;
        comboBox_EDIDTimings.Enabled = true;
        radioButton_bpp_16.Enabled = true;
        radioButton_bpp_32.Enabled = true;
        radioButton_bpp_8.Enabled = true;
        _ManageRadioButtonsEnabled(_TheDisplayInfo);
        label2.Visible = false;
      }
      else
      {
        _TheDisplayInfo.forceMode = GALTETIX.ENUMS.FORCEMODES.FORCEMODE.DEFINED;
        comboBox_EDIDTimings.Enabled = false;
        radioButton_bpp_16.Enabled = false;
        radioButton_bpp_32.Enabled = false;
        radioButton_bpp_8.Enabled = false;
        label2.Visible = true;
      }
      // Needs _OWNER to be set already.
      manageControlsEnabled();
    }

    private void manageControlsEnabled()
    {
      _OWNER.determineEnabledControls();
    }

    internal bool isEDIDTimingMode()
    {
      // Reads the combo rather than forceMode; before any index is set, SelectedIndex is -1 and
      // this returns false.
      return (comboBox_ResolutionMode.SelectedIndex == 0);
    }
  }
}
