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
        /// CodeBase is a file URI; its local path gives the program's folder, a drive path or a
        /// network share alike.
        /// </summary>
        public static String getExecutingPath(String appendSubfolder = "")
        {
            string p = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath) + appendSubfolder;
            return p;
        }
        #endregion
    #endregion
    }
}
