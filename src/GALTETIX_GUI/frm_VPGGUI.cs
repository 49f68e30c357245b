using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Meltenex.GenericTCP;
using GALTETIX.ENUMS;
using GALTETIX_GUI._FORMS;
using STATICS = Meltenex.DRADARIO_S.TCP.STATICS;

namespace GALTETIX_GUI
{
  /// <summary>
  /// The local GUI. It drives the program through the command protocol, as any client does:
  /// it lists the displays, sets each one's timing and pattern, imports bitmaps and videos and
  /// re-initializes the displays. Requests run off the UI thread, because the program answers
  /// some of them (FORCE) through its own windows.
  /// </summary>
  public partial class frm_VPGGUI : Form
  {
    /// <summary>
    /// One row of ENUMERATE SUPPORTED.
    /// </summary>
    public class SupportedTiming
    {
      public int index;
      public int width;
      public int height;
      public int refresh;
      public int bpp;
      public string scan;

      public override string ToString()
      {
        return width + "x" + height + " @" + refresh + "hz " + bpp + "bpp";
      }
    }

    /// <summary>
    /// One display as ENUMERATE DISPLAYS and ENUMERATE SUPPORTED describe it.
    /// </summary>
    public class DisplayInfo
    {
      public string name;
      public bool enabled;
      public string gpuType;
      public FORCEMODES.FORCEMODE forceMode = FORCEMODES.FORCEMODE.EDID;
      public int hres;
      public int vres;
      public double refr;
      public int bpp;
      public string scan = "PROGRESSIVE";
      public string method = "AUTO";
      public List<SupportedTiming> supported_32 = new List<SupportedTiming>();
      public List<SupportedTiming> supported_16 = new List<SupportedTiming>();
      public List<SupportedTiming> supported_8 = new List<SupportedTiming>();
      public SupportedTiming currentSupportedTiming;
      public string pattern;
      public bool tiled = true;

      public override string ToString()
      {
        return name + (enabled ? "" : " (disabled)");
      }
    }

    /// <summary>
    /// True while the GUI fills its own controls, so their change handlers leave the displays
    /// alone.
    /// </summary>
    public bool _SUPPRESSCHANGES = false;

    private readonly bool _AUTOCONNECT;
    private TCPCommunicator _connection;
    private readonly object _connectionLock = new object();
    private readonly List<byte> _received = new List<byte>();
    private List<DisplayInfo> _displays = new List<DisplayInfo>();
    private const int REPLY_TIMEOUT_MS = 60000;

    /// <summary>
    /// autoConnect: connect to this machine as soon as the window loads; otherwise the owner calls
    /// makeLocal.
    /// </summary>
    public frm_VPGGUI(bool autoConnect)
    {
      InitializeComponent();
      _AUTOCONNECT = autoConnect;
    }

    private void frm_VPGGUI_Load(object sender, EventArgs e)
    {
      if (_AUTOCONNECT) makeLocal();
    }

    /// <summary>
    /// Connects to the program on this machine (a local connection opens with PING), then loads
    /// the displays.
    /// </summary>
    public void makeLocal()
    {
      runRequest(() =>
      {
        TCPCommunicator connection = new TCPCommunicator(TCPCommunicator.CLIENT);
        connection.client_awaitConnection("localhost");
        if (!connection.connectionMade) throw new InvalidOperationException("No connection to the DRADARIO unit.");
        lock (_connectionLock)
        {
          _connection = connection;
          _received.Clear();
        }
        request("PING");
        loadDisplays();
      }, "Connected.");
    }

    #region protocol
    /// <summary>
    /// Sends one command and returns every message up to and including its ACK or NACK.
    /// </summary>
    internal List<List<string>> request(string command, params object[] parameters)
    {
      lock (_connectionLock)
      {
        _connection.client_writeToStream(STATICS.createDRADARIOMessage(command, parameters.ToList()));
        return awaitReplies();
      }
    }

    private List<List<string>> awaitReplies()
    {
      List<List<string>> replies = new List<List<string>>();
      while (true)
      {
        List<string> reply = awaitMessage();
        replies.Add(reply);
        if (reply[0] == "ACK" || reply[0] == "NACK") return replies;
      }
    }

    private List<string> awaitMessage()
    {
      DateTime giveUp = DateTime.Now.AddMilliseconds(REPLY_TIMEOUT_MS);
      while (!_received.Contains(0))
      {
        if (DateTime.Now > giveUp) throw new TimeoutException("No reply from the DRADARIO unit.");
        int count = 0;
        _connection.client_readFromStream(_received, ref count);
      }
      int end = _received.IndexOf(0);
      List<string> message = STATICS.parseDRADARIOMessage(_received.GetRange(0, end + 1));
      _received.RemoveRange(0, end + 1);
      return message;
    }

    /// <summary>
    /// The data message of an ENUMERATE reply, without its category.
    /// </summary>
    private List<string> enumerate(params object[] parameters)
    {
      List<List<string>> replies = request("ENUMERATE", parameters);
      if (replies.Last()[0] != "ACK") throw new InvalidOperationException(String.Join("|", replies.Last()));
      return replies[0].Skip(1).Where(s => s != "").ToList();
    }
    #endregion

    #region loading
    private void loadDisplays()
    {
      List<DisplayInfo> displays = parseDisplays(enumerate("DISPLAYS"));
      foreach (DisplayInfo di in displays)
        addSupported(di, enumerate("SUPPORTED", di.name));
      List<string> files = enumerate("FILES", "ALL");

      this.BeginInvoke(new Action(() =>
      {
        _SUPPRESSCHANGES = true;
        _displays = displays;
        listBox_displays.Items.Clear();
        listBox_displays.Items.AddRange(displays.ToArray());
        comboBox_pattern.Items.Clear();
        comboBox_pattern.Items.AddRange(files.ToArray());
        _SUPPRESSCHANGES = false;
        if (displays.Count > 0) listBox_displays.SelectedIndex = 0;
        else showSelectedDisplay();
      }));
    }

    /// <summary>
    /// Rows differ in length: name, enabled, GPU type, the force structure's row (WINDOWS with
    /// four values; NVIDIA with six, fourteen more for a CUSTOM method), pattern mode, pattern
    /// file, and a tiling flag only for bitmaps.
    /// </summary>
    internal static List<DisplayInfo> parseDisplays(List<string> values)
    {
      List<DisplayInfo> displays = new List<DisplayInfo>();
      int i = 0;
      while (i < values.Count)
      {
        DisplayInfo di = new DisplayInfo();
        di.name = values[i++];
        di.enabled = values[i++] == "TRUE";
        di.gpuType = values[i++];
        string structure = values[i++];
        di.hres = Convert.ToInt32(values[i++]);
        di.vres = Convert.ToInt32(values[i++]);
        di.refr = Convert.ToDouble(values[i++]);
        di.bpp = Convert.ToInt32(values[i++]);
        if (structure == FORCEMODES._NVIDIA)
        {
          di.scan = values[i++];
          di.method = values[i++];
          if (di.method == "CUSTOM") i += 14;
        }
        i++;
        di.pattern = values[i++];
        if (i < values.Count && (values[i] == "TRUE" || values[i] == "FALSE"))
          di.tiled = values[i++] == "TRUE";
        displays.Add(di);
      }
      return displays;
    }

    /// <summary>
    /// Six values a timing: index, width, height, refresh, bpp, scan. The display's own timing
    /// becomes the current one when it is in the list.
    /// </summary>
    internal static void addSupported(DisplayInfo di, List<string> values)
    {
      for (int i = 0; i + 5 < values.Count; i += 6)
      {
        SupportedTiming st = new SupportedTiming();
        st.index = Convert.ToInt32(values[i]);
        st.width = Convert.ToInt32(values[i + 1]);
        st.height = Convert.ToInt32(values[i + 2]);
        st.refresh = Convert.ToInt32(values[i + 3]);
        st.bpp = Convert.ToInt32(values[i + 4]);
        st.scan = values[i + 5];
        switch (st.bpp)
        {
          case 32: di.supported_32.Add(st); break;
          case 16: di.supported_16.Add(st); break;
          case 8: di.supported_8.Add(st); break;
        }
        if (di.currentSupportedTiming == null && st.width == di.hres && st.height == di.vres && st.refresh == (int)di.refr && st.bpp == di.bpp)
          di.currentSupportedTiming = st;
      }
    }
    #endregion

    private DisplayInfo selectedDisplay
    {
      get { return listBox_displays.SelectedItem as DisplayInfo; }
    }

    private void showSelectedDisplay()
    {
      DisplayInfo di = selectedDisplay;
      _SUPPRESSCHANGES = true;
      bool hasDisplay = di != null;
      checkBox_enabled.Enabled = button_timing.Enabled = comboBox_pattern.Enabled = checkBox_tiled.Enabled = hasDisplay;
      if (hasDisplay)
      {
        checkBox_enabled.Checked = di.enabled;
        label_timing.Text = (di.forceMode == FORCEMODES.FORCEMODE.EDID && di.currentSupportedTiming != null)
          ? di.currentSupportedTiming.ToString()
          : di.hres + "x" + di.vres + " @" + di.refr + "hz " + di.bpp + "bpp";
        comboBox_pattern.Text = di.pattern;
        checkBox_tiled.Checked = di.tiled;
      }
      _SUPPRESSCHANGES = false;
    }

    private void listBox_displays_SelectedIndexChanged(object sender, EventArgs e)
    {
      showSelectedDisplay();
    }

    private void checkBox_enabled_CheckedChanged(object sender, EventArgs e)
    {
      if (_SUPPRESSCHANGES || selectedDisplay == null) return;
      selectedDisplay.enabled = checkBox_enabled.Checked;
    }

    private void comboBox_pattern_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (_SUPPRESSCHANGES || selectedDisplay == null) return;
      selectedDisplay.pattern = comboBox_pattern.Text;
    }

    private void checkBox_tiled_CheckedChanged(object sender, EventArgs e)
    {
      if (_SUPPRESSCHANGES || selectedDisplay == null) return;
      selectedDisplay.tiled = checkBox_tiled.Checked;
    }

    private void button_timing_Click(object sender, EventArgs e)
    {
      if (selectedDisplay == null) return;
      using (frm_TimingControls timing = new frm_TimingControls(this, selectedDisplay))
        timing.ShowDialog(this);
      showSelectedDisplay();
    }

    #region apply
    /// <summary>
    /// Sends each display's state as UPDATE commands, then FORCE.
    /// </summary>
    private void button_apply_Click(object sender, EventArgs e)
    {
      List<DisplayInfo> displays = _displays.ToList();
      runRequest(() => apply(displays), "Applied.");
    }

    internal void apply(List<DisplayInfo> displays)
    {
      foreach (DisplayInfo di in displays)
      {
        expectACK(request("UPDATE", di.name, "ENABLED", di.enabled ? "TRUE" : "FALSE"));
        if (!di.enabled) continue;
        if (di.forceMode == FORCEMODES.FORCEMODE.EDID)
        {
          SupportedTiming st = di.currentSupportedTiming;
          if (st != null && di.gpuType == FORCEMODES._NVIDIA)
            expectACK(request("UPDATE", di.name, "INDEX", st.index));
          else if (st != null)
            expectACK(request("UPDATE", di.name, "EDID", st.width, st.height, st.refresh, st.bpp));
        }
        else
          expectACK(request("UPDATE", di.name, "DEFINED", di.hres, di.vres, di.refr, di.bpp, di.scan, di.method));

        string pattern = di.pattern ?? "";
        if (pattern.StartsWith("BITMAPS"))
          expectACK(request("UPDATE", di.name, "BITMAP", pattern, di.tiled ? "TRUE" : "FALSE"));
        else if (pattern.StartsWith("VIDEOS"))
          expectACK(request("UPDATE", di.name, "VIDEO", pattern));
        else if (pattern != "")
          expectACK(request("UPDATE", di.name, "GENERATED", pattern));
      }
      expectACK(request("FORCE"));
      loadDisplays();
    }

    private static void expectACK(List<List<string>> replies)
    {
      List<string> last = replies.Last();
      if (last[0] != "ACK")
        throw new InvalidOperationException(last.Count > 1 && last[1] != "" ? last[1] : String.Join("|", last));
    }
    #endregion

    #region import
    private void button_importBitmap_Click(object sender, EventArgs e)
    {
      importFile(frm_FileImport.ImportType.BITMAP);
    }

    private void button_importVideo_Click(object sender, EventArgs e)
    {
      importFile(frm_FileImport.ImportType.VIDEO);
    }

    /// <summary>
    /// Asks for a file, starting in the folder last imported from, names it with frm_FileImport
    /// and sends it to the custom library.
    /// </summary>
    private void importFile(frm_FileImport.ImportType type)
    {
      bool bitmap = type == frm_FileImport.ImportType.BITMAP;
      openFileDialog_import.Filter = bitmap ? "Bitmaps (*.bmp)|*.bmp" : "Videos (*.avi;*.wmv;*.mp4)|*.avi;*.wmv;*.mp4";
      openFileDialog_import.InitialDirectory = bitmap ? GALTETIX.Properties.Settings.Default.IMPORTFOLDER_BITMAPS : GALTETIX.Properties.Settings.Default.IMPORTFOLDER_VIDEOS;
      if (openFileDialog_import.ShowDialog(this) != DialogResult.OK) return;

      FileInfo fi = new FileInfo(openFileDialog_import.FileName);
      if (bitmap) GALTETIX.Properties.Settings.Default.IMPORTFOLDER_BITMAPS = fi.DirectoryName;
      else GALTETIX.Properties.Settings.Default.IMPORTFOLDER_VIDEOS = fi.DirectoryName;
      GALTETIX.Properties.Settings.Default.Save();

      using (frm_FileImport import = new frm_FileImport(fi, type))
      {
        if (import.error || import.ShowDialog(this) != DialogResult.OK) return;
        string target = importTarget(import, type);
        runRequest(() => { synchronize(fi, target); loadDisplays(); }, "Imported " + target + ".");
      }
    }

    internal static string importTarget(frm_FileImport import, frm_FileImport.ImportType type)
    {
      return (type == frm_FileImport.ImportType.BITMAP ? "BITMAPS_C\\" : "VIDEOS_C\\") +
        import.label_resolution.Text + import.textBox_filename.Text + import.label_extension.Text;
    }

    /// <summary>
    /// SYNCHRONIZE, always overwriting: the program answers SYNCHRONIZE when it wants the bytes,
    /// then ACK once it has them.
    /// </summary>
    internal void synchronize(FileInfo source, string target)
    {
      byte[] bytes = File.ReadAllBytes(source.FullName);
      lock (_connectionLock)
      {
        _connection.client_writeToStream(STATICS.createDRADARIOMessage("SYNCHRONIZE", new List<object> { target, bytes.Length, "ALWAYS" }));
        List<string> reply = awaitMessage();
        if (reply[0] == "SYNCHRONIZE")
        {
          _connection.client_writeToStream(bytes.ToList());
          reply = awaitMessage();
        }
        expectACK(new List<List<string>> { reply });
      }
    }
    #endregion

    private void button_reinitialize_Click(object sender, EventArgs e)
    {
      runRequest(() => { request("INITIALIZE"); loadDisplays(); }, "Displays re-initialized.");
    }

    /// <summary>
    /// Runs the work on a worker thread and reports how it ended in the status line.
    /// </summary>
    private void runRequest(Action work, string done)
    {
      label_status.Text = "Working...";
      ThreadPool.QueueUserWorkItem(state =>
      {
        string status = done;
        try { work(); }
        catch (Exception ex) { status = "Error: " + ex.Message; }
        try { this.BeginInvoke(new Action(() => label_status.Text = status)); }
        catch { }
      });
    }
  }
}
