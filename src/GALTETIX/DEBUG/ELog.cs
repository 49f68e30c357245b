/*
 * Appends error and exception entries to _DEBUG\ERROR.VPLOG, creating the folder and an empty file
 * the first time the class is used. Each entry is a blank line, a header with a timestamp, a
 * message line and a line of equals signs; exception entries also include e.ToString(). The noisy
 * overloads call LCDCONTROL.LEDFlash before writing. ExportErrorLog copies the log to the root of
 * every removable drive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using GALTETIX.STRUCTS;

namespace GALTETIX.DEBUG
{
  public static class ELog
  {
    private static string _ERROR_SAVE_LOC = "_DEBUG\\";
    private static string _ERROR_LOG_FN = "ERROR.VPLOG";
    private static string _ERROR_LOG_FN_E = "ERROR.VPLOG";

    public static string ERROR_SAVE_LOC { get { return _ERROR_SAVE_LOC; } }
    public static string ERROR_LOG_FN { get { return _ERROR_LOG_FN; } }

    static ELog() {
      if(!Directory.Exists(_ERROR_SAVE_LOC))
        Directory.CreateDirectory(_ERROR_SAVE_LOC);
      // Only creates the file when it is missing, so an existing log is never truncated.
      if(!File.Exists(_ERROR_SAVE_LOC + _ERROR_LOG_FN)) 
      {
        StreamWriter streamWriter = File.CreateText(_ERROR_SAVE_LOC + _ERROR_LOG_FN);
        streamWriter.Close();
      }
  }

    /// <summary>
    /// Nothing here catches errors, so a write failure propagates to the caller. The timestamp puts
    /// "-" between date and time, whereas SaveException uses a space.
    /// </summary>
    public static void SaveError(string error) 
    {
      using (StreamWriter w = File.AppendText(ERROR_SAVE_LOC+ERROR_LOG_FN)) 
      {
        w.Write("\nLOG ENTRY: ERROR");
        w.WriteLine(" (" + DateTime.Now.ToString("yyyy-MM-dd-HH:mm:ss.fff")+")");
        w.WriteLine("Message: " + error);
        w.WriteLine("============================================================");
      }
    }
    public static void SaveException(Exception e)
    {
      ELog.SaveException(e, "n/a");
    }
    /// <summary>
    /// The write is not guarded, so an I/O failure here escapes even when the caller is already
    /// inside its own catch block.
    /// </summary>
    public static void SaveException(Exception e, string customMessage)
    {
      using(StreamWriter w = File.AppendText(ERROR_SAVE_LOC+ERROR_LOG_FN))
      {
        w.Write("\nLOG ENTRY: EXCEPTION");
        w.WriteLine(" (" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + ")");
        w.WriteLine("Message: " + customMessage);
        w.WriteLine(e.ToString());
        w.WriteLine("============================================================");
      }
    }
    public static void SaveExceptionNoisy(Exception e) 
    {
      LCDCONTROL.LEDFlash();
      ELog.SaveException(e, "n/a");
    }
    public static void SaveExceptionNoisy(Exception e, string customMessage) 
    {
      LCDCONTROL.LEDFlash();
      ELog.SaveException(e, customMessage);
    }

    /// <summary>
    /// Gets the drive roots from EDIDSerializer.RMV_PATHS, which rescans the drives on each read.
    /// If the copy to one drive fails, it is logged noisily and the next drive is tried. Whatever
    /// happens, the method ends by showing "Done." and restoring the detail title.
    /// </summary>
    public static void ExportErrorLog()
    {
      ControlForm.fpgui._detailText = "Exporting Error Log...";
      try
      {
        FileInfo _debugLog = new FileInfo(ERROR_SAVE_LOC + ERROR_LOG_FN);
        foreach(string path in EDIDSerializer.RMV_PATHS) 
        {
          try
          {
            // Overwrites any previous export. For example, the root "E:\" gives the destination
            // "E:\ERROR.VPLOG".
            _debugLog.CopyTo(path + _ERROR_LOG_FN_E, true);
          }
          catch(Exception e) 
          {
            ControlForm.fpgui._detailText = "EXPORT ERROR";
            ELog.SaveExceptionNoisy(e, "Error copying error log to " + path);
            System.Threading.Thread.Sleep(650);
          }
        }
      }
      catch(Exception e)
      {
        ControlForm.fpgui._detailText = "EXPORT ERROR";
        ELog.SaveException(e, "Error getting error log " + ERROR_SAVE_LOC + ERROR_LOG_FN);
        System.Threading.Thread.Sleep(650);
      }
      ControlForm.fpgui._detailText = "Done.";
      System.Threading.Thread.Sleep(650);
      ControlForm.fpgui._detailText = ControlForm.fpgui._Categories[ControlForm.fpgui.currentCategory].detailTitle(ControlForm.fpgui.currentDetail);
    }
  }
}
