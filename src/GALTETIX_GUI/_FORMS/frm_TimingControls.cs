using System;
using System.Windows.Forms;
using GALTETIX.ENUMS;
using GALTETIX.STRUCTS;

namespace GALTETIX_GUI._FORMS
{
  /// <summary>
  /// The timing window of one display: a timing from the display's EDID list, or a defined mode
  /// (width, height, refresh, bpp, scan and timing method). OK keeps the choice on the display.
  /// </summary>
  public partial class frm_TimingControls : Form
  {
    private frm_VPGGUI _theGUI;
    private frm_VPGGUI.DisplayInfo _TheDisplayInfo;

    public frm_TimingControls(frm_VPGGUI gui, frm_VPGGUI.DisplayInfo di)
    {
      _theGUI = gui;
      _TheDisplayInfo = di;
      InitializeComponent();
      this.Text = "Timing: " + di.name;
      comboBox_method.Items.AddRange(Enum.GetNames(typeof(FORCESTRUCTURE_NVIDIA.TimingCalculationMethods)));
      numericUpDown_width.Value = di.hres;
      numericUpDown_height.Value = di.vres;
      numericUpDown_refresh.Value = (decimal)di.refr;
      comboBox_bpp.Text = di.bpp.ToString();
      comboBox_scan.Text = di.scan;
      comboBox_method.Text = di.method;
      _theGUI._SUPPRESSCHANGES = true;
      ctrl_EDID_TIMING_SELECT1._SetDisplayInfo(di, this);
      _theGUI._SUPPRESSCHANGES = false;
      ctrl_EDID_TIMING_SELECT1._SetEnable(true);
    }

    internal void determineEnabledControls()
    {
      bool defined = !ctrl_EDID_TIMING_SELECT1.isEDIDTimingMode();
      numericUpDown_width.Enabled = numericUpDown_height.Enabled = numericUpDown_refresh.Enabled = defined;
      comboBox_bpp.Enabled = comboBox_scan.Enabled = comboBox_method.Enabled = defined;
    }

    /// <summary>
    /// In defined mode the fields become the display's timing.
    /// </summary>
    private void button_ok_Click(object sender, EventArgs e)
    {
      if (_TheDisplayInfo.forceMode == FORCEMODES.FORCEMODE.DEFINED)
      {
        _TheDisplayInfo.hres = (int)numericUpDown_width.Value;
        _TheDisplayInfo.vres = (int)numericUpDown_height.Value;
        _TheDisplayInfo.refr = (double)numericUpDown_refresh.Value;
        _TheDisplayInfo.bpp = Convert.ToInt32(comboBox_bpp.Text);
        _TheDisplayInfo.scan = comboBox_scan.Text;
        _TheDisplayInfo.method = comboBox_method.Text;
      }
      Close();
    }
  }
}
