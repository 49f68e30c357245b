/*
 * Copies custom bitmap and video files from removable drives into local folders, and can delete or
 * prune those local copies. Each public entry point follows the same sequence: it sets a status
 * string on ControlForm.fpgui._detailText, calls the private import or wipe helpers, shows "Done."
 * for 650 ms, and then sets the text to the current category's detail title. For an import,
 * findDirectories uses FindRmvDrives to locate the matching folder at the root of each removable
 * drive. copyToFolder then copies every file with a listed extension from that folder and its
 * subfolders into one flat local folder. Errors are logged through ELog and shown briefly per file
 * or per drive, and the remaining work continues.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GALTETIX.DEBUG;

namespace GALTETIX.CLIBS
{
  public static class CLibManager
  {
    /// <summary>
    /// These local paths are relative, so they resolve against the process's current directory. The
    /// trailing backslash is required because copyToFolder builds each destination by concatenating
    /// this path with the file name.
    /// </summary>
    private static string _CUSTOM_BMP_LOC = "BITMAPS_C\\";
    private static string _CUSTOM_VID_LOC = "VIDEOS_C\\";
    /// <summary>
    /// These are the folder names searched for directly under each removable drive's root. They
    /// match the local folder names without the trailing separator.
    /// </summary>
    private static string _FMT_BMP = "BITMAPS_C";
    private static string _FMT_VID = "VIDEOS_C";

    public static string CUSTOM_BMP_LOC { get { return _CUSTOM_BMP_LOC; } }
    public static string CUSTOM_VID_LOC { get { return _CUSTOM_VID_LOC; } }
    public static string FMT_BMP { get { return _FMT_BMP; } }
    public static string FMT_VID { get { return _FMT_VID; } }

    /// <summary>
    /// The extensions are stored without a dot. copyToFolder prefixes "*." to build a search
    /// pattern, and the clean methods prefix "." to compare against FileInfo.Extension.
    /// </summary>
    private static List<string> _BMP_EXT;
    private static List<string> _VID_EXT;

    public static List<string> BMP_EXT { get { return _BMP_EXT; } }
    public static List<string> VID_EXT { get { return _VID_EXT; } }

    /// <summary>
    /// This runs once before the class is first used. If creating a folder fails, the error is
    /// logged and swallowed, so the extension lists are still built; later operations on a missing
    /// folder then fail inside their own catch blocks instead.
    /// </summary>
    static CLibManager()
    {
      try 
      {
        if(!Directory.Exists(_CUSTOM_BMP_LOC))
          Directory.CreateDirectory(_CUSTOM_BMP_LOC);
        if(!Directory.Exists(_CUSTOM_VID_LOC))
          Directory.CreateDirectory(_CUSTOM_VID_LOC);
      }
      catch(Exception e) 
      {
        ELog.SaveException(e, "CLibManager could not create directories");
      }
      _BMP_EXT = new List<string>();
      _BMP_EXT.Add("bmp");
      _BMP_EXT.Add("jpg");

      _VID_EXT = new List<string>();
      _VID_EXT.Add("avi");
      _VID_EXT.Add("wmv");
      _VID_EXT.Add("mp4");
    }

    /// <summary>
    /// Imports bitmaps first and videos second. Thread.Sleep blocks the calling thread, so "Done."
    /// stays up for at least 650 ms unless another thread changes the text. The final line indexes
    /// _Categories by currentCategory, so it relies on that index being valid.
    /// </summary>
    public static void Import()
    {
      ControlForm.fpgui._detailText = "Freeing resources...";
      GC.Collect();
      ImportBMP();
      ImportVID();
      ControlForm.fpgui._detailText = "Done.";
      System.Threading.Thread.Sleep(650);
      ControlForm.fpgui._detailText = ControlForm.fpgui._Categories[ControlForm.fpgui.currentCategory].detailTitle(ControlForm.fpgui.currentDetail);
    }
    /// <summary>
    /// Follows the same sequence as Import but imports bitmaps only.
    /// </summary>
    public static void ImportBitmaps()
    {
      ControlForm.fpgui._detailText = "Freeing resources...";
      GC.Collect();
      ImportBMP();
      ControlForm.fpgui._detailText = "Done.";
      System.Threading.Thread.Sleep(650);
      ControlForm.fpgui._detailText = ControlForm.fpgui._Categories[ControlForm.fpgui.currentCategory].detailTitle(ControlForm.fpgui.currentDetail);
    }
    /// <summary>
    /// Follows the same sequence as Import but imports videos only.
    /// </summary>
    public static void ImportVideos()
    {
      ControlForm.fpgui._detailText = "Freeing resources...";
      GC.Collect();
      ImportVID();
      ControlForm.fpgui._detailText = "Done.";
      System.Threading.Thread.Sleep(650);
      ControlForm.fpgui._detailText = ControlForm.fpgui._Categories[ControlForm.fpgui.currentCategory].detailTitle(ControlForm.fpgui.currentDetail);
    }

    /// <summary>
    /// Deletes every top-level file in both local folders, whatever its extension. Clean, by
    /// contrast, removes only the files with unlisted extensions.
    /// </summary>
    public static void Wipe()
    {
      ControlForm.fpgui._detailText = "Freeing resources...";
      GC.Collect();
      WipeBMP();
      WipeVID();
      ControlForm.fpgui._detailText = "Done.";
      System.Threading.Thread.Sleep(650);
      ControlForm.fpgui._detailText = ControlForm.fpgui._Categories[ControlForm.fpgui.currentCategory].detailTitle(ControlForm.fpgui.currentDetail);
    }
    public static void WipeBitmaps()
    {
      ControlForm.fpgui._detailText = "Freeing resources...";
      GC.Collect();
      WipeBMP();
      ControlForm.fpgui._detailText = "Done.";
      System.Threading.Thread.Sleep(650);
      ControlForm.fpgui._detailText = ControlForm.fpgui._Categories[ControlForm.fpgui.currentCategory].detailTitle(ControlForm.fpgui.currentDetail);
    }
    public static void WipeVideos()
    {
      ControlForm.fpgui._detailText = "Freeing resources...";
      GC.Collect();
      WipeVID();
      ControlForm.fpgui._detailText = "Done.";
      System.Threading.Thread.Sleep(650);
      ControlForm.fpgui._detailText = ControlForm.fpgui._Categories[ControlForm.fpgui.currentCategory].detailTitle(ControlForm.fpgui.currentDetail);
    }

    /// <summary>
    /// Unlike Import and Wipe, this does not call GC.Collect. It only removes local files whose
    /// extension is not in BMP_EXT or VID_EXT.
    /// </summary>
    public static void Clean()
    {
      ControlForm.fpgui._detailText = "Cleaning bitmap directory...";
      cleanBitmaps();
      ControlForm.fpgui._detailText = "Cleaning video directory...";
      cleanVideos();
      ControlForm.fpgui._detailText = "Done.";
      System.Threading.Thread.Sleep(650);
      ControlForm.fpgui._detailText = ControlForm.fpgui._Categories[ControlForm.fpgui.currentCategory].detailTitle(ControlForm.fpgui.currentDetail);
    }

    /// <summary>
    /// Collects every folder named fmt directly under the root of each removable drive; for
    /// example, BITMAPS_C on both E:\ and F:\ yields two entries. If a drive throws while being
    /// enumerated, it is logged noisily (which also flashes the LED) and skipped. The result is an
    /// empty list when there are no removable drives or no matching folders.
    /// </summary>
    public static List<DirectoryInfo> findDirectories(string fmt)
    {
      List<DirectoryInfo> _dirs = new List<DirectoryInfo>();
      List<DriveInfo> _drvs = FindRmvDrives();
      if(_drvs.Count > 0) 
      {
        foreach(DriveInfo d in _drvs) 
        {
          try
          {
            _dirs.AddRange(d.RootDirectory.EnumerateDirectories(fmt, SearchOption.TopDirectoryOnly));
          }
          catch(Exception e) 
          {
            ControlForm.fpgui._detailText = "DRV ENUM ERROR";
            ELog.SaveExceptionNoisy(e, "Error reading removable drives");
            System.Threading.Thread.Sleep(650);
          }
        }
      }
      return _dirs;
    }
    /// <summary>
    /// If GetDrives or a DriveType read throws, the drives already added are kept and the partial
    /// list is returned.
    /// </summary>
    public static List<DriveInfo> FindRmvDrives() {
      List<DriveInfo> _removables = new List<DriveInfo>();
      try {
        foreach(DriveInfo d in DriveInfo.GetDrives())
          if(d.DriveType == DriveType.Removable) _removables.Add(d);
      }
      catch(Exception e) {
        ControlForm.fpgui._detailText = "DRV RD ERROR";
        ELog.SaveException(e, "Error reading removable drives");
        System.Threading.Thread.Sleep(650);
      }
      return _removables;
    }

    /// <summary>
    /// "No bitmaps found" means that no BITMAPS_C folder exists on any removable drive. A matching
    /// folder that holds no images still shows "Copying bitmaps..." and copies nothing.
    /// </summary>
    private static void ImportBMP()
    {
      ControlForm.fpgui._detailText = "Searching for files...";
      List<DirectoryInfo> _bitmapLocs = findDirectories(_FMT_BMP);
      if(_bitmapLocs.Count > 0) 
      {
        ControlForm.fpgui._detailText = "Copying bitmaps...";
        foreach (DirectoryInfo _bitmapLoc in _bitmapLocs)
          copyToFolder(_bitmapLoc, _CUSTOM_BMP_LOC, _BMP_EXT);
      }
      else { ControlForm.fpgui._detailText = "No bitmaps found"; }
    }
    /// <summary>
    /// Mirrors ImportBMP, but uses the VIDEOS_C folders, the local video folder and the VID_EXT
    /// list.
    /// </summary>
    private static void ImportVID()
    {
      ControlForm.fpgui._detailText = "Searching for files...";
      List<DirectoryInfo> _videoLocs = findDirectories(_FMT_VID);
      if(_videoLocs.Count > 0) 
      {
        ControlForm.fpgui._detailText = "Copying videos...";
        foreach (DirectoryInfo _videoLoc in _videoLocs)
          copyToFolder(_videoLoc, _CUSTOM_VID_LOC, _VID_EXT);
      }
      else { ControlForm.fpgui._detailText = "No videos found"; }
    }
     
    /// <summary>
    /// EnumerateFiles() without a pattern lists only top-level files, so subfolders are left
    /// untouched. If one file fails to delete, it is logged and the loop goes on. If enumeration
    /// itself fails, for example because the folder is missing, the whole wipe ends at the outer
    /// catch.
    /// </summary>
    private static void WipeBMP()
    {
      ControlForm.fpgui._detailText = "Deleting custom bitmaps...";
      try
      {
        DirectoryInfo _clibBmp = new DirectoryInfo(_CUSTOM_BMP_LOC);
        foreach (FileInfo _fileInfo in _clibBmp.EnumerateFiles())
        {
          try
          {
            _fileInfo.Delete();
          }
          catch(Exception e) 
          {
            ControlForm.fpgui._detailText = "WIPE ERROR: "+_fileInfo.Name;
            ELog.SaveException(e, "Wipe error: could not delete image file " + _fileInfo.ToString());
            System.Threading.Thread.Sleep(650);
          }
        }
      }
      catch(Exception e) 
      {
        ControlForm.fpgui._detailText = "BMP ENUM ERROR";
        ELog.SaveException(e, "Error enumerating image files for deletion");
        System.Threading.Thread.Sleep(650);
      }
    }
    /// <summary>
    /// Mirrors WipeBMP for the local video folder.
    /// </summary>
    private static void WipeVID()
    {
      ControlForm.fpgui._detailText = "Deleting custom videos...";
      try
      {
        DirectoryInfo _clibVid = new DirectoryInfo(_CUSTOM_VID_LOC);
        foreach (FileInfo _fileInfo in _clibVid.EnumerateFiles())
        {
          try
          {
            _fileInfo.Delete();
          }
          catch(Exception e) 
          {
            ControlForm.fpgui._detailText = "WIPE ERROR: "+_fileInfo.Name;
            ELog.SaveException(e, "Wipe error: could not delete video file " + _fileInfo.ToString());
            System.Threading.Thread.Sleep(650);
          }
        }
      }
      catch(Exception e) 
      {
        ControlForm.fpgui._detailText = "VID ENUM ERROR";
        ELog.SaveException(e, "Error enumerating video files for deletion");
        System.Threading.Thread.Sleep(650);
      }
    }

    /// <summary>
    /// Runs one recursive search per extension and copies each match to dest plus its bare file
    /// name, overwriting any existing file. Files with the same name from different subfolders or
    /// drives therefore overwrite one another, and the last one copied wins. A failed copy is
    /// logged and skipped. A failed enumeration abandons the remaining extensions for this folder
    /// only.
    /// </summary>
    private static void copyToFolder(DirectoryInfo contents, string dest, List<string> extlist)
    {
      try
      {
        foreach (string ext in extlist)
        {
          // For example, ext "bmp" gives the pattern "*.bmp", so E:\BITMAPS_C\set1\a.bmp is copied
          // to BITMAPS_C\a.bmp.
          foreach (FileInfo _fileInfo in contents.EnumerateFiles("*."+ext, SearchOption.AllDirectories))
          {
            try
            {
              _fileInfo.CopyTo(dest + _fileInfo.Name, true);
            }
            catch(Exception e) 
            {
              ControlForm.fpgui._detailText = "CPY ERROR: "+_fileInfo.Name;
              ELog.SaveExceptionNoisy(e, "Error copying file " + _fileInfo.ToString());
              System.Threading.Thread.Sleep(650);
            }
          }
        }
      }
      catch(Exception e) 
      {
        ControlForm.fpgui._detailText = "ENUM ERROR: "+contents.Name;
        ELog.SaveExceptionNoisy(e, "Error enumerating drive " + contents.ToString());
        System.Threading.Thread.Sleep(650);
      }
    }

    /// <summary>
    /// Keeps only top-level files whose extension equals a listed one, ignoring case. For example,
    /// "A.JPG" is kept, while "a.png" and a file with no extension (Extension is "") are deleted.
    /// </summary>
    private static void cleanBitmaps()
    {
      DirectoryInfo _clibBmp = new DirectoryInfo(_CUSTOM_BMP_LOC);
      bool _listedExt;
      try
      {
        foreach (FileInfo _fileInfo in _clibBmp.EnumerateFiles())
        {
          // The flag must be reset for each file; otherwise one match would protect every file
          // after it.
          _listedExt = false;
          foreach(string ext in _BMP_EXT)
            if(string.Equals(_fileInfo.Extension, "." + ext, StringComparison.OrdinalIgnoreCase))
              _listedExt = true;
          if(!_listedExt)
            if(_fileInfo.Exists)
            {
              try 
              {
                _fileInfo.Delete();
              }
              catch(Exception e) 
              {
                ControlForm.fpgui._detailText = "DEL ERROR: "+_fileInfo.Name;
                ELog.SaveException(e, "Error deleting image file " + _fileInfo.ToString());
                System.Threading.Thread.Sleep(650);
              }
            }
        }
      }
      catch(Exception e) 
      {
        ControlForm.fpgui._detailText = "BMP ENUM ERROR";
        ELog.SaveException(e, "Error enumerating image files");
        System.Threading.Thread.Sleep(650);
      }
    }
    /// <summary>
    /// Applies the same rule as cleanBitmaps to the local video folder, checking against VID_EXT.
    /// </summary>
    private static void cleanVideos()
    {
      DirectoryInfo _clibVid = new DirectoryInfo(_CUSTOM_VID_LOC);
      bool _listedExt;
      try
      {
        foreach (FileInfo _fileInfo in _clibVid.EnumerateFiles())
        {
          _listedExt = false;
          foreach(string ext in _VID_EXT)
            if(string.Equals(_fileInfo.Extension, "." + ext, StringComparison.OrdinalIgnoreCase))
              _listedExt = true;
          if(!_listedExt)
            if(_fileInfo.Exists)
            {
              try 
              {
                _fileInfo.Delete();
              }
              catch(Exception e) 
              {
                ControlForm.fpgui._detailText = "DEL ERROR: "+_fileInfo.Name;
                ELog.SaveException(e, "Error deleting video file " + _fileInfo.ToString());
                System.Threading.Thread.Sleep(650);
              }
            }
        }
      }
      catch(Exception e) 
      {
        ControlForm.fpgui._detailText = "VID ENUM ERROR";
        ELog.SaveException(e, "Error enumerating video files");
        System.Threading.Thread.Sleep(650);
      }
    }
  }
}
