using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using GALTETIX.CLIBS;
using GALTETIX.DEBUG.EXCEPTIONS;

namespace GALTETIX.UPDATE
{
    /// <summary>
    /// One update package found on a removable drive. The version is the text after the last '_'
    /// of its name, e.g. "fw_17.bin" is version 17.
    /// </summary>
    public class UpdateFile
    {
        public string name;
        public string path;

        public UpdateFile(string path)
        {
            this.path = path;
            this.name = Path.GetFileName(path);
        }

        public void runUpdate()
        {
            AvailableUpdates.runUpdate(path);
        }
    }

    /// <summary>
    /// Update packages (*.bin, a zip archive) at the root of each removable drive. A package is
    /// applied by extracting it over the program's folder.
    /// </summary>
    public static class AvailableUpdates
    {
        public const string PACKAGE_PATTERN = "*.bin";

        private static List<UpdateFile> updates = new List<UpdateFile>();

        public static void searchUpdates()
        {
            List<UpdateFile> found = new List<UpdateFile>();
            foreach (DriveInfo d in CLibManager.FindRmvDrives())
            {
                try
                {
                    foreach (FileInfo fi in d.RootDirectory.GetFiles(PACKAGE_PATTERN))
                        found.Add(new UpdateFile(fi.FullName));
                }
                catch { }
            }
            updates = found;
        }

        public static bool hasUpdates()
        {
            return updates.Count > 0;
        }

        public static List<UpdateFile> getUpdates()
        {
            return updates.ToList();
        }

        public static List<String> getUpdatesStr()
        {
            return updates.Select(u => u.name).ToList();
        }

        /// <summary>
        /// fileName is the name of a package found by searchUpdates (in any case) or the path of a
        /// package. Throws NoUpdatesException when it is neither, or not a zip archive.
        /// </summary>
        public static void runUpdate(string fileName)
        {
            UpdateFile found = updates.Find(u => u.name.ToUpper() == fileName.ToUpper());
            string path = found != null ? found.path : fileName;
            if (!File.Exists(path) || !ZipFile.IsZipFile(path))
                throw new NoUpdatesException(fileName);

            using (ZipFile zip = ZipFile.Read(path))
                zip.ExtractAll(STATICHELPERS.getExecutingPath(), ExtractExistingFileAction.OverwriteSilently);
        }
    }
}
