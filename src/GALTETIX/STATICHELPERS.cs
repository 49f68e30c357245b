using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using Ionic.Zip;


namespace GALTETIX
{
    public class STATICHELPERS
    {
        #region Various Universal Functions
        #region updating
        
        /// <summary>
        /// CodeBase is a file URI, so GetDirectoryName returns something like "file:\C:\App".
        /// Removing the first six characters drops "file:\". A result without a drive colon is
        /// treated as a network share and gets a leading "\\".
        /// </summary>
        public static String getExecutingPath(String appendSubfolder = "")
        {
            string p = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase) + appendSubfolder;
            p = p.Remove(0, 6);
            if (!p.Contains(":"))
                p = @"\\" + p;
            return p;
        }
        #endregion
    #endregion
    }
}
