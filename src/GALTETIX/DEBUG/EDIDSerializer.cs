/*
 * Writes the EDID blocks of each detected display as text files, both locally under _DEBUG\EDID\
 * and at the root of every removable drive. SaveAllDisplays creates one instance for each
 * DISPLAYINFO in ControlForm.disps_displayInformationList. The constructor copies the block list,
 * cleans the display name for use in file names, and renders both output formats once: hex with
 * offsets (ECD) and decimal with tabs (TXT). The save methods then only write those stored strings
 * to timestamped files. A write failure is logged through ELog and the next target is tried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using GALTETIX.STRUCTS;

namespace GALTETIX.DEBUG
{
  public class EDIDSerializer
  {
    //SATELITE classes to serialize all displays as EDID block chains.
    public static string _EDID_SAVE_LOC = "_DEBUG\\EDID\\";
    public static string EDID_SAVE_LOC { get { return _EDID_SAVE_LOC; } }

    private static List<string> _RMV_PATHS;
    /// <summary>
    /// Every read rescans the drives and refills the single shared static list in place. Callers
    /// iterate the returned object, which the next read clears and refills.
    /// </summary>
    public static List<string> RMV_PATHS { get {FindRmvDrives();ValidateRmvDrives();return _RMV_PATHS;} }

    private List<byte[]> EDID;
    private string ECD;
    private string TXT;
    private string DispName;

    /// <summary>
    /// Matches the characters that Windows file names cannot contain (\ / : * ? " &lt; &gt; |) plus
    /// newline.
    /// </summary>
    private static Regex DisplaySavename = new Regex("[\\\\/:*?\"<>|\n]");

    /// <summary>
    /// There is no try here, so a failure to create the folder surfaces as a type-initializer
    /// exception the first time the class is used.
    /// </summary>
    static EDIDSerializer() {
      if(!Directory.Exists(_EDID_SAVE_LOC))
        Directory.CreateDirectory(_EDID_SAVE_LOC);
      _RMV_PATHS = new List<string>();
    }

    public static void SaveAllDisplays() {
      EDIDSerializer _ed;
      foreach(DISPLAYINFO _di in ControlForm.disps_displayInformationList) 
      {
        _ed = new EDIDSerializer(_di);
        _ed.SaveAll();
      }
    }
    
    /// <summary>
    /// Removes the disallowed characters, trims the ends, then turns each remaining space into an
    /// underscore. For example, " Panel A/B 24 " becomes " Panel AB 24 ", then "Panel AB 24", then
    /// "Panel_AB_24".
    /// </summary>
    public static string CleanFilename(string fn)
    {
      string _cleaned = DisplaySavename.Replace(fn, "");
      _cleaned = _cleaned.Trim();
      _cleaned = _cleaned.Replace(' ', '_');
      return _cleaned;
    }

    /// <summary>
    /// Clears the list first so that drives removed since the last read drop out. Root FullName
    /// values such as "E:\" end with a separator, so the save methods can append file names
    /// directly.
    /// </summary>
    private static void FindRmvDrives() {
      _RMV_PATHS.Clear();
      List<DriveInfo> _removables = new List<DriveInfo>();
      foreach(DriveInfo d in DriveInfo.GetDrives())
        if(d.DriveType == DriveType.Removable) _removables.Add(d);
      if(_removables.Count > 0) {
        foreach(DriveInfo dr in _removables) {
          _RMV_PATHS.Add(dr.RootDirectory.FullName);
        }
      }
    }
    /// <summary>
    /// Keeps only the roots that Directory.Exists confirms at this moment.
    /// </summary>
    private static void ValidateRmvDrives() {
      List<string> _valid = new List<string>();
      foreach(string dr in _RMV_PATHS) {
        if(Directory.Exists(dr)) _valid.Add(dr);
      }
      _RMV_PATHS.Clear();
      _RMV_PATHS.AddRange(_valid);
    }

    /// <summary>
    /// The List constructor copies the outer list, but the byte arrays inside it are still the same
    /// ones held by di. Both texts are rendered here, so later changes to di do not reach the saved
    /// output.
    /// </summary>
    private EDIDSerializer(DISPLAYINFO di) {
      this.EDID = new List<byte[]>(di.nvid_EDID);
      this.DispName = CleanFilename(di.nvid_name);
      this.ParseECD();
      this.ParseTXT();
    }

    private void SaveAll() {
      this.SaveLocal();
      this.SaveRmv();
    }
    private void SaveECD() {
      this.SaveLocalECD();
      this.SaveRmvECD();
    }
    private void SaveTXT() {
      this.SaveLocalTXT();
      this.SaveRmvTXT();
    }
    private void SaveLocal() {
      this.SaveLocalECD();
      this.SaveLocalTXT();
    }
    private void SaveRmv() {
      this.SaveRmvECD();
      this.SaveRmvTXT();
    }

    private void SaveLocalECD() 
    {
      try 
      {
        // The millisecond timestamp makes each name distinct per call. Because append is true, a
        // file that already has the same name would be extended rather than replaced.
        using(StreamWriter w = new StreamWriter(_EDID_SAVE_LOC + DateTime.Now.ToString("yyyy-MM-dd-HHmmssfff") + "_" + DispName + ".ECD", true)) 
        {
          w.Write(this.ECD);
        }
      }
      catch(Exception e){ELog.SaveException(e, "Error saving local ECD");}
    }
    private void SaveLocalTXT() {
      try {
        using(StreamWriter w = new StreamWriter(_EDID_SAVE_LOC + DateTime.Now.ToString("yyyy-MM-dd-HHmmssfff") + "_" + DispName + ".txt", true)) {
          w.Write(this.TXT);
        }
      }
      catch(Exception e){ELog.SaveException(e, "Error saving local TXT");}
    }
    private void SaveRmvECD() 
    {
      // Reading RMV_PATHS here triggers a drive rescan, and SaveRmvTXT triggers another, so the
      // two formats could land on different drive sets.
      foreach(string path in RMV_PATHS) {
        try 
        {
          using(StreamWriter w = new StreamWriter(path + DateTime.Now.ToString("yyyy-MM-dd-HHmmssfff") + "_" + DispName + ".ECD", true)) 
          {
            w.Write(this.ECD);
          }
        }
        catch(Exception e){ELog.SaveException(e, "Error saving ECD to removable drive "+path);}
      }
    }
    private void SaveRmvTXT() {
      foreach(string path in RMV_PATHS) {
        try {
          using(StreamWriter w = new StreamWriter(path + DateTime.Now.ToString("yyyy-MM-dd-HHmmssfff") + "_" + DispName + ".txt", true)) {
            w.Write(this.TXT);
          }
        }
        catch(Exception e){ELog.SaveException(e, "Error saving TXT to removable drive "+path);}
      }
    }
    /// <summary>
    /// groupCount counts bytes for a double space after every 4th, lineCount for a line break and
    /// "$offset - " prefix every 8th, and blockNumber numbers the blocks. Both counters reset for
    /// each block. Example: byte 9 starts the line "$08 - ".
    /// </summary>
    private void ParseECD() {
      StringBuilder _sb = new StringBuilder();
      int groupCount = 1; int lineCount = 1; int blockNumber = 0;
      _sb.Append(";Created with the Meltenex DRADARIO-2100 to work as a Unigraf ECD file\n;" + this.DispName + "\n");
      foreach (byte[] b in this.EDID) 
      {
        _sb.Append(";Block #" + blockNumber + ":\n");
        foreach (byte by in b) 
        {
          if (lineCount % 8 == 1) 
          {
            _sb.Append("$" + (lineCount-1).ToString("X2") + " - ");
          }
          // After each fourth byte the separator is two spaces instead of one, and after each
          // eighth byte a newline follows. For example, bytes 1–8 render as "$00 - b1 b2 b3 b4  b5
          // b6 b7 b8  \n".
          _sb.Append(by.ToString("X2") + (groupCount % 4 == 0 ? "  " : " ") + (lineCount % 8 == 0 ? "\n" : ""));
          groupCount++;
          lineCount++;
        }
        blockNumber++;
        // Resetting the counters makes the offsets and grouping restart at $00 for each block.
        groupCount = 1;
        lineCount = 1;
      }
      _sb.Append(";End of file\n");
      this.ECD = _sb.ToString();
    }
    /// <summary>
    /// Uses the same counters and reset as ParseECD, but writes decimal values (255 rather than
    /// FF), uses tabs instead of spaces, and has no offset prefix.
    /// </summary>
    private void ParseTXT() {
      StringBuilder _sb = new StringBuilder();
      int groupCount = 1; int lineCount = 1; int blockNumber = 0;
      _sb.Append(DispName + "\n\nEDID INFORMATION:");
      foreach (byte[] b in this.EDID) {
        _sb.Append("\nBlock " + blockNumber + ":\n");
        foreach (byte by in b) {
          _sb.Append(by.ToString() + (groupCount % 4 == 0 ? "\t\t" : "\t") + (lineCount % 8 == 0 ? "\n" : ""));
          groupCount++;
          lineCount++;
        }
        blockNumber++;
        groupCount = 1;
        lineCount = 1;
      }
      _sb.Append("END EDID INFORMATION\n");
      this.TXT = _sb.ToString();
    }
  }
}
