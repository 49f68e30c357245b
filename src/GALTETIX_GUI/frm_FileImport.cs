/*
 * A dialog that proposes the name under which an image or video file is imported: a resolution
 * prefix label, an editable base name and an extension label. The constructor picks the setup by
 * file extension. BMP sizes come from loading the image, while AVI, WMV and MP4 sizes come from
 * parsing ffmpeg's stream report. Any other extension falls back to the given ImportType.
 * getImportName strips a leading "WIDTHxHEIGHT_" from the file name, and the Import button removes
 * spaces from the edited name before the dialog closes with OK.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace GALTETIX_GUI
{
  public partial class frm_FileImport : Form
  {
    public enum ImportType {BITMAP, VIDEO};
    /// <summary>
    /// Used only by the fallback path for unlisted extensions.
    /// </summary>
    public ImportType importType;
    private FileInfo sourceFile;
    /// <summary>
    /// Set when the fallback setup throws.
    /// </summary>
    public bool error = false;
    public frm_FileImport(FileInfo fi, ImportType it)
    {
      InitializeComponent();
      sourceFile = fi;
      importType = it;
      this.Text = "Importing: " + sourceFile.Name + "...";
      // Upper-casing lets ".bmp" and ".BMP" match alike; exceptions thrown by the listed cases
      // reach the constructor's caller.
      switch (fi.Extension.ToUpper())
	  {
	  case ".BMP":
        setupLabels_bitmaps(fi);
        return;
	  case ".AVI":
        setupLabels_video(fi);
        return;
	  case ".WMV":
        setupLabels_video(fi);
        return;
	  case ".MP4":
        setupLabels_video(fi);
        return;
	  default:
        break;
	  }
      // Only this fallback path is guarded. A failure there shows a message and sets error; the
      // form is not shown yet, so the Cancel click does nothing and the caller checks error
      // before showing it.
      try
     { setupLabels(fi, importType); }
      catch
     {
        MessageBox.Show("Import Error", fi.Name);
        button_cancel.PerformClick();
        error=true;
       }
    }

    /// <summary>
    /// The BITMAP case has no guard, so a load failure reaches the constructor's catch; the VIDEO
    /// case swallows its own errors and can leave the labels partly filled.
    /// </summary>
    private void setupLabels(FileInfo fi, ImportType importType)
    {
      switch (importType)
      {
        case ImportType.BITMAP:
          { // show bmp specific label info
            label_message.Text = "Import image file with name:";
            label_extension.Text = fi.Extension.ToUpper();
            textBox_filename.Text = getImportName(fi.Name.ToUpper());
            // Disposing the image releases the file that Image.FromFile keeps open.
            using (Image img = Image.FromFile(fi.FullName))
            { label_resolution.Text = img.Width.ToString() + "x" + img.Height.ToString() + "_"; }
          }
          break;
        case ImportType.VIDEO:
          {
            try
            {
              // show video specific label info
              string videoType = fi.Extension.ToUpper();
              label_message.Text = "Import video file with name:";
              label_extension.Text = videoType;
              string width, height;
              setupLabels_ffmpeg(fi, out width, out height);
              label_resolution.Text = width + "x" + height + "_";
              textBox_filename.Text = getImportName(fi.Name.ToUpper());
            }
            catch { }
            break;
          }

      }
    }

    private string getImportName(string p)
    {
      // try to remove resolution from filename
      string returnName;
      try
      {
        // For a name without a numeric prefix, such as "HOLIDAY.BMP", Convert throws a
        // FormatException and the catch falls through to the plain name. A zero width, as in
        // "0X480_A.BMP", also skips stripping.
        string xRes = p.Split('X').First();
        if (Convert.ToInt32(xRes) != 0)
        { // the first element was numeric.... probably a resolution
          string yRes = p.Split('_').First().Split('X').Last();
          if (Convert.ToInt32(yRes) != 0)
          { // the second element was numeric... probably a resolution
            // Takes the text after the first underscore, so "640X480_MY_CLIP.AVI" yields
            // "MY_CLIP".
            returnName = p.Substring(p.IndexOf('_') + 1).Split('.').First();
            return returnName;
          }
        }
      }
      catch { }
      // Keeps the text before the first dot, so "A.B.BMP" gives "A".
      return p.Split('.').First();
    }

    private void setupLabels_video(FileInfo fi)
    {
      string videoType = fi.Extension.ToUpper();
      label_message.Text = "Import video file with name:";
      label_extension.Text = videoType;
      string width, height;
      setupLabels_ffmpeg(fi, out width, out height);
      label_resolution.Text = width + "x" + height + "_";
      textBox_filename.Text = getImportName(fi.Name.ToUpper());
    }

    /// <summary>
    /// ffmpeg given only an input prints the stream description to standard error, which is what
    /// gets parsed here.
    /// </summary>
    private static void setupLabels_ffmpeg(FileInfo fi, out string width, out string height)
    {
      width = "";
      height = "";
      ProcessStartInfo start = new ProcessStartInfo();
      start.CreateNoWindow = true;
      start.WindowStyle = ProcessWindowStyle.Hidden;
      start.UseShellExecute = false;
      start.FileName = @"_PROCS\ffmpeg.exe";
      start.RedirectStandardError = true;
      start.RedirectStandardOutput = true;

      string arguments = String.Format("-i \"{0}\"", fi.FullName);
      start.Arguments = arguments;

      string result = null;
      StreamReader streamReader  = null;
      try
      {
        Process P = Process.Start(start);
        streamReader = P.StandardError;
        // Standard error is read to the end before WaitForExit, so a full pipe cannot block the
        // wait.
        result = streamReader.ReadToEnd();
        P.WaitForExit();
        P.Close();

      }
      catch (Exception ex)
      {
        // If the start fails, the exception text is searched instead, which normally leaves width
        // and height empty.
        result = ex.Message;
      }
      finally
      {
        if ( streamReader != null ) streamReader.Close();
      }

      // Takes the first 2–4 digit by 2–4 digit pair, so "Stream #0:0: Video: 1280x720" gives
      // "1280" and "720". No match leaves both empty, and the label shows "x_".
      Regex resolutionRegEx = new Regex(@"(\d{2,4})x(\d{2,4})");
      Match resolutionMatch = resolutionRegEx.Match(result);
      if ( resolutionMatch.Success )
      {
        width = resolutionMatch.Groups[1].Value;
        height = resolutionMatch.Groups[2].Value;
      }
    }

    private void setupLabels_bitmaps(FileInfo fi)
    {
        label_message.Text = "Import bitmap file with name:";
        label_extension.Text = ".BMP";
        textBox_filename.Text = getImportName(fi.Name.ToUpper());
        using (Image img = Image.FromFile(fi.FullName))
        { label_resolution.Text = img.Width.ToString() + "x" + img.Height.ToString() + "_"; }
    }

    private void frm_FileImport_Load(object sender, EventArgs e)
    {

    }

    private void button_import_Click(object sender, EventArgs e)
    {
      String name = textBox_filename.Text;
      // The Import button's DialogResult is OK, so the dialog closes after this handler with the
      // space-free name left in the public text box.
      textBox_filename.Text = name.Replace(" ", "");
    }
  }
}
